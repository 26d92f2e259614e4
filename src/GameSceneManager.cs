/*
 * Singleton that switches scenes and records CurrentSceneType. Map and board scenes are loaded
 * additively once and then toggled on later visits. Every other scene replaces the loaded ones
 * through SceneManager.LoadScene. Each LoadScene call raises SceneEvent with CurrentSceneType as
 * it stands when the call returns.
 */
using System;
using DeltaDNA;
using GameSparks.Core;
using Newtonsoft.Json;
using EvtaTix.Utilities;
using SectrLoader;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameSceneManager : SingletonGameObject<GameSceneManager>
{
	public GameSceneManager()
	{
	}

	public SceneType CurrentSceneType { get; private set; }

	private void Awake()
	{
		// High priority lets async scene loads use more time per frame, favoring load speed over
		// frame rate.
		Application.backgroundLoadingPriority = UnityEngine.ThreadPriority.High;
	}

	public void LoadStartupContent()
	{
		ContentManager.Instance.LoadFromResources("SharedElements");
		ContentManager.Instance.LoadFromResources("BoardElements");
		ContentManager.Instance.LoadFromResources("FTUEElements");
	}

	public void LoadScene(SceneType scene)
	{
		if (scene == SceneType.MapScene)
		{
			this.LoadHighestAvailableMapScene();
		}
		else if (scene == SceneType.BoardScene)
		{
			this.LoadBoardScene();
		}
		else
		{
			SceneManager.LoadScene(scene.ToString());
			this.CurrentSceneType = scene;
		}
		// For BoardScene the type is set only after the fade reaches opaque, so this event still
		// carries the earlier type.
		Events.Instance.Raise<SceneEvent>(new SceneEvent
		{
			Type = SceneEvent.EventType.LEVEL_WAS_LOADED,
			Scene = this.CurrentSceneType
		});
	}

	/// <summary>
	/// The first visit loads both scenes additively without waiting for them; later visits
	/// re-enable the maps and close the board HUD. CurrentSceneType becomes MapScene right away,
	/// even while the async loads are still running.
	/// </summary>
	private void LoadHighestAvailableMapScene()
	{
		if (!SingletonGameObject<MapController>.Exists)
		{
			SceneManager.LoadSceneAsync(SceneType.MapScene.ToString(), LoadSceneMode.Additive);
		}
		else
		{
			SingletonGameObject<MapController>.Instance.EnableMaps(true);
		}
		if (!SingletonGameObject<BoardSceneLoader>.Exists)
		{
			SceneManager.LoadSceneAsync(SceneType.BoardScene.ToString(), LoadSceneMode.Additive);
			SingletonGameObject<UIManager>.Instance.OpenMapHUD(true, true, true, true, false);
			SingletonGameObject<UIManager>.Instance.OpenBoardHUD(false);
		}
		else
		{
			SingletonGameObject<UIManager>.Instance.OpenMapHUD(true, true, true, true, false);
			SingletonGameObject<UIManager>.Instance.CloseBoardHUD(false);
		}
		Application.targetFrameRate = 60;
		this.CurrentSceneType = SceneType.MapScene;
	}

	private void LoadBoardScene()
	{
		// Queued commands are flushed before the fade. MapController and BoardSceneLoader must
		// already exist, as the map path loads both.
		SingletonGameObject<GameManager>.Instance.Commands.FlushCommandQueue();
		SingletonGameObject<ScreenFader>.Instance.FadeOutToOpaque(delegate
		{
			SingletonGameObject<MapController>.Instance.EnableMaps(false);
			SingletonGameObject<UIManager>.Instance.OpenBoardHUD(true);
			SingletonGameObject<UIManager>.Instance.CloseMapHUD(false);
			SingletonGameObject<BoardSceneLoader>.Instance.LoadBoard();
			this.CurrentSceneType = SceneType.BoardScene;
		}, 0.25f, 0f);
	}

	public bool IsSceneLoaded(SceneType scene)
	{
		// Scene names must match the SceneType enum names, since loads and lookups here use
		// ToString.
		return SceneManager.GetSceneByName(scene.ToString()).isLoaded;
	}

	public static string GetSharedUIAssetBundleName()
	{
		return "shareddownloadableelements.asset";
	}
}
