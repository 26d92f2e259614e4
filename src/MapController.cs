/*
 * Brings up the map scene and keeps it in step with game state. Start refreshes waypoints and
 * characters, enables the map and subscribes to identity, forced-refresh and daily spin events.
 * EnableMaps switches the camera, input and sector loader on or off; when enabling, it waits for
 * the loader before marking the map ready. Setting MapIsReady to true queues an FtueCommand and
 * raises the execute-command event, so readiness drives the command queue. Each refresh redraws
 * the overlay for the current region, refreshes waypoints and obstacles, and regenerates
 * navigation.
 */
using System.Collections;
using System.Collections.Generic;
using EvtaTix.RTSynchronization;
using EvtaTix.Utilities;
using UnityEngine;

public class MapController : SingletonGameObject<MapController>
{
	[SerializeField] private Camera _mainCamera;
	[SerializeField] private Map2DInputController _mapInputController;
	[SerializeField] private SECTR_Loader _sectrLoader;
	[SerializeField] private ObstacleGroup[] _obstacleGroups;

	private bool _mapIsReady = false;
	/// <summary>
	/// Each set to true, repeats included, queues another FtueCommand; setting false only stores
	/// the value.
	/// </summary>
	public bool MapIsReady
	{
		get { return _mapIsReady; }
		private set
		{
			_mapIsReady = value;
			if(_mapIsReady)
			{
				GameManager.Instance.Commands.AddCommand(new FtueCommand());
				Events.Instance.Raise(new ExecuteCommandEvent());
			}
		}
	}

	private void Start()
	{
		SingletonGameObject<MapGeometryManager>.Instance.waypointManager.RefreshWaypoints();
		CharacterManager.Instance.Init();
		EnableMaps(true);

		Events.Instance.AddListener<AuthEvent>(OnIdentityChange);
		Events.Instance.AddListener<ForceRefreshMapEvent>(OnForceRefreshMap);
        Events.Instance.AddListener<DailySpinStatusUpdatedEvent>(OnDailySpinStatusUpdated);
		
	}

    public override void OnDestroy()
	{
		Events.Instance.RemoveListener<AuthEvent>(OnIdentityChange);
		Events.Instance.RemoveListener<ForceRefreshMapEvent>(OnForceRefreshMap);
		Events.Instance.RemoveListener<AndroidBackButtonEvent>(OnAndroidBackButton);
		Events.Instance.RemoveListener<StartupCompleteEvent>(OnStartupComplete);
        Events.Instance.RemoveListener<DailySpinStatusUpdatedEvent>(OnDailySpinStatusUpdated);

        base.OnDestroy();
    }

	/// <summary>
	/// Readiness drops to false at once, and WaitForSECTR restores it after loading; the
	/// back-button listener exists only while the map is enabled.
	/// </summary>
	public void EnableMaps(bool enable)
	{
		MapIsReady = false;
		_mainCamera.enabled = enable;
		_mapInputController.gameObject.SetActive(enable);
		_sectrLoader.enabled = enable;
		if(enable)
		{
			Events.Instance.AddListener<AndroidBackButtonEvent>(OnAndroidBackButton);
			StartCoroutine(WaitForSECTR());
			RefreshMapState();
			SingletonGameObject<GameManager>.Instance.MailManager.FetchMail();
			SingletonGameObject<GameManager>.Instance.DailySpinManager.RefreshDailySpinStatus();
		}
		else
		{
			Events.Instance.RemoveListener<AndroidBackButtonEvent>(OnAndroidBackButton);
		}
		CharacterManager.Instance.EnableCharacters(enable);
	}

	public void DisableSectrLoader()
	{
		_sectrLoader.enabled = false;
	}

	private IEnumerator WaitForSECTR()
	{
		// Checks once per frame and always yields at least once before testing Loaded.
		do{ yield return null; } while (!_sectrLoader.Loaded);
		
		Events.Instance.Raise(new MapSceneLoadedEvent());

		MapGeometryManager.Instance.MapCamera.CenterOnCharacter();
		// Readiness comes one of three ways: after StartupCompleteEvent if startup isn't done,
		// after the fade-in if the screen is opaque, otherwise at once.
		if (!GameManager.Instance.IsStartUpCompleted)
		{
			Events.Instance.AddListener<StartupCompleteEvent>(OnStartupComplete);
		}
		else if (ScreenFader.Instance.IsOpaque)
		{
			ScreenFader.Instance.FadeInToTransparent( () => {

                LevelInfo level = PlayerPersistenceManager.Instance.LastPlayedLevel;

                // The quest panel is queued before MapIsReady is set, which then raises the
                // execute-command event.
                if (level.Success && !level.IsLeagueLevel && _openQuestPopupAfterLevelComplete.Contains(level.LevelId))
            	{
					GameManager.Instance.Commands.AddCommand(new OpenQuestPanelCommand());
				}

            	MapIsReady = true;
			});
		}
		else
		{
			MapIsReady = true;
		}
	}

