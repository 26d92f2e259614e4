/*
 * Tracks GameSparks availability. When the connection returns outside the Startup scene, it
 * replays the queued durable requests before resyncing player data. OnGameSparksAvailable pauses a
 * non-empty durable queue, updates GameManager.IsOffline and times offline sessions.
 * TryDurableRequests then runs a force-update check, and ResumeDurableRequests restarts the queue
 * while a coroutine waits for it to drain. Network-error and data-sync popups appear only in
 * MapScene; elsewhere they are kept as flags and shown when a MapScene SceneEvent arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DeltaDNA;
using GameSparks.Core;
using Newtonsoft.Json;
using EvtaTix.Bonus;
using EvtaTix.Economy;
using EvtaTix.LocalDataCache;
using EvtaTix.LocalNotifications;
using EvtaTix.Multiplayer;
using EvtaTix.Transactions;
using EvtaTix.Utilities;
using UnityEngine;

public class GameSparksManager : SingletonGameObject<GameSparksManager>
{
	public GameSparksManager()
	{
	}

	public bool GSAvailable { get; private set; }

	/// <summary>
	/// The callback's argument is true only when the queue wait timed out. A forceUpdate answer
	/// opens the update popup and never calls back.
	/// </summary>
	public void TryDurableRequests(Action<bool> callback)
	{
		if (!this.GSAvailable)
		{
			callback.SafeInvoke(false);
			return;
		}
		PlayerTransactionManager.ForceUpdateCheck(SingletonGameObject<GameManager>.Instance.ClientBuildNumber, delegate(TransactionResult result)
		{
			if (!result.Success)
			{
				DebugLog.LogError("[GameSparksManager] Force update check error: " + result.DataString);
				// A failed update check still continues with the queued requests rather
				// than blocking.
				if (GS.DurableQueueCount == 0)
				{
					GS.Instance.DurableQueueRunning = true;
					callback.SafeInvoke(false);
					return;
				}
				this.ResumeDurableRequests(callback);
				return;
			}
			var annotation = new
			{
				forceUpdate = false,
				appStoreLink = string.Empty,
				googlePlayLink = string.Empty
			};
			// Missing fields keep the template defaults: false and empty links.
			annotation = JsonConvert.DeserializeAnonymousType(result.DataString, annotation);
			if (annotation.forceUpdate)
			{
				ClientUpdatePopupController clientUpdatePopupController = SingletonGameObject<UIManager>.Instance.OpenPopup<ClientUpdatePopupController>(null, false, true);
				clientUpdatePopupController.Init(annotation.appStoreLink, annotation.googlePlayLink, true);
				return;
			}
			if (GS.DurableQueueCount == 0)
			{
				callback.SafeInvoke(false);
				return;
			}
			this.ResumeDurableRequests(callback);
		});
	}

	/// <summary>
	/// Stores the real-time start of an offline period; each call restarts the measurement.
	/// </summary>
	public void StartOfflineSessionTimer()
	{
		this._offlineSessionTime = new float?(Time.realtimeSinceStartup);
	}

	private void Awake()
	{
		GS.GameSparksAvailable += this.OnGameSparksAvailable;
		Events.Instance.AddListener<SceneEvent>(new Events.EventDelegate<SceneEvent>(this.OnSceneEvent), false);
	}

	private void OnGameSparksAvailable(bool available)
	{
		if (available && GS.DurableQueueCount > 0)
		{
			// A pending queue is held stopped here. It only runs again from ResumeDurableRequests,
			// or from the failed-check path when the queue is empty.
			GS.Instance.DurableQueueRunning = false;
		}
		this.GSAvailable = available;
		SingletonGameObject<GameManager>.Instance.IsOffline = !this.GSAvailable;
		this.RecordOfflineSessionTime(available);
		// Losing the connection, or gaining it in the Startup scene, ends here after the
		// bookkeeping above.
		if (!available || SingletonGameObject<GameSceneManager>.Instance.CurrentSceneType == SceneType.Startup)
		{
			return;
		}
		// After the replay, data sync runs, and only an in-sync result goes on to fetch league
		// config and daily spin status.
		this.TryDurableRequests(delegate(bool timeout)
		{
			this.ShowNetworkErrorPopup(timeout);
			if (timeout)
			{
				return;
			}
			SingletonGameObject<PlayerPersistenceManager>.Instance.SyncPlayerData(delegate(bool outOfSync)
			{
				this.ShowDataSyncPopup(outOfSync);
				if (!outOfSync)
				{
					SingletonGameObject<PlayerEventManager>.Instance.GetLeagueConfig(null);
					SingletonGameObject<GameManager>.Instance.DailySpinManager.RefreshDailySpinStatus(null);
				}
			});
		});
	}

	/// <summary>
	/// Losing the connection starts the timer and logs an offline event. Regaining it logs the
	/// elapsed seconds and clears the timer: for example, lost at 100.0 and back at 130.5 records
	/// 30.5. A regain with no timer running logs nothing.
	/// </summary>
	private void RecordOfflineSessionTime(bool available)
	{
		if (!available)
		{
			this.StartOfflineSessionTimer();
			AnalyticsManager.RecordOfflineEvent(null, null, null, null, null, null, null);
			return;
		}
		if (this._offlineSessionTime != null)
		{
			this._offlineSessionTime = new float?(Time.realtimeSinceStartup - this._offlineSessionTime.GetValueOrDefault());
			AnalyticsManager.RecordOfflineEvent(null, null, null, null, null, null, this._offlineSessionTime);
			this._offlineSessionTime = null;
		}
	}

	/// <summary>
	/// Shows popups that were deferred while another scene was current.
	/// </summary>
	private void OnSceneEvent(SceneEvent evt)
	{
		if (evt.Scene != SceneType.MapScene)
		{
			return;
		}
		this.ShowDataSyncPopup(this._showDataSync);
		this.ShowNetworkErrorPopup(this._showNetworkError);
	}

	/// <summary>
	/// Restarts the queue and shows a progress popup except in the Startup scene. Once the wait
	/// ends, records the starting queue size, the timeout flag and the elapsed real time to
	/// analytics.
	/// </summary>
	private void ResumeDurableRequests(Action<bool> callback)
	{
		GS.Instance.DurableQueueRunning = true;
		bool inStartupScene = SingletonGameObject<GameSceneManager>.Instance.CurrentSceneType == SceneType.Startup;
		PendingActionController controller = null;
		if (!inStartupScene)
		{
			controller = SingletonGameObject<UIManager>.Instance.OpenPopup<PendingActionController>(null, false, true);
			controller.Init("Msg_Data_Sync_In_Progress");
		}
		Dictionary<string, object> eventParams = new Dictionary<string, object>();
		eventParams["gs_available"] = this.GSAvailable;
		eventParams["gs_durable_count"] = GS.DurableQueueCount;
		float startTime = Time.realtimeSinceStartup;
		base.StartCoroutine(this.WaitForDurableRequests(delegate(bool timeout)
		{
			if (controller != null)
			{
				SingletonGameObject<UIManager>.Instance.ClosePopup(controller);
			}
			callback.Invoke(timeout);
			eventParams["gs_timeout"] = timeout;
			eventParams["gs_time_elapsed"] = Time.realtimeSinceStartup - startTime;
			AnalyticsManager.RecordEvent(AnalyticsEventType.offline_event, eventParams, true);
		}));
	}

	/// <summary>
	/// The 15-second limit counts time without progress: any change in queue size resets it, for
	/// example 5 falling to 4 restarts the count. Losing GameSparks or draining the queue ends the
	/// loop with false.
	/// </summary>
	private IEnumerator WaitForDurableRequests(Action<bool> callback)
	{
		float time = 0f;
		int durableCount = GS.DurableQueueCount;
		while (this.GSAvailable && GS.DurableQueueCount > 0)
		{
			if (GS.DurableQueueCount != durableCount)
			{
				time = 0f;
				durableCount = GS.DurableQueueCount;
			}
			time += Time.deltaTime;
			if (time > _durableTimeout)
			{
				DebugLog.LogError("Offline requests timed out");
				callback.SafeInvoke(true);
				yield break;
			}
			yield return null;
		}
		callback.SafeInvoke(false);
		yield break;
	}

	private void ShowDataSyncPopup(bool outOfSync)
	{
		// The request is stored first so a later MapScene entry can show it; a call with false
		// clears a pending one.
		this._showDataSync = outOfSync;
		if (SingletonGameObject<GameSceneManager>.Instance.CurrentSceneType != SceneType.MapScene)
		{
			return;
		}
		if (this._showDataSync)
		{
			// Cleared before opening, so each pending flag shows one popup.
			this._showDataSync = false;
			MessagePopupController messagePopupController = SingletonGameObject<UIManager>.Instance.OpenPopup<MessagePopupController>(null, false, true);
			messagePopupController.Init(MessagePopupController.MessageType.Info, "Msg_Data_Sync", "Title_Data_Sync", false, null, false);
		}
	}

	private void ShowNetworkErrorPopup(bool networkError)
	{
		this._showNetworkError = networkError;
		if (SingletonGameObject<GameSceneManager>.Instance.CurrentSceneType != SceneType.MapScene)
		{
			return;
		}
		if (this._showNetworkError)
		{
			this._showNetworkError = false;
			SingletonGameObject<GameManager>.Instance.OpenNetworkErrorPopup(null);
		}
	}

	private bool _showNetworkError;

	private bool _showDataSync;

	/// <summary>
	/// Null when no offline period is being timed; otherwise the start time from
	/// Time.realtimeSinceStartup.
	/// </summary>
	private float? _offlineSessionTime;

	/// <summary>
	/// Seconds the durable queue may sit unchanged before WaitForDurableRequests reports a timeout.
	/// </summary>
	private const float _durableTimeout = 15f;
}
