using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EvtaTix.Utilities;
using EvtaTix.LevelEditor;

#pragma warning disable 618, 649
/// <summary>
/// GameCanvas acts as a persisting UIGroup, also containing different UIGroups for elements.
/// </summary>
[RequireComponent(typeof(Canvas))]
public class GameCanvas : PersistentSingletonGameObject<GameCanvas> {
	public Action onCanvasMergedInto;

	[Header("UI Groups:")]
	[SerializeField] private UIGroup _backgroundUIGroup;
	[SerializeField] private UIGroup _hudUIGroup;
	[SerializeField] private UIGroup _fullscreenPopupUIGroup;
	[SerializeField] private UIGroup _popupUIGroup;
    [SerializeField] private UIGroup _loadingUIGroup;
	[SerializeField] private UIGroup _cinematicUIGroup;
	
	[Header("Canvas:")]
	[SerializeField] private CanvasScaler _canvasScaler;
	
	private bool _isNotchedDevice = false;

	private RectTransform _rectTransform;
	private Canvas _canvas;

	private ScreenOrientation _currentOrientation;
	private AspectRatio _currentRatio;
	private float _currentAbsoluteRatio;

	private Rect _lastSafeArea = new Rect(0, 0, 0, 0);

	public ScreenOrientation CurrentOrientation { get { return _currentOrientation; } }
	public AspectRatio Ratio { get { return _currentRatio; } }
	public Canvas Canvas { get { return _canvas; } }
	public bool IsNotchedDevice { get { return _isNotchedDevice; } }
	
	/// <summary>
	/// Only the surviving singleton initialises itself; a duplicate canvas hands its background and
	/// HUD children to the instance and stops before registering listeners or calling base.Awake.
	/// </summary>
	public override void Awake() {
		// if this game object isn't an existing singleton instance, don't bother.
		if (!GameCanvas.Exists)
			return;
		// merge into new game canvas if we're not the instance.
		if (this != GameCanvas.Instance) {
			// The duplicate is destroyed inside MergeFrom, so nothing after this call may touch
			// its own fields.
			GameCanvas.Instance.MergeFrom(this);
			return;
		}
		
		_rectTransform = GetComponent<RectTransform>();
		_canvas = GetComponent<Canvas>();
		
		Events.Instance.AddListener<ApplicationRestartEvent>(OnApplicationRestartEvent);
		Events.Instance.AddListener<SceneEvent>(HandleSceneEvent);
		
		base.Awake();
	}

	private void Start() {
		// Runs once at start so orientation, ratio and scaler match are set before any resize
		// callback arrives.
		OnRectTransformDimensionsChange();
	}

	public override void OnDestroy() {
		Events.Instance.RemoveListener<ApplicationRestartEvent>(OnApplicationRestartEvent);
		Events.Instance.RemoveListener<SceneEvent>(HandleSceneEvent);

		base.OnDestroy();																					
	}

	private void OnApplicationRestartEvent(ApplicationRestartEvent msg) {
		// Only background and HUD are reset on restart; popup, fullscreen popup, loading and
		// cinematic groups keep their contents.
		_backgroundUIGroup.Reset();
		_hudUIGroup.Reset();
	}

