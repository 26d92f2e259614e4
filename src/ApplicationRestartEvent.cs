/// <summary>
/// Data-free event; subscribers react only to it being raised.
/// </summary>
public class ApplicationRestartEvent : GameEvent { }
