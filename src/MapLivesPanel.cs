/*
 * Shows the player's lives count and a timer, with icons for unlimited lives and a life booster.
 * The count and icons are redrawn on enable and on lives or player data events. A coroutine
 * started in OnEnable rewrites the timer every 0.1 seconds, independently of those events.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class MapLivesPanel : InteractableUIElement {

  [SerializeField] private TextMeshProUGUI _lives;
  [SerializeField] private TextMeshProUGUI _timer;
  [SerializeField] private Image _unlimitedLives;
  [SerializeField] private Image _lifeLifter;

  private string _localizedFullText;

  public void OnEnable() {
    _unlimitedLives.enabled = false;
    _lifeLifter.enabled = false;
    // Looked up once per enable and reused on every timer tick.
    _localizedFullText = SingletonGameObject<LanguageManager>.Instance.GetLocalizedText("Full");
    UpdateLivesHUD();

    Events.Instance.AddListener<PlayerDataLoadedEvent>(OnPlayerDataLoaded);
    Events.Instance.AddListener<PlayerLivesUpdatedEvent>(OnPlayerLivesUpdated);

    StartCoroutine(UpdateLivesPanel());
  }

  private IEnumerator UpdateLivesPanel() {
    while (true) {
      // Infinite lives take precedence: the timer shows the time left on unlimited lives, at max
      // lives it shows the localized full text, and otherwise it shows the time until the next
      // life.
      if (SingletonGameObject<PlayerPersistenceManager>.Instance.HasInfiniteLives) {
        string timeLeft = PlayerClockManager.GetFormattedTimeLeftForLives(SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerData.UnlimitedLivesMs);
        SetTimerText(timeLeft);
      } else if (SingletonGameObject<PlayerPersistenceManager>.Instance.HasMaxLives) {
        SetTimerText(_localizedFullText);
      } else {
        string timeLeft = PlayerClockManager.GetFormattedTimeLeftForLives(SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerData.NextLifeMs);
        SetTimerText(timeLeft);
      }

      yield return new WaitForSeconds(0.1f);
    }
  }

  private void SetTimerText(string text) {
    _timer.text = text;
  }

  private void OnDisable() {
    Events.Instance.RemoveListener<PlayerDataLoadedEvent>(OnPlayerDataLoaded);
    Events.Instance.RemoveListener<PlayerLivesUpdatedEvent>(OnPlayerLivesUpdated);
  }

  private void OnPlayerLivesUpdated(PlayerLivesUpdatedEvent evt) {
    UpdateLivesHUD();
  }

  private void OnPlayerDataLoaded(PlayerDataLoadedEvent evt) {
    UpdateLivesHUD();
  }

  /// <summary>
  /// With infinite lives the number is blanked and only the unlimited icon shows. Otherwise the
  /// number shows, and the booster icon appears only while a life booster is held.
  /// </summary>
  private void UpdateLivesHUD() {
    if (SingletonGameObject<PlayerPersistenceManager>.Instance.HasInfiniteLives) {
      _lives.text = string.Empty;
      _unlimitedLives.enabled = true;
      _lifeLifter.enabled = false;
    } else {
      _lives.text = SingletonGameObject<PlayerPersistenceManager>.Instance.CurrentLives.ToString();

      if (SingletonGameObject<PlayerPersistenceManager>.Instance.HasLifeBooster) {
        _unlimitedLives.enabled = false;
        _lifeLifter.enabled = true;
      } else {
        _unlimitedLives.enabled = false;
        _lifeLifter.enabled = false;
      }
    }
  }

}
