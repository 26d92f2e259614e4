/*
 * Flies a collected piece from the board to its objective icon. CollectBezierPath holds one named,
 * inspector-tuned path shape and turns an origin and destination into a LeanTween bezier.
 * CollectSwoosh.Init picks the path by object ID and screen orientation, sets the sprite and an
 * optional trail effect, then starts the Swoosh coroutine. Swoosh waits, flies, plays the
 * objective burst, raises the HUD event on arrival and resets everything before returning itself
 * to the pool. Every path builder lists each segment as start, end-side control, start-side
 * control, end.
 */
using EvtaTix.Match.Core;
using EvtaTix.Constants;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CollectBezierPath
{
    /// <summary>
    /// Selects which builder GetPath uses; any unlisted value falls back to NoScale.
    /// </summary>
    public enum PathType
    {
        NoScale,
        XCenterOffset,
        YScalePath,
        Loop,
        Bump,
    }

    /// <summary>
    /// Matched in CollectSwoosh.Init against the object ID plus the orientation suffix, or against
    /// DEFAULT.
    /// </summary>
    public string Name;

    [SerializeField]
    private PathType _type;
    /// <summary>
    /// Offsets read by the builders: two for NoScale, XCenterOffset and YScalePath, one for Loop
    /// and five for Bump; fewer entries throw an index error.
    /// </summary>
    [SerializeField]
    private List<Vector3> _controlPoints;

    public LeanTweenType EaseType;
    public float ExtraTime;
    public float ExtraDelay;
    public RuntimeAnimatorController AnimatorController;
    public Vector3 TargetScale = Vector3.one;

    public LTBezierPath GetPath(Vector3 origin, Vector3 destination)
    {
        switch (_type)
        {
            case PathType.YScalePath:
                return YScalePath(origin, destination);
            case PathType.Loop:
                return Loop(origin, destination);
            case PathType.Bump:
                return Bump(origin, destination);
            case PathType.XCenterOffset:
                return XCenterOffsetPath(origin, destination);
            case PathType.NoScale:
            default:
                return NoScalePath(origin, destination);
        }
    }

    private LTBezierPath XCenterOffsetPath(Vector3 origin, Vector3 destination)
    {
        // Subtracting origin.x makes c1's x absolute: origin (2,1) with point (0,3) gives c1
        // (0,4), so the curve bends through the same column wherever it starts.
        Vector3 control1 = _controlPoints[0] - new Vector3(origin.x, 0, 0);
        Vector3 control2 = _controlPoints[1];

        var c1 = origin + control1;
        var c2 = destination + control2;

        return new LTBezierPath(new Vector3[] { origin, c2, c1, destination });
    }

    private LTBezierPath YScalePath(Vector3 origin, Vector3 destination)
    {
        // Control heights scale with vertical distance: a rise of 5 gives 0.5, halving the stored
        // y offsets, and a downward trip flips their sign.
        float yScale = (destination.y - origin.y) / 10;

        Vector3 control1 = new Vector3(_controlPoints[0].x, _controlPoints[0].y * yScale, 0);
        Vector3 control2 = new Vector3(_controlPoints[1].x, _controlPoints[1].y * yScale, 0);

        var c1 = origin + new Vector3(control1.x, control1.y);
        var c2 = destination + new Vector3(control2.x, control2.y);

        return new LTBezierPath(new Vector3[] { origin, c2, c1, destination });
    }

    private LTBezierPath NoScalePath(Vector3 origin, Vector3 destination)
    {
        Vector3 control1 = _controlPoints[0];
        Vector3 control2 = _controlPoints[1];

        var c1 = origin + control1;
        var c2 = destination + control2;

        return new LTBezierPath(new Vector3[] { origin, c2, c1, destination });
    }

    /// <summary>
    /// Builds three chained segments, origin to control1, control1 to control2, and control2 to
    /// destination, with side controls pushed out by twice the first point's y so the path swings
    /// round in a loop.
    /// </summary>
    private LTBezierPath Loop(Vector3 origin, Vector3 destination)
    {
        var offsetMax = _controlPoints[0].y;
        var mult = 1f;

        var control1 = origin + new Vector3(_controlPoints[0].x, 3 * offsetMax);
        var control2 = origin + new Vector3(_controlPoints[0].x, offsetMax);

        // If the top of the loop would pass the destination, the loop is mirrored below the origin
        // and mult flips the side offsets. Example: origin (0,0), point (1,0.5), destination (0,4)
        // give control1 (1,1.5), which is below 4, so there is no flip.
        if (control1.y > destination.y)
        {
            control1 = origin + new Vector3(_controlPoints[0].x, -3 * offsetMax);
            control2 = origin + new Vector3(_controlPoints[0].x, -offsetMax);

            mult = -1f;
        }

        // When the loop's horizontal reach leaves the range -5 to 5, both controls move to the
        // other side of the origin: origin x 4 with point x 1 gives control1.x 5, and 5 + 0.5 > 5,
        // so x becomes 3.
        if (control1.x - offsetMax < -5 || control1.x + offsetMax > 5)
        {
            control1.x = control2.x = origin.x - _controlPoints[0].x;
        }

        var waypoint0 = origin;
        var waypoint1 = control1 + new Vector3(2 * offsetMax * mult, 0, 0);
        var waypoint2 = control1 + new Vector3(-2 * offsetMax * mult, 0, 0);
        var waypoint3 = control2 + new Vector3(-2 * offsetMax * mult, 0, 0);
        var waypoint4 = control2 + new Vector3(2 * offsetMax * mult, 0, 0);
        var waypoint5 = destination;

        return new LTBezierPath(new Vector3[] { origin, waypoint1, waypoint0, control1, control1, waypoint3,
            waypoint2, control2, control2, waypoint5, waypoint4, destination });
    }

    private LTBezierPath Bump(Vector3 origin, Vector3 destination)
    {
        // Center sits beside whichever end is further right, shifted by the first point's x and
        // placed halfway up; the path is two segments that meet there.
        Vector3 center = new Vector3(Mathf.Max(origin.x, destination.x) + _controlPoints[0].x, (origin.y + destination.y) / 2, 0);
        Vector3 destinationControl = origin + _controlPoints[1];
        Vector3 controlPoint1 = center + _controlPoints[2];
        Vector3 controlPoint2 = center + _controlPoints[3];
        Vector3 originControl = destination + _controlPoints[4];

        return new LTBezierPath(new Vector3[] { origin, controlPoint1, destinationControl, center, center, originControl, controlPoint2, destination });
    }
}

