/*
 * Confirming closes this popup and the parent popup passed to Init, then opens the pre-level popup
 * for the player's next incomplete level.
 */
using UnityEngine;

public class NotEnoughStarsPopupController : PopupController
{
    private PopupController _parentPopupController;

    public void Init(PopupController parentPopupController)
    {
        base.Init();
        _parentPopupController = parentPopupController;
    }

    public void OnConfirm()
    {
        OnCancel();
        _parentPopupController.OnCancel();
        SingletonGameObject<UIManager>.Instance.OpenPopup<PreLevelPopupController>().Init(SingletonGameObject<PlayerPersistenceManager>.Instance.NextIncompleteLevelId);
    }
}
