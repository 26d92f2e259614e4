/// <summary>
/// Raised by quest panel items when the panel may take input again; Force does so even while new
/// items are still coming in.
/// </summary>
public class QuestItemRestoreInteractivity : GameEvent
{
	public bool Force { get; set; }
}
