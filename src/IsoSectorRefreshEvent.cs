/// <summary>
/// Asks the map's sectors to refresh after the player or the map state changed.
/// </summary>
public class IsoSectorRefreshEvent : GameEvent
{
}
