/// <summary>
/// Data-free event; subscribers react only to its being raised.
/// </summary>
public class PlayerLivesUpdatedEvent : GameEvent { }
