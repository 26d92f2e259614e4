/*
 * Shows the current league's countdown and leaderboard, and starts the next league level. Init
 * subscribes to league data and leaderboard events, starts a coroutine that rewrites the time-left
 * text every half second, and asks the event manager for fresh leaderboard data. Each leaderboard
 * event rebuilds the rows and jumps the scroll view to the local player's row. The popup closes
 * itself when the league data refreshes with no current league. OnDestroy removes both listeners
 * and stops the timer coroutine if it is still running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EvtaTix;
using EvtaTix.Enumerations;
using TMPro;

public class EndOfContentLeaguePopupController : PopupController
{
    // Time Left
    [Header("Event:")]
    [SerializeField] private TextMeshProUGUI _timeLeft = null;

    [Header("Leaderboard:")]
    [SerializeField] private Transform _leaderboardContent = null;
    [SerializeField] private ScrollRect _leaderboardScrollRect = null;

    /// <summary>
    /// Holds the running timer coroutine so OnDestroy can stop it. The coroutine sets this to null
    /// itself when it ends, so a finished routine is not stopped again.
    /// </summary>
    private IEnumerator _timerUpdateRoutine;

    private List<PlayerRankComponentController> _leaderboardComponents;
    /// <summary>
    /// One-based position of the local player in the last leaderboard built. It is a float so the
    /// division in OnLeagueLeaderboardUpdated is not integer division. If the player is missing
    /// from a new list, the previous value (initially 1) is reused.
    /// </summary>
    private float _playerRankIndex = 1;

    public void OnPlay()
    {
        var eventManager = SingletonGameObject<PlayerEventManager>.Instance;
        var levelIdToPlay = eventManager.GetNextLevelIdForLeague();
        
        var preLevelPopup = SingletonGameObject<UIManager>.Instance.OpenPopup<PreLevelPopupController>();
        preLevelPopup.Init(levelIdToPlay, true);

        // Closes this popup only after the pre-level popup has been opened and initialised.
        OnCancel();
    }

    public override void Init()
    {
        base.Init();

        // Register for events
        Events.Instance.AddListener<LeagueDataUpdatedEvent>(OnLeagueDataUpdated);
        Events.Instance.AddListener<LeagueLeaderboardUpdatedEvent>(OnLeagueLeaderboardUpdated);
        
        _leaderboardComponents = new List<PlayerRankComponentController>();

        // The enumerator is kept in a field rather than passed straight to StartCoroutine, so the
        // same instance can later be given to StopCoroutine.
        _timerUpdateRoutine = UpdateTimerText();
        StartCoroutine(_timerUpdateRoutine);

        // Fetch the latest leaderboard data
        SingletonGameObject<PlayerEventManager>.Instance.FetchLeagueLeaderboards(false);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        Events.Instance.RemoveListener<LeagueDataUpdatedEvent>(OnLeagueDataUpdated);
        Events.Instance.RemoveListener<LeagueLeaderboardUpdatedEvent>(OnLeagueLeaderboardUpdated);

        _leaderboardComponents = null;
        if (_timerUpdateRoutine != null)
        {
            StopCoroutine(_timerUpdateRoutine);
        }
    }

    private void OnLeagueDataUpdated(LeagueDataUpdatedEvent evt)
    {
        // League data that refreshes with no current league means there is nothing left to show,
        // so the popup closes.
        if(SingletonGameObject<PlayerEventManager>.Instance.CurrentLeague == null) {
            OnCancel();
        }
    }

    private IEnumerator UpdateTimerText()
    {
        while (true)
        {
            // No league
            if (SingletonGameObject<PlayerEventManager>.Instance.CurrentLeague == null)
            {
                // Clearing the field before ending tells OnDestroy there is nothing left to stop.
                _timerUpdateRoutine = null;
                yield break;
            }

            // Check for expiration
            if (SingletonGameObject<PlayerEventManager>.Instance.CurrentLeague.Expired)
            {
                _timeLeft.text = SingletonGameObject<LanguageManager>.Instance.GetLocalizedText("Ended");
                _timerUpdateRoutine = null;
                yield break;
            }
            
            // Time until the league's end timestamp is formatted and written every 0.5 seconds
            // until the league expires or disappears.
            System.TimeSpan millis = PlayerClockManager.TimeLeftUntilMillisFromEpoch(SingletonGameObject<PlayerEventManager>.Instance.CurrentLeague.EndTimeUtc);
            _timeLeft.text = PlayerClockManager.FormatTimeRemaining(millis);

            // Wait to update
            yield return new WaitForSeconds(0.5f);
        }
    }
    private void OnLeagueLeaderboardUpdated(LeagueLeaderboardUpdatedEvent evt)
    {
        var entries = SingletonGameObject<PlayerEventManager>.Instance.ShardLeagueLeaderboard;
        
        // Null -> No leaderboard yet
        if(entries == null) {
            return;
        }
        
        // Clear loading/existing entries from list
        ClearLeaderboardComponents();
        
        int i = 0;
        // Rows are created in list order, so after the increment i is the 1-based rank of the
        // entry.
        foreach (var entry in entries)
        {
            var comp = SingletonGameObject<UIManager>.Instance.AddComponent<PlayerRankComponentController>(_leaderboardContent.gameObject);
            comp.Init(entry);
            _leaderboardComponents.Add(comp);
            
            // Determine player rank index
            i++;
            if(entry.UserId == SingletonGameObject<GameManager>.Instance.AuthManager.UserId)
            {
                _playerRankIndex = i;
            }
        }
        
        // Center the player rank in the ScrollRect
        CenterPlayerRankInScrollList(1f - (_playerRankIndex / entries.Count), false);
    }
    
    private void CenterPlayerRankInScrollList(float normalizedIndex, bool tween)
    {
        if(tween)
        {
            // Tweens from the current position to the target over 1.5 seconds with an
            // ease-out-back curve, writing each step through updateScrollVertical.
            LeanTween.value(gameObject, updateScrollVertical, _leaderboardScrollRect.verticalNormalizedPosition, normalizedIndex, 1.5f).setEase(LeanTweenType.easeOutBack);
        } else
        {
            _leaderboardScrollRect.verticalNormalizedPosition = normalizedIndex;
        }
    }
    
    private void updateScrollVertical(float val)
    {
        _leaderboardScrollRect.verticalNormalizedPosition = val;
    }

    private void ClearLeaderboardComponents()
    {
        // Destroys each row's GameObject and empties the list, so the next build starts from zero
        // rows.
        foreach (var comp in _leaderboardComponents)
        {
            Destroy(comp.gameObject);
        }
        _leaderboardComponents.Clear();
    }
}
