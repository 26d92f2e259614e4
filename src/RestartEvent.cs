/// <summary>
/// Data-free event; handlers respond only to it being raised.
/// </summary>
public class RestartEvent : GameEvent { }
