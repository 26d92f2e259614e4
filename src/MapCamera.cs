/*
 * Drives a Cinemachine map camera. It handles zoom clamped to limits that depend on orientation,
 * swipe panning of a target object kept inside a collider's bounds, and sizing of a SECTR region
 * loader to the visible area. Awake picks zoom limits from the canvas orientation, using landscape
 * when no canvas exists, then tweens to the default size and caches the bounds. There are two zoom
 * ranges: the hard range _zoomMin.._zoomMax applies while zooming, and LimitCameraZoom later eases
 * back into the buffered range _zoomLowerLimit.._zoomUpperLimit. Swipes run as a TranslateCamera
 * coroutine that decelerates along falloffCurve.
 */
using System.Collections;
using Cinemachine;
using UnityEngine;
using Lean.Touch;

public class MapCamera : MonoBehaviour
{
  public Cinemachine.CinemachineVirtualCamera virtualCamera;
  public GameObject cameraTarget;

  public Collider cameraBoundsCollider;
  public CinemachineConfiner vCamConfiner;
  public SECTR_RegionLoader sectrLoader;

  /// <summary>
  /// The world-space corners of cameraBoundsCollider, read once in Awake; the target is clamped
  /// between them.
  /// </summary>
  Vector3 _upperBounds;
  Vector3 _lowerBounds;

  // starting zoom size, tied to vCam orthographicSize
  [Tooltip("The current FOV/Size")]
  public float zoom = 4f;
  /// <summary>
  /// Captured from the inspector values in Awake and used by ResetOrthographicSize and
  /// GetDefaultZoom.
  /// </summary>
  private float _defaultZoom;
  public float zoomPortrait = 8f;
  private float _defaultPortraitZoom;
  [Tooltip("The minimum FOV/Size we want to zoom to")]
  public float zoomMin = 4f;
  public float zoomMinPortrait = 8f;
  private float _zoomMax;
  private float _zoomMin;
  [Tooltip("The maximum FOV/Size we want to zoom to")]
  public float zoomMax = 8f;
  public float zoomMaxPortrait = 11f;
  /// <summary>
  /// With the landscape defaults of 4..8 and a buffer of 0.5, LimitCameraZoom settles the size
  /// inside 4.5..7.5.
  /// </summary>
  public float zoomBuffer = 0.5f;
  private float _zoomUpperLimit;
  private float _zoomLowerLimit;
  public float ZoomUpperLimit { get { return _zoomUpperLimit; }}
  public float ZoomLowerLimit { get { return _zoomLowerLimit; }}
  public float zoomDampening = 10.0f;
  private Camera _mainCamera;
  public AnimationCurve falloffCurve;

  public float loadBuffer = 1.2f;
  
  // multiplies the camera position by an offset
  [Header("Swipe Controls")]
  public float speedMultiplier = 3.75f;
  // smooths the camera speed
  public float swipeDampening = .05f;
  // rate of decelleration of swipe
  public float swipeFalloff = 1.5f;
  // top camera traveling speed for swipe
  public float maxSpeed = 1.25f;
  public float minSpeed = 0.5f;

  void Awake()
  {
    _mainCamera = Camera.main;
    _defaultZoom = zoom;
    _defaultPortraitZoom = zoomPortrait;
    virtualCamera.m_Lens.OrthographicSize = zoom;
    if (SingletonGameObject<GameCanvas>.Exists)
    {
      SetZoomLimits(SingletonGameObject<GameCanvas>.Instance.CurrentOrientation);
    }
    else
    {
      SetZoomLimits(ScreenOrientation.LandscapeLeft);
    }
    
    ResetOrthographicSize();

    _upperBounds = cameraBoundsCollider.bounds.max;
    _lowerBounds = cameraBoundsCollider.bounds.min;
    
    Events.Instance.AddListener<UIOrientationChangedEvent>(OnScreenOrientationChange);
    
    // Uses the main camera's current view; the reset tween sizes the loader again when it
    // completes.
    SetLoaderBounds();
  }

  private void OnDestroy()
  {
    Events.Instance.RemoveListener<UIOrientationChangedEvent>(OnScreenOrientationChange);
  }

