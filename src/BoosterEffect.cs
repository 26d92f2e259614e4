/*
 * Base for pooled booster animations: Init stores two callbacks and fires the configured trigger,
 * OnAnimationEvent runs the custom callback mid-animation, and OnAnimationEnd runs the completion
 * callback and then returns the object to the pool.
 */
using UnityEngine;
using System;

public class BoosterEffect : MonoBehaviour
{
    [SerializeField]
    protected Animator _animator;

    [SerializeField]
    protected string _animationTriggerName;

    protected Action _onComplete;
    protected Action _onCustomEvent;

    public virtual void Init(Action onComplete = null, Action onCustomEvent = null)
    {
        _onComplete = onComplete;
        _onCustomEvent = onCustomEvent;
        if (_animator != null)
        {
            _animator.SetTrigger(_animationTriggerName);
        }
    }

    public void OnAnimationEnd()
    {
        _onComplete.SafeInvoke();
        SingletonGameObject<PoolingManager>.Instance.ReturnObjectToPool(gameObject);
    }

    public void OnAnimationEvent()
    {
        _onCustomEvent.SafeInvoke();
    }
}
