/// <summary>
/// A message the game's server sent to the player.
/// </summary>
public class GameSparksInboxMessage : InboxMessage
{
	public string Title { get; set; }

	public string SubTitle { get; set; }
}
