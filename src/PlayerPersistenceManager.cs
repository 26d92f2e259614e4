/*
 * Keeps the player's profile in memory, loads it either from the server or from a Base64-encoded
 * BSON cache file keyed by user id, and writes it back to that cache on save, restart and app
 * close. Init resets session state and then loads; when a load completes, PlayerDataLoadedEvent is
 * raised and server time is fetched before the life clocks are replayed. Lives follow a refill
 * clock: consuming a life starts one, each tick adds a life and restarts the clock until lives
 * reach the maximum, and ReplayPlayerClocks credits intervals that passed while the app was
 * closed. Many mutations change PlayerData locally and also send a transaction whose failure is
 * only logged, with no rollback of the local change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DeltaDNA;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using EvtaTix.Constants;
using EvtaTix.LocalDataCache;
using EvtaTix.Match.Core;
using EvtaTix.Transactions;
using EvtaTix.Utilities;
using UnityEngine;

/*
This class handles player related logic
- Is the single source of truth for player data 
- If no internet, falls back to local cache and still updates the data
*/
public class PlayerPersistenceManager : SingletonGameObject<PlayerPersistenceManager>
{
	/// <summary>
	/// Null until a load succeeds; most members below dereference it without a check, so they need
	/// a completed load first.
	/// </summary>
	public PlayerData PlayerData { get; private set; }
	/// <summary>
	/// The running life refill clock, or null when none runs; ConsumeLife starts a clock only while
	/// this is null.
	/// </summary>
	public PlayerClock PlayerLifeRefillClock { get; private set; }
	/// <summary>
	/// Appended to Constants.PlayerDataPath to form the cache file key, so it must be set before
	/// any load or save.
	/// </summary>
	private string _userId = null;
	/// <summary>
	/// Level success handlers reject any levelId that does not match this LevelId.
	/// </summary>
	public LevelInfo LastPlayedLevel { get; private set; }
	public PlayerSessionData PlayerSessionData { get; set; }

	public int CurrentLives
	{
		get { return PlayerData.CurrentLives; }
		// Every write raises PlayerLivesUpdatedEvent, so a decrement followed by the clamp in
		// ConsumeLife raises it twice.
		private set
		{
			PlayerData.CurrentLives = value;
			Events.Instance.Raise(new PlayerLivesUpdatedEvent());
		}
	}

	public bool HasLives
	{
		get { return CurrentLives > 0 || HasInfiniteLives; }
	}

	public bool HasInfiniteLives
	{
		// UnlimitedLivesMs is an absolute epoch-millisecond deadline, so a value of 0 or any past
		// time means no unlimited lives.
		get { return PlayerClockManager.CurrentEpoch < PlayerData.UnlimitedLivesMs; }
	}

	public bool HasMaxLives
	{
		get { return CurrentLives == PlayerData.MaxLives; }
	}

	public bool HasLifeBooster
	{
		get
		{
			return PlayerData.BoosterLives > 0;
		}
	}

	public int HighestCompletedLevelId
	{
		get { return PlayerData.MaxLevelId; }
		private set { PlayerData.MaxLevelId = value; }
	}
	
	public int NextIncompleteLevelId
	{
		get
		{
			// Stops at the last level instead of pointing past it: with 12 completed of 40 this is
			// 13, with 40 of 40 it stays 40.
			return AllLevelsCompleted ? HighestCompletedLevelId : HighestCompletedLevelId + 1;
		}
	}
	
	public int NextLeagueLevelDisplayId
	{
		get
		{
			LeagueConfig currentLeague = PlayerEventManager.Instance.CurrentLeague;
			// -1 signals that no league is active; otherwise the result is one past the league's
			// highest completed event level.
			if(currentLeague == null) return -1;
			
			return PlayerData.MaxEventLevels[currentLeague.Id] + 1;
		}
	}
	
	public bool AllLevelsCompleted
	{
		get
		{
			return HighestCompletedLevelId == GameManager.Instance.LevelDataManager.HighestAvailableLevelId;
		}
	}


	public int HighestCompletedRegionId
	{
		get { return PlayerData.MaxRegionId; }
		set { PlayerData.MaxRegionId = value; }
	}

	public bool AllRegionsCompleted
	{
		get
		{
			return HighestCompletedRegionId == GameManager.Instance.RegionDataManager.HighestAvailableRegion;
		}
	}

	public bool SoundDisabled
	{
		// Sound and music flags are stored as 1/0 integers in PlayerKeyValue, outside PlayerData,
		// so SavePlayerData does not write them.
		get { return PlayerKeyValue.GetIntValue(PlayerKeyValue.Key.SoundDisabled) == 1; }
		set
		{
			PlayerKeyValue.SetIntValue(PlayerKeyValue.Key.SoundDisabled, value ? 1 : 0);
			Events.Instance.Raise(new PlayerSoundDisabledEvent(value));
		}
	}

