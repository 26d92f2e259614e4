/*
 * Moves a collectible in two bezier legs. Init builds both paths, flies to a center point while
 * growing to a per-index scale, then calls back; StartSecondPath flies on to the destination while
 * shrinking back. The index is 1-based into _targetUpScales.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CollectibleTrail : BezierBaseTrail
{
    [SerializeField]
    private float _scaleUpDuration;

    [SerializeField]
    private float _scaleDownDuration;

    [SerializeField]
    private float _targetDownScale;

    [SerializeField]
    private List<float> _targetUpScales;

    [SerializeField]
    private float _initialDelay;

    private LTBezierPath _path1;
    private LTBezierPath _path2;
    private Vector3 _center;
    private int _index;

    /// <summary>
    /// Each pooled use starts at the shrunk scale that the grow tween begins from.
    /// </summary>
    private void OnEnable()
    {
        gameObject.transform.localScale = new Vector3(_targetDownScale, _targetDownScale, _targetDownScale);
    }

    public void Init(Vector3 destination, Vector3 center, Action onCollectibleCentered, int index = 1)
    {
        // Lands half a unit below the given destination.
        _destination = destination - new Vector3(0, 0.5f, 0);
        _center = center;
        _index = index;

        // Both legs are built from the current position, so the object must be placed before Init
        // is called.
        ConstructPath();

        LeanTween.move(gameObject, _path1, _scaleUpDuration)
            .setEase(LeanTweenType.easeOutSine)
            .setOnComplete(onCollectibleCentered)
            .setDelay(_initialDelay);

        LeanTween.value(gameObject, (value) =>
        {
            gameObject.transform.localScale = new Vector3(value, value, value);
        }, _targetDownScale, _targetUpScales[index - 1], _scaleUpDuration)
            .setDelay(_initialDelay);
    }

    protected override void ConstructPath()
    {
        var offset = 2.0f;
        // Leg one leaves to the right and arrives from below: from (0,0) to a center of (3,4), the
        // controls are (2,0) and (3,2).
        var control1 = transform.position + new Vector3(offset, 0);
        var control2 = _center + new Vector3(0, -offset);
        _path1 = new LTBezierPath(new Vector3[] { transform.position, control2, control1, _center});

        // Leg two leaves the center upward and arrives at the destination from the left.
        control1 = _center + new Vector3(0, offset);
        control2 = _destination + new Vector3(-offset, 0);

        _path2 = new LTBezierPath(new Vector3[] { _center, control2, control1, _destination});
    }

    public void StartSecondPath(Action onComplete)
    {
        LeanTween.move(gameObject, _path2, _scaleDownDuration)
            .setEase(LeanTweenType.easeOutSine)
            .setOnComplete(onComplete);

        LeanTween.value(gameObject, (value) =>
        {
            gameObject.transform.localScale = new Vector3(value, value, value);
        }, _targetUpScales[_index - 1], _targetDownScale, _scaleDownDuration);
    }

    /// <summary>
    /// CollectibleEffect uses this value to lower its center point by the same scale.
    /// </summary>
    public float CenterScaleSetting(int index)
    {
        return _targetUpScales[index - 1];
    }
}
