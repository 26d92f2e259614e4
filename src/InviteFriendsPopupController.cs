/*
 * Invite-friends popup that runs only the base setup and closes on confirm.
 */
using EvtaTix;
using EvtaTix.Enumerations;
using UnityEngine;
using UnityEngine.UI;

public class InviteFriendsPopupController : PopupController
{
    public override void Init()
    {
        base.Init();
    }

    public void OnConfirm()
    {
        OnCancel();
    }
}
