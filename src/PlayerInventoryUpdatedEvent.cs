/// <summary>
/// Data-free event; listeners respond only to it being raised.
/// </summary>
public class PlayerInventoryUpdatedEvent : GameEvent { }