	public bool MusicDisabled
	{
		get { return PlayerKeyValue.GetIntValue(PlayerKeyValue.Key.MusicDisabled) == 1; }
		set
		{
			PlayerKeyValue.SetIntValue(PlayerKeyValue.Key.MusicDisabled, value ? 1 : 0);
			Events.Instance.Raise(new PlayerMusicDisabledEvent(value));
		}
	}

	public int HardCurrencyBalance
	{
		get { return GetCurrencyBalance(Constants.HardCurrencyId); }
	}

	public int EnergyBalance
	{
		get { return GetItemBalance(Constants.EnergyItemId); }
	}

	public string PushRegistrationData
	{
		get { return PlayerKeyValue.GetStringValue(PlayerKeyValue.Key.PushRegistrationData); }
		set
		{
			PlayerKeyValue.SetStringValue(PlayerKeyValue.Key.PushRegistrationData, value);
		}
	}
	
	public bool HasRequestedPushPermissionOnIOS
	{
		get { return PlayerKeyValue.GetBoolValue(PlayerKeyValue.Key.HasRequestedPushPermissionOnIOS); }
		set { PlayerKeyValue.SetBoolValue(PlayerKeyValue.Key.HasRequestedPushPermissionOnIOS, value); }
	}
	
	public bool HasRequestedPushOnFirstGameStart
	{
		get { return PlayerKeyValue.GetBoolValue(PlayerKeyValue.Key.HasRequestedPushOnFirstGameStart); }
		set { PlayerKeyValue.SetBoolValue(PlayerKeyValue.Key.HasRequestedPushOnFirstGameStart, value); }
	}
	
	public void Awake()
	{
		// A restart saves player data; app open, close and terminate events are routed through
		// HandleAppEvent.
		Events.Instance.AddListener<ApplicationRestartEvent>(HandleApplicationRestart);
		Events.Instance.AddListener<AppEvent>(HandleAppEvent);
	}

	/// <summary>
	/// The user id is set before LoadPlayerData because both cache reads and writes build their key
	/// from it; the refill clock reference is cleared so the replay after load creates a fresh one.
	/// </summary>
	public void Init(string userId, Action onComplete = null)
	{
		PlayerSessionData = new PlayerSessionData();
		ResetLastPlayedLevelInfo();
		SetUserId(userId);
		PlayerLifeRefillClock = null;
		LoadPlayerData(onComplete);
	}

	public void SetUserId(string userId)
	{
		_userId = userId;
	}

	public void LoadPlayerData(Action onComplete = null)
	{
		if (GameManager.Instance.IsOffline)
		{
			// Combining delegates runs OnPlayerDataLoadComplete first and then the caller's
			// onComplete; a null onComplete leaves just the internal handler. If no cache exists,
			// the offline load invokes neither.
			LoadOfflinePlayerData(onLoadComplete: OnPlayerDataLoadComplete + onComplete);
		}
		else
		{
			LoadOnlinePlayerData(onLoadComplete: OnPlayerDataLoadComplete + onComplete);
		}
	}

	/// <summary>
	/// Hashes the current data, reloads from the server, which overwrites PlayerData and the cache
	/// or falls back to the cache, and compares the hashes. Only a change reruns the load-complete
	/// handling of event plus clock replay. If both the online and the cached load fail, callback
	/// is not invoked.
	/// </summary>
	public void SyncPlayerData(Action<bool> callback)
	{
		if (GameManager.Instance.IsOffline)
		{
			DebugLog.LogError("Trying to sync remote player data, but game is offline right now!");
			callback.SafeInvoke(false);
			return;
		}

		string offlineHash = PlayerData.GetHash();
		LoadOnlinePlayerData(onLoadComplete: () =>
		{
			string newHash = PlayerData.GetHash();
			bool hasDataChanged = !(string.Compare(offlineHash, newHash) == 0);
			{
				// The offline event is recorded on every sync and carries whether the data
				// changed.
				AnalyticsManager.RecordOfflineEvent(null, null, null, null, null, hasDataChanged);
			}

			if (hasDataChanged)
			{
				OnPlayerDataLoadComplete();
			}
			callback.SafeInvoke(hasDataChanged);
		});
	}

