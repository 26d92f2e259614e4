using System;
using System.Collections.Generic;
using System.Linq;
using EvtaTix.Transactions;
using EvtaTix.Utilities;
using Newtonsoft.Json.Linq;

/// <summary>
/// The player's inbox: server messages and Facebook requests.
/// </summary>
public class MailManager
{
	public List<InboxItem> Mail { get; private set; } = new List<InboxItem>();

	public MailManager()
	{
		Events.Instance.AddListener<SocialEvent>(OnSocialEvent);
	}

	/// <summary>
	/// Fetches the inbox again (not offline): each server message is a row, and the Facebook requests
	/// of one kind share a row. Raises MailUpdatedEvent and NewMailHUDEvent.
	/// </summary>
	public void FetchMail()
	{
		if (SingletonGameObject<GameManager>.Instance.IsOffline)
		{
			return;
		}

		SingletonGameObject<SocialManager>.Instance.FetchFbRequests();
		PlayerTransactionManager.GetMessages(result =>
		{
			if (!result.Success)
			{
				DebugLog.LogError("Fetch mail error: " + result.DataString);
				return;
			}

			List<InboxItem> mail = new List<InboxItem>();
			foreach (JToken message in JObject.Parse(result.DataString)["messageList"] ?? new JArray())
			{
				InboxItem item = new InboxItem { messageType = InboxItem.MessageType.GameSparks };
				item.Messages.Add(new GameSparksInboxMessage
				{
					Id = (string)message["messageId"],
					Title = (string)message["title"],
					SubTitle = (string)message["subTitle"],
					Message = (string)message["summary"]
				});
				mail.Add(item);
			}

			UpdateMail(mail);
		});
	}

	/// <summary>
	/// The Facebook requests arrive on their own (after a login too): their rows are made again.
	/// </summary>
	private void OnSocialEvent(SocialEvent evt)
	{
		if (evt.EventType == SocialEvent.Type.Requests)
		{
			UpdateMail(Mail.Where(item => item.messageType == InboxItem.MessageType.GameSparks).ToList());
		}
	}

	private void UpdateMail(List<InboxItem> mail)
	{
		foreach (IGrouping<FbRequestType, FbRequest> requests in SingletonGameObject<SocialManager>.Instance.Requests.Values.GroupBy(request => request.Data.Type))
		{
			InboxItem item = new InboxItem { messageType = InboxItem.MessageType.Facebook };
			foreach (FbRequest request in requests)
			{
				item.Messages.Add(new FacebookInboxMessage { Id = request.Id, Message = request.Message, From = request.From, Type = request.Data.Type });
			}
			mail.Add(item);
		}

		Mail = mail;
		Events.Instance.Raise(new MailUpdatedEvent());
		Events.Instance.Raise(new NewMailHUDEvent { Enable = Mail.Count > 0 });
	}

	/// <summary>
	/// Claims an inbox row's messages on the server (a Facebook row's requests together) and applies
	/// the inventory the server answers.
	/// </summary>
	public void ConsumeItem(InboxItem item, Action<bool> onComplete, bool fetchMailAfter = false)
	{
		Action<TransactionResult> onResult = result =>
		{
			if (result.Success)
			{
				PlayerData.ParseInventoryReturn(result.DataString);
			}
			else
			{
				DebugLog.LogError("Consume mail error: " + result.DataString);
			}

			onComplete.SafeInvoke(result.Success);
			if (fetchMailAfter)
			{
				FetchMail();
			}
		};

		if (item.messageType == InboxItem.MessageType.Facebook)
		{
			SingletonGameObject<SocialManager>.Instance.ClaimFbRequests(item.Messages, item.Messages.Count, onResult);
		}
		else
		{
			PlayerTransactionManager.ClaimMessage(item.Messages[0].Id, onResult);
		}
	}
}
