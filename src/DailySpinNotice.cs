/*
 * A map notice whose button opens the daily spin popup; InitNotice sets NoticeActive to the given
 * flag, or to true whenever force is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailySpinNotice : Notice {

  [Header("Daily Spin Event:")]
  [SerializeField] private Button _button;

  public void OnButtonPressed() {
    SingletonGameObject<UIManager>.Instance.OpenPopup<DailySpinPopupController>(null, false).Init();
  }

  public override void InitNotice(bool force = false, bool active = false) {
    NoticeActive = active;

    if (force) {
      NoticeActive = true;
    }
  }

}
