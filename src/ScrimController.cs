using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using EvtaTix.Constants;
using EvtaTix.Utilities;
using EvtaTix.LevelEditor;

/// <summary>
/// Component attached to game objects to track if that object
/// has been removed from the scrim (as well as unattached to this object)
/// </summary>
public class ScrimGameObjectTracker : MonoBehaviour
{
	/// <summary>
	/// Set once the object has left the scrim, so OnDestroy does not try to remove it a second
	/// time.
	/// </summary>
	public bool RemovedFromScrim { get; set; }
	/// <summary>
	/// Set while a fade-out is pending removal; OnDestroy skips the object then, because the tween
	/// callback will finish the removal.
	/// </summary>
	public bool InQueueToBeRemoved { get; set; }

	private void OnDestroy()
	{
		// Exists is checked first so that destroying objects during shutdown does not create or
		// touch a controller that is already gone.
		if (SingletonGameObject<ScrimController>.Exists
			&& !RemovedFromScrim
			&& !InQueueToBeRemoved)
		{
			// bypassUnScrimming is true because the object is being destroyed, so restoring its
			// layer and materials would be wasted work.
			SingletonGameObject<ScrimController>.Instance.RemoveGameObjectFromScrim(this.gameObject, true, true);
		}
	}
}

/// <summary>
/// Just for testing.
/// </summary>
public class ScrimTester : MonoBehaviour
{
	public bool _pushScrimLayer = false;
	public bool _popScrimLayer = false;

	public GameObject[] ScrimObjects;

	void Update()
	{
		if (_pushScrimLayer)
		{
			_pushScrimLayer = false;
			SingletonGameObject<ScrimController>.Instance.PushScrimLayer(ScrimObjects);
		}

		if (_popScrimLayer)
		{
			_popScrimLayer = false;
			SingletonGameObject<ScrimController>.Instance.PopScrimLayer();
		}
	}
}

public class ScrimCamera : MonoBehaviour
{
	[SerializeField]
	private Camera _scrimCamera = null;
	[SerializeField]
	private Camera _mainCamera = null;

	public void Update()
	{
		// Keeps the scrim camera's zoom in step with the main camera only while the scrim is
		// shown, so that lit objects line up with the dimmed scene.
		if(_scrimCamera.enabled == true)
		{
			_scrimCamera.orthographicSize = _mainCamera.orthographicSize;
		}
	}
}

/// <summary>
/// A Singleton for managing the Scrim overlay.
/// </summary>
public class ScrimController : SingletonGameObject<ScrimController>
{
	#region Constants

	public enum ScrimImageState
	{
		On,
		Off,
	}

	#endregion

	#region Variables

	[SerializeField]
	private CanvasGroup _rootCanvasGroup = null;
	[SerializeField]
	public Image _scrimImage = null;
	[SerializeField]
	public GameObject _invisRect = null;
	[SerializeField]
	private Shader _scrimUnlitShader = null;
	[SerializeField]
	private Shader _scrimParticleShaderAdditive = null;
	[SerializeField]
	private Shader _scrimParticleShaderAlpha = null;
	[SerializeField]
	private float _scrimFadeDuration = 0.2f;

	/// <summary>
	/// Only the top layer is lit; lower layers wait underneath and are re-enabled when the layers
	/// above them pop.
	/// </summary>
	private Stack<ScrimLayer> _layerStack = new Stack<ScrimLayer>();
	/// <summary>
	/// Maps each scrimmed object to its one owning layer, so an object never sits in two layers at
	/// once.
	/// </summary>
	private Dictionary<GameObject, ScrimLayer> _gameObjectScrimDictionary = new Dictionary<GameObject, ScrimLayer>();
	/// <summary>
	/// Holds IDs of emptied layers that are not on top; PopScrimLayer discards them once they reach
	/// the top.
	/// </summary>
	private HashSet<int> _invalidLayerIDs = new HashSet<int>();
	private int _nextScrimLayerID = 0;
	private int _guiLayerMask;
	private int _scrimLayerMask;
	private Camera _scrimCamera;
	private Color _scrimColorDark;
	private Color _scrimColorInvisible;
	private LTDescr _scrimTweenDescr;
	/// <summary>
	/// A multicast delegate that is run once and then cleared in LateUpdate, so each queued action
	/// fires a single time.
	/// </summary>
	private Action _lateUpdateActions;

	#endregion

	#region Properties

	public bool InputBlocked { get { return _invisRect.activeInHierarchy; } }
	public bool ScrimEnabled { get { return (_layerStack.Count > 0); } }

