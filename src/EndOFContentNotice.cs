/*
 * A map notice whose button opens the end-of-content league popup and which, while enabled, counts
 * down to the current league's end time. OnEnable starts a coroutine that rewrites the timer text
 * every half second. The coroutine ends itself when there is no league, or when the league has
 * expired, in which case it first shows the localized ended text.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class EndOFContentNotice : Notice {

  [Header("End of Content Event:")]
  [SerializeField] private Button _button;
  [SerializeField] private TextMeshProUGUI _timeLeft;

  private IEnumerator _timerUpdateRoutine;
  
  public void OnButtonPressed() {
    SingletonGameObject<UIManager>.Instance.OpenPopup<EndOfContentLeaguePopupController>(null, false).Init();
  }

  public override void InitNotice(bool force = false, bool active = false) {
    NoticeActive = active;

    if (force) {
      NoticeActive = true;
    }
  }

  private IEnumerator UpdateEventPanel() {
    while (true) {
      // With no league the text keeps whatever it last showed.
      if (SingletonGameObject<PlayerEventManager>.Instance.CurrentLeague == null) {
        _timerUpdateRoutine = null;
        break;
      }

      if (SingletonGameObject<PlayerEventManager>.Instance.CurrentLeague.Expired) {
        SetTimerText(SingletonGameObject<LanguageManager>.Instance.GetLocalizedText("Ended"));
        _timerUpdateRoutine = null;
        break;
      }

      string timerText = PlayerClockManager.FormatTimeRemaining(PlayerClockManager.TimeLeftUntilMillisFromEpoch(SingletonGameObject<PlayerEventManager>.Instance.CurrentLeague.EndTimeUtc));
      SetTimerText(timerText);

      yield return new WaitForSeconds(0.5f);
    }
  }

  private void SetTimerText(string timeLeft) {
    _timeLeft.text = timeLeft;
  }

  private void OnEnable() {
    _timerUpdateRoutine = UpdateEventPanel();
    StartCoroutine(_timerUpdateRoutine);
  }

  private void OnDisable() {
    // The field is cleared when the routine ends by itself, so only a routine that is still
    // running gets stopped.
    if (_timerUpdateRoutine != null) {
      StopCoroutine(_timerUpdateRoutine);
    }

    _timerUpdateRoutine = null;
  }

}
