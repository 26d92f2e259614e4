/*
 * Persistent singleton that creates the app-wide managers in Awake, holds the offline and
 * startup-complete flags, and turns Unity lifecycle callbacks into AppEvent raises. Awake builds
 * the managers, reads the build version and loads startup content. Start then sets up UI,
 * analytics and the native plugin, subscribes to StartupCompleteEvent and loads the Startup scene.
 * IsOffline is written here and by GameSparksManager, and a change raises
 * NetworkStatusChangedEvent only after startup completes. Pausing stamps the last played time, and
 * a resume after enough inactivity calls RestartApplication, which clears the startup flag and
 * reloads the Startup scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using DeltaDNA;
using GameSparks.RT;
using Newtonsoft.Json;
using EvtaTix.Android;
using EvtaTix.Auth;
using EvtaTix.Bonus;
using EvtaTix.Challenges;
using EvtaTix.Constants;
using EvtaTix.Economy;
using EvtaTix.Leaderboards;
using EvtaTix.Leagues;
using EvtaTix.LocalDataCache;
using EvtaTix.LocalNotifications;
using EvtaTix.Multiplayer;
using EvtaTix.Offers;
using EvtaTix.Promotions;
using EvtaTix.Quests;
using EvtaTix.SD.Episodes;
using EvtaTix.SD.Events;
using EvtaTix.SD.Guide;
using EvtaTix.SD.Map;
using EvtaTix.SD.Merge;
using EvtaTix.SD.Ranking;
using EvtaTix.SD.Ranking.RankQuest;
using EvtaTix.SD.Tournaments;
using EvtaTix.SD.UI;
using EvtaTix.SocialData;
using EvtaTix.Tournaments;
using EvtaTix.Transactions;
using EvtaTix.Utilities;
using Sector19;
using SectrLoader;
using UnityEngine;

public class GameManager : PersistentSingletonGameObject<GameManager>
{
	/// <summary>
	/// Backing field for IsOffline; write through the property so the change check and the event
	/// run.
	/// </summary>
	private bool _isOffline;

	public GameManager()
	{
	}

	public AuthManager AuthManager { get; private set; }

	public RegionDataManager RegionDataManager { get; private set; }

	public LevelDataManager LevelDataManager { get; private set; }

	public MailManager MailManager { get; private set; }

	public GameVariables GameVariables { get; private set; }

	public FeatureGates FeatureGates { get; private set; }

	public BaseContentManager<ItemEntry, UIContentCollection> ContentManager { get; private set; }

	public InAppPurchaseManager InAppPurchaseManager { get; private set; }

	public CommandQueue Commands { get; private set; }

	public DailySpinManager DailySpinManager { get; private set; }

	public SubscriptionsManager SubscriptionsManager { get; private set; }

	public bool IsOffline
	{
		get
		{
			return this._isOffline;
		}
		set
		{
			// Repeated writes of the same value return here, so listeners only hear real
			// transitions.
			if (this._isOffline == value)
			{
				return;
			}
			this._isOffline = value;
			// Until StartupCompleteEvent arrives, or after RestartApplication clears the flag, the
			// new value is stored without raising any event.
			if (!this.IsStartUpCompleted)
			{
				return;
			}
			Events.Instance.Raise<NetworkStatusChangedEvent>(new NetworkStatusChangedEvent
			{
				IsOffline = value
			});
		}
	}

	public bool IsStartUpCompleted { get; private set; }

	public string CurrentDataVersion
	{
		get
		{
			// Uses ClientCommitHash when DownloadManager reports a null or empty data version;
			// CurrentAssetVersion below follows the same rule.
			return string.IsNullOrEmpty(SingletonGameObject<DownloadManager>.Instance.DataVersion) ? this.ClientCommitHash : SingletonGameObject<DownloadManager>.Instance.DataVersion;
		}
	}

	public string CurrentAssetVersion
	{
		get
		{
			return string.IsNullOrEmpty(SingletonGameObject<DownloadManager>.Instance.AssetVersion) ? this.ClientCommitHash : SingletonGameObject<DownloadManager>.Instance.AssetVersion;
		}
	}

	public string ClientDisplayVersion { get; private set; }

	public int ClientBuildNumber { get; private set; }

	public string ClientCommitHash { get; private set; }

	/// <summary>
	/// Set in OnApplicationQuit and never cleared, so code running during shutdown can check it.
	/// </summary>
	public static bool ApplicationQuitting { get; private set; }

	public override void Awake()
	{
		base.Awake();
		// The first value comes only from the device's reachability; GameSparks availability can
		// change it later.
		this.IsOffline = (Application.internetReachability == NetworkReachability.NotReachable);
		this.IsStartUpCompleted = false;
		// From here on HandleException sees every log message and forwards errors and exceptions
		// outside the editor to analytics.
		Application.logMessageReceived += this.HandleException;
		this.AuthManager = new AuthManager();
		this.RegionDataManager = new RegionDataManager();
		this.LevelDataManager = new LevelDataManager();
		this.MailManager = new MailManager();
		this.GameVariables = new GameVariables();
		this.FeatureGates = new FeatureGates();
		this.ContentManager = new BaseContentManager<ItemEntry, UIContentCollection>();
		this.Commands = new CommandQueue();
		this.DailySpinManager = new DailySpinManager();
		this.SubscriptionsManager = new SubscriptionsManager();
		// Create returns the Google implementation; Init registers its listeners for economy data
		// and network status, so it has to run before those events are raised for the instance to
		// react to them.
		this.InAppPurchaseManager = InAppPurchaseManager.Create();
		this.InAppPurchaseManager.Init();
		// Fills ClientBuildNumber, ClientCommitHash and ClientDisplayVersion, which
		// CurrentDataVersion and the force-update check in GameSparksManager read.
		this.LoadClientVersion();
		SingletonGameObject<GameSceneManager>.Instance.LoadStartupContent();
	}

	/// <summary>
	/// On resume raises Open and may restart; on pause stamps the time before raising Close, so the
	/// stamp exists for the next resume check.
	/// </summary>
	private void OnApplicationPause(bool isPaused)
	{
		if (!isPaused)
		{
			Events.Instance.Raise<AppEvent>(new AppEvent(AppEvent.Type.Open));
			if (this.NeedsResetAfterContextSwitch())
			{
				this.RestartApplication(null);
			}
		}
		else
		{
			this.StampLastPlayedTime();
			Events.Instance.Raise<AppEvent>(new AppEvent(AppEvent.Type.Close));
		}
	}

	private void OnApplicationQuit()
	{
		GameManager.ApplicationQuitting = true;
		Events.Instance.Raise<AppEvent>(new AppEvent(AppEvent.Type.Terminated));
		DDNA.Instance.StopSDK();
		this.Commands.RemoveListeners();
	}

	private void Start()
	{
		GL.Clear(false, true, Color.black);
		SingletonGameObject<UIManager>.Instance.Init();
		AnalyticsManager.Initialize();
		this.NativeInit();
		Events.Instance.Raise<AppEvent>(new AppEvent(AppEvent.Type.Start));
		// IsStartUpCompleted becomes true only through this listener, so IsOffline changes before
		// then raise no event.
		Events.Instance.AddListener<StartupCompleteEvent>(new Events.EventDelegate<StartupCompleteEvent>(this.OnStartupCompleted), false);
		SingletonGameObject<GameSceneManager>.Instance.LoadScene(SceneType.Startup);
	}

	private void OnStartupCompleted(StartupCompleteEvent evt)
	{
		this.IsStartUpCompleted = true;
	}

	private void NativeInit()
	{
		AndroidUtils.RedemptionActivityClass.CallStatic("Initialize", new object[0]);
	}

	/// <summary>
	/// Fades to opaque over 0.25 seconds. While the screen is covered it disables the map's
	/// SectrLoader if a MapController exists, clears IsStartUpCompleted, reloads the Startup scene
	/// and raises ApplicationRestartEvent. It then fades back in, with resetFunc handed to the
	/// fade-in.
	/// </summary>
	public void RestartApplication(Action resetFunc = null)
	{
		SingletonGameObject<ScreenFader>.Instance.FadeOutToOpaque(delegate
		{
			if (SingletonGameObject<MapController>.Exists)
			{
				SingletonGameObject<MapController>.Instance.DisableSectrLoader();
			}
			this.IsStartUpCompleted = false;
			SingletonGameObject<GameSceneManager>.Instance.LoadScene(SceneType.Startup);
			Events.Instance.Raise<ApplicationRestartEvent>(new ApplicationRestartEvent());
			SingletonGameObject<ScreenFader>.Instance.FadeInToTransparent(resetFunc, 0.25f, 0f);
		}, 0.25f, 0f);
	}

	private bool NeedsResetAfterContextSwitch()
	{
		long ticks;
		// False when no stamp exists or it does not parse. Otherwise compares local now against
		// the DateTime.ToBinary value written by StampLastPlayedTime, using the inactivity limit
		// in hours.
		return long.TryParse(PlayerKeyValue.GetStringValue(PlayerKeyValue.Key.LastPlayedTime), out ticks) && DateTime.Now - DateTime.FromBinary(ticks) >= TimeSpan.FromHours((double)Constants.ForceSoftResetAfterInactiveHours);
	}

	private void StampLastPlayedTime()
	{
		PlayerKeyValue.SetStringValue(PlayerKeyValue.Key.LastPlayedTime, DateTime.Now.ToBinary().ToString());
	}

	/// <summary>
	/// Replaces the whole GameVariables object; FeatureGates is only updated when the new data
	/// lists disabled features, otherwise its previous state stays.
	/// </summary>
	public void ParseGameVariables(string json)
	{
		this.GameVariables = JsonConvert.DeserializeObject<GameVariables>(json);
		if (this.GameVariables.DisabledFeatures != null)
		{
			this.FeatureGates.ParseServerDisabledFeatures(this.GameVariables.DisabledFeatures);
		}
	}

	public void OpenOnlineRequiredPopup(Action<bool> callback = null)
	{
		MessagePopupController messagePopupController = SingletonGameObject<UIManager>.Instance.OpenPopup<MessagePopupController>(null, false, true);
		messagePopupController.Init(MessagePopupController.MessageType.Info, "Msg_Error_No_Internet_2", "Title_Network_Error", false, callback, false);
	}

	public void OpenNetworkErrorPopup(Action<bool> callback = null)
	{
		MessagePopupController messagePopupController = SingletonGameObject<UIManager>.Instance.OpenPopup<MessagePopupController>(null, false, true);
		messagePopupController.Init(MessagePopupController.MessageType.Info, "Generic_Network_Error", "Title_Network_Error", false, callback, false);
	}

	private void LoadClientVersion()
	{
		// Splits the build_version text on '(', ')' and '.'. For example "1234(abc123)" gives
		// parts "1234", "abc123" and "", so build 1234, hash abc123 and display "1234". A first
		// part that is not an integer makes int.Parse throw.
		TextAsset textAsset = Resources.Load("build_version") as TextAsset;
		if (textAsset != null && !string.IsNullOrEmpty(textAsset.text))
		{
			string[] array = textAsset.text.Split(new char[]
			{
				'(',
				')',
				'.'
			});
			this.ClientBuildNumber = ((array.Length > 0) ? int.Parse(array[0]) : 0);
			this.ClientCommitHash = ((array.Length > 1) ? array[1] : "undef");
			this.ClientDisplayVersion = this.ClientBuildNumber.ToString();
			return;
		}
		// Without the resource the number is built from the version constants: for example major 2
		// and minor 5 give 2000000 + 50000 = 2050000, shown as "2050000(ad-hoc)".
		this.ClientCommitHash = "undef";
		this.ClientBuildNumber = Constants.CLIENT_MAJOR_VERSION * 1000000 + Constants.CLIENT_MINOR_VERSION * 10000;
		this.ClientDisplayVersion = this.ClientBuildNumber + "(ad-hoc)";
	}

	public static string GetAppBundleId()
	{
		return "com.evtatix.sugar";
	}

	private void Update()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			Events.Instance.Raise<AndroidBackButtonEvent>(new AndroidBackButtonEvent());
		}
	}

	public static bool UseLocalAssetBundlesInEditor
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// If the device reports no network, goes offline and reports false at once. Otherwise waits up
	/// to timeout seconds for GameSparks and sets IsOffline from that result before calling back.
	/// </summary>
	public void AssertInternetReachability(Action<bool> reachabilityCallback, float timeout = 10f)
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			base.StartCoroutine(this.WaitUntilGSReady(delegate(bool result)
			{
				this.IsOffline = !result;
				if (this.IsOffline)
				{
					DebugLog.LogWarning("GameSparks server is unreachable, we are offline now!");
				}
				reachabilityCallback.SafeInvoke(result);
			}, timeout));
			return;
		}
		DebugLog.LogWarning("Internet is unreachable, we are offline now!");
		this.IsOffline = true;
		reachabilityCallback.SafeInvoke(false);
	}

	/// <summary>
	/// Adds Time.deltaTime after each frame and stops once the total exceeds timeout. The callback
	/// gets GSAvailable as it is at that moment, so a timeout reports false unless GameSparks came
	/// up on that last frame.
	/// </summary>
	private IEnumerator WaitUntilGSReady(Action<bool> onGSReady, float timeout)
	{
		float time = 0f;
		while (!SingletonGameObject<GameSparksManager>.Instance.GSAvailable)
		{
			yield return null;
			time += Time.deltaTime;
			if (time > timeout)
			{
				break;
			}
		}
		onGSReady(SingletonGameObject<GameSparksManager>.Instance.GSAvailable);
		yield break;
	}

	public void OnRequestPermissionsResult(string message)
	{
		AndroidPermissions.OnRequestPermissionsResult(message);
	}

	private void TryNewIntentCallback()
	{
		Events.Instance.Raise<NewIntentCallback>(new NewIntentCallback());
	}

	private void OnDeepLinkReceived(string url)
	{
		SingletonGameObject<SDKManager>.Instance.TryParseLink(url);
	}

	/// <summary>
	/// SDKManager gets the full JSON; only the Id field is then read, and the template makes it
	/// LocalNotifType.Invalid when the JSON has no Id.
	/// </summary>
	private void OnLocalNotification(string json)
	{
		SingletonGameObject<SDKManager>.Instance.DeepLinkNotification(json);
		var annotation = new
		{
			Id = LocalNotifType.Invalid
		};
		annotation = JsonConvert.DeserializeAnonymousType(json, annotation);
		SDKManager.RecordLocalNotification(annotation.Id, "opened");
	}

	private void HandleException(string log, string stacktrace, LogType type)
	{
		// Ignored in the editor; only Error and Exception entries reach analytics.
		if (Application.isEditor)
		{
			return;
		}
		if (type != LogType.Error && type != LogType.Exception)
		{
			return;
		}
		AnalyticsManager.RecordErrorlogEvent(log, stacktrace, 512);
	}

	/// <summary>
	/// The bundle loads from memory without blocking. The coroutine polls once per frame until the
	/// request is done, then hands request.assetBundle to the callback, which is null if Unity
	/// failed to load it.
	/// </summary>
	public void LoadAssetBundleAsync(byte[] data, Action<AssetBundle> onBundleLoaded)
	{
		AssetBundleCreateRequest streamingBundle = AssetBundle.LoadFromMemoryAsync(data);
		base.StartCoroutine(this.WaitUntilAssetBundleIsLoaded(streamingBundle, onBundleLoaded));
	}

	private IEnumerator WaitUntilAssetBundleIsLoaded(AssetBundleCreateRequest request, Action<AssetBundle> onBundleLoaded)
	{
		while (!request.isDone)
		{
			yield return null;
		}
		onBundleLoaded.SafeInvoke(request.assetBundle);
		yield break;
	}
}
