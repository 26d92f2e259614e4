/*
 * Moves a pooled object along a LeanTween bezier path to a destination. Init stores the
 * destination before ConstructPath, so subclasses can build _path from it. It then tweens the
 * object with ease-out-sine. On completion, the caller's callback runs before OnReachDestination
 * returns the object to the pool.
 */
using EvtaTix;
using UnityEngine;

public abstract class BezierBaseTrail : MonoBehaviour
{
    protected LTBezierPath _path;
    protected Vector3 _destination;

    public virtual void Init(Vector3 destination, float duration, System.Action onTweenEnds = null)
    {
        System.Action onCompleteCallback = () => {
            onTweenEnds?.Invoke();
            OnReachDestination();
        };
        _destination = destination;
        ConstructPath();
        LeanTween.move(gameObject, _path, duration).setEase(LeanTweenType.easeOutSine).setOnComplete(onCompleteCallback);
    }

    protected virtual void OnReachDestination()
    {
        SingletonGameObject<PoolingManager>.Instance.ReturnObjectToPool(gameObject);
    }

    #region Abstract methods

    protected abstract void ConstructPath();

    #endregion
}
