/*
 * Holds the client state of the current league: its config, a shuffled level order and the
 * leaderboards. GetLeagueConfig fetches the config through PlayerTransactionManager.
 * ParseLeagueConfigReturn stores it, reshuffles levels when the league Id changes, starts a
 * coroutine that polls for expiry, raises LeagueDataUpdatedEvent and may queue an intro or ending
 * sequence. Restart, going offline or a change of identity clears this state, and an identity
 * change then fetches again. A level win reports to the server and applies the reward locally. The
 * fetched shard leaderboard gives the player's rank, which picks the reward bundle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using MatchGame.Commands;
using Newtonsoft.Json;
using EvtaTix;
using EvtaTix.Match.Core;
using EvtaTix.Match.Modifier;
using EvtaTix.Transactions;
using EvtaTix.Utilities;
using UnityEngine;

public class PlayerEventManager : SingletonGameObject<PlayerEventManager>
{
    public LeagueConfig CurrentLeague { get; private set; }

    public List<int> ShuffledLevelIds { get; private set; }

    public List<LeaderboardEntry> GlobalLeagueLeaderboard { get; private set; }

    public List<LeaderboardEntry> ShardLeagueLeaderboard { get; private set; }

    private void Awake()
    {
        Events.Instance.AddListener<ApplicationRestartEvent>(new Events.EventDelegate<ApplicationRestartEvent>(this.OnAppRestart), false);
        Events.Instance.AddListener<NetworkStatusChangedEvent>(new Events.EventDelegate<NetworkStatusChangedEvent>(this.OnNetworkStatusChanged), false);
        Events.Instance.AddListener<AuthEvent>(new Events.EventDelegate<AuthEvent>(this.OnPlayerIdentityChanged), false);
    }

    private void OnAppRestart(ApplicationRestartEvent e)
    {
        // On restart, a sequence in progress is dropped. Its flag is reset and the objects that
        // SpawnEventSequence created as children of this transform are destroyed.
        this.ClearCurrentLeague();
        if (this._leagueSequenceRunning)
        {
            this._leagueSequenceRunning = false;
            foreach (Transform child in base.transform)
            {
                UnityEngine.Object.Destroy(child.gameObject);
            }
        }
    }

    private void OnNetworkStatusChanged(NetworkStatusChangedEvent evt)
    {
        if (evt.IsOffline)
        {
            this.ClearCurrentLeague();
        }
    }

    private void OnPlayerIdentityChanged(AuthEvent evt)
    {
        // Only IdentityChanged is handled. On the board scene the player sees the league-ended
        // popup, and confirming it quits the board. The config is then requested again with no
        // completion action.
        if (evt.EventType != AuthEvent.Type.IdentityChanged)
        {
            return;
        }
        this.ClearCurrentLeague();
        if (SingletonGameObject<GameSceneManager>.Instance.CurrentSceneType == SceneType.BoardScene)
        {
            this.OpenLeagueEndedPopup(delegate (bool confirm)
            {
                SingletonGameObject<EvtaTix.Match.Core.BoardManager>.Instance.QuitBoard();
            });
        }
        this.GetLeagueConfig(null);
    }

    private void ClearCurrentLeague()
    {
        // The update event is raised only when a league was set, so clearing twice raises it once.
        if (this.CurrentLeague != null)
        {
            this.CurrentLeague = null;
            Events.Instance.Raise<LeagueDataUpdatedEvent>(new LeagueDataUpdatedEvent());
        }
        if (this._leagueExpirationCoroutine != null)
        {
            base.StopCoroutine(this._leagueExpirationCoroutine);
            this._leagueExpirationCoroutine = null;
        }
        this.ShardLeagueLeaderboard = null;
        this.GlobalLeagueLeaderboard = null;
        this.ShuffledLevelIds = null;
    }

    public void GetLeagueConfig(Action onComplete)
    {
        // If events are disabled or the game is offline, onComplete runs at once and no request is
        // sent. If the request fails, the current config is kept and onComplete still runs.
        if (SingletonGameObject<GameManager>.Exists && SingletonGameObject<GameManager>.Instance.FeatureGates.IsFeatureDisabled(FeatureGates.FeatureType.EVENTS))
        {
            onComplete.SafeInvoke();
        }
        else if (SingletonGameObject<GameManager>.Instance.IsOffline)
        {
            onComplete.SafeInvoke();
        }
        else
        {
            PlayerTransactionManager.GetLeagueConfig(delegate (TransactionResult result)
            {
                if (!result.Success)
                {
                    DebugLog.LogError("Failed to get league config: " + result.DataString);
                    onComplete.SafeInvoke();
                }
                else
                {
                    this.ParseLeagueConfigReturn(result.DataString);
                    onComplete.SafeInvoke();
                }
            });
        }
    }

    public void ParseLeagueConfigReturn(string json)
    {
        if (SingletonGameObject<GameManager>.Exists && SingletonGameObject<GameManager>.Instance.FeatureGates.IsFeatureDisabled(FeatureGates.FeatureType.EVENTS))
        {
            return;
        }
        // The expected shape is a leagueConfig object plus maxEventLevels. A null maxEventLevels
        // is replaced with an empty dictionary.
        var leagueReturnFormat = new
        {
            leagueConfig = default(LeagueConfig),
            maxEventLevels = new SortedDictionary<string, int>()
        };
        var leagueConfig = JsonConvert.DeserializeAnonymousType(json, leagueReturnFormat);
        LeagueConfig previousLeague = this.CurrentLeague;
        this.CurrentLeague = leagueConfig.leagueConfig;
        SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerData.MaxEventLevels = (leagueConfig.maxEventLevels ?? new SortedDictionary<string, int>());
        // A null config means there is no active league. Expiry polling stops and listeners are
        // told.
        if (this.CurrentLeague == null)
        {
            if (this._leagueExpirationCoroutine != null)
            {
                base.StopCoroutine(this._leagueExpirationCoroutine);
                this._leagueExpirationCoroutine = null;
            }
            Events.Instance.Raise<LeagueDataUpdatedEvent>(new LeagueDataUpdatedEvent());
        }
        else
        {
            // The order is reshuffled only when none exists yet, there was no previous league, or
            // the Id changed. Refreshing the same league keeps the player's order.
            if (this.ShuffledLevelIds == null || previousLeague == null || previousLeague.Id != this.CurrentLeague.Id)
            {
                this.ShuffledLevelIds = this.CurrentLeague.ShuffleLevels();
            }
            // Polling starts once and only for a league that has not expired. A config that
            // arrives already expired starts no polling and reaches the ending sequence only
            // through JustCompleted.
            if (this._leagueExpirationCoroutine == null && !this.CurrentLeague.Expired)
            {
                this._leagueExpirationCoroutine = this.CheckForLeagueExpiration();
                base.StartCoroutine(this._leagueExpirationCoroutine);
            }
            Events.Instance.Raise<LeagueDataUpdatedEvent>(new LeagueDataUpdatedEvent());
            // JustRegistered takes priority, so when both flags are set only the intro sequence is
            // queued.
            if (this.CurrentLeague.JustRegistered)
            {
                this.InitLeagueIntroSequence();
                AnalyticsManager.RecordLeagueEvent("enter_league", this.CurrentLeague.Id, -1, null, -1);
            }
            else if (this.CurrentLeague.JustCompleted)
            {
                this.InitLeagueEndingSequence();
            }
        }
    }

    /// <summary>
    /// Checks Expired every 0.5 s. It rereads CurrentLeague on each pass, so a newer config for the
    /// same manager is watched without restarting the coroutine.
    /// </summary>
    private IEnumerator CheckForLeagueExpiration()
    {
        while (!this.CurrentLeague.Expired)
        {
            yield return new WaitForSeconds(0.5f);
        }
        if (SingletonGameObject<GameSceneManager>.Instance.CurrentSceneType == SceneType.BoardScene)
        {
            this.OpenLeagueEndedPopup(delegate (bool confirm)
            {
                SingletonGameObject<EvtaTix.Match.Core.BoardManager>.Instance.QuitBoard();
            });
        }
        // The field is cleared before the event and the ending sequence, so a later config can
        // start fresh polling.
        this._leagueExpirationCoroutine = null;
        Events.Instance.Raise<LeagueDataUpdatedEvent>(new LeagueDataUpdatedEvent());
        this.InitLeagueEndingSequence();
        yield break;
    }

    private void InitLeagueIntroSequence()
    {
        if (this._leagueSequenceRunning)
        {
            return;
        }
        this._leagueSequenceRunning = true;
        bool addToFront = SingletonGameObject<GameSceneManager>.Instance.CurrentSceneType == SceneType.MapScene;
        EventSequenceCommand command = new EventSequenceCommand(this._leagueIntroSequencePrefab);
        // The second argument is true only when startup has completed and the map scene is
        // showing.
        SingletonGameObject<GameManager>.Instance.Commands.AddCommand(command, SingletonGameObject<GameManager>.Instance.IsStartUpCompleted && addToFront, true);
    }

    private void InitLeagueEndingSequence()
    {
        if (this._leagueSequenceRunning)
        {
            return;
        }
        this._leagueSequenceRunning = true;
        // Only the shard leaderboard is fetched first, because the player's rank feeds the
        // analytics call. If the fetch fails, the flag is cleared so a later trigger can try
        // again.
        this.FetchLeagueLeaderboards(false, delegate (bool Success)
        {
            if (!Success)
            {
                this._leagueSequenceRunning = false;
            }
            else
            {
                bool addToFront = SingletonGameObject<GameSceneManager>.Instance.CurrentSceneType == SceneType.MapScene;
                EventSequenceCommand command = new EventSequenceCommand(this._leagueEndingSequencePrefab);
                SingletonGameObject<GameManager>.Instance.Commands.AddCommand(command, SingletonGameObject<GameManager>.Instance.IsStartUpCompleted && addToFront, true);
                // The MaxEventLevels indexer needs an entry for this league Id, and the dictionary
                // throws KeyNotFoundException without one.
                AnalyticsManager.RecordLeagueEvent("complete_league", this.CurrentLeague.Id, SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerData.MaxEventLevels[this.CurrentLeague.Id], null, this.PlayerRankInShard());
            }
        });
    }

    public void SpawnEventSequence(GameObject prefab)
    {
        // Sequences are spawned under this transform, which lets OnAppRestart find and destroy
        // them.
        UnityEngine.Object.Instantiate<GameObject>(prefab, base.transform);
    }

    public void EventSequenceEnded()
    {
        // Clears the flag that limits intro and ending sequences to one at a time.
        this._leagueSequenceRunning = false;
    }

    public int GetNextLevelIdForLeague()
    {
        PlayerData playerData = SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerData;
        // Levels cycle through the shuffled list by completed count. With 7 completed and 5 IDs,
        // the index is 7 % 5 = 2, the third ID. This needs a non-empty ShuffledLevelIds, because
        // an empty list divides by zero.
        int index = playerData.MaxEventLevels[this.CurrentLeague.Id] % this.ShuffledLevelIds.Count;
        return this.ShuffledLevelIds[index];
    }

    public void OnLeagueLevelWin(int levelId, string rewardBundleId, int bonusCurrencyReward)
    {
        // Nothing is sent and no reward is applied when events are disabled, the game is offline,
        // there is no league or it has expired.
        if (SingletonGameObject<GameManager>.Exists && SingletonGameObject<GameManager>.Instance.FeatureGates.IsFeatureDisabled(FeatureGates.FeatureType.EVENTS))
        {
            return;
        }
        if (SingletonGameObject<GameManager>.Instance.IsOffline)
        {
            return;
        }
        if (this.CurrentLeague == null)
        {
            return;
        }
        if (this.CurrentLeague.Expired)
        {
            return;
        }
        PlayerData playerData = SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerData;
        // The server takes the extreme flag as 1 or 0.
        int isExtremeLevel = SingletonObject<LevelManager>.Instance.IsExtremeLevel(levelId) ? 1 : 0;
        PlayerTransactionManager.LeagueLevelComplete(levelId, isExtremeLevel, rewardBundleId, bonusCurrencyReward, delegate (TransactionResult result)
        {
            if (!result.Success)
            {
                DebugLog.LogError("Failed to record league level score: " + result.DataString);
            }
            else
            {
                var leagueLevelReturnFormat = new
                {
                    maxEventLevels = new SortedDictionary<string, int>()
                };
                var leagueLevelReturn = JsonConvert.DeserializeAnonymousType(result.DataString, leagueLevelReturnFormat);
                playerData.MaxEventLevels = leagueLevelReturn.maxEventLevels;
                PlayerData.ParseInventoryReturn(result.DataString);
                // When the count reaches a multiple of the list length, a full pass is done and
                // the order is reshuffled. With 5 IDs, the 10th win gives 10 % 5 = 0.
                int levelsIntoPass = playerData.MaxEventLevels[this.CurrentLeague.Id] % this.ShuffledLevelIds.Count;
                if (levelsIntoPass == 0)
                {
                    this.ShuffledLevelIds = this.CurrentLeague.ShuffleLevels();
                }
                AnalyticsManager.RecordPurchaseBundle(rewardBundleId, bonusCurrencyReward);
            }
        });
        // This part does not depend on the transaction result. The reward is applied locally and
        // the inventory event is raised whether or not the request succeeds.
        StoreItem bundleInfo = SingletonObject<EconomyManager>.Instance.GetBundleInfo(rewardBundleId);
        SingletonGameObject<PlayerPersistenceManager>.Instance.ApplyReward(bundleInfo, bonusCurrencyReward);
        Events.Instance.Raise<PlayerInventoryUpdatedEvent>(new PlayerInventoryUpdatedEvent());
    }

    public void FetchLeagueLeaderboards(bool includeGlobal, Action<bool> onComplete = null)
    {
        if (this.CurrentLeague == null)
        {
            // Without a league, onComplete gets false and no request is made.
            onComplete.SafeInvoke<bool>(false);
        }
        else
        {
            PlayerTransactionManager.GetLeaderboards(includeGlobal, delegate (TransactionResult result)
            {
                if (!result.Success)
                {
                    DebugLog.LogError("Failed to fetch league leaderboard: " + result.DataString);
                    onComplete.SafeInvoke<bool>(false);
                }
                else
                {
                    var leaderboardsFormat = new
                    {
                        global_leaderboard = new List<LeaderboardEntry>(),
                        shard_leaderboard = new List<LeaderboardEntry>()
                    };
                    var leaderboards = JsonConvert.DeserializeAnonymousType(result.DataString, leaderboardsFormat);
                    this.GlobalLeagueLeaderboard = leaderboards.global_leaderboard;
                    this.ShardLeagueLeaderboard = leaderboards.shard_leaderboard;
                    // Both lists are replaced from the response before listeners hear about it.
                    Events.Instance.Raise<LeagueLeaderboardUpdatedEvent>(new LeagueLeaderboardUpdatedEvent());
                    onComplete.SafeInvoke<bool>(true);
                }
            });
        }
    }

    /// <summary>
    /// Rank starts at 1, so rank 1 maps to Rewards[0]. An unknown rank, or one beyond the number of
    /// rewards, yields null.
    /// </summary>
    public string RewardBundleIdWonByPlayer()
    {
        int rank = this.PlayerRankInShard();
        if (rank == -1)
        {
            return null;
        }
        if (rank > this.CurrentLeague.Rewards.Count)
        {
            return null;
        }
        return this.CurrentLeague.Rewards[rank - 1].BundleId;
    }

    public int PlayerRankInShard()
    {
        if (this.ShardLeagueLeaderboard == null || this.CurrentLeague == null)
        {
            // Returns -1 when there is no leaderboard, no league, or the player's UserId is
            // missing from the shard list.
            return -1;
        }
        LeaderboardEntry leaderboardEntry = this.ShardLeagueLeaderboard.Find((LeaderboardEntry x) => x.UserId == SingletonGameObject<GameManager>.Instance.AuthManager.UserId);
        if (leaderboardEntry == null)
        {
            return -1;
        }
        return leaderboardEntry.Rank;
    }

    public void ClaimLeagueRewards(Action<bool> onComplete)
    {
        if (this.CurrentLeague == null)
        {
            onComplete.SafeInvoke<bool>(false);
        }
        else
        {
            PlayerTransactionManager.ClaimLeagueReward(delegate (TransactionResult result)
            {
                if (!result.Success)
                {
                    DebugLog.LogError("Failed to claim league rewads: " + result.DataString);
                    onComplete.SafeInvoke<bool>(false);
                }
                else
                {
                    PlayerData.ParseInventoryReturn(result.DataString);
                    // onComplete runs before the analytics calls. The reward bundle recorded comes
                    // from the cached shard leaderboard of the last fetch.
                    onComplete.SafeInvoke<bool>(true);
                    string rewardBundleId = this.RewardBundleIdWonByPlayer();
                    if (!string.IsNullOrEmpty(rewardBundleId))
                    {
                        AnalyticsManager.RecordPurchaseBundle(rewardBundleId, 0);
                    }
                    AnalyticsManager.RecordLeagueEvent("reward_claimed", this.CurrentLeague.Id, SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerData.MaxEventLevels[this.CurrentLeague.Id], rewardBundleId, -1);
                }
            });
        }
    }

    public void OpenLeagueEndedPopup(Action<bool> callback = null)
    {
        MessagePopupController messagePopupController = SingletonGameObject<UIManager>.Instance.OpenPopup<MessagePopupController>(null, false, true);
        // Shows an info popup from localization keys and passes the caller's callback through to
        // it.
        messagePopupController.Init(MessagePopupController.MessageType.Info, "Msg_End_Of_Content_League_Ended", "Title_End_Of_Content_League", false, callback, false);
    }

    [SerializeField]
    private GameObject _leagueIntroSequencePrefab;

    [SerializeField]
    private GameObject _leagueEndingSequencePrefab;

    /// <summary>
    /// Null whenever expiry polling is not running, and checked to avoid starting a second poll.
    /// </summary>
    private IEnumerator _leagueExpirationCoroutine;

    /// <summary>
    /// Set while an intro or ending sequence is queued or playing. It blocks further sequences
    /// until EventSequenceEnded, a failed leaderboard fetch or a restart clears it.
    /// </summary>
    private bool _leagueSequenceRunning;
}
