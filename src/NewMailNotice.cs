/*
 * A map notice whose button opens the inbox popup; InitNotice stores the active flag, and force
 * makes it true regardless of it.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewMailNotice : Notice {

  [Header("New Mail Event:")]
  [SerializeField] private Button _button;

  public void OnButtonPressed() {
    SingletonGameObject<UIManager>.Instance.OpenPopup<InboxPopupController>(null, false).Init();
  }

  public override void InitNotice(bool force = false, bool active = false) {
    NoticeActive = active;

    if (force) {
      NoticeActive = true;
    }
  }

}
