/*
 * Moves a pooled bonus-piece trail from its spawn point toward the side given to Init, shows the
 * child trail whose name matches the piece color, and returns the object to the pool when the
 * tween ends. OnDisable hides that child so the next use starts with only its own color shown.
 */
using EvtaTix.Match.Core;
using EvtaTix.Constants;
using UnityEngine;
using System.Collections.Generic;

public class BonusPieceTrail : MonoBehaviour
{
    [SerializeField]
    private int _maximumX;

    [SerializeField]
    private int _maximumY;

    [SerializeField]
    private List<GameObject> _colorTrails;

    private GameObject _currentColorTrail;

    public void Init(Side moveSide, BoardPieceColor color)
    {
        // Child names must equal the enum names; with no match no color child is shown, but the
        // tween still runs.
        _currentColorTrail = _colorTrails.Find(x => x.name == color.ToString());
        var speed = Constants.BonusTrailMoveSpeed / 2;

        if (_currentColorTrail != null)
        {
            _currentColorTrail.SetActive(true);
        }

        // Pooled reuse leaves old trail points behind, so clearing them stops a streak from the
        // previous position.
        var trailRenders = GetComponentsInChildren<TrailRenderer>();
        foreach (var trail in trailRenders)
        {
            trail.Clear();
        }

        var destination = transform.position + new Vector3(_maximumX * GravityUtils.OffsetCol(moveSide),
            _maximumY * GravityUtils.OffsetRow(moveSide));
        // Halving the speed doubles the time: a 6-unit move with a constant of 12 runs at 6 and
        // takes 1 second.
        var duration = (destination - transform.position).magnitude / speed;

        LeanTween.move(gameObject, destination, duration)
                .setEase(LeanTweenType.easeOutCubic)
                .setOnComplete(OnReachDestination);
    }

    private void OnDisable()
    {
        if (_currentColorTrail != null)
        {
            _currentColorTrail.SetActive(false);
            _currentColorTrail = null;
        }
    }

    private void OnReachDestination()
    {
        SingletonGameObject<PoolingManager>.Instance.ReturnObjectToPool(gameObject);
    }
}
