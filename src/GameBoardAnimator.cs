/*
 * Plays a board feedback animation chosen by GameFeedbackTextOptions. Init finds the matching
 * TextInfo, pulls its renderer prefabs from the pool as children, subscribes to AnimatorEvent and
 * fires the trigger. When this animator reports a state exit, or when Init finds no usable setup,
 * DestroyObject unsubscribes, runs the callback and returns the children and itself to the pool.
 * InitCollectibleTrail works on the children that Init pulled, so it must follow Init.
 */
using Newtonsoft.Json.Linq;
using EvtaTix.Match.Core;
using EvtaTix.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class GameBoardAnimator : MonoBehaviour
{
    [Serializable]
    private class RendererInfo
    {
        public string RendererName;
    }

    [Serializable]
    private class AudioInfo
    {
        public float playbackDelay;
    }

    /// <summary>
    /// One inspector entry per feedback option; only feedbackID, triggerName and rendererInfo are
    /// read here.
    /// </summary>
    [Serializable]
    private class TextInfo
    {
        public string name;
        public GameFeedbackTextOptions feedbackID;
        public string triggerName;
        public List<RendererInfo> rendererInfo;
        public List<AudioInfo> audioList;
        public GameFeedbackTextOptions AdditionalText;
    }

    [SerializeField]
    private List<TextInfo> _textInfo;

    private List<PooledItem<Component>> _rendererGameObjects;
    private Animator _animator;
    private Action _completeCallback;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
        _rendererGameObjects = new List<PooledItem<Component>>();
    }

    public void Init(GameFeedbackTextOptions option, Sprite customSprite = null, Action onComplete = null, bool shadow = false)
    {
        var info = _textInfo.Find(x => x.feedbackID == option);

        _completeCallback = onComplete;

        if (info == null)
        {
            // A missing entry or trigger still runs the completion callback, through
            // DestroyObject.
            DebugLog.LogError("Unable to get TextInfo for " + option.ToString());
            DestroyObject();

            return;
        }

        if (info.triggerName == null)
        {
            DebugLog.LogError("Trigger name is null!");
            DestroyObject();

            return;
        }

        foreach (var rendererInfo in info.rendererInfo)
        {
            if (!string.IsNullOrEmpty(rendererInfo.RendererName))
            {
                PooledItem<Component> go = SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool(rendererInfo.RendererName);

                // A custom sprite replaces the first SpriteRenderer found, and the second too when
                // shadow is set, so the prefab needs two renderers when shadow is used.
                if(customSprite != null)
                {
                    SpriteRenderer[] sRenderer = go.MyObject.GetComponentsInChildren<SpriteRenderer>();

                    sRenderer[0].sprite = customSprite;

                    if(shadow)
                    {
                        sRenderer[1].sprite = customSprite;
                    }
                }

                // Passing false keeps the prefab's local layout under this object.
                go.MyObject.transform.SetParent(gameObject.transform, false);
                _rendererGameObjects.Add(go);
            }
        }

        Events.Instance.AddListener<AnimatorEvent>(OnAnimatorEvent);

        // Rebind resets the animator from its previous pooled use before the new trigger fires.
        _animator.Rebind();
        _animator.SetTrigger(info.triggerName);
    }

    public void InitCollectibleTrail(Vector3 startPosition, Vector3 destination, Vector3 center, Action onTweenEnds)
    {
        foreach (var item in _rendererGameObjects)
        {
            if (item.MyComponent != null)
            {
                // Children that are not a CollectibleTrail are still moved to startPosition but
                // are not tweened.
                var go = item.MyComponent as CollectibleTrail;

                item.MyTransform.position = startPosition;

                if (go != null)
                {
                    go.Init(destination, center, onTweenEnds);
                }
            }
        }
    }

    private void OnAnimatorEvent(AnimatorEvent msg)
    {
        // Every GameBoardAnimator listens to the same event, so only events from this animator
        // count.
        if (msg.SourceAnimator != _animator)
        {
            return;
        }

        if (msg.Event == AnimatorEvent.EventType.STATE_EXIT)
        {
            DestroyObject();
        }
    }

    private void DestroyObject()
    {
        // Unsubscribing first stops a later exit event from returning the object a second time.
        Events.Instance.RemoveListener<AnimatorEvent>(OnAnimatorEvent);

        _completeCallback?.Invoke();

        foreach (PooledItem<Component> obj in _rendererGameObjects)
        {
            SingletonGameObject<PoolingManager>.Instance.ReturnObjectToPool(obj.MyObject);
        }

        _rendererGameObjects.Clear();

        SingletonGameObject<PoolingManager>.Instance.ReturnObjectToPool(gameObject);
    }
}
