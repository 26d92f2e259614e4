/*
 * A startup state that subscribes to EconomyDataLoadedEvent and then asks the economy manager to
 * load its data. The first such event finishes it, and the listener is removed on exit.
 */
using HutongGames.PlayMaker;

[ActionCategory("Redemption.Startup")]
public class DownloadEconomyData : StartupAction
{
    public override void OnEnter()
    {
        base.OnEnter();
        // Added before LoadEconomyData so an event raised during that call is still caught.
        Events.Instance.AddListener<EconomyDataLoadedEvent>(OnEconomyDataLoaded, false);
        SingletonObject<EconomyManager>.Instance.LoadEconomyData();
    }

    public override void OnExit()
    {
        base.OnExit();
        Events.Instance.RemoveListener<EconomyDataLoadedEvent>(OnEconomyDataLoaded);
    }

    private void OnEconomyDataLoaded(EconomyDataLoadedEvent evt)
    {
        Finish();
    }
}