	private void OnStartupComplete(StartupCompleteEvent evt)
	{
		// The listener removes itself, so it fires only once.
		Events.Instance.RemoveListener<StartupCompleteEvent>(OnStartupComplete);
		MapIsReady = true;
	}
	
	public void RefreshMapState()
	{
		int regionID = GameManager.Instance.RegionDataManager.CurrentRegion.DataId;
		RefreshMapState(regionID);
	}

	/// <summary>
	/// Navigation is regenerated last, after the overlay, waypoints and obstacles have been
	/// refreshed.
	/// </summary>
	public void RefreshMapState(int regionID, float time=0f)
	{
		SingletonGameObject<MapGeometryManager>.Instance.MapOverlay.Refresh(regionID, time);
		SingletonGameObject<MapGeometryManager>.Instance.waypointManager.RefreshWaypoints();
		foreach (var obstacleGroup in _obstacleGroups)
		{
			obstacleGroup.Refresh();
		}
	
		SingletonGameObject<MapGeometryManager>.Instance.PolyNav.GenerateMap(false);
	}

	private void OnIdentityChange(AuthEvent evt)
	{
		if(evt.EventType == AuthEvent.Type.IdentityChanged)
		{
			RefreshMapCharacterAndProps();
		}
	}

	private void OnForceRefreshMap(ForceRefreshMapEvent evt)
	{
		RefreshMapCharacterAndProps();
	}

	private void RefreshMapCharacterAndProps()
	{
		CharacterManager.Instance.ResetAllCharacters();
		RefreshMapState();
		Events.Instance.Raise(new IsoSectorRefreshEvent());
	}
    
    private void OnAndroidBackButton(AndroidBackButtonEvent evt)
	{
        int popupCount = UIManager.Instance.PopupCount;
		// The back button is ignored while popups are open or input is blocked, unless the chat
		// bubble is the only popup; one chat bubble shows the quit prompt, two popups do not.
		if(popupCount != 0 || UIManager.Instance.BlockingInput)
		{
			bool showingChatBox = UIManager.Instance.IsPopupActive<ChatBubblePopupController>();
			if(!showingChatBox || (showingChatBox && popupCount > 1))
				return;
		}

		UIManager.Instance.OpenPopup<MessagePopupController>().Init(MessagePopupController.MessageType.Confirm, "Msg_Quit_Game_Confirmation", "Title_Quit_Game", true, (bool confirm) => {

			if (confirm)
			{
				// Confirming sends the app to the background rather than quitting it.
				PlatformUtils.SendApplicationToBackground();
			}

		});
	}

     private void OnDailySpinStatusUpdated(DailySpinStatusUpdatedEvent evt)
    {
        DailySpinManager dailySpinManager = GameManager.Instance.DailySpinManager;
        // An unseen free spin is marked as shown before being queued, so it is offered once per
        // session; otherwise the HUD indicator shows whether a free spin is next.
        if (dailySpinManager.GetNextAvailableDailySpinType() == DailySpinType.FREE_SPIN && !dailySpinManager.IsDailySpinShownThisSession)
        {
            dailySpinManager.IsDailySpinShownThisSession = true;
			GameManager.Instance.Commands.AddCommand(new OpenDailySpinCommand(), MapIsReady);

            AnalyticsManager.RecordDailySpinEvent("free_spin_shown", null);
        }
        else
        {
            Events.Instance.Raise(new NoticesController.DailySpinHUDEvent() { Enable = dailySpinManager.GetNextAvailableDailySpinType() == DailySpinType.FREE_SPIN  });
        }
    }

	#region Private Fields

	/// <summary>
	/// Level ids whose successful completion opens the quest panel when the map returns.
	/// </summary>
	private static readonly List<int> _openQuestPopupAfterLevelComplete = new List<int>() { 2,3,4,5 };

	#endregion
}
