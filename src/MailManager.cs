using System;
using System.Collections.Generic;

/// <summary>
/// The player's inbox: server messages and Facebook requests (issue I: inbox).
/// </summary>
public class MailManager
{
	public List<InboxItem> Mail { get; private set; } = new List<InboxItem>();

	/// <summary>
	/// Fetches the inbox again; raises MailUpdatedEvent and NewMailHUDEvent.
	/// </summary>
	public void FetchMail()
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Claims an inbox row's messages on the server.
	/// </summary>
	public void ConsumeItem(InboxItem item, Action<bool> onComplete, bool fetchMailAfter = false)
	{
		throw new NotImplementedException();
	}
}
