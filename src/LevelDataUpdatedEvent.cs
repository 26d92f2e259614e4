/// <summary>
/// Data-free event; listeners react only to it being raised.
/// </summary>
public class LevelDataUpdatedEvent : GameEvent { }