	/// <summary>
	/// Skipped when not authenticated or nothing is loaded. Data is serialized to BSON through
	/// Json.NET and stored as Base64 text under the user's cache key.
	/// </summary>
	public void SavePlayerData()
	{
		if (!GameManager.Instance.AuthManager.IsAuthenticated) return;
		if (PlayerData == null) return;
		
		MemoryStream ms = new MemoryStream();
		// The writer is disposed before ToArray so its buffered output reaches the stream;
		// MemoryStream.ToArray still works after the stream is closed.
		using (BsonWriter writer = new BsonWriter(ms))
		{
			JsonSerializer serializer = new JsonSerializer();
			serializer.Serialize(writer, PlayerData);
		}
		string playerDataString = Convert.ToBase64String(ms.ToArray());
		SavePlayerDataFile(_userId, playerDataString);
	}

	/// <summary>
	/// A failed request or a null deserialization falls back to the cache. On success the fresh
	/// data is written straight to the cache, so a later offline start sees it.
	/// </summary>
	private void LoadOnlinePlayerData(Action onLoadComplete)
	{
		PlayerTransactionManager.GetPlayerData(response =>
		{
			if (!response.Success)
			{
				DebugLog.LogError("Error loading player data from GameSparks, fall back to local data");
				LoadOfflinePlayerData(onLoadComplete);
				return;
			}

			PlayerData = JsonConvert.DeserializeObject<PlayerData>(response.DataString, new PlayerDataConverter());

			if (PlayerData == null)
			{
				DebugLog.LogError("Cannot load online player data for user " + _userId);
				LoadOfflinePlayerData(onLoadComplete);
				return;
			}

			SavePlayerData();
			onLoadComplete.SafeInvoke();
		});
	}

	/// <summary>
	/// An empty or missing cache raises TransactionErrorEvent and returns without invoking
	/// onLoadComplete, leaving PlayerData as it was.
	/// </summary>
	private void LoadOfflinePlayerData(Action onLoadComplete)
	{
		string playerDataString = ReadPlayerDataFile(_userId);
		if (String.IsNullOrEmpty(playerDataString))
		{
			DebugLog.LogError("Cannot load offline player data for user: " + _userId);
			Events.Instance.Raise(new TransactionErrorEvent(ErrorContext.Player));
			return;
		}

		// Malformed Base64 makes Convert.FromBase64String throw, and nothing here catches it.
		byte[] playerDataBytes = Convert.FromBase64String(playerDataString);
		MemoryStream ms = new MemoryStream(playerDataBytes);
		using (BsonReader reader = new BsonReader(ms))
		{
			JsonSerializer serializer = new JsonSerializer();
			PlayerData = serializer.Deserialize<PlayerData>(reader);
		}

		onLoadComplete.SafeInvoke();
	}

	private void OnPlayerDataLoadComplete()
	{
		// Clock replay runs only after server time has been fetched, so the life arithmetic uses
		// the server-adjusted epoch.
		Events.Instance.Raise(new PlayerDataLoadedEvent());
		
		// All remote calls that requires server time must go after this callback
		FetchUpdatedServerTime(ReplayPlayerClocks);
	}

	private string ReadPlayerDataFile(string userId)
	{
		return FileStorage.TryGetCachedData(Constants.PlayerDataPath + userId);
	}

	private void SavePlayerDataFile(string userId, string data)
	{
		FileStorage.SaveDataToCache(Constants.PlayerDataPath + userId, data);
	}

	/// <summary>
	/// Records the last user and whether the session was offline; it is skipped when not
	/// authenticated.
	/// </summary>
	private void SavePlayerPrefs()
	{
		if (!GameManager.Instance.AuthManager.IsAuthenticated) return;
		
		PlayerKeyValue.SetStringValue(PlayerKeyValue.Key.LastPlayedUserId, _userId);
		PlayerKeyValue.SetBoolValue(PlayerKeyValue.Key.LastPlayedOffline, GameManager.Instance.IsOffline);
		PlayerKeyValue.Save();
	}

	private void HandleApplicationRestart(ApplicationRestartEvent msg)
	{
		SavePlayerData();
	}

	/// <summary>
	/// Open is ignored until data is loaded and then re-syncs the time and replays clocks,
	/// crediting lives earned while in the background; close and terminate persist both prefs and
	/// player data. Other event types do nothing.
	/// </summary>
	private void HandleAppEvent(AppEvent evt)
	{
		switch (evt.EventType)
		{
			case AppEvent.Type.Open:
				if (PlayerData == null) return;
				FetchUpdatedServerTime(ReplayPlayerClocks);
				
				break;
			case AppEvent.Type.Close:
			case AppEvent.Type.Terminated:
				SavePlayerPrefs();
				SavePlayerData();
				break;
		}
	}
	
	public void ResetLastPlayedLevelInfo()
	{
		LastPlayedLevel = new LevelInfo();
	}

