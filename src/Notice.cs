/*
 * Base class for map notices, each with a side preference, a priority flag, an optional end time,
 * particles, and a root whose scale and alpha show or hide it. A caller sets TargetState and
 * optionally TargetParent, then calls TransitionNotice. That call compares the current and target
 * states and either fades the notice out, reparents it and fades it in, or fades it in again under
 * a new parent. Setting MyState snaps scale, alpha and active state to that state's starting
 * values, so every fade begins from a known point. Sorting with CompareTo puts earlier end times
 * first and notices without one last.
 */
using System;

using UnityEngine;

public abstract class Notice : MonoBehaviour, IComparable<Notice> {

  public enum SidePreference { None, Left, Right }
  public enum NoticeState { Out, In, TransitionOut, TransitionIn }

  /// <summary>
  /// Serialized so the starting state can be set on the prefab; assigning it through MyState also
  /// applies scale, alpha and active state.
  /// </summary>
  [SerializeField] private NoticeState _noticeState;
  private NoticeState _targetState;
  private RectTransform _targetParent;
  private RectTransform _currentParent;
  private LeanTweenType _fadeInEase;
  private LeanTweenType _fadeOutEase;
  private float _fadeDuration;

  [Header("Common:")]
  [SerializeField] private SidePreference _side;
  [SerializeField] private bool _isPriorityNotice;

  [Space]
  [SerializeField] private ParticleSystem[] _particleSystems;

  [Space]
  [SerializeField] private RectTransform _rootTransform;
  [SerializeField] private CanvasGroup _canvasGroup;

  public NoticeState MyState {
    get {
      return _noticeState;
    }
    set {
      // Both transition states keep the object active, because the tweens need it running; the
      // transition values are the start points of the fade, zero for in and one for out.
      switch (value) {
        case NoticeState.Out:
          _rootTransform.localScale = Vector3.zero;
          _canvasGroup.alpha = 0;
          gameObject.SetActive(false);
          break;
        case NoticeState.In:
          _rootTransform.localScale = Vector3.one;
          _canvasGroup.alpha = 1;
          gameObject.SetActive(true);
          break;
        case NoticeState.TransitionIn:
          _rootTransform.localScale = Vector3.zero;
          _canvasGroup.alpha = 0;
          gameObject.SetActive(true);
          break;
        case NoticeState.TransitionOut:
          _rootTransform.localScale = Vector3.one;
          _canvasGroup.alpha = 1;
          gameObject.SetActive(true);
          break;
      }

      _noticeState = value;
    }
  }

  public NoticeState TargetState {
    get {
      return _targetState;
    }
    set {
      _targetState = value;
    }
  }

  public RectTransform TargetParent {
    get {
      return _targetParent;
    }
    set {
      _targetParent = value;
    }
  }

  public SidePreference Side {
    get {
      return _side;
    }
  }

  public bool IsPriorityNotice {
    get {
      return _isPriorityNotice;
    }
  }

  public RectTransform RootTransform {
    get {
      return _rootTransform;
    }
  }

  private bool _noticeActive;
  public bool NoticeActive {
    get {
      return _noticeActive;
    }
    set {
      _noticeActive = value;
    }
  }

  private bool _hasTimer;
  public bool HasTimer {
    get {
      return _hasTimer;
    }
    set {
      _hasTimer = value;
    }
  }

  private DateTime? _endTime;
  public DateTime? EndTime {
    get {
      return _endTime;
    }
    set {
      _endTime = value;
    }
  }
  
  public abstract void InitNotice(bool force = false, bool active = false);

  /// <summary>
  /// Plays every particle system in the array; FadeIn calls it, and FadeOut calls DisableParticles.
  /// </summary>
  public virtual void EnableParticles() {
    foreach (var ps in _particleSystems) {
      ps.Play();
    }
  }

  public virtual void DisableParticles() {
    foreach (var ps in _particleSystems) {
      ps.Stop();
    }
  }

  private void MoveToPosY(LeanTweenType easeType, float duration, float posY) {
    if (gameObject.activeInHierarchy) {
      gameObject.SetActive(true);
    }

    Vector3 targetPos = new Vector3(0, posY, 0);
    LeanTween.move(_rootTransform, targetPos, duration).setEase(easeType).setOnComplete(OnComplete);
  }

  private void FadeIn() {
    if (gameObject.activeInHierarchy) {
      gameObject.SetActive(true);
    }

    // Any tween still running on this object is cancelled before the new fade starts.
    if (LeanTween.isTweening(this.gameObject)) {
      LeanTween.cancel(gameObject);
    }

    EnableParticles();
    LeanTween.scale(_rootTransform, Vector3.one, _fadeDuration).setEase(_fadeInEase).setOnComplete(OnComplete);
    LeanTween.alphaCanvas(_canvasGroup, 1, _fadeDuration).setEase(_fadeInEase).setOnComplete(OnComplete);
  }

  private void FadeOut() {
    if (gameObject.activeInHierarchy) {
      gameObject.SetActive(true);
    }

    if (LeanTween.isTweening(this.gameObject)) {
      LeanTween.cancel(gameObject);
    }

    DisableParticles();
    LeanTween.scale(_rootTransform, Vector3.zero, _fadeDuration).setEase(_fadeOutEase).setOnComplete(OnComplete);
    LeanTween.alphaCanvas(_canvasGroup, 0, _fadeDuration).setEase(_fadeOutEase).setOnComplete(OnComplete);
  }

  /// <summary>
  /// Attached to both the scale and the alpha tween, so it runs once for each one that completes.
  /// </summary>
  private System.Action OnComplete;

  /// <summary>
  /// Eases, duration and callback are stored on every call, even when the state pair below leads to
  /// no transition.
  /// </summary>
  public void TransitionNotice(LeanTweenType easeTypeIn, LeanTweenType easeTypeOut, float duration, System.Action onComplete) {
    _fadeInEase = easeTypeIn;
    _fadeOutEase = easeTypeOut;
    _fadeDuration = duration;

    OnComplete = onComplete;

    // Within this class, MyState is not moved off the transition value when the tweens finish.
    if (_noticeState == NoticeState.In && _targetState == NoticeState.Out) {
      MyState = NoticeState.TransitionOut;
      FadeOut();
      return;
    }

    if (_noticeState == NoticeState.Out && _targetState == NoticeState.In) {
      MyState = NoticeState.TransitionIn;

      // The target parent is applied only on the way in; a notice fading out stays under its
      // current parent.
      if (_targetParent != null) {
        _rootTransform.SetParent(_targetParent, false);
      }

      FadeIn();
      return;
    }

    // Already shown but given a different parent: it snaps to zero scale and alpha, moves under
    // the new parent and fades in again. Any other state pair, including a notice mid-transition,
    // starts no tween.
    if (_noticeState == NoticeState.In && _targetState == NoticeState.In && _targetParent != null) {
      if (_targetParent != RootTransform.parent) {
        MyState = NoticeState.TransitionIn;

        if (_targetParent != null) {
          _rootTransform.SetParent(_targetParent, false);
        }

        FadeIn();
        return;
      }
    }
  }

  /// <summary>
  /// Checks this notice first: if it has no end time it returns 1 even when the other has none. If
  /// only the other lacks one it returns -1, and if both are set the earlier time sorts first.
  /// </summary>
  public int CompareTo(Notice other) {
    if (!_endTime.HasValue) {
      return 1;
    }

    if (!other.EndTime.HasValue) {
      return -1;
    }

    return (_endTime ?? default(DateTime)).CompareTo(other._endTime ?? default(DateTime));
  }

}