public class CollectSwoosh : MonoBehaviour
{
    [SerializeField]
    private GameObject _theSprite;

    [SerializeField]
    private List<CollectBezierPath> _paths;

    [SerializeField]
    private float _time;

    /// <summary>
    /// Upper bound of the random extra takeoff delay added on top of each path's ExtraDelay.
    /// </summary>
    [SerializeField]
    private float _maxRndTime;

    [SerializeField]
    private Animator _moverAnimator;

    private SpriteRenderer _spriteRenderer;
    private string _colorName;
    /// <summary>
    /// Optional pooled trail, parented under the sprite for one flight; null when no effect is
    /// used.
    /// </summary>
    private PooledItem<Component> _effect;

    public void Init(BoardHUDUpdateEvent evt, BoardPieceColor color, string objectID, Vector3 origin, ObjectiveItemComponent objective, string specialEffectName = null, string specialUIBurstName = null, bool noSprite = false)
    {
        if (_spriteRenderer == null)
        {
            _spriteRenderer = _theSprite.GetComponent<SpriteRenderer>();
        }

        _theSprite.SetActive(false);
        transform.position = origin;

        // Fallback color name for pieces without a regular color; it builds the trail and burst
        // names.
        _colorName = "Blue";
        _effect = null;

        if (BoardPieceUtilities.IsRegularColor(color))
        {
            _colorName = color.ToString();
        }

        CollectBezierPath path = null;
        string pathNameSuffix = string.Empty;

        // In landscape-left, paths are looked up with an _LS suffix, so each path needs a
        // landscape twin or the DEFAULT one is used.
        if (SingletonGameObject<GameCanvas>.Instance.CurrentOrientation == ScreenOrientation.LandscapeLeft)
        {
            pathNameSuffix = "_LS";
        }

        // With a null objectID the sprite is not set and the DEFAULT path is used.
        if (objectID != null)
        {
            path = _paths.Find(p => p.Name == objectID + pathNameSuffix);

            if (!noSprite)
            {
                Sprite sprite = ContentManager.Instance.GetSprite(objectID);
                _spriteRenderer.sprite = sprite;
            }
        }

        if (path == null)
        {
            path = _paths.Find(p => p.Name == "DEFAULT" + pathNameSuffix);
        }

        // Regular pieces always use the color trail, which replaces any effect name passed in.
        if (BoardPieceUtilities.IsRegularPieceID(objectID))
        {
            specialEffectName = Constants.PieceCollectTrailName.Replace("$COLOR$", _colorName);
        }

        if (!string.IsNullOrEmpty(specialEffectName))
        {
            _effect = SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool(specialEffectName);
            _effect.MyObject.transform.SetParent(_theSprite.transform);
            _effect.MyObject.transform.localPosition = Vector3.zero;

            if (_effect.MyTrailRenderer != null)
            {
                _effect.MyTrailRenderer.Clear();
            }
            // Kept hidden until Swoosh shows the sprite, so it does not appear during the start
            // delay.
            _effect.MyObject.SetActive(false);
        }

        // The mover animator is only overridden when the path has a controller; Swoosh clears it
        // at the end.
        if (path.AnimatorController != null)
        {
            _moverAnimator.runtimeAnimatorController = path.AnimatorController;
        }

        // The path is computed once from the objective's current position, so the flight does not
        // follow the objective if it moves.
        StartCoroutine(Swoosh(evt, path.GetPath(origin, objective.transform.position), objective, path.EaseType, path.ExtraTime, specialUIBurstName, path.TargetScale, path.ExtraDelay));
    }

