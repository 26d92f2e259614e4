/*
 * Drives one goal icon in a UI row: its sprite, count text, completion check mark, pooled effects,
 * and pop-in and pop-out animations. The parameterless Init hides the check mark. The full Init
 * also reparents the item; when animated, it hides the image and count until a staggered coroutine
 * shows them and fires the PopIn trigger. Effects taken from the pool are tracked in a list that
 * shrinks as each returns, and any left over are returned on destroy. AnimateOut takes the item
 * out of layout and fires PopOut, whose animation event destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;
using EvtaTix;
using System.Collections.Generic;
using EvtaTix.Constants;
using EvtaTix.Enumerations;
using TMPro;
using System.Collections;

public class ObjectiveItemComponent : ComponentController
{
    [SerializeField]
    private Image _image;
    [SerializeField]
    private TextMeshProUGUI _count;
    [SerializeField]
    private Image _checkMark;
    [SerializeField]
    private Animation _gemAnimation;
    [SerializeField]
    private Animator _animator;
    [SerializeField]
    private LayoutElement _layout;

    private Transform _thisTransform;

    private Animation _countAnimation;
    private Animation _markAnimation;

    /// <summary>
    /// Holds the effects currently parented here; CleanupFX removes each one when the pool takes it
    /// back.
    /// </summary>
    private List<PooledItem<Component>> _effects;

    #region PROPERTIES

    public bool CanPlayFx
    {
        // True while at most three effects are tracked, so a caller that checks it first keeps the
        // count at four or below.
        get { return _effects.Count <= 3; }
    }

    #endregion

    protected override void Awake()
    {
        base.Awake();

        _thisTransform = GetComponent<Transform>();

        _countAnimation = _count.GetComponentInParent<Animation>();
        _markAnimation = _checkMark.GetComponentInParent<Animation>();

        _effects = new List<PooledItem<Component>>();
    }

    private void OnDestroy()
    {
        if (_effects != null)
        {
            // Iterates a copy, since returning an effect may trigger CleanupFX, which removes that
            // effect from _effects.
            foreach (PooledItem<Component> effect in _effects.ToArray())
            {
                effect.ReturnToPool();
            }
            _effects.Clear();
        }
    }

    public override void Init()
    {
        _checkMark.gameObject.SetActive(false);
    }

    #region External Event Handling

    public void Init(Sprite sprite, string count, int index, Transform parent, bool withAnimation = false, float delay = 0.0f)
    {
        Init();

        // A disabled component returns after hiding the check mark, without setting the sprite or
        // the parent.
        if (!enabled)
        {
            // don't do anything
            return;
        }

        _image.sprite = sprite;
        SetCount(count);

        transform.SetParent(parent);

        if (withAnimation)
        {
            _image.gameObject.SetActive(false);
            _count.gameObject.SetActive(false);

            AnimateIn(index, delay, parent);
        }
    }

    public void PlayFX(string fxName)
    {
        PooledItem<Component> effect = SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool(fxName);
        effect.MyObject.transform.SetParent(_thisTransform);

        // Centers the effect and resets its scale relative to this item after reparenting.
        effect.MyObject.transform.localPosition = Vector3.zero;
        effect.MyObject.transform.localScale = Vector3.one;

        effect.ReturnedToPool += CleanupFX;
        _effects.Add(effect);
    }

    public void SetCount(string count, bool withAnimation = false)
    {
        _count.text = count;

        if (withAnimation && _countAnimation != null && !_countAnimation.isPlaying)
        {
            _countAnimation.Play();
        }
    }

    public void SetComplete(bool withAnimation = false)
    {
        _count.gameObject.SetActive(false);
        _checkMark.gameObject.SetActive(true);
        SingletonGameObject<AudioManager>.Instance.PlaySound(AudioIdentifier.OBJECTIVE_MET);

        if (withAnimation && _markAnimation != null && !_markAnimation.isPlaying)
        {
            _markAnimation.Play();
        }
    }

    public void Bump()
    {
        _gemAnimation.Play(Constants.GoalBumpAnimationName);
    }

    public void AnimateIn(int index, float delay, Transform parent)
    {
        // Staggers by index: item 2 with a delay of 0.5 waits 2*0.2+0.5 = 0.9 s before showing and
        // triggering PopIn.
        StartCoroutine(SetTriggerAfterDelay(index * 0.2f + delay, "PopIn", delegate
        {
            _image.gameObject.SetActive(true);
            _count.gameObject.SetActive(true);
            transform.SetParent(parent);
        }));
    }

    public void AnimateOut()
    {
        // Ignoring layout lets siblings close the gap while this item animates out.
        _layout.ignoreLayout = true;

        StartCoroutine(SetTriggerAfterDelay(0.0f, "PopOut"));
    }

    #endregion

    #region Cleanup

    private void CleanupFX(object sender, System.EventArgs args)
    {
        PooledItem<Component> effect = (PooledItem<Component>)sender;
        effect.ReturnedToPool -= CleanupFX;

        _effects.Remove(effect);
    }

    private IEnumerator SetTriggerAfterDelay(float delay, string trigger, System.Action onAnimationTriggered = null)
    {
        if (delay > 0.0f)
            yield return new WaitForSeconds(delay);

        if (onAnimationTriggered != null)
        {
            onAnimationTriggered();
        }

        _animator.SetTrigger(trigger);
    }

    // This Animation event is called at the end of the PopOut animation.
    public void OnAnimatedOutComplete()
    {
        Destroy(gameObject);
    }

    #endregion
}
