/// <summary>
/// A Facebook app request shown in the inbox.
/// </summary>
public class FacebookInboxMessage : InboxMessage
{
	public FbFriend From { get; set; }

	public FbRequestType Type { get; set; }
}
