/*
 * Booster effect whose animation starts only once SetColor picks a sprite and a color-specific
 * child; Init just stores the callbacks and shows the shadow. EndEffect hides those, plays the end
 * explosion, runs the completion callback and returns the object to the pool after the explosion
 * duration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using EvtaTix.Match.Core;

public class ColorBreakerBoosterEffect : BoosterEffect
{
    [SerializeField]
    private List<GameObject> _colorSpecificEffect;

    [SerializeField]
    private GameObject _endExplosion;

    [SerializeField]
    private SpriteRenderer _renderer;

    [SerializeField]
    private List<Sprite> _sprites;

    [SerializeField]
    private float _endExplosionDuration;

    [SerializeField]
    private GameObject _shadow;

    private GameObject _activeEffect;

    /// <summary>
    /// Overrides the base so that no trigger fires before a color is known.
    /// </summary>
    public override void Init(Action onComplete = null, Action onCustomEvent = null)
    {
        _onComplete = onComplete;
        _onCustomEvent = onCustomEvent;
        _activeEffect = null;
        _shadow.SetActive(true);
    }

    public void SetColor(BoardPieceColor color)
    {
        var effect = _colorSpecificEffect.Find(go => go.name == color.ToString());
        // Sprites are indexed by the enum value minus one: color value 1 uses _sprites[0].
        var sprite = _sprites[(int)color - 1];

        if (effect != null)
        {
            effect.SetActive(true);
            _activeEffect = effect;
        }

        _renderer.sprite = sprite;

        _animator.SetTrigger(_animationTriggerName);
    }

    public void EndEffect(float delay)
    {
        StartCoroutine(EndEffectAfterWait(delay));
    }

    private IEnumerator EndEffectAfterWait(float delay)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }

        _renderer.sprite = null;

        if (_activeEffect != null)
        {
            _activeEffect.SetActive(false);
            _activeEffect = null;
        }

        _endExplosion.SetActive(true);
        _shadow.SetActive(false);

        _onComplete.SafeInvoke();

        // The delayed return leaves the explosion visible for _endExplosionDuration; OnDisable
        // then hides it for the next use.
        SingletonGameObject<PoolingManager>.Instance.ReturnObjectToPool(gameObject, _endExplosionDuration);
    }

    private void OnDisable()
    {
        _endExplosion.SetActive(false);
    }
}
