/// <summary>
/// Raised when a quest starts.
/// </summary>
public class QuestStartedEvent : GameEvent
{
}
