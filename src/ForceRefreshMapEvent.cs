/// <summary>
/// Data-less event; MapController responds by resetting characters and refreshing map state.
/// </summary>
public class ForceRefreshMapEvent : GameEvent
{
	public ForceRefreshMapEvent() { }
}