	private void HandleSceneEvent(SceneEvent msg) {
		switch (msg.Type) {
			case SceneEvent.EventType.SceneUnloaded:
				// Same groups as on restart, so persistent HUD and background pieces from the old
				// scene do not leak into the next one.
				_backgroundUIGroup.Reset();
				_hudUIGroup.Reset();
				break;
			default:
				break;
		}
	}
	/// <summary>
	/// Converts a View Point given(x, y in (0 -> 1) where center is 0.5, 0.5) to a cartesian space centered at UI.
	/// </summary>
	/// <returns>The space to the view space from the center of UI coordinate.</returns>
	/// <param name="viewPos">View position.</param>
	/// <param name="scaled">If set to <c>true</c> scaled.</param>
	public Vector3 ViewSpaceToCanvasSpace(Vector3 viewPos, bool scaled = false) {		
		// Shifts the origin to the centre, e.g. a view point (0.75, 0.25) on an 800x600 canvas
		// gives (200, -150).
		viewPos.x -= 0.5f;
		viewPos.y -= 0.5f;
		
		Vector3 canvasDimensions = new Vector3(_rectTransform.rect.width, _rectTransform.rect.height, 0);
		Vector3 sizedPos = new Vector3(canvasDimensions.x * viewPos.x, canvasDimensions.y * viewPos.y, _rectTransform.localPosition.z);

		// Unscaled results are in canvas units; scaled multiplies by the canvas's own local scale.
		if (scaled) {
			sizedPos.x *= _rectTransform.localScale.x;
			sizedPos.y *= _rectTransform.localScale.y;
		}
		
		return sizedPos;
	}
	/// <summary>
	/// Merges another canvas instances into this one.
	/// This is used if multiple canvase instances exist, to ensure everything persists correctly.
	/// </summary>
	/// <param name="otherCanvas">Other canvas.</param>
	public void MergeFrom(GameCanvas otherCanvas) {
		// Background children move before HUD children, and worldPositionStays is false so they
		// keep their local layout under the new parent.
		foreach(Transform child in otherCanvas.GetAllBackgroundChildren()) {
			child.SetParent(_backgroundUIGroup.CachedTransform, false);
			// Lets any component below the moved child react to its new canvas; children without a
			// receiver are skipped silently.
			child.BroadcastMessage("UpdateParentCanvas", SendMessageOptions.DontRequireReceiver);
		}

		foreach(Transform child in otherCanvas.GetAllHUDChildren()) {
			child.SetParent(_hudUIGroup.CachedTransform, false);
			child.BroadcastMessage("UpdateParentCanvas", SendMessageOptions.DontRequireReceiver);
		}
		
		// The other canvas is destroyed only after its children have been moved out, so they
		// survive.
		Destroy(otherCanvas.gameObject);

        if (onCanvasMergedInto != null)
            onCanvasMergedInto();
	}

	/// <summary>
	/// Clears all UI Groups
	/// </summary>
	public void ClearAll() {
		// Loading and cinematic groups are left untouched.
		_backgroundUIGroup.ClearAll();
		_hudUIGroup.ClearAll();
		_fullscreenPopupUIGroup.ClearAll();
		_popupUIGroup.ClearAll();
	}

	/// <summary>
	/// Clears only the background UI Group. This is generally used when transitioning between scenes
	/// from a hard loading stage (ie, loading to the main section)
	/// </summary>
	public void ClearBackground() {
		_backgroundUIGroup.ClearAll();
	}
	
	public Transform GetHUDTransform() {
		return _hudUIGroup.CachedTransform;
	}

	public Transform GetPopupTransform(bool fullscreen) {
		return (!fullscreen) ? _popupUIGroup.CachedTransform : _fullscreenPopupUIGroup.CachedTransform;
	}

	public Transform GetCinematicTransform() {
		return _cinematicUIGroup.CachedTransform;
	}

	/// <summary>
	/// This destroys a transform on the hud.
	/// </summary>
	/// <param name="childName"></param>
	public void RemoveChildFromHUD(string childName) {
		_hudUIGroup.RemoveChild(childName);	// searches for the UI element on the hud group.
	}
	
	public List<Transform> GetAllHUDChildren() {
		// An unassigned group yields an empty list so a merge still completes.
		if (_hudUIGroup == null) { 
			DebugLog.LogError("HUD group unassigned when merging from Canvas: " + gameObject.name);
			return new List<Transform>();
		}
		return _hudUIGroup.GetAllChildren();
	}

	public List<Transform> GetAllBackgroundChildren() {
		if (_backgroundUIGroup == null) { 
			DebugLog.LogError("Background group unassigned when merging from Canvas: " + gameObject.name);
			return new List<Transform>();
		}
		return _backgroundUIGroup.GetAllChildren();
	}
	