	// Timed actions: lives
	public void ActivateUnlimitedLives(TimeSpan unlimitedLivesDuration)
	{
		// Stores an absolute deadline: at epoch 1,000,000 with 30 minutes this becomes 1,000,000 +
		// 1,800,000 = 2,800,000. The clock only raises the lives event when it ends, and lives are
		// also topped up.
		PlayerData.UnlimitedLivesMs = PlayerClockManager.CurrentEpoch + (long)unlimitedLivesDuration.TotalMilliseconds;
		PlayerClockManager.Instance.CreateClock(unlimitedLivesDuration, OnUnlimitedLivesEnds);
		RefillAllLives();
	}

	private void OnUnlimitedLivesEnds()
	{
		Events.Instance.Raise(new PlayerLivesUpdatedEvent());
	}

	/// <summary>
	/// Does nothing while lives are unlimited. The server receives -1 even when the local value had
	/// to be clamped back to 0.
	/// </summary>
	public void ConsumeLife()
	{
		if (HasInfiniteLives) return;
		
		CurrentLives--;
		if (CurrentLives < 0)
		{
			CurrentLives = 0;
			DebugLog.LogError("Consume life to negative, this should not be happening!");
		}
		
		// Update remote data
		PlayerTransactionManager.AddLives(-1, result =>
		{
			if(!result.Success) DebugLog.LogError($"ConsumeLife error: {result.DataString}");
		});

		if (PlayerLifeRefillClock == null)
		{
			StartALifeRefillClock();
		}
	}

	private void StartALifeRefillClock()
	{
		// The deadline is persisted as epoch milliseconds so ReplayPlayerClocks can compute the
		// remaining time after a restart.
		PlayerData.NextLifeMs = PlayerClockManager.MillisEpochFromDateTime(PlayerClockManager.CurrentUtcTime + Constants.LifeRefillInterval);
		PlayerLifeRefillClock =
			PlayerClockManager.Instance.CreateClock(Constants.LifeRefillInterval, OnLifeRefillClockEnds);
		PlayerTransactionManager.SetNextLifeMs(PlayerData.NextLifeMs, result =>
		{
			if(!result.Success) DebugLog.LogError($"StartALifeRefillClock error: {result.DataString}");
		});
	}

	/// <summary>
	/// IncreaseLife may already clear the clock on reaching max; clearing again resets NextLifeMs
	/// to 0, and only a still-short count restarts a full interval.
	/// </summary>
	private void OnLifeRefillClockEnds()
	{
		IncreaseLife();
		ClearCurrentLifeRefillClock();
		if (!HasMaxLives)
		{
			StartALifeRefillClock();
		}
	}

	private void ClearCurrentLifeRefillClock()
	{
		if (PlayerLifeRefillClock != null)
		{
			PlayerClockManager.Instance.TerminateClock(PlayerLifeRefillClock);
		}
		PlayerLifeRefillClock = null;

		// 0 is the "not set" value that ReplayPlayerClocks treats as a clock to restart.
		PlayerData.NextLifeMs = 0;
		PlayerTransactionManager.SetNextLifeMs(PlayerData.NextLifeMs, result =>
		{
			if(!result.Success) DebugLog.LogError($"ClearCurrentLifeRefillClock error: {result.DataString}");
		});
	}

	/// <summary>
	/// A no-op at max or under unlimited lives; reaching max stops the refill clock before the +1
	/// is sent.
	/// </summary>
	public void IncreaseLife()
	{
		if (HasInfiniteLives) return;
		
		if (HasMaxLives) return;
		
		CurrentLives++;
		if (HasMaxLives)
		{
			ClearCurrentLifeRefillClock();
		}
		PlayerTransactionManager.AddLives(1, result =>
		{
			if(!result.Success) DebugLog.LogError($"IncreaseLife error: {result.DataString}");
		});
	}

	public void RefillAllLives()
	{
		// refillBy is computed before the setter overwrites the count: max 5 with 2 left sends +3,
		// and a full count sends 0.
		int refillBy = PlayerData.MaxLives - PlayerData.CurrentLives;
		CurrentLives = PlayerData.MaxLives;
		PlayerTransactionManager.AddLives(refillBy, result =>
		{
			if(!result.Success) DebugLog.LogError($"RefillAllLives error: {result.DataString}");
		});
		ClearCurrentLifeRefillClock();
	}