    private IEnumerator Swoosh(BoardHUDUpdateEvent evt, LTBezierPath path, ObjectiveItemComponent objective, LeanTweenType easeType, float extraTime, string specialUIBurstName, Vector3 targetScale, float extraDelay)
    {
        var time = _time + extraTime;
        // The takeoff delay is drawn once and used both for the rotation tween's delay and for the
        // wait below, so turning and moving start together.
        var rndTakeoffDelay = SingletonObject<RandomNumberManager>.Instance.Range(extraDelay, extraDelay + _maxRndTime);

        if (evt.Delay > 0)
        {
            yield return new WaitForSeconds(evt.Delay);
        }

        _theSprite.SetActive(true);

        if (_effect != null)
        {
            _effect.MyObject.SetActive(true);
        }

        // Pieces that spawned rotated start at that rotation and turn back to upright during the
        // flight.
        if (evt.OriginatedRotation != Quaternion.identity)
        {
            _theSprite.transform.localRotation = evt.OriginatedRotation;
            LeanTween.rotate(_theSprite, Vector3.zero, time).setDelay(rndTakeoffDelay);
        }

        if (rndTakeoffDelay > 0)
        {
            yield return new WaitForSeconds(rndTakeoffDelay);
        }

        LeanTween.move(gameObject, path, time).setEase(easeType);
        if (targetScale != Vector3.one)
        {
            LeanTween.scale(gameObject, targetScale, time).setEase(easeType);
        }

        // Total time after Init is evt.Delay plus the takeoff delay plus _time plus ExtraTime;
        // with _time 0.5 and ExtraTime 0.2 the flight itself lasts 0.7 seconds.
        yield return new WaitForSeconds(time);

        if (objective.CanPlayFx)
        {
            string feedbackText = specialUIBurstName ?? Constants.GoalsBurstName.Replace("$COLOR$", _colorName);
            objective.PlayFX(feedbackText);
        }

        // The HUD event is raised only on arrival, so the counter changes when the piece reaches
        // it.
        Events.Instance.Raise(evt);

        _spriteRenderer.sprite = null;

        // The trail was reparented under _theSprite, so it is handed back to its own pool here.
        if (_effect != null)
        {
            _effect.ReturnToPool();
        }

        // Animator, sprite, scale and rotation are reset so the next pooled use starts from
        // defaults.
        _moverAnimator.runtimeAnimatorController = null;

        _theSprite.transform.localScale = Vector3.one;
        _theSprite.transform.localRotation = Quaternion.identity;
        _theSprite.SetActive(false);
        transform.localScale = Vector3.one;

        SingletonGameObject<PoolingManager>.Instance.ReturnObjectToPool(gameObject);
    }
}
