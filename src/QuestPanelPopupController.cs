/*
 * Drives the quest panel popup. On Init it rebuilds the quest list from the region's in-progress
 * quests plus any just-completed quest, creating one item component per quest, and sets up the
 * star progress bar toward the next progression chest. The bar first shows progress as it stood
 * when the panel was last closed, and once the animator enters Idle it tweens up to the current
 * value, enabling the claim button when full. Claiming goes through PlayerPersistenceManager and
 * opens the bonus popup, and a ProgressionBonusPopupClosedEvent then rebuilds the bar for the next
 * chest. Completing a quest from the panel records its list index in session data, flies a cost
 * star to the HUD when there is a cost, and closes the panel, which then spawns the given quest
 * prefab.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class QuestPanelPopupController : PopupController {
    #region EDITOR
    [Header("Quest Panel:")]
    [SerializeField]
    private Transform _questListTransform = null;
    [SerializeField]
    private CanvasGroup _canvasGroup = null;

    [Header("Progress Bar:")]
    [SerializeField]
    private Image _progressFill = null;
    [SerializeField]
    private RectTransform _progressFillRect = null;
    [SerializeField]
    private TextMeshProUGUI _progressText = null;
    [SerializeField]
    private ParticleSystem _progressFX = null;
    [SerializeField]
    private RectTransform _progressFXRect = null;
    [SerializeField]
    private RectTransform _presentRect = null;
    [SerializeField]
    private Button _claimButton = null;
    [SerializeField]
    private CanvasGroup _claimCanvasGroup = null;
    /// <summary>
    /// Seconds a tween across the whole bar takes; TweenProgressToCurrent scales it by the fraction
    /// covered, so going from 0.4 to 0.7 at the default 2.0 takes 0.6 seconds.
    /// </summary>
    [SerializeField]
    private float _progressBarMaxDuration = 2.0f;
    
    [Header("Bonus:")]
    [SerializeField]
    private CanvasGroup _bonusTipCanvasGroup = null;
    [SerializeField]
    private TextMeshProUGUI _bonusTipText = null;
    [SerializeField]
    private GameObject _bonusLayoutRoot = null;
    [SerializeField]
    private Image[] _bonusTipImages = null;
    [SerializeField]
    private TextMeshProUGUI[] _bonusTipCountTexts = null;
    
    [Header("Star:")]
    [SerializeField]
    private GameObject _starPrefab = null;
    [SerializeField]
    private LeanTweenPath _starPath = null;
    [SerializeField]
    private Transform _starStartTransform = null;
    [SerializeField]
    private Transform _starEndTransform = null;

    /// <summary>
    /// The OnClaim test button opens the progression bundle at this index, picked in the inspector
    /// from 0 to 9; real claims do not use it.
    /// </summary>
    [Header("Debug:")]
    [Range(0, 9)]
    public int _bundleInx = 0;
    #endregion EDITOR
    private GameObject _questPrefab = null; // provided only when a quest was just completed
    /// <summary>
    /// Items for newly unlocked quests, created collapsed in Init; while any are held,
    /// RestoreInteractivity re-enables the panel only when forced, and each QuestItemExitListEvent
    /// replays their list entry.
    /// </summary>
    private List<QuestPanelItemComponent> _newQuests = new List<QuestPanelItemComponent>();
    /// <summary>
    /// These counts are differences of level ids: stars earned is the highest completed level minus
    /// the level saved at the last close, stars needed is the gap from the preceding chest to the
    /// lowest unclaimed chest, and rolled-back progress is current progress minus stars earned.
    /// </summary>
    private int _starsEarnedSinceLastPanelOpen = 0;
    private int _starsNeededBetweenChests = 0;
    private int _currentChestProgress = 0;
    private int _rolledBackProgress = 0;
    private RegionData _regionData = null;
    private List<string> _inProgressQuests = null;
    private int _lowestUnclaimedChest = 0;
    private int _highestCompletedLevel = 0;
    /// <summary>
    /// Snapshot of progress and need at claim time, used by the reset path of UpdateProgression as
    /// the tween's starting point.
    /// </summary>
    private int _lastProgress = 0;
    private int _lastNeeded = 0;
    /// <summary>
    /// Set when the lowest unclaimed chest and its preceding chest coincide, leaving no gap to
    /// fill; the bar then shows empty with no text.
    /// </summary>
    private bool _endOfContent = false;
    private string _bundleId = string.Empty;

    #region INIT
    /// <summary>
    /// Must run before QuestCompleteInit, which looks up quests in _inProgressQuests.
    /// </summary>
    public override void Init() {
        _regionData = GameManager.Instance.RegionDataManager.CurrentRegion;
        _inProgressQuests = QuestManager.Instance.GetInProgressQuests(_regionData);

        // track the just completed quest
        List<string> updatedQuests = _inProgressQuests;
        List<string> newQuests = PlayerPersistenceManager.Instance.PlayerSessionData.NewlyUnlockedQuests;
        string completedQuestId = PlayerPersistenceManager.Instance.PlayerSessionData.JustCompletedQuestId;
        // The saved index is clamped to the list size so Insert stays in range: with 3 quests, a
        // saved 5 becomes 3 and appends, while the cleared value -1 goes to the else branch and
        // inserts at the front.
        int completedQuestIdx = Mathf.Min(PlayerPersistenceManager.Instance.PlayerSessionData.JustCompletedQuestIdx, updatedQuests.Count);
        if (!string.IsNullOrEmpty(completedQuestId)) {
            if (completedQuestIdx >= 0) {
                updatedQuests.Insert(completedQuestIdx, completedQuestId);
            } else {
                updatedQuests.Insert(0, completedQuestId);
            }
        }

        // Without reset this sets the bar to its rolled-back or current value at once; any tween
        // waits for the Idle animator state.
        UpdateProgression();

        int idx = -1;
        // Each id yields at most one item, in list order: newly unlocked quests start collapsed
        // and are tracked, the just-completed quest is shown expanded only if standalone or the
        // last of its MultiParts, and all others are shown expanded.
        foreach(string questId in updatedQuests) {
            idx = newQuests.IndexOf(questId);
            if (idx >= 0) {
                QuestPanelItemComponent newQuestComponent =
                    UIManager.Instance.AddComponent<QuestPanelItemComponent>(_questListTransform.gameObject);

                newQuestComponent.Init(questId, this, completedQuestId, QuestPanelItemComponent.StartState.Collapsed);

                _newQuests.Add(newQuestComponent);
            } else if (!string.IsNullOrEmpty(completedQuestId) && questId == completedQuestId) {
                // if the quest was just completed, we only want to show it if its either unique or the last part of a multi part
                QuestData data = _regionData.Quests[completedQuestId];
                // With MultiParts of three ids, an item is added only when completedQuestId sits
                // at index 2; earlier parts add nothing.
                if (data.MultiParts != null && data.MultiParts.Count > 0) {
                    int completedQuestIdIdx = data.MultiParts.IndexOf(completedQuestId);
                    if (completedQuestIdIdx == data.MultiParts.Count - 1) {
                        UIManager.Instance.AddComponent<QuestPanelItemComponent>(_questListTransform.gameObject).Init(questId, this, completedQuestId, QuestPanelItemComponent.StartState.Expanded);
                    }
                } else {
                    UIManager.Instance.AddComponent<QuestPanelItemComponent>(_questListTransform.gameObject).Init(questId, this, completedQuestId, QuestPanelItemComponent.StartState.Expanded);
                }
            } else {
                // otherwise show it
                UIManager.Instance.AddComponent<QuestPanelItemComponent>(_questListTransform.gameObject).Init(questId, this, completedQuestId, QuestPanelItemComponent.StartState.Expanded);
            }
        }

        // Paired with the RemoveListener calls in OnCancel.
        Events.Instance.AddListener<QuestItemRestoreInteractivity>(RestoreInteractivity);
        Events.Instance.AddListener<QuestItemExitListEvent>(UpdateQuestComponents);
        Events.Instance.AddListener<ProgressionBonusPopupClosedEvent>(RefreshProgression);

        // Session values are cleared after use so a later opening does not replay this completion
        // or these unlocks; the local newQuests still holds the list read above, so the check at
        // the end sees those values.
        PlayerPersistenceManager.Instance.PlayerSessionData.JustCompletedQuestId = string.Empty;
        PlayerPersistenceManager.Instance.PlayerSessionData.JustCompletedQuestIdx = -1;
        PlayerPersistenceManager.Instance.PlayerSessionData.NewlyUnlockedQuests = new List<string>();

        // initialize alpha states
        _bonusTipCanvasGroup.alpha = 0.0f;

        // Characters stay hidden while the panel is open; OnCancel shows them again unless it
        // spawns a quest prefab instead.
        CharacterManager.Instance.ShowCharacters(false);

        base.Init();

        // With anything new or just completed, the panel starts non-interactive until a
        // QuestItemRestoreInteractivity event re-enables it.
        if (newQuests.Count > 0 || !string.IsNullOrEmpty(completedQuestId)) {
            _canvasGroup.interactable = false;
        }
    }

    /// <summary>
    /// Recomputes chest progress from persistence and fills the bonus tip; with reset false it sets
    /// the bar directly, with reset true it tweens from the claim-time snapshot after 0.5 seconds.
    /// </summary>
    private void UpdateProgression(bool reset = false) {
        // progression
        _highestCompletedLevel = PlayerPersistenceManager.Instance.HighestCompletedLevelId;
        _lowestUnclaimedChest = PlayerPersistenceManager.Instance.PlayerSessionData.LowestUnclaimedChest;
        int precedingChestId = PlayerPersistenceManager.Instance.GetPrecedingProgressionChest(_lowestUnclaimedChest);
        // Preceding chest 10 and lowest unclaimed chest 20 give a need of 10; a difference of 0
        // marks end of content.
        _starsNeededBetweenChests = _lowestUnclaimedChest - precedingChestId;
        if (_starsNeededBetweenChests == 0) {
            _endOfContent = true;
        }

        // OnProgressionBundleClaimed reuses this id to find the items to award.
        _bundleId = GameStoreUtils.GetProgressionBundleString(_lowestUnclaimedChest);

        // set the progression tip texts
        if (_lowestUnclaimedChest > 0) {
            _bonusTipText.text = LanguageManager.Instance.GetLocalizedText("Msg_Stars_For_Rewards");

            // set from bundle
            StoreItem bundleInfo = EconomyManager.Instance.GetBundleInfo(_bundleId);
            int i = 0;
            // Items fill the tip slots by position, so _bonusTipImages and _bonusTipCountTexts
            // need at least as many entries as the bundle has items.
            foreach (KeyValuePair<string, int> bundleItem in bundleInfo.BundledItems) {
                _bonusTipImages[i].sprite = ContentManager.Instance.GetSprite(bundleItem.Key);
                _bonusTipCountTexts[i].text = "x" + bundleItem.Value.ToString();
                _bonusTipImages[i].gameObject.SetActive(true);
                i++;
            }

            _bonusLayoutRoot.SetActive(true);
        } else {
            // show remaining rewards message
            _bonusTipText.text = LanguageManager.Instance.GetLocalizedText("Msg_More_Rewards");
            _bonusLayoutRoot.SetActive(false);
            for (int i = 0; i < _bonusTipImages.Length; i++) {
                _bonusTipImages[i].gameObject.SetActive(false);
            }
        }

        // handle rolling back progress bar to last event seen
        _starsEarnedSinceLastPanelOpen = 0;
        // A stored level of 0 leaves stars earned at 0, so the bar shows current progress with no
        // animation.
        if(PlayerPersistenceManager.Instance.PlayerSessionData.LevelWhenQuestPanelWasLastOpened != 0) {
            _starsEarnedSinceLastPanelOpen = _highestCompletedLevel - PlayerPersistenceManager.Instance.PlayerSessionData.LevelWhenQuestPanelWasLastOpened;
        }

        // Example: with preceding chest 10, highest completed level 17 and level 14 saved at the
        // last close, current progress is 7, stars earned 3 and rolled-back progress 4.
        _currentChestProgress = _highestCompletedLevel - precedingChestId;
        _currentChestProgress = Mathf.Abs(_currentChestProgress);
        _rolledBackProgress = _currentChestProgress - _starsEarnedSinceLastPanelOpen;
        // Claim starts disabled and is enabled only when progress reaches the need, either here or
        // at the end of a tween.
        _claimCanvasGroup.interactable = false;
        if (!reset) {
            if (_endOfContent) {
                _progressFill.fillAmount = 0.0f;
                _progressText.text = string.Empty;
            } else if (_starsEarnedSinceLastPanelOpen > 0 && _rolledBackProgress < _starsNeededBetweenChests) {
                _progressFill.fillAmount = (float)_rolledBackProgress / (float)_starsNeededBetweenChests;
                _progressText.text = _rolledBackProgress + "/" + _starsNeededBetweenChests;
            } else {
                _progressFill.fillAmount = (float)_currentChestProgress / (float)_starsNeededBetweenChests;
                _progressText.text = _currentChestProgress + "/" + _starsNeededBetweenChests;
                if (_currentChestProgress >= _starsNeededBetweenChests) {
                    _claimCanvasGroup.interactable = true;
                }
            }
        } else {
            // move the fill amounts back to where they were for a transition
            _rolledBackProgress = _lastProgress;
            // At end of content the old need is restored and progress set to 0, so the bar drains
            // to empty and the tween ratios never use a need of 0.
            if (_endOfContent) {
                _starsNeededBetweenChests = _lastNeeded;
                _currentChestProgress = 0;
            }
            TweenProgressToCurrent(0.5f);
        }
    }

    /// <summary>
    /// Handles ProgressionBonusPopupClosedEvent after a claim by rebuilding the bar for the next
    /// chest.
    /// </summary>
    private void RefreshProgression(ProgressionBonusPopupClosedEvent ev) {
        UpdateProgression(true);
    }
    #endregion INIT

    public GameObject GetQuestListObject() {
        return _questListTransform.gameObject;
    }

    #region PROGRESSION -----------------------------------------------------------

    /// <summary>
    /// Tweens fill from the rolled-back ratio to the current ratio; the delay holds the start back
    /// by that many seconds.
    /// </summary>
    private void TweenProgressToCurrent(float delay = 0.0f) {
        float rolledBackVal = (float)_rolledBackProgress / (float)_starsNeededBetweenChests;
        float currVal = (float)_currentChestProgress / (float)_starsNeededBetweenChests;
        float duration = Mathf.Abs(currVal - rolledBackVal) * _progressBarMaxDuration;
        LeanTween.value(_progressFill.gameObject, TweenProgressUpdate, rolledBackVal, currVal, duration).setOnComplete(TweenProgressComplete).setDelay(delay);
    }


    private void TweenProgressUpdate(float val) {
        _progressFill.fillAmount = val;
        // Text follows the tweened fill and truncates, so val 0.55 with a need of 10 reads 5/10;
        // it is only reassigned when it changes.
        string newText = ((int)(val * _starsNeededBetweenChests)).ToString() + "/" + _starsNeededBetweenChests.ToString();
        if (_progressText.text != newText) {
            _progressText.text = newText;
        }
    }

    /// <summary>
    /// Snaps bar and text to the exact final values; at end of content the bar is emptied and
    /// claiming disabled.
    /// </summary>
    private void TweenProgressComplete() {
        if (!_endOfContent) {
            _progressFill.fillAmount = (float)_currentChestProgress / (float)_starsNeededBetweenChests;
            _progressText.text = _currentChestProgress + "/" + _starsNeededBetweenChests;
        } else {
            _progressFill.fillAmount = 0;
            _progressText.text = string.Empty;
            _claimCanvasGroup.interactable = false;
        }

        // fire off some particles at the end of the progression bar
        if (_currentChestProgress > 0) {
            // Particles sit at the fill's right edge: a 400-wide bar at fill 0.7 puts them 280
            // from the left.
            float fillWidth = _progressFillRect.sizeDelta.x * _progressFill.fillAmount;
            _progressFXRect.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, fillWidth, 0.0f);
            _progressFX.Play(true);
        }
        // if the progression bar is full, pop open the chest
        if (_progressFill.fillAmount >= 1.0f) {
            LeanTween.scale(
                _presentRect,
                new Vector3(1.3f, 1.3f, 1.3f),
                1.0f).setEase(LeanTweenType.easeInQuart);
                _claimCanvasGroup.interactable = true;
        }
    }
    #endregion PROGRESSION

    #region QUEST COMPONENT INTERACTIVITY -----------------------------------------------------------
    private void RestoreInteractivity(QuestItemRestoreInteractivity ev) {
        if (_newQuests.Count == 0 || ev.Force) {
            _canvasGroup.interactable = true;
        }
    }

    /// <summary>
    /// Replays the entry of each new item from last to first, 0.3 seconds apart: with three items,
    /// index 2 starts at 0, index 1 at 0.3 and index 0 at 0.6; the exiting quest is then dropped
    /// from the in-progress list, so later index lookups skip it.
    /// </summary>
    private void UpdateQuestComponents(QuestItemExitListEvent ev) {
        float offset = 0.0f;
        for (int i = _newQuests.Count - 1; i >= 0; --i) {
            _newQuests[i].EnterList(offset, i);
            offset += 0.3f;
        }
        _inProgressQuests.Remove(ev.QuestId);
    }
    #endregion QUEST COMPONENT INTERACTIVITY

    #region POPUP CONTROLLER -----------------------------------------------------------

    /// <summary>
    /// Always passes Enter to the base, whatever state was requested, then scrims the HUD top bar.
    /// </summary>
    protected override void TransitionIn(PopupAnimationState state = PopupAnimationState.Enter) {
        base.TransitionIn(PopupAnimationState.Enter);
        UIManager.Instance.MapHUD.ScrimTopBar(true, false, true, false);
    }

    /// <summary>
    /// Called after Init when a quest is completed from this panel. It saves the quest's list index
    /// for the next Init to reinsert it (-1 when absent) and keeps the prefab to spawn after close.
    /// A positive cost flies a star showing the cost toward starTargetTrans before closing, and a
    /// cost of 0 or less closes at once.
    /// </summary>
    public void QuestCompleteInit(string questId, Transform starTargetTrans, Tween.TweenController buttonTweenController, GameObject questPrefab, int cost) {
        _canvasGroup.interactable = false;
        _questPrefab = questPrefab;

        PlayerPersistenceManager.Instance.PlayerSessionData.JustCompletedQuestIdx = _inProgressQuests.IndexOf(questId);

        if (cost > 0) {
            // the star targets only know the transform, but need to be in the same canvas
            _starEndTransform.position = starTargetTrans.position;

            // The star is created under this popup's parent, not under the panel, and is added to
            // the active scrim layer.
            GameObject star = UnityEngine.Object.Instantiate(_starPrefab, _starStartTransform.position, Quaternion.identity, transform.parent);
            ScrimController.Instance.AddGameObjectToActiveScrimLayer(star, false);

            Tween.TweenController tween = star.GetComponent<Tween.TweenController>();
            tween.OverrideMoveTarget(_starPath);
            tween.OverrideScaleTarget(_starEndTransform);
            tween.SetTextComponent("-" + cost);
            // Of the two callbacks, the first takes the cost off the HUD star count and plays the
            // button's tween, and the second closes the panel.
            tween.Play(0, true, null,
                () => {
                    UIManager.Instance.MapHUD.AddStarsToHUD(-cost);
                    buttonTweenController.Play();
                },
                () => {
                    OnCancel();
                }, 0.0f);
        }
        else {
            OnCancel();
        }
    }

    /// <summary>
    /// Refused offline, when no chest is unclaimed, or when the highest completed level is below
    /// the chest id; otherwise the panel stays locked until one of the two callbacks runs.
    /// </summary>
    public void ProgressionBundleClaimButton() {
        if (GameManager.Instance.IsOffline) {
            GameManager.Instance.OpenOnlineRequiredPopup();
            return;
        }

        if (_lowestUnclaimedChest == 0 ||
            _highestCompletedLevel < _lowestUnclaimedChest) {
            return;
        }

        _canvasGroup.interactable = false;
        PlayerPersistenceManager.Instance.RequestClaimProgressionChest(
            OnProgressionBundleClaimed,
            OnProgressionBundleClaimFailed);
    }

    /// <summary>
    /// Opens the bonus popup with the bundle's items and snapshots progress and need before chest
    /// data is refreshed, so RefreshProgression can animate from them.
    /// </summary>
    public void OnProgressionBundleClaimed() {
        StoreItem storeItem = EconomyManager.Instance.GetBundleInfo(_bundleId);

        // open progression bonus popup
        ProgressionBonusPopup bonusPopup = UIManager.Instance.OpenPopup<ProgressionBonusPopup>(null, false, true);
        bonusPopup.Init(storeItem.BundledItems);
        _lastProgress = _currentChestProgress;
        _lastNeeded = _starsNeededBetweenChests;

        // sync claimed values
        PlayerPersistenceManager.Instance.RefreshAvailableProgressionChests();
        UIManager.Instance.MapHUD.UpdateHUD();

        _canvasGroup.interactable = true;
    }

    public void OnProgressionBundleClaimFailed() {
        _canvasGroup.interactable = true;
    }

    /// <summary>
    /// Undoes Init's setup. The claim group follows the panel group again, tweens and the tooltip
    /// fade stop, and the current highest level becomes the next opening's rollback baseline.
    /// Listeners are then removed. After the close, the top bar scrim is lifted and either the
    /// quest prefab is spawned or characters are shown.
    /// </summary>
    public override void OnCancel() {
        _claimCanvasGroup.ignoreParentGroups = false;
        _canvasGroup.interactable = false;
        StopAllCoroutines();
        Events.Instance.Raise(new Tween.KillTweensEvent());
        LeanTween.cancel(_bonusTipCanvasGroup.gameObject);
        PlayerPersistenceManager.Instance.PlayerSessionData.LevelWhenQuestPanelWasLastOpened = PlayerPersistenceManager.Instance.HighestCompletedLevelId;
        Events.Instance.RemoveListener<QuestItemRestoreInteractivity>(RestoreInteractivity);
        Events.Instance.RemoveListener<QuestItemExitListEvent>(UpdateQuestComponents);
        Events.Instance.RemoveListener<ProgressionBonusPopupClosedEvent>(RefreshProgression);

        ClosePopup(() => {
            UIManager.Instance.MapHUD.ScrimTopBar(false, false, true, true);
            if (_questPrefab != null) {
                Instantiate(_questPrefab);
            }
            else {
                CharacterManager.Instance.ShowCharacters(true);
            }
        });
    }
    #endregion POPUP CONTROLLER

    #region IAP TEST -----------------------------------------------------------
    /// <summary>
    /// Test path: opens the bonus popup for the bundle at _bundleInx without claiming anything, or
    /// logs a warning when no such bundle exists.
    /// </summary>
    public void OnClaim() {
        string newBundleString = GameStoreUtils.GetProgressionBundleString(_bundleInx);
        if (EconomyManager.Instance.BundleExists(newBundleString)) {
            StoreItem bundle = EconomyManager.Instance.GetBundleInfo(newBundleString);
            ProgressionBonusPopup bonusPopup = UIManager.Instance.OpenPopup<ProgressionBonusPopup>();
            bonusPopup.Init(bundle.BundledItems);
        } else {
            Debug.LogWarning(String.Format("Bundle {0} does not exist", newBundleString));
        }
    }
    #endregion

    #region BONUS TOOL TIP----------------------------------------------------
    /// <summary>
    /// Fades the tip in over 0.3 seconds and schedules the fade-out after the reward tooltip
    /// duration; taps while it is visible or fading in are ignored because alpha is above 0.
    /// </summary>
    public void OnBonusToolTip() {
        if (_bonusTipCanvasGroup.alpha <= 0) {
            LeanTween.alphaCanvas(_bonusTipCanvasGroup, 1.0f, 0.3f);
            LeanTween.alphaCanvas(_bonusTipCanvasGroup, 0.0f, 0.3f).setDelay(EvtaTix.Constants.Constants.RewardToolTipDuration);
        }
    }
    #endregion BONUS TOOL TIP

    #region ANIMATIONS ------------------------------------------------------------------

    public override void StateBehaviorOnEnter(string stringValue, AnimatorStateInfo stateInfo) {
        switch(stringValue) {
            case "Idle":
                // The claim group ignores parent groups so the claim button can stay usable while
                // the panel group is non-interactive.
                _claimCanvasGroup.ignoreParentGroups = true;
                // Same condition as the rolled-back branch of UpdateProgression, so the tween runs
                // only when the bar was drawn rolled back.
                if (_starsEarnedSinceLastPanelOpen > 0 && _rolledBackProgress < _starsNeededBetweenChests) {
                    TweenProgressToCurrent();
                }
                Events.Instance.Raise(new StartQuestItemTransitionsEvent(this));
                break;
        }
    }
    #endregion ANIMATIONS
}

/// <summary>
/// This panel listens for it and refreshes its bar when it is received.
/// </summary>
public class ProgressionBonusPopupClosedEvent : GameEvent {
    // empty
}
