/*
 * Shows a level-editor end message and, on confirm, calls the given callback before closing. Init
 * stores the callback, so it must run before Confirm.
 */
using System;
using EvtaTix;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelEditorEndPopup : PopupController
{
    [Header("Level Editor End:")]
    [SerializeField] private TextMeshProUGUI _messageText = null;
    
    private Action _callback;

    public void Init(string msg, Action callback)
    {
        base.Init();
        
        _callback = callback;
        _messageText.text = msg;
    }

    public void Confirm()
    {
        _callback.SafeInvoke();
        
        ClosePopup();
    }
    
}
