/*
 * Base for popups. Init records the open time, brings the popup to the front, registers its
 * selectables and plays the enter animation. ClosePopup disables input and plays the exit
 * animation, then waits for the animator to reach the Init state. UIManager then removes the popup
 * and the optional callback runs. Back-button events reach only the popup that is last among its
 * siblings, and subclasses change behavior through the virtual transition, cancel and back-button
 * hooks.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public abstract class PopupController : InteractableUIElement
{
    [Header("Popup:")]

    [SerializeField]
    private int _priority;

    [SerializeField]
    private bool _allowMultipleInstances;

    [SerializeField]
    private bool _fullscreen;

    [SerializeField]
    private bool _invisibleRaycastBlocking;

    [SerializeField]
    private bool _closeWithBackButton;

    [SerializeField]
    protected bool _persistent;

    [SerializeField]
    protected Animator _animator;

    private Action _closeCallback;
    /// <summary>
    /// Guards ClosePopup so that repeated calls start only one close.
    /// </summary>
    private bool _closing;

    public int Priority
    {
        get { return _priority; }
    }

    public bool AllowsMultipleInstances
    {
        get { return _allowMultipleInstances; }
    }

    public bool Fullscreen
    {
        get { return _fullscreen; }
    }

    public bool InvisibleRaycastBlocking
    {
        get { return _invisibleRaycastBlocking; }
    }

    public bool Persistent
    {
        get { return _persistent; }
    }

    private Quaternion _popupFixRotation = new Quaternion(1f, 0f, 0f, 1f);

    protected virtual Selectable[] GetPopupInteractableElements()
    {
        return GetComponentsInChildren<Selectable>();
    }

    public virtual void Init()
    {
        if (_analytics != null)
        {
            _analytics["popup_open_time"] = Time.time;
            _analytics["popup_open_date"] = PlayerClockManager.CurrentEpoch;
        }

        SingletonGameObject<GameCanvas>.Instance.gameObject.transform.localRotation = _popupFixRotation;
        SingletonGameObject<GameCanvas>.Instance.gameObject.transform.localRotation = Quaternion.identity;

        // Being the last sibling draws the popup on top and makes it the one HandleBackButton
        // responds to.
        transform.SetAsLastSibling();
        RegisterInteractableElements(GetPopupInteractableElements());
        TransitionIn(PopupAnimationState.Enter);
    }

    protected override void Awake()
    {
        base.Awake();
        _closing = false;
        Events.Instance.AddListener<AndroidBackButtonEvent>(HandleBackButton);
        Events.Instance.AddListener<UIOrientationChangedEvent>(OnOrientationChanged);
    }

    /// <summary>
    /// Subclasses that override this must call base so the listeners added in Awake are removed.
    /// </summary>
    protected virtual void OnDestroy()
    {
        Events.Instance.RemoveListener<AndroidBackButtonEvent>(HandleBackButton);
        Events.Instance.RemoveListener<UIOrientationChangedEvent>(OnOrientationChanged);
    }

    protected virtual void TransitionIn(PopupAnimationState state = PopupAnimationState.Enter)
    {
        if (_animator == null)
        {
            return;
        }
        _animator.SetTrigger(state.ToString());
        Events.Instance.Raise(new PopupEvent(this, PopupEvent.EventType.TransitionIn));
    }

    protected virtual void TransitionOut(PopupAnimationState state = PopupAnimationState.Exit)
    {
        if (_animator == null)
        {
            return;
        }
        _animator.SetTrigger(state.ToString());
        Events.Instance.Raise(new PopupEvent(this, PopupEvent.EventType.TransitionOut));
    }

    protected void ClosePopup(Action callback = null)
    {
        // Removed before the guard, so even a repeated call leaves the back listener off.
        Events.Instance.RemoveListener<AndroidBackButtonEvent>(HandleBackButton);
        if (_closing)
        {
            return;
        }

        if (_analytics != null && _analytics.ContainsKey("popup_open_time"))
        {
            var openTime = (float)_analytics["popup_open_time"];
            // Example: a popup opened at Time.time 12.0 and closed at 15.5 records a duration of
            // 3.5 seconds.
            _analytics["popup_open_duration"] = Time.time - openTime;
        }

        _closing = true;
        _closeCallback = callback;
        SetInteractablesEnabled(false);
        TransitionOut(PopupAnimationState.Exit);
        StartCoroutine(Close());
    }

    public virtual void OnCancel()
    {
        ClosePopup();
    }

    IEnumerator Close()
    {
        // Without an animator the popup is removed at once; otherwise removal waits until layer 0
        // is back in the Init state after the exit animation.
        if (_animator != null)
            yield return StartCoroutine(WaitUntilState(PopupAnimationState.Init));

        SingletonGameObject<UIManager>.Instance.ClosePopup(this);
        if (_closeCallback != null)
        {
            _closeCallback();
        }

        _closeCallback = null;
        // Clearing the animator makes later TransitionIn and TransitionOut calls return early.
        _animator = null;
    }

    protected virtual IEnumerator WaitUntilState(PopupAnimationState state)
    {
        var name = state.ToString();
        while (!_animator.GetCurrentAnimatorStateInfo(0).IsName(name))
        {
            yield return null;
        }
    }

    protected virtual void HandleBackSoftButton()
    {
        // By default the back button cancels only when the popup is configured for it and still
        // accepts input.
        if (_closeWithBackButton && IsInteractable)
        {
            OnCancel();
        }
    }

    protected void HandleBackButton(AndroidBackButtonEvent evt)
    {
        // Only the topmost popup under the same parent handles the back button; the others ignore
        // it.
        if(transform.GetSiblingIndex() != transform.parent.childCount - 1)
        {
            return;
        }
        HandleBackSoftButton();
    }

    protected virtual void OnOrientationChanged(UIOrientationChangedEvent ev)
    {

    }

    //state behaviors
    public virtual void StateBehaviorOnEnter(string stringValue, AnimatorStateInfo stateInfo)
    {
    }

    public virtual void StateBehaviorOnUpdate(string stringValue, AnimatorStateInfo stateInfo)
    {
    }

    public virtual void StateBehaviorOnEnd(string stringValue, AnimatorStateInfo stateInfo)
    {
    }
    public virtual void StateBehaviorOnExit(string stringValue, AnimatorStateInfo stateInfo)
    {
    }
}