	/// <summary>
	/// Unlimited lives only get their end clock, and the regular refill stays paused. Otherwise,
	/// when the deadline has passed, one life is credited per elapsed interval. Example with a
	/// 30-minute interval, a deadline 40 minutes ago and 2 of 5 lives: +1 and the deadline moves to
	/// 10 minutes ago, +1 again and it moves to 20 minutes ahead, which leaves 4 lives and a
	/// 20-minute clock.
	/// </summary>
	private void ReplayPlayerClocks()
	{
		if (HasInfiniteLives)
		{
			PlayerClockManager.Instance.CreateClock(
				TimeSpan.FromMilliseconds(PlayerData.UnlimitedLivesMs - PlayerClockManager.CurrentEpoch), OnUnlimitedLivesEnds);
			return;
		}
		if (HasMaxLives) return;
		
		if (PlayerData.NextLifeMs <= 0)
		{
			DebugLog.LogError("Life refill time is not set, restart the clock!");
			StartALifeRefillClock();
			return;
		}
		else if (PlayerData.NextLifeMs < PlayerClockManager.CurrentEpoch)
		{
			// do-while is fine because the branch guarantees the deadline is already past, so at
			// least one life is owed.
			do
			{
				IncreaseLife();
				PlayerData.NextLifeMs += (long)Constants.LifeRefillInterval.TotalMilliseconds;
			} while (!HasMaxLives && PlayerData.NextLifeMs <= PlayerClockManager.CurrentEpoch);
			
			// Manually sync back to server
			PlayerTransactionManager.SetNextLifeMs(PlayerData.NextLifeMs, result =>
			{
				if(!result.Success) DebugLog.LogError($"ReplayPlayerClocks error: {result.DataString}");
			});
		}

		if (!HasMaxLives)
		{
			TimeSpan nextLifeRefillInterval =
				TimeSpan.FromMilliseconds(PlayerData.NextLifeMs - PlayerClockManager.CurrentEpoch);
			// A deadline more than one full interval ahead of the current epoch is reset to now
			// plus one interval.
			if (nextLifeRefillInterval > Constants.LifeRefillInterval)
			{
				// Error handling if the interval gets out of sync, reset to default interval
				DebugLog.LogError("Life refill time exceeds max life refill duration, resetting to default");
				PlayerData.NextLifeMs = PlayerClockManager.MillisEpochFromDateTime(PlayerClockManager.CurrentUtcTime + Constants.LifeRefillInterval);
				PlayerTransactionManager.SetNextLifeMs(PlayerData.NextLifeMs, result =>
				{
					if(!result.Success) DebugLog.LogError($"ClearCurrentLifeRefillClock error: {result.DataString}");
				});
			}

			// Any existing clock is terminated first, so only one refill clock runs at a time.
			if (PlayerLifeRefillClock != null)
			{
				PlayerClockManager.Instance.TerminateClock(PlayerLifeRefillClock);
			}

			PlayerLifeRefillClock = PlayerClockManager.Instance.CreateClock(
				TimeSpan.FromMilliseconds(PlayerData.NextLifeMs - PlayerClockManager.CurrentEpoch), OnLifeRefillClockEnds);
				
		}
		else
		{
			ClearCurrentLifeRefillClock();
		}
	}

	public bool HasCurrentPlayerMadeAnyProgress(out int levelProgression)
	{
		// The out value is the highest completed level id, and any value above 0 counts as
		// progress.
		levelProgression = HighestCompletedLevelId;
		return levelProgression > 0;
	}

	public int GetItemBalance(string itemId)
	{
		// Unknown items and items absent from the inventory both read as 0.
		if (!EconomyManager.Instance.ItemExists(itemId)
		    || !PlayerData.PlayerInventory.ContainsKey(itemId))
		{
			return 0;
		}

		return PlayerData.PlayerInventory[itemId];
	}

	/// <summary>
	/// Local change only, with no transaction. Unknown items are ignored, missing entries start at
	/// 0, and results are clamped: 2 with delta -5 gives -3, which is logged and set to 0.
	/// </summary>
	public void ModifyItemBalance(string itemId, int delta)
	{
		if (!EconomyManager.Instance.ItemExists(itemId))
		{
			return;
		}

		if(!PlayerData.PlayerInventory.ContainsKey(itemId))
		{
			PlayerData.PlayerInventory.Add(itemId, 0);
		}

		PlayerData.PlayerInventory[itemId] += delta;

		if (PlayerData.PlayerInventory[itemId] < 0)
		{
			DebugLog.LogError("Inventory item count went to negative " + itemId);
			PlayerData.PlayerInventory[itemId] = 0;
		}
	}

	public int GetCurrencyBalance(string currencyId)
	{
		if (PlayerData.Currency.ContainsKey(currencyId))
		{
			return PlayerData.Currency[currencyId];
		}

		return 0;
	}

	/// <summary>
	/// A short balance invokes onFail here and still sends the consume request with the same
	/// callbacks, matching the comment about allowing movement.
	/// </summary>
	public void ConsumeEnergy(int amount, Action onSuccess = null, Action onFail = null)
	{
		// Client shows error message but allow movement
		if (GetItemBalance(Constants.EnergyItemId) < amount)
		{
			onFail.SafeInvoke();
		}

		EconomyManager.Instance.ConsumeItem(Constants.EnergyItemId, amount, onSuccess, onFail);
	}

