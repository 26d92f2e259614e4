/*
 * Popup that shows a pending-action message. Init localizes an optional key into the message label
 * and shows the label only when the key is non-empty. Any TransactionErrorEvent closes the popup;
 * the listener is added in Awake and removed in OnDestroy.
 */
using EvtaTix.Utilities;
using TMPro;
using UnityEngine;

public class PendingActionController : PopupController
{
	[SerializeField] private TextMeshProUGUI _message;
    
    public void Init(string key = null)
    {
        base.Init();
        SetMessage(key);
    }

    protected override void Awake()
    {
        base.Awake();
        Events.Instance.AddListener<TransactionErrorEvent>(OnTransactionErrorEvent);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Events.Instance.RemoveListener<TransactionErrorEvent>(OnTransactionErrorEvent);
    }
    
    private void SetMessage(string key)
    {
        if(!string.IsNullOrEmpty(key))
        {
            _message.text = LanguageManager.Instance.GetLocalizedText(key);
            _message.gameObject.SetActive(true);
        }
    }

    private void OnTransactionErrorEvent(TransactionErrorEvent e)
    {
        ClosePopup();
    }
}
