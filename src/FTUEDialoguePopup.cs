/*
 * Displays a localized first-time-user dialogue message. Init sets its size and whether clicking
 * closes it, then runs the base popup setup.
 */
using EvtaTix;
using EvtaTix.Constants;
using EvtaTix.Enumerations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Vector2 = UnityEngine.Vector2;

public class FTUEDialoguePopup : PopupController
{
    [Header("FTUE Dialogue:")]
    [SerializeField] private TextMeshProUGUI _messageText;
    [SerializeField] private Button _fullScreenCloseBtn;
    [SerializeField] private InvisibleRect _invisibleRect;
    [SerializeField] private RectTransform _rootTransform;

    [SerializeField] private Vector2 _smallSize;
    
    public void Init(string msgKey, bool clickToClose, bool smallSize=false)
    {
        if (smallSize)
        {
            // Swaps the root size for the serialized compact size; otherwise the prefab's own size
            // is kept.
            _rootTransform.sizeDelta = _smallSize;
        }
        _messageText.text = SingletonGameObject<LanguageManager>.Instance.GetLocalizedText(msgKey);
        if (clickToClose)
        {
            _fullScreenCloseBtn.interactable = true;
        }
        else
        {
            // When clicking must not close the dialogue, the full-screen button is made
            // non-interactive and the InvisibleRect component is disabled. With clickToClose set,
            // the InvisibleRect is left as it is.
            _fullScreenCloseBtn.interactable = false;
            _invisibleRect.enabled = false;
        }
        base.Init();
    }
}
