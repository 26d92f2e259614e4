/// <summary>
/// Carries the name of a selected item.
/// </summary>
public class ItemSelectEvent : GameEvent {
    public string itemName;
}
