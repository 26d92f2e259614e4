/*
 * A map notice whose button opens the invite friends popup; InitNotice stores the active flag, and
 * force makes it true regardless.
 */
using UnityEngine;
using UnityEngine.UI;

public class InviteFriendsNotice : Notice {

  [Header("Invite Friends Event:")]
  [SerializeField] private Button _button;

  public void OnButtonPressed() {
    SingletonGameObject<UIManager>.Instance.OpenPopup<InviteFriendsPopupController>(null, false).Init();
  }

  public override void InitNotice(bool force = false, bool active = false) {
    NoticeActive = active;

    if (force) {
      NoticeActive = true;
    }
  }

}
