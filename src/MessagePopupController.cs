/*
 * Shows a localized title and message in one of two layouts, Info or Confirm, and reports the
 * player's choice through an optional callback. Init must run before any button is used. Confirm
 * reports true and OnCancel reports false, and each path reports once because Confirm closes
 * through ClosePopup rather than OnCancel.
 */
using EvtaTix.Utilities;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MessagePopupController : PopupController
{
    public enum MessageType
    {
        Info,
        Confirm
    }
    [Header("Generic Message:")]

    [SerializeField]
    private TextMeshProUGUI _headerText;

    [SerializeField]
    private TextMeshProUGUI _messageText;

    [SerializeField]
    private Button _closeButton;

    [SerializeField]
    private Button _confirmButton;

    [SerializeField]
    private Button _dismissButton;

    [SerializeField]
    private Image _backingImage;

    [SerializeField]
    private Sprite _noCloseInsetSprite;

    [SerializeField]
    private RectTransform _rootTransform;

    [SerializeField]
    private Vector2 _smallSize;

    [SerializeField]
    private Image[] _turnOffWhenSmall;

    /// <summary>
    /// Set from Init and may be null; Confirm passes it true and OnCancel passes it false, both
    /// through SafeInvoke.
    /// </summary>
    private Action<bool> _callback;
    /// <summary>
    /// Info popups let the back button cancel, while Confirm popups ignore it so the player must
    /// press one of the buttons.
    /// </summary>
    private bool _handleBackButton;

    public void Init(MessageType msgType, string msgKey, string titleKey, bool smallSize = false, Action<bool> callback = null, bool persistent = false)
    {
        _persistent = persistent;

        // Resizing and hiding the images happen before base.Init, so the popup enters already at
        // its small size.
        if (smallSize)
        {
            _rootTransform.sizeDelta = _smallSize;
            foreach (Image img in _turnOffWhenSmall)
            {
                img.enabled = false;
            }
        }

        base.Init();

        _callback = callback;
        _headerText.text = SingletonGameObject<LanguageManager>.Instance.GetLocalizedText(titleKey);
        _messageText.text = SingletonGameObject<LanguageManager>.Instance.GetLocalizedText(msgKey);

        // Analytics records the message key, not the localized text.
        _analytics["message"] = msgKey;
        switch (msgType)
        {
            case MessageType.Info:
                _closeButton.gameObject.SetActive(true);
                _handleBackButton = true;
                _confirmButton.gameObject.SetActive(true);
                _dismissButton.gameObject.SetActive(false);
                break;

            case MessageType.Confirm:
                _closeButton.gameObject.SetActive(false);
                // With no close button, the backing image switches to the inset sprite.
                _backingImage.sprite = _noCloseInsetSprite;
                _handleBackButton = false;
                _confirmButton.gameObject.SetActive(true);
                _dismissButton.gameObject.SetActive(true);
                break;
        }
    }

    public void Confirm()
    {
        _callback.SafeInvoke(true);
        ClosePopup();
    }

    public override void OnCancel()
    {
        _callback.SafeInvoke(false);
        base.OnCancel();
    }

    protected override void HandleBackSoftButton()
    {
        if (_handleBackButton)
        {
            OnCancel();
        }
    }
}