	#endregion

	#region Methods (MonoBehaviour)

	void Awake()
	{
		_guiLayerMask = LayerMask.NameToLayer("UI");
		_scrimLayerMask = LayerMask.NameToLayer(Constants.ScrimLayerName);
		_scrimImage.gameObject.SetActive(false);
		_scrimColorDark = _scrimImage.color;
		// This is the dark colour with alpha set to 0, so fades only change opacity and never hue.
		_scrimColorInvisible = new Color(_scrimImage.color.r , _scrimImage.color.g, _scrimImage.color.b , 0f);
		this.SetScrimColor(_scrimColorInvisible);
	}

	void Start()
	{
		_invisRect.SetActive(false);
	}

	void LateUpdate()
	{
		if(_lateUpdateActions != null)
		{
			// The field is nulled after invocation, so actions added during the call are dropped
			// rather than run next frame.
			_lateUpdateActions();
			_lateUpdateActions = null;
		}
	}

	#endregion

	#region Methods (General)

	// The reset method should be used to put the ScrimController back into its default state.
	public void Reset()
	{
		while (_layerStack.Count > 0)
		{
			PopScrimLayer();
		}
	}

	/// <summary>
	/// Pushes a new Scrim Layer onto the stack, and adds the GameObjects 
	/// in gameObjectsArray to that layer.
	/// </summary>
	/// <param name="gameObjectsArray">Game objects to be added to the new scrim layer.</param>
	/// <returns>The ScrimLayer ID of the new ScrimLayer.</returns>
	public int PushScrimLayer(GameObject[] gameObjectsArray, bool useInvisibleScrim = false)
	{
		// Only one layer is lit at a time, so the layer underneath is dimmed before the new one
		// goes on top.
		if (_layerStack.Count > 0)
		{
			ScrimLayer currentLayer = _layerStack.Peek();
			currentLayer.DisableScrim();
		}
		else
		{
			// This runs only for the first layer. The root canvas stops taking raycasts until the
			// last layer is popped again.
			SetupCamera();
			_rootCanvasGroup.blocksRaycasts = false;
		}

		SetScrimImageState(ScrimImageState.On, useInvisibleScrim);

		ScrimLayer newScrimLayer = new ScrimLayer(_nextScrimLayerID);
		_layerStack.Push(newScrimLayer);

		// The layer is pushed before its objects are added, so AddGameObjectsToActiveScrimLayer
		// finds it with Peek and does not recurse into another push.
		AddGameObjectsToActiveScrimLayer(gameObjectsArray);
		newScrimLayer.UsesInvisibleScrim = useInvisibleScrim;
		newScrimLayer.EnableScrim();

		// The returned ID is the one this layer was built with; the counter moves on after that,
		// so IDs are never reused.
		return _nextScrimLayerID++;
	}

	/// <summary>
	/// Pops top scrim layer and removes gameObjects in that layer.
	/// </summary>
	public void PopScrimLayer()
	{
		if (_layerStack.Count <= 0)
		{
			DebugLog.LogWarning("Calling PopScrimLayer() when there is nothing to pop!");
			return;
		}

		// Remove top layer.
		ScrimLayer topLayer = _layerStack.Pop();
		// popEmptyLayer is false here because this layer has already been popped, and invalidating
		// it would pop the next layer too.
		RemoveAllGameObjectsFromLayer(topLayer, false);
		
		// Remove any previously invalidated layers.
		while (_layerStack.Count > 0 && _invalidLayerIDs.Contains(_layerStack.Peek().LayerID))
		{
			// Layers that emptied while they were buried are dropped here, so the next lit layer
			// is never an empty one.
			topLayer = _layerStack.Pop();
			_invalidLayerIDs.Remove(topLayer.LayerID);
		}

		if (_layerStack.Count > 0)
		{
			topLayer = _layerStack.Peek();
			SetScrimImageState(ScrimImageState.On, topLayer.UsesInvisibleScrim);
			topLayer.EnableScrim();
		}
		else
		{
			SetScrimImageState(ScrimImageState.Off);
			_rootCanvasGroup.blocksRaycasts = true;
			if(_scrimCamera != null)
			{
				_scrimCamera.enabled = false;
			}
		}
	}

