/*
 * Simple end-of-content notice whose confirm button only closes the popup.
 */
using EvtaTix;
using EvtaTix.Enumerations;
using UnityEngine;
using UnityEngine.UI;

public class EndOfContentPopupController : PopupController
{
    public void OnConfirm()
    {
        OnCancel();
    }
}
