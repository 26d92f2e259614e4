using System.Collections.Generic;

/// <summary>
/// One row of the inbox: messages of one kind shown together (Facebook requests of one type are
/// grouped).
/// </summary>
public class InboxItem
{
	public enum MessageType
	{
		Invalid,
		Facebook,
		GameSparks
	}

	public MessageType messageType;

	public List<InboxMessage> Messages = new List<InboxMessage>();
}
