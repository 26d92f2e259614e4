/*
 * Renders one inbox entry with a title, a message, portraits or a mail icon, and an Accept button.
 * Init picks the layout by message type: friend-request entries get a localized title that depends
 * on the message count, plus as many portraits as the multi-portrait slots hold, while the other
 * type shows its own title and subtitle with the mail icon. Clicking Accept consumes the item
 * through the mail manager, and this button and the popup's interactables stay disabled until the
 * callback fires. When offline, the online-required popup opens instead. Init, OnButtonClicked and
 * GetFriendTextures are virtual.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using EvtaTix.Constants;

public class InboxMailComponent : ComponentController
{
    /// <summary>
    /// These are localization keys; the title keys come in single-, two- and more-sender forms, and
    /// GetTitle chooses among them by message count.
    /// </summary>
    private static readonly string ACCEPT_BTN_LOC_KEY = "Btn_Accept";
    private static readonly string SEND_LIFE_TITLE_KEY = "Inbox_FB_Send_Life_Title";
    private static readonly string SEND_LIFE_TWO = "FB_Send_Life_Two";
    private static readonly string SEND_LIFE_MORE = "FB_Send_Life_More";
    private static readonly string REPLY_SEND_LIFE_TITLE_KEY = "Inbox_FB_Reply_Send_Life_Title";
    private static readonly string REPLY_SEND_LIFE_TWO = "FB_Reply_Send_Life_Two";
    private static readonly string REPLY_SEND_LIFE_MORE = "FB_Reply_Send_Life_More";

    [SerializeField]
    private Image _mailIcon;

    [Header("Button:")]
    [SerializeField]
    private Button _button;
    [SerializeField]
    private TextMeshProUGUI _buttonText;
    [SerializeField]
    private Image _buttonIcon;

    [Header("Portraits:")]
    [SerializeField]
    private GameObject _portraitRoot;
    [SerializeField]
    private Image _singlePortrait;
    [SerializeField]
    private Image[] _multiPortraits;
    [SerializeField]
    private Image[] _multiFrames;

    [Header("Text:")]
    [SerializeField]
    protected TextMeshProUGUI _titleText;

    [SerializeField]
    private TextMeshProUGUI _messageText;

    protected InboxItem _item;

    private InboxPopupController _popup;

    /// <summary>
    /// Both handled message types read Messages[0], so Init expects at least one message.
    /// </summary>
    public virtual void Init(InboxPopupController popup, InboxItem item)
    {
        _popup = popup;
        _item = item;

        _buttonText.text = SingletonGameObject<LanguageManager>.Instance.GetLocalizedText(ACCEPT_BTN_LOC_KEY);

        switch (item.messageType)
        {
            case InboxItem.MessageType.Facebook:
                _titleText.text = GetTitle(item);
                // The body text comes from the first message only, even when several senders are
                // grouped.
                _messageText.text = item.Messages[0].Message;

                GetFriendTextures(item);
                break;
            case InboxItem.MessageType.GameSparks:
                // The as-cast gives null for any other message class, so items of this type must
                // hold this subclass at index 0.
                GameSparksInboxMessage m = item.Messages[0] as GameSparksInboxMessage;
                _titleText.text = m.Title;
                _messageText.text = m.SubTitle;
                _mailIcon.enabled = true;
                _buttonIcon.enabled = false;
                break;
            case InboxItem.MessageType.Invalid:
                break;
        }
    }

    public virtual void OnButtonClicked()
    {
        if (SingletonGameObject<GameManager>.Instance.IsOffline)
        {
            SingletonGameObject<GameManager>.Instance.OpenOnlineRequiredPopup(null);
            return;
        }

        // This button and the popup's controls stay disabled until ConsumeItem calls back, and
        // they are re-enabled whatever the result.
        SetInteractable(false);
        SingletonGameObject<GameManager>.Instance.MailManager.ConsumeItem(_item, delegate (bool result)
        {
            SetInteractable(true);
        }, true);
    }

    /// <summary>
    /// Toggles this button and every interactable of the owning popup together, so a request from
    /// one row locks the whole popup.
    /// </summary>
    public void SetInteractable(bool enable)
    {
        _button.interactable = enable;
        _popup.SetInteractablesEnabled(enable);
    }

    protected virtual void GetFriendTextures(InboxItem item)
    {
        // Counts of 0, 1, and 2 up to the slot count are handled; a count above the number of
        // multi-portrait slots sets no pictures.
        int numPictures = item.Messages.Count;
        if (numPictures == 0)
        {
            // show default image
            _mailIcon.enabled = true;
        }
        else if (numPictures == 1)
        {
            // One sender uses the large single portrait, and the multi frames are left untouched.
            FacebookInboxMessage m = item.Messages[0] as FacebookInboxMessage;
            SetProfileImage(m.From.Id, _singlePortrait);
        }
        else if (numPictures > 1 && numPictures <= _multiPortraits.Length)
        {
            for (int i = 0; i < numPictures; ++i)
            {
                FacebookInboxMessage m = item.Messages[i] as FacebookInboxMessage;
                SetProfileImage(m.From.Id, _multiPortraits[i]);
            }

            // Frames turn on for all slots, so two senders with three slots still enables all
            // three frames.
            for(int i = 0; i < _multiFrames.Length; ++i)
            {
                _multiFrames[i].enabled = true;
            }
        }
    }

    /// <summary>
    /// Sets the sprite when the texture arrives and shows the Image only if a sprite was created; a
    /// destroyed Image is skipped.
    /// </summary>
    protected void SetProfileImage(string friendId, Image image)
    {
        SingletonGameObject<SocialManager>.Instance.GetFriendTexture(friendId, delegate (Texture2D texture)
        {
            if (image != null)
            {
                image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                image.enabled = (image.sprite == null) ? false : true;
            }
        });
    }

    /// <summary>
    /// Builds the title from the first message's request type and sender name; any other request
    /// type returns an empty string.
    /// </summary>
    private string GetTitle(InboxItem inboxItem)
    {
        string locString = string.Empty;
        FacebookInboxMessage fm = inboxItem.Messages[0] as FacebookInboxMessage;
        switch (fm.Type)
        {
            case FbRequestType.Send:
                if (inboxItem.Messages.Count == 1)
                {
                    locString = SingletonGameObject<LanguageManager>.Instance.GetLocalizedText(SEND_LIFE_TITLE_KEY);
                    locString = locString.Replace(Constants.FRIEND_NAME_TOKEN, fm.From.Name);
                }
                else if (inboxItem.Messages.Count == 2)
                {
                    locString = SingletonGameObject<LanguageManager>.Instance.GetLocalizedText(SEND_LIFE_TWO);
                    locString = locString.Replace(Constants.FRIEND_NAME_TOKEN, fm.From.Name);
                }
                else
                {
                    locString = SingletonGameObject<LanguageManager>.Instance.GetLocalizedText(SEND_LIFE_MORE);
                    locString = locString.Replace(Constants.FRIEND_NAME_TOKEN, fm.From.Name);
                    // The count token counts the other senders: with four messages it becomes 3,
                    // shown beside the first sender's name.
                    locString = locString.Replace(Constants.COUNT_TOKEN, (inboxItem.Messages.Count - 1).ToString());
                }
                break;
            case FbRequestType.ReplySend:
                if (inboxItem.Messages.Count == 1)
                {
                    locString = SingletonGameObject<LanguageManager>.Instance.GetLocalizedText(REPLY_SEND_LIFE_TITLE_KEY);
                    locString = locString.Replace(Constants.FRIEND_NAME_TOKEN, fm.From.Name);
                }
                else if (inboxItem.Messages.Count == 2)
                {
                    locString = SingletonGameObject<LanguageManager>.Instance.GetLocalizedText(REPLY_SEND_LIFE_TWO);
                    locString = locString.Replace(Constants.FRIEND_NAME_TOKEN, fm.From.Name);
                }
                else
                {
                    locString = SingletonGameObject<LanguageManager>.Instance.GetLocalizedText(REPLY_SEND_LIFE_MORE);
                    locString = locString.Replace(Constants.FRIEND_NAME_TOKEN, fm.From.Name);
                    locString = locString.Replace(Constants.COUNT_TOKEN, (inboxItem.Messages.Count - 1).ToString());
                }
                break;
        }

        return locString;
    }
}
