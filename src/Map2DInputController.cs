/*
 * Turns touch input into map actions: taps select props or bounce sprites, a long press on a
 * custom prop group starts an item-select timer and then opens prop selection, one-finger drags
 * pan the camera target and pinches zoom. The touch handlers are subscribed in Awake and removed
 * in OnDestroy. Accumulated drag distance, pinch dampening and the item-selected flag carry state
 * between callbacks, and finger up clears them. Input is skipped while the UI manager reports map
 * input blocked or the finger is over GUI.
 */
using UnityEngine;
using Lean.Touch;
using System.Collections.Generic;

public class Map2DInputController : MonoBehaviour
{
    [SerializeField] private MapCamera _mapCamera;
	[SerializeField] private float _inputSpeedModifier = 0.15f;
    /// <summary>
    /// Scaled screen movement summed over a hold; once it reaches _holdMovementThreshold the press
    /// counts as a drag, not a long press.
    /// </summary>
    private Vector2 _fingerTotalScaledDelta;
	[SerializeField] private float _holdMovementThreshold = 10;

	/// <summary>
	/// Last pan delta, reapplied by TranslateCameraTarget once the finger lifts.
	/// </summary>
	private Vector3 _worldDelta;
	private UIManager _uiController;
	[SerializeField] private LayerMask _collisionMask;

    /// <summary>
    /// Drops to 0 during a pinch and climbs back to 1, so the first pan frames after zooming move
    /// less.
    /// </summary>
    private float _pinchDampening = 1.0f;

    private ItemSelectTimer _itemTimer;
    private bool _itemSelected;

    protected virtual void Awake()
    {
        LeanTouch.OnFingerUp += OnUserFingerUp;
        LeanTouch.OnFingerSet += OnUserHeldDown;
		LeanTouch.OnFingerTap += OnUserFingerTap;
		LeanTouch.OnGesture += OnUserGesture;
    }

    protected virtual void OnDestroy()
    {
        LeanTouch.OnFingerUp -= OnUserFingerUp;
        LeanTouch.OnFingerSet -= OnUserHeldDown;
		LeanTouch.OnFingerTap -= OnUserFingerTap;
		LeanTouch.OnGesture -= OnUserGesture;
    }

    private void Start()
    {
        _uiController = UIManager.Instance;
    }

	public void OnUserFingerTap(LeanFinger finger)
	{
		if (finger.IsOverGui || _uiController.MapInputBlocked)
            return;

        // A zero-direction ray tests only colliders at the tapped point.
        Vector3 worldPoint = finger.GetWorldPosition(10.0f);
        RaycastHit2D hit = Physics2D.Raycast(worldPoint, Vector3.zero, 1f, _collisionMask);
        if (hit.collider != null)
        {
			InteractiveProp interactiveProp = hit.collider.GetComponent<InteractiveProp>();
			CharacterMover character = hit.collider.GetComponent<CharacterMover>();
			
			// A prop handles its own selection; any other hit with a sprite gets a bounce instead.
			if(interactiveProp != null){
				interactiveProp.PropSelected();
				worldPoint = interactiveProp.characterLocator.position;
			} else {
				var sprite = hit.collider.GetComponent<SpriteRenderer>();
				if(sprite != null){
					MapAnimator.Bounce(sprite.gameObject);
				}
			}
			
			if(character!= null){
				// A hit character also gets a TAP event in its idle state machine, whether or not
				// a prop was hit.
				character.idleBehaviorFSM.SendEvent("TAP");
			}
		}

        // A double tap resets the zoom even when nothing was hit.
        if (finger.TapCount > 1)
            _mapCamera.ResetOrthographicSize();
	}