	public void RequestUseBooster(BoosterType boosterType)
	{
		string itemId = GameStoreUtils.GetItemIdForBoosterType(boosterType);
		// Needs at least one of the booster's items; the consume request is sent with no
		// callbacks.
		if (GetItemBalance(itemId) < 1)
		{
			DebugLog.LogError($"Error consuming booster {itemId}, current balance is 0.");
			return;
		}
		
		EconomyManager.Instance.ConsumeItem(itemId, 1, null);
	}

	public void HandleLevelSuccess(int levelId, string log, int movesRemaining, Action onSuccess = null)
	{
		// The life is credited on every matching success. Replays of completed levels and ids
		// beyond the available range return before any reward: with 7 completed, level 8 proceeds
		// and level 7 stops here.
		if (LastPlayedLevel.LevelId != levelId)
		{
			DebugLog.LogError("Handling success of level we didn't expect: " + levelId);
			return;
		}

		LastPlayedLevel.Success = true;
		IncreaseLife();

		int highestAvailableLevel = GameManager.Instance.LevelDataManager.HighestAvailableLevelId;
		if (levelId > highestAvailableLevel || levelId <= HighestCompletedLevelId) return;
		
		HighestCompletedLevelId = levelId;
		string bundleId = GameStoreUtils.GetBundleIdForLevelReward(levelId);
		int bonusReward = GameStoreUtils.GetLevelSuccessCurrencyBonus(movesRemaining);
		// Store the next level to play
		PlayerTransactionManager.LevelComplete(HighestCompletedLevelId, bundleId, bonusReward, result =>
		{
			if(!result.Success)
			{
				DebugLog.LogError("Report level progression error: " + result.DataString);
				return;
			}
			
			PlayerData.ParseInventoryReturn(result.DataString);
			PlayerEventManager.Instance.ParseLeagueConfigReturn(result.DataString);
			AnalyticsManager.RecordPurchaseBundle(bundleId, bonusReward);
		});
		
		// Update locally so the UI can get updated prior to remote 'DataReturn'
		StoreItem bundleInfo = EconomyManager.Instance.GetBundleInfo(bundleId);
		ApplyReward(bundleInfo, bonusReward);
		
		Events.Instance.Raise(new PlayerInventoryUpdatedEvent());
		onSuccess.SafeInvoke();

		var extraParameters = new Params();
		extraParameters.AddParam("current_played_level", levelId);
		CampaignManager.Instance.ReachDecisionPoint(DecisionPoint.LevelComplete, extraParameters);
	}
	
	public void HandleLeagueLevelSuccess(int levelId, int movesRemaining)
	{
		// There is no highest-completed check here; reward bundling and progress are handed to
		// PlayerEventManager.
		if (LastPlayedLevel.LevelId != levelId)
		{
			DebugLog.LogError("Handling success of league level we didn't expect: " + levelId);
			return;
		}
		
		LastPlayedLevel.Success = true;
		IncreaseLife();
		string rewardBundleId = GameStoreUtils.GetBundleIdForLeagueLevelReward(levelId);
		int bonusReward = GameStoreUtils.GetLevelSuccessCurrencyBonus(movesRemaining);

		// The league manager will handle the rest
		PlayerEventManager.Instance.OnLeagueLevelWin(levelId, rewardBundleId, bonusReward);
	}

	/// <summary>
	/// Reward-token entries add to the currency bonus rather than the inventory. A bundle of
	/// {token: 10, item: 2} with bonus 3 adds 2 of the item and 13 hard currency in one currency
	/// change.
	/// </summary>
	public void ApplyReward(StoreItem storeItem, int bonusReward)
	{
		foreach (KeyValuePair<string, int> bundleIdItem in storeItem.BundledItems)
		{
			if (bundleIdItem.Key == Constants.HardCurrencyRewardTokenId)
			{
				bonusReward += bundleIdItem.Value;
				continue;
			}
			ModifyItemBalance(bundleIdItem.Key, bundleIdItem.Value);
		}
		ModifyCurrencyBalance(Constants.HardCurrencyId, bonusReward);
	}