	/// <summary>
	/// Add a list of game objects to the currently active scrim layer.
	/// </summary>
	/// <param name="gameObjectsArray">Array of game objects to add to the scrim.</param>
	public void AddGameObjectsToActiveScrimLayer(GameObject[] gameObjectsArray)
	{
		if (_layerStack.Count <= 0)
		{
			// With an empty stack, adding objects starts a new layer rather than failing.
			this.PushScrimLayer(gameObjectsArray);
			return;
		}

		ScrimLayer activeScrimLayer = _layerStack.Peek();

		for (int i = 0, len = gameObjectsArray.Length; i < len; ++i)
		{
			this.AddGameObjectToScrimLayer(gameObjectsArray[i], activeScrimLayer);
		}
	}

	/// <summary>
	/// Adds a single game object to the currently active scrim layer.
	/// This is useful for cases where we need the game object 
	/// to appear in a dark layer that is currently in the scrim 
	/// and we need it to appear in front of another game object that 
	/// is already in that layer.
	/// </summary>
	/// <param name="gameObj">Game object to be added to the scrim.</param>
	/// <param name="forceCreateNewScrim">If this is set to true, a new scrim layer will be created, which lets us clean up the scrimmed object in reverse order</param>
	public void AddGameObjectToActiveScrimLayer(GameObject gameObj, bool forceCreateNewScrim = false)
	{
		if (_layerStack.Count <= 0 || forceCreateNewScrim)
		{
			this.PushScrimLayer(new[] { gameObj });
			return;
		}

		ScrimLayer activeScrimLayer = _layerStack.Peek();
		this.AddGameObjectToScrimLayer(gameObj, activeScrimLayer);
	}

	/// <summary>
	/// Removes multiple GameObjects from the scrim, searching all the scrim layers.
	/// </summary>
	/// <param name="gameObjectsArray">Array of GameObjects to be returned to their original rendering layer.</param>
	public void RemoveGameObjectsFromScrim(GameObject[] gameObjectsArray, bool bypassUnScrimming = false)
	{
		if (_layerStack.Count <= 0)
		{
			DebugLog.LogWarning("Calling RemoveGameObjectsFromScrim(...) when there are no layers to remove them from!");
			return;
		}

		for (int i = 0, len = gameObjectsArray.Length; i < len; ++i)
		{
			RemoveGameObjectFromScrim(gameObjectsArray[i], bypassUnScrimming);
		}
	}

	/// <summary>
	/// Removes a single GameObject from the scrim, searching all the scrim layers and returns it to its original rendering layer.
	/// Also destroys the ScrimGameObjectTracker that was attached to the game object.
	/// </summary>
	/// <param name="gameObj">The GameObject to be returned to its original rendering layer.</param>
	/// <param name="bypassUnScrimming">
	/// Set this to true if you do not want to invoke the UnScrim() 
	/// methods for the removed game objects. This is useful if it 
	/// is known that the game objects are going to be destroyed 
	/// immediately.
	/// </param>
	public void RemoveGameObjectFromScrim(GameObject gameObj, bool bypassUnScrimming = false, bool popEmptyLayer = true)
	{
		if (gameObj == null)
		{
			DebugLog.LogWarning("Error: RemoveGameObjectFromScrim(...) was passed a NULL GameObject to remove!");
			return;
		}

		if (_gameObjectScrimDictionary.ContainsKey(gameObj))
		{
			ScrimLayer layer = _gameObjectScrimDictionary[gameObj];
			ScrimGameObjectTracker gameObjTracker = gameObj.GetComponent<ScrimGameObjectTracker>();
			// Only the very last object of the very last layer waits for the fade to invisible, so
			// it stays lit until the scrim has faded out.
			if (_layerStack.Count == 1 && layer.Count() == 1 && !bypassUnScrimming)
			{
				// The flag stops the tracker's OnDestroy from starting a second removal while the
				// tween is still running.
				gameObjTracker.InQueueToBeRemoved = true;
				TweenScrimColor(_scrimColorInvisible, () =>
				{
					layer.RemoveGameObject(gameObj, bypassUnScrimming);
					gameObjTracker.RemovedFromScrim = true;
					Destroy(gameObjTracker);
					_gameObjectScrimDictionary.Remove(gameObj);

					if (layer.IsEmpty() && popEmptyLayer)
					{
						InvalidateScrimLayer(layer.LayerID);
					}
				});
			}
			else
			{
				layer.RemoveGameObject(gameObj, bypassUnScrimming);
				gameObjTracker.RemovedFromScrim = true;
				Destroy(gameObjTracker);
				_gameObjectScrimDictionary.Remove(gameObj);

				if (layer.IsEmpty() && popEmptyLayer)
				{
					InvalidateScrimLayer(layer.LayerID);
				}
			}
		}
	}

