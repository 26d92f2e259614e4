/// <summary>
/// Holds subscription state that other code sets, and reports subscriptions as enabled unless the
/// GameManager's feature gates disable them.
/// </summary>
public class SubscriptionsManager
{
    public bool IsSubscriptionActive { get; set; }
    public string AvailableSubscriptionProduct { get; set; }

    public bool SubscriptionsEnabled
    {
        get { return !SingletonGameObject<GameManager>.Instance.FeatureGates.IsFeatureDisabled(FeatureGates.FeatureType.SUBSCRIPTIONS); }
    }
}