    public void OnUserHeldDown(LeanFinger finger)
    {
        if (finger.StartedOverGui || _uiController.MapInputBlocked)
            return;
		if(SingletonGameObject<UIManager>.Instance.IsPopupActive<ItemSelectPopupController>())
			return;

        // Only the first finger drives holds; with a threshold of 10, moves of 6 and then 5 total
        // 11, which cancels the timer and stops further tracking.
        if (finger.Index == 0)
            if(_fingerTotalScaledDelta.magnitude <= _holdMovementThreshold)
            {
				_fingerTotalScaledDelta += finger.ScaledDelta;
                if (_fingerTotalScaledDelta.magnitude >= _holdMovementThreshold)
                {
                    Events.Instance.Raise(new ItemSelectTimerEvent { enabled = false });
                }
                else if (finger.Age >= 0.25f)
                {
                    // After 0.25 s without crossing the threshold, the timer is created if the
                    // press started on a non-progression prop group.
                    if (_itemTimer == null)
                    {
                        RaycastHit2D hit = Physics2D.Raycast(finger.GetStartWorldPosition(10.0f), Vector3.zero, 1f, _collisionMask);
                        if (hit.collider != null)
                        {
                            CustomPropGroup group = hit.collider.GetComponentInParent<CustomPropGroup>();
                            if (group != null)
                            {
                                if (!(group is ProgressionPropGroup))
                                {
                                    _itemTimer = SingletonGameObject<UIManager>.Instance.AddComponent<ItemSelectTimer>(SingletonGameObject<UIManager>.Instance.MapHUD.gameObject, false);
                                    _itemTimer.Init(finger.ScreenPosition);
                                }
                            }
                        }
                    }
                    else if (finger.Age > 1.25f)
                    {
                        // After 1.25 s selection opens once per hold; replacing LeanTouch.Fingers
                        // with an empty list drops the active touches so the held finger stops
                        // driving the map.
                        if (!_itemSelected)
                        {
                            RaycastHit2D hit = Physics2D.Raycast(finger.GetStartWorldPosition(10.0f), Vector3.zero, 1f, _collisionMask);
                            if (hit.collider != null)
                            {
                                CustomPropGroup group = hit.collider.GetComponentInParent<CustomPropGroup>();
                                if (group != null)
                                {
                                    if (!(group is ProgressionPropGroup))
                                    {
                                        group.EnablePropSelection(false);
                                        _itemSelected = true; 
                                        LeanTouch.Fingers = new List<LeanFinger>();
                                    }
                                }
                            }
                        }
                    }
                }
            }
    }

	public void OnUserFingerUp(LeanFinger finger)
	{
		// Finger-up is ignored during quest sequences, and for presses that began over GUI unless
		// the item-select popup is open.
		if((finger.StartedOverGui && !SingletonGameObject<UIManager>.Instance.IsPopupActive<ItemSelectPopupController>()) || SingletonObject<QuestManager>.Instance.InQuestSequence)
			return;
	
		// Drag total and dampening reset only when the last finger lifts outside GUI, so lifting
		// one finger of a pinch keeps dampening at 0.
		if (LeanTouch.Fingers.Count <= 1 && !finger.StartedOverGui)
		{
			_fingerTotalScaledDelta = Vector2.zero;
			_pinchDampening = 1.0f;
		}

		_mapCamera.LimitCameraZoom();
		_mapCamera.CenterTarget();

        // Any lift cancels the item-select timer and allows a new selection.
        Events.Instance.Raise(new ItemSelectTimerEvent { enabled = false });
        _itemSelected = false;
    }

	public void OnUserGesture(List<LeanFinger> fingers)
	{
		if(fingers.Count < 1 || fingers[0].StartedOverGui || _uiController.MapInputBlocked)
		{
			return;
		}

		// Two or more fingers zoom by the pinch ratio and zero the pan delta, so no momentum
		// follows the pinch.
		if(fingers.Count > 1)
		{
			float ratio = LeanGesture.GetPinchRatio(fingers, 0f);
			_mapCamera.ZoomCamera(ratio);
			_pinchDampening = 0f;
			_worldDelta = Vector3.zero;
		}
		else
		{
			if(fingers[0].Set)
			{
				if(_pinchDampening < 1f)
				{
					// Recovers at 3 per second, so 0.1 s after a pinch the pan runs at 0.3
					// strength and reaches full strength after about a third of a second.
					_pinchDampening += Time.deltaTime * 3f;
					_pinchDampening = Mathf.Min(_pinchDampening, 1f);
				}
				_worldDelta = LeanGesture.GetWorldDelta(fingers) * _pinchDampening;
				_mapCamera.MoveCameraTarget(_worldDelta * _inputSpeedModifier);

				// Stores the last world delta, which the camera will decelerate
			}
			else
			{
				_mapCamera.TranslateCameraTarget(_worldDelta);
			}
		}
	}
}
