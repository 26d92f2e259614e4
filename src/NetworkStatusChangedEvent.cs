/// <summary>
/// Raised by GameManager when IsOffline changes after startup; IsOffline holds the new value.
/// </summary>
public class NetworkStatusChangedEvent : GameEvent
{
	public NetworkStatusChangedEvent()
	{
	}

	public bool IsOffline;
}