	/// <summary>
	/// Unlike items, currency is never clamped. An unknown id or a result below 0 is logged and the
	/// balance is left unchanged: 5 with delta -8 logs "3 &lt;id&gt; required".
	/// </summary>
	private void ModifyCurrencyBalance(string currencyId, int delta)
	{
		if (!PlayerData.Currency.ContainsKey(currencyId))
		{
			DebugLog.LogError("Invalid currency: " + currencyId);
			return;
		}

		int newBalance = PlayerData.Currency[currencyId] + delta;
		if (newBalance < 0)
		{
			DebugLog.LogError(-newBalance + " " + currencyId + " required");
			return;
		}
		
		PlayerData.Currency[currencyId] = newBalance;
	}

	public bool HasPlayerCompletedLevel(int levelId)
	{
		// True for every id at or below the highest completed one, including 0 and negative ids.
		if (HighestCompletedLevelId >= levelId) return true;
		return false;
	}

	// BUNDLE REQUESTS
	/* 
	 * All bundle purchase requests goes through here
	 * This invokes the economy manager, where PlayerPersistenceManager handles the success callback eventually
	 */
	public void RequestBuyBoosterPack(BoosterType boosterType, Action onSuccessCallback = null, Action onErrorCallback = null)
	{
		string bundleId = GameStoreUtils.GetBundleIdForBoosterPack(boosterType);
		EconomyManager.Instance.PurchaseVGBundle(bundleId, onSuccessCallback, onErrorCallback);
	}

	public void RequestClaimProgressionChest(Action onSuccessCallback = null, Action onErrorCallback = null)
	{
		// Relies on LowestUnclaimedChest set by RefreshAvailableProgressionChests, which is 0 when
		// no chest was found.
		string bundleId = GameStoreUtils.GetProgressionBundleString(PlayerSessionData.LowestUnclaimedChest);
		EconomyManager.Instance.PurchaseVGBundle(bundleId, onSuccessCallback, onErrorCallback);
	}

	public void RequestBuyMovesBundle(bool free, string bundleId, Action onSuccessCallback = null, Action onErrorCallback = null)
	{
		// The event needs to be fired on success
		Action onStoreCallback = () =>
		{
			Events.Instance.Raise(new SessionEvent()
			{
				AddMove = 5
			});
			onSuccessCallback.SafeInvoke();
		};
		
		if (free)
		{
			EconomyManager.Instance.ConsumeItem(Constants.FreeContinueItemID, 1, onStoreCallback, onErrorCallback);
		}
		else
		{
			EconomyManager.Instance.PurchaseVGBundle(bundleId, onStoreCallback, onErrorCallback);
		}
	}

	public void RequestCompleteRegion(int regionId, string rewardBundleId)
	{
		// The region is set locally before the server call and is not reverted if the call fails.
		HighestCompletedRegionId = regionId;
		PlayerTransactionManager.RegionComplete(regionId, rewardBundleId, result =>
		{
			if(!result.Success)
			{
				DebugLog.LogError("TryCompleteRegion error: " + result.DataString);
				return;
			}
			
			PlayerData.ParseInventoryReturn(result.DataString);
		});
	}


	public void RequestEquipProp(string propName, int configIdx, Action onSuccess = null, Action onFailure = null)
	{
		// Unowned configs fail, and an already equipped config succeeds without any network call.
		if (!PropUtils.IsOwned(propName, configIdx))
		{
			DebugLog.LogError("Try to equip config " + configIdx + " for prop " + propName + " that is not owned yet.");
			onFailure.SafeInvoke();
			return;
		}

		if (PropUtils.GetEquippedConfig(propName) == configIdx)
		{
			onSuccess.SafeInvoke();
			return;
		}
		
		// The change is applied locally and onSuccess fires before the server replies; analytics
		// is recorded whatever the reply.
		PlayerData.EquippedItems[propName] = configIdx;
		onSuccess.SafeInvoke();
		
		PlayerTransactionManager.EquipItem(propName, configIdx, result =>
		{
			if(!result.Success)
			{
				DebugLog.LogError("Try to equip prop error: " + result.DataString);
				return;
			}
		});
		AnalyticsManager.RecordEquipItem(propName, configIdx);
	}
	
	public void RequestPurchaseAndEquipPropItem(string propName, int configIdx, Action onSuccess = null, Action onFailure = null)
	{
		string storeItemName = PropUtils.GetInventoryItemName(propName, configIdx);
		// Equipping runs only after the purchase succeeds, and RequestEquipProp then re-checks
		// ownership.
		EconomyManager.Instance.PurchaseItem(storeItemName, 1, delegate
			{
				RequestEquipProp(propName, configIdx, onSuccess, onFailure);
			}, onFailure);
	}


