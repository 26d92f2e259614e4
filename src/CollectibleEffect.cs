/*
 * Plays a group celebration for up to four collected figures. Each figure flies along a
 * CollectibleTrail to a spot near the board center, plays a Spine dance picked from its index and
 * the group size, then flies on to the HUD. Completion runs the caller's callback and then returns
 * the figure to the pool. Index 1 also starts the shared particle effect and animator trigger for
 * the group.
 */
using Spine;
using Spine.Unity;
using EvtaTix.Match.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CollectibleEffect : MonoBehaviour
{
    /// <summary>
    /// Order matters: GetAnimationTypeToPlay casts computed numbers into this enum, so reordering
    /// it changes which dance plays.
    /// </summary>
    public enum CollectibleEffectAnimationType
    {
        None,
        GB_Celeb_Four_Dance_01,
        GB_Celeb_Four_Dance_02,
        GB_Celeb_Four_Dance_03,
        GB_Celeb_Four_Dance_04,
        GB_Celeb_Single_Dance_01,
        GB_Celeb_Three_Dance_01_Left,
        GB_Celeb_Three_Dance_01_Mid,
        GB_Celeb_Three_Dance_01_Right,
        GB_Celeb_Two_Hfive_L,
        GB_Celeb_Two_Hfive_R
    };

    [SerializeField]
    private SkeletonAnimation _spineAnim;

    [SerializeField]
    private CollectibleTrail _tweenTrail;

    [SerializeField]
    private Animator _effectAnimator;

    [SerializeField]
    private List<GameObject> _particleEffects;

    [SerializeField]
    private float _twoMenXOffset;

    [SerializeField]
    private float _threeMenXOffset;

    private Action _onComplete;

    public void Init(int index, int total, Vector3 destination, Action onComplete)
    {
        // Combine runs the caller's action first and DestroyEffect second; a null onComplete
        // leaves just DestroyEffect.
        _onComplete = (Action)Delegate.Combine(onComplete, new Action(DestroyEffect));

        if (total > 4)
        {
            total = 4;
        }

        // Figures past the fourth skip the show and finish at once.
        if (index > 4)
        {
            _onComplete.SafeInvoke();

            return;
        }

        CollectibleEffectAnimationType anim = GetAnimationTypeToPlay(index, total);

        // A total below one gives None, so those figures also finish at once.
        if (anim == CollectibleEffectAnimationType.None)
        {
            _onComplete.SafeInvoke();

            return;
        }

        // total doubles as the trail's scale index, so every figure in a group shares one size.
        _tweenTrail.Init(destination, GetCenterForTween(index, total), () =>
        {
            _spineAnim.AnimationState.SetEmptyAnimation(0, 0);
            TrackEntry entry = _spineAnim.AnimationState.SetAnimation(0, anim.ToString(), false);

            // Only the first figure starts the group particles and the trigger, which is named by
            // the group size, 1 to 4.
            if (index == 1)
            {
                _particleEffects[total - 1].SetActive(true);
                _effectAnimator.SetTrigger(total.ToString());
            }

            // AnimationEnd is the dance length in seconds, so the second path starts when the
            // dance finishes.
            StartCoroutine(TweenToHUDAfterWait(entry.AnimationEnd));
        }, total);
    }

    private IEnumerator TweenToHUDAfterWait(float wait)
    {
        if (wait > 0)
        {
            yield return new WaitForSeconds(wait);
        }

        _tweenTrail.StartSecondPath(_onComplete);
    }

    private CollectibleEffectAnimationType GetAnimationTypeToPlay(int index, int total)
    {
        if (total == 1)
        {
            return CollectibleEffectAnimationType.GB_Celeb_Single_Dance_01;
        }

        if (total == 2)
        {
            // For two figures, index 1 gives 9, the left high five, and index 2 gives 10, the
            // right one.
            return (CollectibleEffectAnimationType)(9 + index - 1);
        }

        if (total == 3)
        {
            // Three figures map to 6, 7 and 8 (left, mid, right); four figures map to 1 through 4.
            return (CollectibleEffectAnimationType)(6 + index - 1);
        }

        if (total == 4)
        {
            return (CollectibleEffectAnimationType)(1 + index - 1);
        }

        return CollectibleEffectAnimationType.None;
    }

    private Vector3 GetCenterForTween(int index, int total)
    {
        // Lowered by the same up scale that the trail uses for this group size.
        var center = SingletonGameObject<BoardManager>.Instance.BoardCenterPosition - new Vector3(0f, _tweenTrail.CenterScaleSetting(total), 0f);

        // Side figures shift by the offset, while middle and single figures stay at the center.
        // Example: with three figures, index 2 returns the center.
        if (total == 2 && index == 1)
        {
            return (center - new Vector3(_twoMenXOffset, 0f, 0f));
        }
        else if (total == 2 && index == 2)
        {
            return (center + new Vector3(_twoMenXOffset, 0f, 0f));
        }

        if (total == 3 && index == 1)
        {
            return (center - new Vector3(_threeMenXOffset, 0f, 0f));
        }
        else if (total == 3 && index == 3)
        {
            return (center + new Vector3(_threeMenXOffset, 0f, 0f));
        }

        return center;
    }

    private void DestroyEffect()
    {
        _spineAnim.AnimationState.SetEmptyAnimation(0, 0);

        transform.localScale = Vector3.one;

        SingletonGameObject<PoolingManager>.Instance.ReturnObjectToPool(gameObject);
    }

    private void DisableAllParticles()
    {
        foreach (var e in _particleEffects)
        {
            e.SetActive(false);
        }
    }

    /// <summary>
    /// Particles are turned off on pool return so the next use starts with none showing.
    /// </summary>
    private void OnDisable()
    {
        DisableAllParticles();
    }
}