	private void OnRectTransformDimensionsChange() {
		// if game canvas hasn't been initialized, bail out
		if (!GameCanvas.Exists || GameCanvas.Instance != this)
			return;

		// Re-fetched because this callback can fire before Awake has cached it.
		_rectTransform = GetComponent<RectTransform>();

		// Orientation comes from the canvas rect, not the device setting: wider than tall counts
		// as landscape, a square rect as portrait.
		ScreenOrientation orientation = _rectTransform.rect.width > _rectTransform.rect.height ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
		// With the portrait feature gated off, everything is treated as landscape, so a rotation
		// never raises an event.
		if (GameManager.Exists && GameManager.Instance.FeatureGates.IsFeatureDisabled(FeatureGates.FeatureType.PORTRAIT_MODE))
			orientation = ScreenOrientation.LandscapeLeft;

		// Orientation hasn't changed, so don't update anything
		if (_currentOrientation == orientation)
			return;

		_currentOrientation = orientation;
		_currentRatio = GetAspectInfo();
		_currentAbsoluteRatio = ((float)Screen.width / (float)Screen.height);

		Events.Instance.Raise(new UIOrientationChangedEvent() { NewRatio = _currentRatio, NewAbsoulteRatio = _currentAbsoluteRatio });
	}
	
	public AspectRatio GetAspectInfo() {
		// 4:3 (double)
		AspectRatio ratio = AspectRatio.ThreeByFour;

		// Reset to an even width/height blend before the ratio checks, so a special value from an
		// earlier call never sticks.
		_canvasScaler.matchWidthOrHeight = 0.5f;

		// when landscape, width is the x. Portrait x is height
		float x = Screen.width;
		float y = Screen.height;

		// Landscape ratios are above 1, portrait ones below, e.g. 2436x1125 gives about 2.17.
		var point = x / y;

		// Bands are half-open and checked in order; a ratio in no band, such as 0.9 to 1.3 or 2.3
		// and above, keeps the ThreeByFour default.
		if (point >= 1.3f && point < 1.5f) {
			ratio = AspectRatio.FourByThree;
		}
		else if (point >= 1.5f && point < 1.69f) {
			ratio = AspectRatio.SixteenByTen;
		}
		else if (point >= 1.69f && point < 1.92f) {
			ratio = AspectRatio.SixteenByNine;
		}
		// Added for new xs max
		else if (point >= 1.92f && point < 2.11f) {
			ratio = AspectRatio.EighteenAndHalfByNine;
		}
		// added for iPhone X
		else if (point >= 2.11f && point < 2.3f) {
			ratio = AspectRatio.EightTwelveAndThreeSeventyFive;
			// Leans the scaler slightly towards height for the widest landscape band.
			_canvasScaler.matchWidthOrHeight = 0.55f;
		}
		else if (point >= 0.44f && point < 0.47f) {
			// This band is matched by width alone.
			ratio = AspectRatio.ThreeSeventyFiveAndEightTwelve;
			// iPhone X has a bottom rounded handle, so overall the top will never be directly above the portion where it is rectangular.
			_canvasScaler.matchWidthOrHeight = 0.0f;
		}
		else if (point >= 0.47f && point < 0.52f) {
			ratio = AspectRatio.NineByEighteenAndHalf;
		}
		else if (point >= 0.52f && point < 0.58f) {
			ratio = AspectRatio.NineBySixteen;
		}
		else if (point >= 0.58f && point < 0.68f) {
			ratio = AspectRatio.TenBySixteen;
		}
		else if (point >= 0.68f && point < 0.82f) {
			ratio = AspectRatio.ThreeByFour;
		}

		return ratio;
	}

	public Vector3 WorldToViewSpace(Vector3 worldPosition) {
		var viewportPoint = Camera.main.WorldToViewportPoint(worldPosition);
		return viewportPoint;
	}

	public Vector3 WorldToScreenPosition(Vector3 worldPosition) {
		Vector2 screenPoint = Camera.main.WorldToScreenPoint(worldPosition);
		return screenPoint;
	}

	public Vector3 WorldToCanvasPosition(Vector3 worldPosition) {
		Vector2 screenPoint = Camera.main.WorldToScreenPoint(worldPosition);
		return ScreenToCanvasPosition(screenPoint);
	}

	public Vector3 ScreenToCanvasPosition(Vector3 screenPosition) {
		Vector2 canvasPosition;
    	RectTransformUtility.ScreenPointToLocalPointInRectangle( _rectTransform, screenPosition, _canvas.worldCamera, out canvasPosition );
		return _rectTransform.TransformPoint(canvasPosition);
	}
}

public class UIOrientationChangedEvent : GameEvent {
	public AspectRatio NewRatio;
	public float NewAbsoulteRatio;
}
