/// <summary>
/// Raised when the player completes a quest.
/// </summary>
public class QuestCompletedEvent : GameEvent
{
    public string QuestId { get; set; }
}