  private void OnScreenOrientationChange(UIOrientationChangedEvent ev)
  {
    // The target is recentred first, and the new limits must be in place before LimitCameraZoom
    // reads them.
    CenterTarget();
    SetZoomLimits(SingletonGameObject<GameCanvas>.Instance.CurrentOrientation);
    ScaleCameraOnOrientationChange(ev.NewAbsoulteRatio);
    LimitCameraZoom();
  }

  private void ScaleCameraOnOrientationChange(float aspectRatio)
  {
    // The current size is divided by the new ratio, so size 8 with ratio 2 becomes 4;
    // LimitCameraZoom then brings any result outside the buffered range back in.
    zoom = virtualCamera.m_Lens.OrthographicSize / aspectRatio;
    virtualCamera.m_Lens.OrthographicSize = zoom;
  }
  
  private void SetZoomLimits(ScreenOrientation orientation)
  {
    if (orientation == ScreenOrientation.Portrait)
    {
      _zoomLowerLimit = zoomMinPortrait + zoomBuffer;
      _zoomUpperLimit = zoomMaxPortrait - zoomBuffer;
      _zoomMin = zoomMinPortrait;
      _zoomMax = zoomMaxPortrait;
    }
    else
    {
      _zoomMin = zoomMin;
      _zoomMax = zoomMax;
      _zoomLowerLimit = zoomMin + zoomBuffer;
      _zoomUpperLimit = zoomMax - zoomBuffer;
    }
  }
  
  public void ResetOrthographicSize()
  {
    if (SingletonGameObject<GameCanvas>.Exists)
    {
      // Portrait uses the portrait default; any other orientation, including LandscapeRight, uses
      // the landscape default.
      zoom = SingletonGameObject<GameCanvas>.Instance.CurrentOrientation == ScreenOrientation.Portrait ? _defaultPortraitZoom : _defaultZoom;
    }

    float startZoom = virtualCamera.m_Lens.OrthographicSize;

    LTDescr descr = LeanTween.value(startZoom, zoom, .35f).setOnUpdate((currentZoom) =>
    {
      virtualCamera.m_Lens.OrthographicSize = currentZoom;
    });
    // Stopping by name ends only coroutines that were started by name, as TranslateCameraTarget
    // does, so a running swipe cannot move the target during the reset.
    StopCoroutine("TranslateCamera");
    descr.setOnComplete(SetLoaderBounds);
    descr.setEaseInOutQuad();
  }

