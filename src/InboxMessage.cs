/// <summary>
/// One message in the player's inbox.
/// </summary>
public class InboxMessage
{
	public string Id { get; set; }

	public string Message { get; set; }
}
