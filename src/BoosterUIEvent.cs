/// <summary>
/// Booster button toggle event carrying the selected booster and an Enabled flag.
/// </summary>
public class BoosterUIEvent : GameEvent
{
    public BoosterUIEvent() { }
    public enum UpdateEvent
    {
        BOOSTER_BUTTON_TOGGLED,
    };

    public UpdateEvent Event { get; set; }
    public Booster SelectedBooster { get; set; }
    public bool Enabled { get; set; }
    
}
