/// <summary>
/// Event with no payload, raised after league config is parsed, cleared or expires.
/// </summary>
public class LeagueDataUpdatedEvent : GameEvent
{
}