	public bool IsGameObjectInActiveScrimLayer(GameObject gameObj)
	{
		if (_layerStack.Count > 0)
		{
			return _layerStack.Peek().LayerContainsGameObject(gameObj);
		}

		return false;
	}

	public bool IsGameObjectInAnyScrimLayer(GameObject gameObj)
	{
		foreach(var scrimlayer in _layerStack.ToArray())
		{
			if(scrimlayer.LayerContainsGameObject(gameObj))
			{
				return true;
			}
		}

		return false;
	}

	public void BlockInput(bool active)
	{
		_invisRect.SetActive(active);
		// Moving the blocker to the last sibling draws it above every other child, so it catches
		// the raycasts.
		_invisRect.transform.SetAsLastSibling();
	}

	public void AddLateUpdateAction(Action action)
	{
		_lateUpdateActions += action;
	}

	/// <summary>
	/// Clears the scrim layers.
	/// </summary>
	public void ClearScrimLayers()
	{
		while(_layerStack.Count > 0)
		{
			PopScrimLayer();
		}
	}

	void AddGameObjectToScrimLayer(GameObject gameObj, ScrimLayer layer)
	{
		if (gameObj == null)
		{
			DebugLog.LogWarning("Trying to add a null GameObject to the scrim.");
			return;
		}

		if (_gameObjectScrimDictionary.ContainsKey(gameObj))
		{
			// Adding an object to the layer it is already in does nothing.
			if (_gameObjectScrimDictionary[gameObj] == layer)
			{
				return;
			}

			DebugLog.LogWarning("GameObject is being moved to another scrim layer: " + gameObj.name);

			// The existing ScrimObject is taken out before removal, so its saved original state
			// carries over to the new layer rather than being captured again from the scrimmed
			// state.
			ScrimObject scrimObj = _gameObjectScrimDictionary[gameObj].GetScrimObject(gameObj);
			// bypassUnScrimming is true so the object stays scrimmed while it moves between
			// layers.
			RemoveGameObjectFromScrim(gameObj, true);
			layer.AddScrimObject(gameObj, scrimObj);
		}
		else
		{
			layer.AddGameObject(gameObj, _guiLayerMask, _scrimLayerMask, _scrimUnlitShader, _scrimParticleShaderAdditive, _scrimParticleShaderAlpha);
		}

		// The old tracker was destroyed during removal, so every add attaches a fresh one.
		gameObj.AddComponent<ScrimGameObjectTracker>();
		_gameObjectScrimDictionary[gameObj] = layer;
	}

	void RemoveAllGameObjectsFromLayer(ScrimLayer layer, bool popEmptyLayer = true)
	{
		List<GameObject> gameObjectsList = new List<GameObject>();
		// Keys are collected first, because removal changes the dictionary and a dictionary cannot
		// be changed while it is enumerated.
		foreach (KeyValuePair<GameObject, ScrimLayer> kvp in _gameObjectScrimDictionary)
		{
			if (kvp.Value == layer)
			{
				gameObjectsList.Add(kvp.Key);
			}
		}

		foreach (GameObject go in gameObjectsList)
		{
			this.RemoveGameObjectFromScrim(go, false, popEmptyLayer);
		}

		if (!layer.IsEmpty())
		{
			DebugLog.LogWarning("Scrim layer is not empty!");
		}
	}

	void InvalidateScrimLayer(int layerID)
	{
		if (_layerStack.Count <= 0)
		{
			DebugLog.LogWarning("Calling InvalidateScrimLayer(...) when there are no layers to invalidate!");
			return;
		}

		// A layer on top is popped at once; a buried layer is only marked and is cleared when the
		// layers above it pop.
		if (_layerStack.Peek().LayerID == layerID)
		{
			this.PopScrimLayer();
		}
		else if (!_invalidLayerIDs.Contains(layerID))
		{
			_invalidLayerIDs.Add(layerID);
		}
	}

	#endregion

	#region Methods (Scrim control)

	void SetScrimColor(Color scrimColor)
	{
		_scrimImage.color = scrimColor;
	}

	void CancelScrimTween()
	{
		if (_scrimTweenDescr != null)
		{
			// The field is cleared before cancelling because cancel with true runs the completion
			// callback, which would otherwise act on a descriptor that is out of date.
			int id = _scrimTweenDescr.id;

			_scrimTweenDescr = null;

			if (LeanTween.isTweening(id))
			{
				LeanTween.cancel(id, true);
			}
		}
	}

