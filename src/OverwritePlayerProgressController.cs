/*
 * Asks whether to replace local progress, formatting the two highest level ids into the localized
 * message. The answer goes to the callback: true from Confirm and false from OnCancel.
 */
using EvtaTix.Constants;
using TMPro;
using UnityEngine;
using System;

public class OverwritePlayerProgressController : PopupController
{
    [Header("Overwrite Progess:")]

    [SerializeField]
    private TextMeshProUGUI _messageText;

    private Action<bool> _callback;

    public void Init(int highestLevelId, int fbHighestLevelId, Action<bool> callback)
    {
        base.Init();
        string msg = SingletonGameObject<LanguageManager>.Instance.GetLocalizedText("FB_Overwrite_Progress");
        _messageText.text = string.Format(msg, highestLevelId, fbHighestLevelId);
        _callback = callback;
    }

    public void Confirm()
    {
        if(_callback != null)
        {
            _callback(true);
        }
        // Closes through ClosePopup rather than OnCancel, so the callback is not also called with
        // false.
        ClosePopup();
    }

    public override void OnCancel()
    {
        _callback.SafeInvoke(false);
        base.OnCancel();
    }
}
