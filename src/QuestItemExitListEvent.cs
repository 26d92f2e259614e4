/// <summary>
/// Raised by a quest panel item that has left the list: the quest that is done.
/// </summary>
public class QuestItemExitListEvent : GameEvent
{
	public string QuestId { get; set; }
}