	/// <summary>
	/// The quest is looked up in the current region. A reward item exists only when propName is
	/// given.
	/// </summary>
	public void RequestCompleteQuests(string questId, string propName, int configIdx)
	{
		RegionData currentRegionData = GameManager.Instance.RegionDataManager.CurrentRegion;
		QuestData questData = currentRegionData.Quests[questId];
		string rewardItem = string.Empty;
		
		if (!string.IsNullOrEmpty(propName))
		{
			rewardItem = PropUtils.GetInventoryItemName(propName, configIdx);
		}

		// Update local data 
		PlayerData.CompletedQuests.Add(questId);
		
		// Send transaction first to avoid DataReturn race condition
		PlayerTransactionManager.CompleteQuest(questId, rewardItem, result =>
		{
			if(!result.Success)
			{
				DebugLog.LogError("CompleteQuest error: " + result.DataString);
				return;
			}
			PlayerData.ParseInventoryReturn(result.DataString);
		});
		if (!string.IsNullOrEmpty(rewardItem))
		{
			ModifyItemBalance(rewardItem, 1);
			RequestEquipProp(propName, configIdx);
		}
		
		Events.Instance.Raise(new QuestCompletedEvent() { QuestId = questId });
		AnalyticsManager.RecordQuestComplete(questId, rewardItem, propName, configIdx);
		
		// Energy is consumed with no callbacks, after the quest is already recorded as completed.
		if (questData.EnergyCost > 0)
		{
			ConsumeEnergy(questData.EnergyCost);
		}
		
		// Campaign manager
		var extraParameters = new Params();
		extraParameters.AddParam("quest_id_str", questId);
		CampaignManager.Instance.ReachDecisionPoint(DecisionPoint.QuestComplete, extraParameters);
	}

	public void RequestCompleteFTUE(string ftue_name)
	{
		// Added locally before the server call, with no rollback on failure.
		PlayerData.CompletedFTUEs.Add(ftue_name);
		PlayerTransactionManager.CompleteFTUE(ftue_name, result =>
		{
			if(!result.Success)
			{
				DebugLog.LogError("CompleteFTUE error: " + result.DataString);
				return;
			}
		});
	}

	public void RequestRefillAllLives(Action onFail)
	{
		// RefillAllLives runs only as the purchase success callback.
		EconomyManager.Instance.PurchaseVGBundle(Constants.RefillLivesBundleId, RefillAllLives, onFail);
	}

	/// <summary>
	/// Once the request's callback runs, callback is invoked in every branch, so clock replay
	/// proceeds even offline or on error. Success parses a serverTime field from the JSON reply.
	/// </summary>
	public void FetchUpdatedServerTime(Action callback)
	{
		PlayerTransactionManager.FetchServerTime(result =>
		{
			// No online clock available
			if (GameManager.Instance.IsOffline)
			{
				callback.SafeInvoke();
				return;
			}

			if (!result.Success)
			{
				DebugLog.LogError($"Fetch server time error: {result.DataString}");
				callback.SafeInvoke();
				return;
			}
			
			var code = new { serverTime = 0L };
			var serverTimeData =
				JsonConvert.DeserializeAnonymousType(result.DataString, code);
			PlayerClockManager.UpdateTimestamp(serverTimeData.serverTime);
			callback.SafeInvoke();
		});
	}

	/// <summary>
	/// Finds the first progression id, in list order, whose bundle is not yet owned, or 0 if all
	/// are owned. With ids [5, 10, 20], 5 owned and 12 levels completed, chest 10 is shown; with 8
	/// completed it is not.
	/// </summary>
	public void RefreshAvailableProgressionChests()
	{
		int lowestChestId = 0;
		var chestIds = EconomyManager.Instance.GetProgressionIds();
		for (int i = 0; i < chestIds.Count; ++i)
		{
			var bundleId = GameStoreUtils.GetProgressionBundleString(chestIds[i]);
			if (EconomyManager.Instance.IsOneTimeBundleOwned(bundleId)) continue;
			
			lowestChestId = chestIds[i];
			break;
		}

		PlayerSessionData.LowestUnclaimedChest = lowestChestId;

		// Display chest only when the chest's level has already been completed 
		if (lowestChestId <= HighestCompletedLevelId && lowestChestId != 0)
		{
			PlayerSessionData.DisplayProgressionChestOnQuestButton = true;
		}
		else
		{
			PlayerSessionData.DisplayProgressionChestOnQuestButton = false;	
		}
	}

	// Returns the progression chest that comes before the given one, or 0 if there is none
	public int GetPrecedingProgressionChest(int chestId)
	{
		List<int> chestIds = EconomyManager.Instance.GetProgressionIds();
		// FindIndex returns -1 for an id not in the list, so both an unknown id and the first
		// chest give a negative index and return 0.
		int myIdx = chestIds.FindIndex(x => x == chestId);
		int prevIdx = myIdx - 1;
		if (prevIdx < 0) return 0;
		return chestIds[prevIdx];
	}

}
