/*
 * Drives the map screen's HUD: the play button, the currency and star counters, the quest and
 * progression-chest badges, the play button arrow, and the visibility and scrim of the top, bottom
 * and notice bars. OnEnable subscribes to player data, inventory, popup, league and arrow events
 * and runs a full UpdateHUD; OnDisable clears the notices controller and unsubscribes.
 * RefreshPlayButton stores the next level id and a league flag, which OnPlayButton later reads to
 * choose a popup. The counters keep running totals that inventory events overwrite from the stored
 * balances unless updates are switched off.
 */
using System.Collections.Generic;
using Tween;
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class MapHUD : MonoBehaviour {
  
  public TextMeshProUGUI EnergyAmount { get { return _energyAmount; } }
  
  [SerializeField] private TextMeshProUGUI _levelNumberText;

  [SerializeField] private TextMeshProUGUI _hardCurrencyAmount;
  [SerializeField] private TextMeshProUGUI _energyAmount;

  [Header("Groups:")]
  [SerializeField] private GameObject _topLeftHUDGroup;
  [SerializeField] private GameObject _topRightHUDGroup;

  [Header("Buttons:")]
  [SerializeField] private GameObject _questButton;
  [SerializeField] private GameObject _playButton;

  [SerializeField] private Image _playButtonImage;
  [SerializeField] private Sprite _imgPlay;
  [SerializeField] private Sprite _imgPlayHard;
  [SerializeField] private GameObject _underConstruction;
  [SerializeField] private GameObject _endOfContent;
  [SerializeField] private Button _livesButton;
  [SerializeField] private Button _currencyButton;
  [SerializeField] private Button _starsButton;
  [SerializeField] private Button _settingsButton;

  public GameObject QuestButton { get { return _questButton; } }

  public GameObject PlayButton { get { return _playButton; } }
  
  [Header("Animators:")]
  [SerializeField] private Animator _topHUDAnimator;
  [SerializeField] private Animator _noticesAnimator;
  [SerializeField] private Animator _bottomHUDAnimator;

  [Header("Tween Controllers:")]
  [SerializeField] private TweenController _newQuestTweener;
  [SerializeField] private TweenController _newBonusTweener;

  [Header("Misc:")]
  [SerializeField] private NoticesController _noticesController;

  [SerializeField] private RectTransform _starLocator;
  [SerializeField] private GameObject _playBtnArrow;
  /// <summary>
  /// Next incomplete level ids for which the play button arrow is shown: with level 3 next the
  /// arrow shows, with level 6 it stays hidden.
  /// </summary>
  private static readonly List<int> _showPlayButtonArrowAtLevel = new List<int> { 1, 2, 3, 4, 5 };

  /// <summary>
  /// Running totals behind the counter texts; the Add methods add to them and OnInventoryUpdated
  /// resets them to the stored balances.
  /// </summary>
  private int _lastUpdatedCurrencyHUD;
  private int _lastUpdatedStarsHUD;

  /// <summary>
  /// Written by RefreshPlayButton and read by OnPlayButton, so they hold what the last refresh
  /// found.
  /// </summary>
  private int _nextLevelId;
  private bool _isLeagueLevel;

  public GameObject StarLocator { get { return _starLocator.gameObject; } }
  
  private void OnEnable() {
    Events.Instance.AddListener<PlayerDataLoadedEvent>(OnPlayerDataLoaded);
    Events.Instance.AddListener<PlayerInventoryUpdatedEvent>(OnInventoryUpdated);
    Events.Instance.AddListener<TogglePlayButtonArrowEvent>(OnTogglePlayBtnArrowEvent);
    Events.Instance.AddListener<PopupEvent>(OnPopupEvent);
    Events.Instance.AddListener<LeagueDataUpdatedEvent>(OnLeagueDataEvent);

    // Counter updates are turned back on at every enable, so EnableInventoryUpdates(false) does
    // not carry over a disable and enable cycle.
    _enableInventoryUpdates = true;

    UpdateHUD();

    // Notices are set up on every enable and cleared on every disable.
    _noticesController.Init();
  }

  public void UpdateHUD() {
    RefreshPlayButton();

    // HACK: call this so we update stars/crystals
    OnInventoryUpdated(null);

    // Runs before the chest flag is read below, so the checks that follow see any session data it
    // changes.
    SingletonGameObject<PlayerPersistenceManager>.Instance.RefreshAvailableProgressionChests();

    if (!SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerSessionData.DisplayProgressionChestOnQuestButton) {
      TurnOffProgressionChestIcon();
    } else {
      TurnOnProgressionChestIcon();
    } 

    // if quest icon available, and chest icon availalble... chest icon takes priority
    if (!SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerSessionData.HasOpenedQuestAfterNewQuest
          && !SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerSessionData.DisplayProgressionChestOnQuestButton) {
      TurnOnNewQuestIcon();
    }    

    if (_showPlayButtonArrowAtLevel.Contains(SingletonGameObject<PlayerPersistenceManager>.Instance.NextIncompleteLevelId)) {
      RefreshPlayButtonArrow(true);
    } else {
      RefreshPlayButtonArrow(false);
    }
  }

  

  /// <summary>
  /// Resets all three overlays and the normal sprite, then turns exactly one overlay on: league
  /// content when every level is done and a league is running, under construction when every level
  /// is done without a live league, otherwise the level number. Example: with level 12 next, the
  /// text shows 12 and the hard sprite is used if level 12 is hard.
  /// </summary>
  private void RefreshPlayButton() {
    _nextLevelId = SingletonGameObject<PlayerPersistenceManager>.Instance.NextIncompleteLevelId;
    _isLeagueLevel = false;
    LeagueConfig league = SingletonGameObject<PlayerEventManager>.Instance.CurrentLeague;

    _underConstruction.SetActive(false);
    _endOfContent.gameObject.SetActive(false);
    _levelNumberText.gameObject.SetActive(false);
    _playButtonImage.sprite = _imgPlay;

    if (SingletonGameObject<PlayerPersistenceManager>.Instance.AllLevelsCompleted && league != null && !league.Expired) {
      _isLeagueLevel = true;
      _endOfContent.gameObject.SetActive(true);
      // The stored level id is replaced by the league's next level, so OnPlayButton opens the
      // pre-level popup for that level with the league flag set.
      _nextLevelId = SingletonGameObject<PlayerEventManager>.Instance.GetNextLevelIdForLeague();

      // League levels use the hard sprite only when extreme, while regular levels below use the
      // hard check.
      if(SingletonObject<LevelManager>.Instance.IsExtremeLevel(_nextLevelId))
      {
        _playButtonImage.sprite = _imgPlayHard;
      }
    } else if (SingletonGameObject<PlayerPersistenceManager>.Instance.AllLevelsCompleted) {
      _underConstruction.SetActive(true);
    } else {
      _levelNumberText.gameObject.SetActive(true);
      _levelNumberText.text = _nextLevelId.ToString();
      if (SingletonObject<LevelManager>.Instance.IsHardLevel(_nextLevelId))
      {
        _playButtonImage.sprite = _imgPlayHard;
      }
    }
  }

  private void RefreshPlayButtonArrow(bool enable) {
    _playBtnArrow.SetActive(enable);
  }

  private void OnTogglePlayBtnArrowEvent(TogglePlayButtonArrowEvent evt) {
    RefreshPlayButtonArrow(evt.Enable);
  }

  private void OnDisable() {
    // Mirrors OnEnable, removing every listener added there so a disabled HUD receives no events.
    _noticesController.Clear();

    Events.Instance.RemoveListener<PlayerDataLoadedEvent>(OnPlayerDataLoaded);
    Events.Instance.RemoveListener<PlayerInventoryUpdatedEvent>(OnInventoryUpdated);
    Events.Instance.RemoveListener<TogglePlayButtonArrowEvent>(OnTogglePlayBtnArrowEvent);
    Events.Instance.RemoveListener<PopupEvent>(OnPopupEvent);
    Events.Instance.RemoveListener<LeagueDataUpdatedEvent>(OnLeagueDataEvent);
  }

  /// <summary>
  /// With all levels done and no league found by the last refresh, the end-of-content popup opens;
  /// otherwise the pre-level popup receives the level id and league flag stored by
  /// RefreshPlayButton.
  /// </summary>
  public void OnPlayButton() {
    if (SingletonGameObject<PlayerPersistenceManager>.Instance.AllLevelsCompleted && !_isLeagueLevel) {
      var popup = SingletonGameObject<UIManager>.Instance.OpenPopup<EndOfContentPopupController>(null, false);
      popup.Init();
    } else {
      var popup = SingletonGameObject<UIManager>.Instance.OpenPopup<PreLevelPopupController>(null, false);
      popup.Init(_nextLevelId, _isLeagueLevel);
    }
  }

  public void OnQuestPanelButton() {
    var popup = SingletonGameObject<UIManager>.Instance.OpenPopup<QuestPanelPopupController>(null, false);
    popup.Init();
    // This only records the quest as opened if the quest badge tweener was tweening.
    TurnOffNewQuestIcon();
  }

  public void OnSettingsButton() {
    var popup = SingletonGameObject<UIManager>.Instance.OpenPopup<SettingsPopupController>(null, false);
    popup.Init();
  }

  public void OnCurrencyClicked() {
    var popup = SingletonGameObject<UIManager>.Instance.OpenPopup<StorePopupController>(null, false);
    popup.Init("menu", null);
  }

  public void OnLifePanelClicked() {
    // At full or infinite lives the tap does nothing.
    if (!SingletonGameObject<PlayerPersistenceManager>.Instance.HasMaxLives && !SingletonGameObject<PlayerPersistenceManager>.Instance.HasInfiniteLives) {
      var popup = SingletonGameObject<UIManager>.Instance.OpenPopup<LifeRefillPopupController>(null, false);
      popup.Init();
    }
  }

  public void OnStarPanelClicked() {
    var popup = SingletonGameObject<UIManager>.Instance.OpenPopup<CoreLoopPopupController>(null, false);
    popup.Init(null);
  }

  /// <summary>
  /// The list must not be null; an empty list leaves the badge as it is.
  /// </summary>
  public void NotifyNewQuests(List<string> unlockedQuests) {
    if (unlockedQuests.Count > 0) {
      TurnOnNewQuestIcon();
    }
  }

  /// <summary>
  /// Skipped while the chest badge tween runs, which keeps the chest badge in front; otherwise
  /// plays the enter animation and marks the new quests as not yet opened.
  /// </summary>
  public void TurnOnNewQuestIcon() {
    if (_newBonusTweener.IsTweening) {
      return;
    }

    _newQuestTweener.Play("Enter");
    SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerSessionData.HasOpenedQuestAfterNewQuest = false;
  }

  /// <summary>
  /// Does nothing while the quest tweener is idle, leaving the session flag unchanged; otherwise
  /// plays the exit animation and records that the quests were opened.
  /// </summary>
  public void TurnOffNewQuestIcon() {
    if (!_newQuestTweener.IsTweening) {
      return;
    }

    _newQuestTweener.Play("Exit");
    SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerSessionData.HasOpenedQuestAfterNewQuest = true;
  }

  /// <summary>
  /// Hides the quest badge before showing the chest badge, so the two do not show together.
  /// </summary>
  public void TurnOnProgressionChestIcon() {
    TurnOffNewQuestIcon();
    _newBonusTweener.Play("Enter");
  }

  public void TurnOffProgressionChestIcon() {
    if (!_newBonusTweener.IsTweening) {
      return;
    }

    _newBonusTweener.Play("Exit");
  }

  /// <summary>
  /// Adds to the running total instead of rereading the balance: a shown 100 plus 25 displays 125,
  /// until the next enabled inventory update rewrites it from the stored balance.
  /// </summary>
  public void AddCurrencyToHUD(int amount) {
    _lastUpdatedCurrencyHUD += amount;
    _hardCurrencyAmount.text = _lastUpdatedCurrencyHUD.ToString();
  }
  
  /// <summary>
  /// Stars share the energy counter, so this adds to the same total that OnInventoryUpdated sets
  /// from EnergyBalance.
  /// </summary>
  public void AddStarsToHUD(int amount) {
    _lastUpdatedStarsHUD += amount;
    _energyAmount.text = _lastUpdatedStarsHUD.ToString();
  }

  private void OnPlayerDataLoaded(PlayerDataLoadedEvent evt) {
    UpdateHUD();
  }

  private bool _enableInventoryUpdates = true;
  /// <summary>
  /// With false, inventory events and UpdateHUD stop overwriting the counters, which then change
  /// only through AddCurrencyToHUD and AddStarsToHUD.
  /// </summary>
  public void EnableInventoryUpdates(bool state) {
    _enableInventoryUpdates = state;
  }

  private void OnInventoryUpdated(PlayerInventoryUpdatedEvent evt) {
    if(!_enableInventoryUpdates) {
      return;
    }

    _lastUpdatedCurrencyHUD = SingletonGameObject<PlayerPersistenceManager>.Instance.HardCurrencyBalance;
    _lastUpdatedStarsHUD = SingletonGameObject<PlayerPersistenceManager>.Instance.EnergyBalance;

    _hardCurrencyAmount.text = _lastUpdatedCurrencyHUD.ToString();
    _energyAmount.text = _lastUpdatedStarsHUD.ToString();
  }

  /// <summary>
  /// Chat bubble popups are ignored. Any other popup opening hides the arrow; it returns only when
  /// the last popup closes, with zero remaining, and the next level is in the arrow list.
  /// </summary>
  private void OnPopupEvent(PopupEvent evt) {
    if (evt.PopupController is ChatBubblePopupController) {
      return;
    }

    if (evt.Type == PopupEvent.EventType.OpenPopup) {
      RefreshPlayButtonArrow(false);
    } else if (evt.Type == PopupEvent.EventType.ClosePopup && evt.PopupCountRemaining == 0) {
      if (_showPlayButtonArrowAtLevel.Contains(SingletonGameObject<PlayerPersistenceManager>.Instance.NextIncompleteLevelId)) {
        RefreshPlayButtonArrow(true);
      } 
    }
  }

  /// <summary>
  /// League changes only affect the play button, so nothing else is refreshed.
  /// </summary>
  private void OnLeagueDataEvent(LeagueDataUpdatedEvent evt) {
    RefreshPlayButton();
  }

  public void ShowBottomUI(bool enabled) {
    _bottomHUDAnimator.SetBool("active", enabled);
    if(!enabled) {
      TurnOffNewQuestIcon();
    }
  }

  /// <summary>
  /// Interactability defaults to true, so hiding the top bar with the defaults leaves its buttons
  /// interactable.
  /// </summary>
  public void ShowTopUI(bool enabled, bool isInteractable = true) {
    _topHUDAnimator.SetBool("active", enabled);

    EnableTopBarButtons(isInteractable);
  }

  public void EnableTopBarButtons(bool isInteractable) {
    _livesButton.interactable = isInteractable;
    _currencyButton.interactable = isInteractable;
    _starsButton.interactable = isInteractable;
    _settingsButton.interactable = isInteractable;
  }

  public void ShowMapHUDUI(bool enabled) {
    ShowBottomUI(enabled);
    ShowTopUI(enabled);
    ShowNoticesUI(enabled);
  }

  public void ShowNoticesUI(bool enabled) {
    _noticesAnimator.SetBool("active", enabled);
  }

  /// <summary>
  /// With both groups, the default, the whole top bar is scrimmed or unscrimmed. Otherwise only one
  /// group is handled: the left one when leftGroup is true, else the right one, so passing false
  /// for both still handles the right group. Every path ends by setting the top bar buttons'
  /// interactability.
  /// </summary>
  public void ScrimTopBar(bool scrim, bool leftGroup = true, bool rightGroup = true, bool isInteractable = true) {
    if (leftGroup && rightGroup) {
      // Scrim both
      if (scrim) {
        // Adding checks only the active layer, while removal checks every scrim layer, so
        // unscrimming removes the object from whichever layer holds it.
        if (!SingletonGameObject<ScrimController>.Instance.IsGameObjectInActiveScrimLayer(_topHUDAnimator.gameObject)) {
          SingletonGameObject<ScrimController>.Instance.AddGameObjectToActiveScrimLayer(_topHUDAnimator.gameObject);
        }
      } else {
        if (SingletonGameObject<ScrimController>.Instance.IsGameObjectInAnyScrimLayer(_topHUDAnimator.gameObject)) {
          SingletonGameObject<ScrimController>.Instance.RemoveGameObjectFromScrim(_topHUDAnimator.gameObject);
        }
      }

      EnableTopBarButtons(isInteractable);
      return;
    }

    // ScrimIndividual
    if (leftGroup) {
      if (scrim) {
        if (!SingletonGameObject<ScrimController>.Instance.IsGameObjectInActiveScrimLayer(_topLeftHUDGroup)) {
          SingletonGameObject<ScrimController>.Instance.AddGameObjectToActiveScrimLayer(_topLeftHUDGroup);
        }
      } else {
        if (SingletonGameObject<ScrimController>.Instance.IsGameObjectInAnyScrimLayer(_topLeftHUDGroup)) {
          SingletonGameObject<ScrimController>.Instance.RemoveGameObjectFromScrim(_topLeftHUDGroup);
        }
      }
    } else {
      if (scrim) {
        if (!SingletonGameObject<ScrimController>.Instance.IsGameObjectInActiveScrimLayer(_topRightHUDGroup)) {
          SingletonGameObject<ScrimController>.Instance.AddGameObjectToActiveScrimLayer(_topRightHUDGroup);
        }
      } else {
        if (SingletonGameObject<ScrimController>.Instance.IsGameObjectInAnyScrimLayer(_topRightHUDGroup)) {
          SingletonGameObject<ScrimController>.Instance.RemoveGameObjectFromScrim(_topRightHUDGroup);
        }
      }
    }

    EnableTopBarButtons(isInteractable);
  }

}
