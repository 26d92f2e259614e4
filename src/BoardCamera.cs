/*
 * Sets the orthographic size of the board's main camera, the canvas's world camera and any extra
 * cameras from an inspector table keyed by the canvas's AspectRatio. The size is applied at Start
 * and again on each UIOrientationChangedEvent. While this component is enabled, the canvas
 * camera's y follows the main camera's y; on disable it is moved back to x and y of zero. It can
 * also ease the object back to its Awake position after a shake, once a caller-given delay has
 * passed.
 */
using UnityEngine;

public class BoardCamera : SingletonGameObject<BoardCamera>
{
  [SerializeField]
  private Camera _mainCamera;

  [SerializeField]
  private Camera[] _otherCameras;
  /// <summary>
  /// Read from the game canvas in Awake; OnEnable depends on this, which works because Unity runs
  /// Awake before OnEnable.
  /// </summary>
  private Camera _canvasCamera;

  /// <summary>
  /// Each value is used by one AspectRatio case in SetCameraSize, and both the canvas camera and
  /// the main camera get the same value.
  /// </summary>
  [Header("Portrait Ortho Sizes:")]
  [SerializeField]
  private float _threeSeventyFiveAndEightTwelve = 9.8f;
  [SerializeField]
  private float _nineByEightteenAndHalf = 9.8f;
  [SerializeField]
  private float _nineBySixteen = 8.47f;
  [SerializeField]
  private float _tenBySixteen = 8.32f;
  [SerializeField]
  private float _threeByFour = 8.6f;

  [Header("Landscape Ortho Sizes:")]
  [SerializeField]
  private float _eightTwelveAndThreeSeventyFive = 5.15f;
  [SerializeField]
  private float _eightteenAndHalfByNine = 5.15f;
  [SerializeField]
  private float _sixteenByNine = 5.15f;
  [SerializeField]
  private float _sixteenByTen = 5.15f;
  [SerializeField]
  private float _fourByThree = 6f;
  
  /// <summary>
  /// Captured once in Awake, so ShakeCorrection also undoes any later deliberate move of this
  /// object.
  /// </summary>
  private Vector3 _posStamp;

  private void Awake()
  {
    Events.Instance.AddListener<UIOrientationChangedEvent>(OnOrientationChanged);
    _posStamp = transform.position;
    _canvasCamera = GameCanvas.Instance.GetComponent<Canvas>().worldCamera;
  }

  public override void OnDestroy()
  {
    Events.Instance.RemoveListener<UIOrientationChangedEvent>(OnOrientationChanged);
  }

  private void OnOrientationChanged(UIOrientationChangedEvent ev)
  {
    SetCameraSize();
  }

  private void Start()
  {
    SetCameraSize();
  }

  private void OnEnable()
  {
    // Keeps the canvas camera's own x and z and takes only the main camera's y.
    _canvasCamera.transform.position = new Vector3(_canvasCamera.transform.position.x, _mainCamera.transform.position.y, _canvasCamera.transform.position.z);
  }

  private void OnDisable()
  {
    // Unity's overloaded null check also treats a destroyed canvas camera as null here.
    if (_canvasCamera == null)
    {
      return;
    }
    _canvasCamera.transform.position = new Vector3(0, 0, _canvasCamera.transform.position.z);
  }

  public void CorrectShake(float delay)
  {
    // Invoke finds the method by its name string, so renaming ShakeCorrection breaks this call
    // without a compile error.
    Invoke("ShakeCorrection", delay);
  }
  
  private void ShakeCorrection()
  {
    // A half-second elastic ease back to the stored position.
    LeanTween.move(gameObject, _posStamp, .5f).setEase(LeanTweenType.easeInOutElastic);
  }

  private void SetCameraSize()
  {
    // If the ratio matches no case, the main and canvas cameras keep their current size and only
    // the other cameras receive this value.
    float mCamOrthoSize = 8.26f;
    switch (GameCanvas.Instance.Ratio)
    {
      case AspectRatio.ThreeSeventyFiveAndEightTwelve:
        float portraitOrthoSize = _threeSeventyFiveAndEightTwelve;
        _canvasCamera.orthographicSize = portraitOrthoSize;
        mCamOrthoSize = portraitOrthoSize;
        _mainCamera.orthographicSize = mCamOrthoSize;
        break;
      case AspectRatio.NineByEighteenAndHalf:
        portraitOrthoSize = _nineByEightteenAndHalf;
        _canvasCamera.orthographicSize = portraitOrthoSize;
        mCamOrthoSize = portraitOrthoSize;
        _mainCamera.orthographicSize = mCamOrthoSize;
        break;
      case AspectRatio.NineBySixteen:
        portraitOrthoSize = _nineBySixteen;
        _canvasCamera.orthographicSize = portraitOrthoSize;
        mCamOrthoSize = portraitOrthoSize;
        _mainCamera.orthographicSize = mCamOrthoSize;
        break;
      case AspectRatio.TenBySixteen:
        portraitOrthoSize = _tenBySixteen;
        _canvasCamera.orthographicSize = portraitOrthoSize;
        mCamOrthoSize = portraitOrthoSize;
        _mainCamera.orthographicSize = mCamOrthoSize;
        break;
      case AspectRatio.ThreeByFour:
        portraitOrthoSize = _threeByFour;
        _canvasCamera.orthographicSize = portraitOrthoSize;
        mCamOrthoSize = portraitOrthoSize;
        _mainCamera.orthographicSize = mCamOrthoSize;
        break;
      case AspectRatio.EightTwelveAndThreeSeventyFive:
        portraitOrthoSize = _eightTwelveAndThreeSeventyFive;
        _canvasCamera.orthographicSize = portraitOrthoSize;
        mCamOrthoSize = portraitOrthoSize;
        _mainCamera.orthographicSize = mCamOrthoSize;
        break;
      case AspectRatio.EighteenAndHalfByNine:
        portraitOrthoSize = _eightteenAndHalfByNine;
        _canvasCamera.orthographicSize = portraitOrthoSize;
        mCamOrthoSize = portraitOrthoSize;
        _mainCamera.orthographicSize = mCamOrthoSize;
        break;
      case AspectRatio.SixteenByNine:
        portraitOrthoSize = _sixteenByNine;
        _canvasCamera.orthographicSize = portraitOrthoSize;
        mCamOrthoSize = portraitOrthoSize;
        _mainCamera.orthographicSize = mCamOrthoSize;
        break;
      case AspectRatio.SixteenByTen:
        portraitOrthoSize = _sixteenByTen;
        _canvasCamera.orthographicSize = portraitOrthoSize;
        mCamOrthoSize = portraitOrthoSize;
        _mainCamera.orthographicSize = mCamOrthoSize;
        break;
      case AspectRatio.FourByThree:
        portraitOrthoSize = _fourByThree;
        _canvasCamera.orthographicSize = portraitOrthoSize;
        mCamOrthoSize = portraitOrthoSize;
        _mainCamera.orthographicSize = mCamOrthoSize;
        break;
    }

    // Every extra camera copies the main camera's size; with the defaults, NineBySixteen gives
    // 8.47 to all of them.
    if (_otherCameras != null && _otherCameras.Length > 0)
    {
      for (int i = 0; i < _otherCameras.Length; i++)
      {
        _otherCameras[i].orthographicSize = mCamOrthoSize;
      }
    }
  }
}