  void SetLoaderBounds()
  {
    // The screen corners mapped to world space give the visible rectangle; a 16 by 9 view with
    // loadBuffer 1.2 loads 19.2 by 10.8, with depth 120.
    Vector3 bottomLeft = _mainCamera.ScreenToWorldPoint(Vector3.zero);
    Vector3 topRight = _mainCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));
    float width = topRight.x - bottomLeft.x;
    float height = topRight.y - bottomLeft.y;
    sectrLoader.LoadSize = new Vector3(width, height, 100) * loadBuffer;
  }

  public void MoveCameraTarget(Vector3 delta)
  {
    // The delta is subtracted from this object's position, not the target's, and the result is
    // then clamped to the bounds.
    Vector3 targetPos = transform.position - delta;
    cameraTarget.transform.position = ClampPosition(targetPos);
  }

  public void CenterTarget()
  {
    // The target jumps to this object's x and y (z 0) only when the confiner reports the camera
    // was pushed away from it.
    if (vCamConfiner.CameraWasDisplaced(virtualCamera))
    {
      cameraTarget.transform.position = new Vector3(transform.position.x, transform.position.y);
    }
    
  }

  public void CenterOnCharacter()
  {
    if (SingletonGameObject<CharacterManager>.Instance.MainCharacter != null)
    {
      cameraTarget.transform.position = SingletonGameObject<CharacterManager>.Instance.MainCharacter.transform.position;
    }
  }

  public void ZoomCamera(float zoomMultiplier)
  {
    float startSize = zoom;

    // For example, zoom 6 times 1.5 gives 9, which the landscape limits clamp to 8; the result is
    // then lerped from 6 by a dampen factor that depends on frame time, so each call applies only
    // part of the change.
    zoom *= zoomMultiplier;

    zoom = Mathf.Clamp(zoom, _zoomMin, _zoomMax);

    float factor = LeanTouch.GetDampenFactor(zoomDampening, Time.deltaTime);
    zoom = Mathf.Lerp(startSize, zoom, factor);

    virtualCamera.m_Lens.OrthographicSize = zoom;
    SetLoaderBounds();
  }

  public void LimitCameraZoom()
  {
    float currentZoom = virtualCamera.m_Lens.OrthographicSize;

    // Nothing happens inside the buffered range; outside it, zoom jumps straight to the limit
    // while the lens tweens there over 0.15 s.
    if ( currentZoom > _zoomUpperLimit)
    {
        LeanTween.value(currentZoom, _zoomUpperLimit, 0.15f).setOnUpdate((currentVal) =>
        {
          virtualCamera.m_Lens.OrthographicSize = currentVal;
        });
        zoom = _zoomUpperLimit;
    }
    else if (currentZoom < _zoomLowerLimit )
    {
      LeanTween.value(currentZoom, _zoomLowerLimit, 0.15f).setOnUpdate((currentVal) =>
      {
        virtualCamera.m_Lens.OrthographicSize = currentVal;
      });
      zoom = _zoomLowerLimit;
    }
  }

  public void UpdateTargetPosition()
  {
    cameraTarget.transform.position = new Vector3(_mainCamera.transform.position.x, _mainCamera.transform.position.y);
  }

  public void MatchCinematicTarget(Vector3 position)
  {
    virtualCamera.m_Lens.OrthographicSize = _mainCamera.orthographicSize;
    cameraTarget.transform.position = position;
    SetLoaderBounds();
  }
  
  Vector3 ClampPosition(Vector3 position)
  {
    Vector3 p = position;
    // z is always forced to 0, whatever the input.
    p.x = Mathf.Clamp(p.x, _lowerBounds.x, _upperBounds.x);
    p.y = Mathf.Clamp(p.y, _lowerBounds.y, _upperBounds.y);
    p.z = 0;
    return p;
  }

  public void TranslateCameraTarget(Vector3 worldDelta)
  {
    // Restarting by name cancels any earlier swipe, so only one runs at a time.
    StopCoroutine("TranslateCamera");
    StartCoroutine("TranslateCamera", worldDelta);
  } 

  IEnumerator TranslateCamera(Vector3 worldDelta)
  {
    // Speed grows with swipe length: a delta of magnitude 20 times 0.05 gives 1, inside 0.5..1.25.
    // It then falls by falloff per second, so at 1.5 it reaches zero after about 0.67 s.
    float cameraSpeed = Mathf.Clamp(worldDelta.magnitude * swipeDampening, minSpeed, maxSpeed);
    float initalSpeed = cameraSpeed;
    float falloff = swipeFalloff;

    Vector3 translation = Vector3.zero;

    while (cameraSpeed > 0)
    {
      // The curve input runs from 1 down toward 0 as the speed decays.
      float curvePos = falloffCurve.Evaluate(cameraSpeed / initalSpeed);

      // while no finger is down
      if (LeanTouch.Fingers.Count == 0){
        // translate the camera target
        translation = -worldDelta * curvePos * speedMultiplier;
        cameraTarget.transform.Translate(translation);
      }
      // decrease camera speed
      cameraSpeed -= Time.deltaTime * falloff;

      //bounce off X bounds
      if (cameraTarget.transform.position.x > _upperBounds.x || cameraTarget.transform.position.x < _lowerBounds.x)
      {
        // Crossing an x bound drops the x part of the swipe and doubles the decay; crossing a y
        // bound below does the same for y.
        worldDelta = new Vector3(0, worldDelta.y, 0);
        falloff *= 2;
      }

      //bounce off Y bounds
      if (cameraTarget.transform.position.y > _upperBounds.y || cameraTarget.transform.position.y < _lowerBounds.y)
      {
        worldDelta = new Vector3(worldDelta.x, 0, 0);
        falloff *= 2;
      }

      cameraTarget.transform.position = ClampPosition(cameraTarget.transform.position);
      yield return null;
    }
  }
  public float GetDefaultZoom()
  {
    float defaultZoom = _defaultZoom;
    // Unlike Awake, this method assumes a GameCanvas instance exists.
    if (SingletonGameObject<GameCanvas>.Instance.CurrentOrientation == ScreenOrientation.Portrait)
    {
      defaultZoom = _defaultPortraitZoom;
    }

    return defaultZoom;
  }
}
