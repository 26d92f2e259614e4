/// <summary>
/// Data-free event; handlers react only to its being raised.
/// </summary>
public class PlayerDataLoadedEvent : GameEvent { }
