/*
 * Lists the player's inbox mail as rows and can accept every item in one go. RefreshInboxItems
 * rebuilds all rows from the mail manager's list, both on Init and on every MailUpdatedEvent, and
 * records the row for each item. OnAcceptAll consumes items one at a time through
 * ConsumeMailRecursive, removing each item and its row on success, then re-enables input and asks
 * for fresh mail. The listener added in Init is removed in OnDestroy.
 */
using System.Collections.Generic;
using EvtaTix;
using EvtaTix.Enumerations;
using EvtaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class InboxPopupController : PopupController
{
    // Inbox
    [Header("Inbox:")]
    [SerializeField] private VerticalLayoutGroup _content;

    /// <summary>
    /// Maps each mail item to its row so a consumed item's row can be destroyed. The map is rebuilt
    /// from scratch by each refresh.
    /// </summary>
    private Dictionary<InboxItem, InboxMailComponent> _mailComponents = new Dictionary<InboxItem, InboxMailComponent>();

    public override void Init()
    {
        base.Init();
        RefreshInboxItems();

        Events.Instance.AddListener<MailUpdatedEvent>(OnMailUpdated);
    }

    private void RefreshInboxItems()
    {
        _mailComponents.Clear();
        // All existing rows are destroyed before the rebuild, so rows are never duplicated.
        foreach(Transform child in _content.transform)
        {
            Destroy(child.gameObject);
        }

        foreach (var mail in SingletonGameObject<GameManager>.Instance.MailManager.Mail)
        {
            // Items of the Invalid type get no row and no dictionary entry.
            if(mail.messageType == InboxItem.MessageType.Invalid)
            {
                DebugLog.LogError("Cannot add component for invalid message type");
                continue;
            }

            var mailComp = SingletonGameObject<UIManager>.Instance.AddComponent<InboxMailComponent>(_content.gameObject);
            mailComp.Init(this, mail);
            _mailComponents.Add(mail, mailComp);
        }

        // Rows are new selectables, so the popup's interactable list is registered again after
        // each rebuild.
        RegisterInteractableElements(GetPopupInteractableElements());
    }

    public void OnAcceptAll()
    {
        if (SingletonGameObject<GameManager>.Instance.IsOffline)
        {
            SingletonGameObject<GameManager>.Instance.OpenOnlineRequiredPopup();
            return;
        }
        
        // Input stays disabled until the whole chain of consumes ends, whether by emptying the
        // list or by a failure.
        SetInteractablesEnabled(false);
        ConsumeMailRecursive((bool result) =>
        {
            SetInteractablesEnabled(true);
            // Mail is fetched again whatever happened, because the callback's result value is not
            // checked here.
            SingletonGameObject<GameManager>.Instance.MailManager.FetchMail();
        });
    }

    private void ConsumeMailRecursive(System.Action<bool> onResult)
    {
        // Items are always taken from the front and each success removes that item, so the list
        // shrinks by one per step until it is empty.
        if (SingletonGameObject<GameManager>.Instance.MailManager.Mail.Count == 0)
        {
            // Slay the base case
            onResult.SafeInvoke(true);
            return;
        }

        var item = SingletonGameObject<GameManager>.Instance.MailManager.Mail[0];
        SingletonGameObject<GameManager>.Instance.MailManager.ConsumeItem(item, (bool result) =>
        {
            // Failure
            if(!result)
            {
                // A failed consume stops the chain, and later items are left untouched.
                onResult.SafeInvoke(false);
                return;
            }

            // Success
            SingletonGameObject<GameManager>.Instance.MailManager.Mail.Remove(item);
            // Looks up the row by item; an item that got no row has nothing to destroy.
            InboxMailComponent mailComp;
            if (_mailComponents.TryGetValue(item, out mailComp))
            {
                GameObject.Destroy(mailComp.gameObject);
            }
            ConsumeMailRecursive(onResult);
        });
    }

    private void OnMailUpdated(MailUpdatedEvent evt)
    {
        RefreshInboxItems();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        Events.Instance.RemoveListener<MailUpdatedEvent>(OnMailUpdated);
    }
}