	LTDescr TweenScrimColor(Color targetColor, Action callback)
	{
		CancelScrimTween();

		_scrimImage.gameObject.SetActive(true);

		LTDescr ltDescr = null;
		
		// When the colour already matches, no tween starts and the callback runs at once, so the
		// method returns null.
		if (!_scrimImage.color.Equals(targetColor))
		{
			ltDescr = LeanTween.value(gameObject, SetScrimColor, _scrimImage.color, targetColor, _scrimFadeDuration);
			if(callback != null)
			{
				ltDescr.setOnComplete(callback);
			}
		}
		else
		{
			if(callback != null)
			{
				callback();
			}
		}

		return ltDescr;
	}

	void ScrimFadeInCompleteCallback()
	{
		_scrimTweenDescr = null;
	}

	void ScrimFadeOutCompleteCallback()
	{
		_scrimTweenDescr = null;

		// The image is deactivated only after the fade-out ends, so it stays visible while its
		// alpha goes to 0.
		_scrimImage.gameObject.SetActive(false);
	}

	public void SetScrimImageState(ScrimImageState changeType, bool useInvisibleColor = false)
	{
		switch (changeType)
		{
			case ScrimImageState.On:
			_scrimTweenDescr = TweenScrimColor(useInvisibleColor ? _scrimColorInvisible : _scrimColorDark, ScrimFadeInCompleteCallback);
			break;
			case ScrimImageState.Off:
			_scrimTweenDescr = TweenScrimColor(_scrimColorInvisible, ScrimFadeOutCompleteCallback);
			break;
		}
	}
	#endregion

	void SetupCamera()
	{
		GameObject scrimCamera = null;
		if(LevelEditorManager.IsEditMode)
		{
			scrimCamera = GameObject.FindWithTag("BoardScrimCamera");
			if (scrimCamera == null)
			{
				return;
			}
			_scrimCamera = scrimCamera.GetComponent<Camera>();
			if (_scrimCamera != null)
			{
				_scrimCamera.clearFlags = CameraClearFlags.Depth;
				_scrimCamera.transform.localPosition = Vector3.zero;
				_scrimCamera.transform.localRotation = Quaternion.identity;
				_scrimCamera.cullingMask = LayerMask.GetMask(Constants.ScrimLayerName);
				_scrimCamera.orthographicSize = Camera.main.orthographicSize;
				_scrimCamera.fieldOfView = Camera.main.fieldOfView;
				_scrimCamera.enabled = true;
			}
		}
		else if(SingletonGameObject<GameSceneManager>.Instance.CurrentSceneType == SceneType.MapScene)
		{
			scrimCamera = GameObject.FindWithTag("MapScrimCamera");
			if (scrimCamera == null)
			{
				return;
			}
			_scrimCamera = scrimCamera.GetComponent<Camera>();
			if (_scrimCamera != null)
			{
				// Depth-only clearing draws the scrim-layer objects over the main camera's image,
				// which has already been dimmed.
				_scrimCamera.clearFlags = CameraClearFlags.Depth;
				_scrimCamera.transform.localPosition = Vector3.zero;
				_scrimCamera.transform.localRotation = Quaternion.identity;
				_scrimCamera.cullingMask = LayerMask.GetMask(Constants.ScrimLayerName);
				_scrimCamera.orthographicSize = Camera.main.orthographicSize;
				_scrimCamera.fieldOfView = Camera.main.fieldOfView;
				_scrimCamera.enabled = true;
			}
		}
		else if (SingletonGameObject<GameSceneManager>.Instance.CurrentSceneType == SceneType.BoardScene)
		{
			scrimCamera = GameObject.FindWithTag("BoardScrimCamera");
			if (scrimCamera == null)
			{
				return;
			}
			_scrimCamera = scrimCamera.GetComponent<Camera>();
			if (_scrimCamera != null)
			{
				_scrimCamera.clearFlags = CameraClearFlags.Depth;
				_scrimCamera.transform.localPosition = Vector3.zero;
				_scrimCamera.transform.localRotation = Quaternion.identity;
				_scrimCamera.cullingMask = LayerMask.GetMask(Constants.ScrimLayerName);
				_scrimCamera.orthographicSize = Camera.main.orthographicSize;
				_scrimCamera.fieldOfView = Camera.main.fieldOfView;
				_scrimCamera.enabled = true;
			}
		}
	}
}
