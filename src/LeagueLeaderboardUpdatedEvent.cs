/// <summary>
/// Event with no payload, raised after a successful fetch stores both leaderboard lists.
/// </summary>
public class LeagueLeaderboardUpdatedEvent : GameEvent
{
}
