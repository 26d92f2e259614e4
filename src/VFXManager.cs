/*
 * Schedules and spawns the board's visual feedback: pooled effect prefabs, piece animations,
 * LeanTween moves, camera shakes and the sounds that go with them, mostly through delayed
 * coroutines on this singleton. Most public methods choose an effect name, often by putting a
 * piece color or side into a pattern string, then pass it to InitPrefabAfterWait or
 * CallActionAfterWait, which wait the delay and then pull the object from PoolingManager or run
 * the action. Several combo methods work out per-target travel times, start the visuals and return
 * those times so the caller can time the hits to match. The only runtime state that changes is the
 * list of pieces pulsing from a hint, which HintPiece fills and StopHintPieces empties. Destroying
 * the manager stops every pending coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvtaTix.Constants;
using EvtaTix.Enumerations;
using EvtaTix.Match.Core;
using EvtaTix.Match.Core.Pieces;
using EvtaTix.Utilities;
using UnityEngine;

/// <summary>
/// This class controls all the visual effects in the game.
/// </summary>
public class VFXManager : SingletonGameObject<VFXManager>
{
    /// <summary>
    /// This list contains all the evnets in the pooler in their order. 
    /// This is the list for the UI side of things. Each item should be the animation alone, no animator. 
    /// These animations will be put in one list.
    /// </summary>
    [SerializeField] private List<AnimationClip> _animationsClips;
    
    /// <summary>
    /// Magnitude, roughness, fade-in, hold duration and fade-out used by ShakeCamera, so every
    /// shake started in this class shares these settings.
    /// </summary>
    [SerializeField] private CameraShakeParams _cameraShakeParams;

    /// <summary>
    /// Pieces running the looping alpha pulse from HintPiece. StopHintPieces walks this list to
    /// cancel their tweens and restore full opacity, then clears it.
    /// </summary>
    private List<BoardBaseObject> _hintedPieces;

    private void Awake()
    {
        // Created here rather than at declaration, so HintPiece and StopHintPieces depend on Awake
        // having run first.
        _hintedPieces = new List<BoardBaseObject>();
    }

    public List<AnimationClip> GetAllAnimationClips()
    {
        // Returns the serialized list itself, not a copy, so a caller that changes it changes the
        // list this manager holds.
        return _animationsClips;
    }

    public override void OnDestroy()
    {
        // Halts every pending delayed spawn, deferred action and shake started by this manager, so
        // nothing scheduled here fires after the manager is gone.
        StopAllCoroutines();
        base.OnDestroy();
    }

    #region Fruit Juice VFX

    /// <summary>
    /// This method will start the "Piece will break" and "Item picked up" animation.
    /// </summary>
    /// <param name="position"></param>
    /// <param name="color"></param>
    public void StartPieceBreakingEffect(Vector3 position, BoardPieceColor color, float delay, bool isObjective, bool isColorBlocker = false)
    {
        // Stays null only on the early-return path. Every path that reaches the coroutine sets a
        // name.
        string breakEffectName = null;
        if (!isObjective)
        {
            // Pattern substitution: color Blue replaces the $COLOR$ placeholder with "Blue", which
            // selects that color's break prefab.
            breakEffectName = Constants.PieceBreakingEffectName.Replace("$COLOR$", color.ToString());            
        }
        else
        {
            // Objective pieces get an effect only when they are color blockers. Any other
            // objective returns without spawning anything.
            if (isColorBlocker)
            {
                breakEffectName = Constants.ColorChangingPieceCollectEffectName.Replace("$COLOR$", color.ToString());
            }
            else
            {
                return;
            }
        }        
        // The prefab is fetched from the pool after delay seconds. No destroyDelay is passed, so
        // this call schedules no ReturnToPool.
        StartCoroutine(InitPrefabAfterWait(breakEffectName, position, delay));
    }

    /// <summary>
    /// This method will init gingerbread man on board.
    /// </summary>
    /// <param name="startPos"></param>
    /// <param name="destPos"></param>
    public void InitGingerbreadManEffect(Vector3 startPos, Vector3 destPos, int index, int total, System.Action onComplete)
    {
        // Spawns at startPos. CollectibleEffect.Init receives this item's index out of total, the
        // destination and the callback, and the flight and completion are handled there.
        var effect = SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool(Constants.GingerbreadCollectEffectName, startPos);
        var flyingGingerbread = effect.MyComponent as CollectibleEffect;
        // The pooled component is cast with as, so it must be a CollectibleEffect for Init to be
        // reached.
        flyingGingerbread.Init(index, total, destPos, onComplete);
    }

    /// <summary>
    /// This method will init each slot activation on board.
    /// </summary>
    /// <param name="positions"></param>
    /// <param name="delay"></param>
    public void InitSlotActivationFlash(List<Vector3> positions, float delay = 0f)
    {
        foreach (var pos in positions)
        {
            // Each position gets its own coroutine with the same delay, so all flashes start
            // together. An empty list starts none.
            StartCoroutine(InitPrefabAfterWait(Constants.SlotActivatedEffectName, pos, delay));
        }
    }

    #endregion

    #region BombBreaker VFX

    public void InitLineBreakerEffect(bool horizontal, Vector3 centerPosition, float delay)
    {
        // Fire-and-forget wrapper. The coroutine itself is also public, so a caller can yield on
        // it to wait for the spawn.
        StartCoroutine(InitLineBreakerEffectAfterDelay(horizontal, centerPosition, delay));
    }

    public IEnumerator InitLineBreakerEffectAfterDelay(bool horizontal, Vector3 centerPosition, float delay)
    {
        // A zero or negative delay spawns on the first step, which Unity runs inside
        // StartCoroutine before it returns.
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        var rotation = Quaternion.identity;
        if (!horizontal)
        {
            // The line prefab runs horizontally at identity. Rotating it -90 degrees about z turns
            // it to run along the column.
            rotation = Quaternion.Euler(0, 0, -90);
        }
        var rocket = SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool(Constants.LineBreakerEffectName, centerPosition, rotation);
        // The pooled rocket is handed to ReturnToPool with LineBreakerEffectDuration. The
        // activation sound plays at spawn time, not when the delay starts.
        rocket.ReturnToPool(Constants.LineBreakerEffectDuration);
        SingletonGameObject<AudioManager>.Instance.PlaySound(AudioIdentifier.ROCKET_ACTIVATE);
    }
    
    public void Init3X3Trails(Vector3 centerPosition, BoardPieceColor color, Dictionary<Vector3, bool> enabledTrails, float delay, float secondRoundDelay, bool isHoriztonal)
    {
        //Boosters trail bursts
        var delay1 = isHoriztonal ? delay : delay + secondRoundDelay;
        var delay2 = !isHoriztonal ? delay : delay + secondRoundDelay;
        // The axis that matches isHoriztonal fires first, and the other axis waits
        // secondRoundDelay longer. For example, isHoriztonal true, delay 0.2 and secondRoundDelay
        // 0.3 give horizontal 0.2 and vertical 0.5.
        InitLineBreakerEffect(true, centerPosition,delay1);
        InitLineBreakerEffect(false, centerPosition, delay2);
        foreach (var kvp in enabledTrails)
        {
            // Each extra trail is placed at its key. A true value means a horizontal line and
            // takes the horizontal delay; false means a vertical line and takes the vertical
            // delay.
            InitLineBreakerEffect(kvp.Value, kvp.Key, kvp.Value ? delay1 : delay2);
        }
    }

    #endregion

    public void InitAoe3Explosion(Vector3 position, List<Vector3> affectedSlots,
        float delay = 0f, bool includeSlotActivation = true, 
        List<BoardBaseObject> ripplePieces = null, BoardBaseObject centerPiece = null,
        int layer = 3, float rippleDelay = 0f)
    {
        if (includeSlotActivation)
        {
            // Flashes use the same delay as the center prefab, so the affected slots light up with
            // the explosion.
            InitSlotActivationFlash(affectedSlots, delay);
        }
        
        //Ripple effect
        if(ripplePieces!=null)
        {
            // Appends the center to the caller's list. ExplosionRippleEffect treats the last
            // element as the center and removes it again, so the caller's list is modified in
            // place while the ripple runs.
            ripplePieces.Add(centerPiece);
            // The ripple waits rippleDelay, not delay, so the ripple and the center explosion can
            // be timed separately.
            StartCoroutine(ExplosionRippleEffect(ripplePieces, rippleDelay, layer));
        }
        
        string name = Constants.AOE3ExplosionEffectName;
        // Layer 4 suppresses only the center explosion prefab. The flashes, ripple and camera
        // shake still run.
        if (layer == 4)
        {
            name = null;
        }

        if (name != null)
        {
            StartCoroutine(InitPrefabAfterWait(name, position, delay));
        }
        // The shake starts on every call, with the same delay as the center prefab.
        StartCoroutine(ShakeCamera(delay));
    }
    
    private IEnumerator ExplosionRippleEffect(List<BoardBaseObject> affectedPieces, float delay, int centerLayer)
    {
        //wait for the center explosion
        if (delay > 0) yield return new WaitForSeconds(delay);
        SingletonGameObject<AudioManager>.Instance.PlaySound(AudioIdentifier.LAVA_CAKE_EXPLOSION);
        // Relies on InitAoe3Explosion having appended the center last. Its position is read once
        // and serves as the origin for every ripple direction.
        var centerPiece = affectedPieces.Last();
        var centerPosition = centerPiece.transform.position;
        affectedPieces.Remove(centerPiece);
        foreach (var piece in affectedPieces)
        {
            if(piece == null) continue;
            // Uses the slot's position, not the piece's transform, so a piece still settling into
            // its slot is aimed as if already seated.
            var slot = SingletonGameObject<BoardManager>.Instance.CurrentBoard.GetSlot(piece.Info.Row, piece.Info.Column);
            var position = slot.transform.position;
            // Manhattan distance in grid cells. A piece two rows away and one column across from
            // the center has layer 3.
            var layer = Mathf.Abs(piece.Info.Row - centerPiece.Info.Row)+Mathf.Abs(piece.Info.Column - centerPiece.Info.Column);
            var direction = (position - centerPosition).normalized;
            // The number selects a clip suffix in degrees; it is not a time. A piece directly
            // above the center matches none of the branches below and keeps 0.
            var waitTime = 0;
            
            //calculate direction by quadrant
            if (direction.x > 0 && direction.y > 0)
            {
                //I quadrant = FrontTop = 45
                waitTime = 45;
            } else if (direction.x == 1 && direction.y == 0)
            {
                //II quadrant = Right = 90
                waitTime = 90;
            }else if (direction.x > 0 && direction.y < 0)
            {
                //III quadrant = RightBBottom = 135
                waitTime = 135;
            }else if (direction.x == 0 && direction.y == -1)
            {
                //IV quadrant = FrontBottom = 180
                waitTime = 180;
            }else if (direction.x < 0 && direction.y < 0)
            {
                //V quadrant = LBottomLeft = 225
                waitTime = 225;
            } else if (direction.x == -1 && direction.y == 0)
            {
                //VI quadrant = Left = 270
                waitTime = 270;
            } else if (direction.x < 0 && direction.y > 0)
            {
                //VII quadrant = LeftTop = 315
                waitTime = 315;
            }

            string animName = null; 
            // Ripple size is chosen by distance relative to centerLayer. An equal distance gives
            // the big ripple, one cell further gives the small one, and any other distance, nearer
            // or farther, gives the minimal one. For example, with centerLayer 3 a piece at layer
            // 4 up and to the right plays the small clip with $DEGREE$ replaced by "45".
            if (layer == centerLayer)
            {
                animName = Constants.AOEBigRippleAnimationName.Replace("$DEGREE$", waitTime.ToString());
            }
            else if(layer == centerLayer + 1)
            {
                animName = Constants.AOESmallRippleAnimationName.Replace("$DEGREE$", waitTime.ToString());
            }
            else
            {
                animName = Constants.AOEMinRippleAnimationName.Replace("$DEGREE$", waitTime.ToString());
            }
            
            // Reuses the delay parameter. After the opening wait, it becomes each piece's own
            // stagger in proportion to its layer, so the rings spread outward: layer 2 waits twice
            // as long as layer 1.
            delay = Constants.AOERippleDelayPerLayer * layer;
            // The slot stays locked until the stagger plus the ripple clip length has passed.
            slot.LockSlot(delay + Constants.AOERippleAnimationDuration);
            // Captured so the deferred play can tell whether the piece still carries the same Info
            // when it fires.
            var currentInfo = piece.Info;
            StartCoroutine(CallActionAfterWait(delay, () =>
            {
                // Skips pieces that were destroyed or whose Info no longer equals the captured one
                // during the stagger, so the ripple does not play on an object that has since been
                // reused.
                if(piece == null || piece.IsDestroyed || piece.Info != currentInfo) return;
                piece.AnimationPlay(animName);
            }));
        }
    }

    public void InitTransformationFlash(Vector3 position, float delay = 0f)
    {
        StartCoroutine(
            InitPrefabAfterWait(Constants.PieceTransformationFlashName, position, delay));
    }
    
    public void ActivatePiece(BoardBaseObject piece, string specialActivationEffect = null)
    {
        // Keeps a piece from getting a second activation effect. The flag is set only after the
        // effect is attached.
        if (piece.IsActivated)
        {
            return;
        }
        if (string.IsNullOrEmpty(specialActivationEffect))
        {
            // Null and empty both fall back to the default activation effect.
            specialActivationEffect = Constants.PieceActivatedEffectName;
        }

        var activatedVFX = SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool(specialActivationEffect, piece.CachedTransform.position);
        // Parenting makes the effect follow the piece. AddFx registers it with the piece, and the
        // as cast gives null if the pooled item is not a PooledParticleItem.
        activatedVFX.MyTransform.SetParent(piece.CachedTransform);
        piece.AddFx(activatedVFX as PooledParticleItem);
        piece.IsActivated = true;
        piece.AnimationPlay(Constants.PieceActivatedAnimationName);
    }

    public void ActivateMatchSix(BonusComboPiece piece, float delay)
    {
        System.Action activation = () =>
        {
            // Everything in this action runs after the delay. Unlike ActivatePiece, there is no
            // IsActivated check, and the sprite is shown again before the effect is registered.
            var activatedVFX = SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool(Constants.Match6PieceActivation, piece.CachedTransform.position) as PooledParticleItem;
            activatedVFX.MyTransform.SetParent(piece.CachedTransform);
            // SetParent keeps the world scale by default, which alters localScale. Resetting it to
            // one makes the effect take on the piece's own scale.
            activatedVFX.MyTransform.localScale = Vector3.one;
            piece.ShowSprite(true);
            piece.AddFx(activatedVFX);
            piece.AnimationPlay(Constants.PieceActivatedAnimationName);
            piece.IsActivated = true;
        };
        StartCoroutine(CallActionAfterWait(delay, activation));   
    }
    
    #region Match 5/6 Pieces VFX

    private void MatchFiveOrSixInitiation(BoardBaseObject obj, BoardPieceColor color, bool isGolden, bool isSecondTime)
    {
        // isGolden selects the six-match path and false the five-match path. Any running animation
        // is stopped first so it does not override what follows.
        obj.AnimationStop();
        if (!isGolden)
        {
            // Only the five-match path fires the animator trigger.
            obj.AnimatorTrigger("Match5Effect");
        }

        if (!isGolden)
        {
            SingletonGameObject<AudioManager>.Instance.PlaySound(AudioIdentifier.MATCH_5_GLOW);
        }
        else
        {
            SingletonGameObject<AudioManager>.Instance.PlaySound(AudioIdentifier.MATCH_6_GLOW);
        }

        // A repeat call on the six-match path only plays the glow sound and spawns no second
        // burst.
        if (isGolden && isSecondTime)
        {
            return;
        }
        if (!isGolden)
        {
            //init rare explosion shakers around it
            var shakerPrefab = SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool(Constants.Match5ShakerEffect.Replace("$COLOR$", color.ToString()), obj.CachedTransform.position);
            // Parented to the first Animator found among the children, so the shaker moves with
            // the animated visual rather than with the piece root.
            shakerPrefab.MyTransform.SetParent(obj.GetComponentInChildren<Animator>().transform);
            shakerPrefab.MyTransform.localScale = Vector3.one;
            obj.AddFx(shakerPrefab as PooledParticleItem);
        }
        else
        {
            //GB and LP burst
            var gumballBurstObject = SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool(Constants.Match6PieceActivation, obj.CachedTransform.position);
            gumballBurstObject.MyTransform.localScale = Vector3.one;
            // The burst's own Animator selects its color variant through a trigger named after the
            // color, such as "Blue". The burst is not parented to the piece, only registered
            // through AddFx.
            gumballBurstObject.MyObject.GetComponentInChildren<Animator>().SetTrigger(color.ToString());
            obj.AddFx(gumballBurstObject as PooledParticleItem);
        }
    }
    
    /// <summary>
    /// Returns one travel time per destination plus a final entry, the end-explosion time, so
    /// callers can schedule hits; the caller's delay is not included in any entry. An empty
    /// destination list gives the end-explosion time alone.
    /// </summary>
    public List<float> LaunchM5Trails(BoardBaseObject launchObj, List<Vector3> destinations, BoardPieceColor color, float delay = 0f)
    {
        // The launch point is read once here and used for every distance.
        var launchPosition = launchObj.CachedTransform.position;
        var trailDurations = new List<float>();
        var totalDestinations = destinations.Count;
        for (var i = 0; i < totalDestinations; i++)
        {
            var distance = (destinations[i] - launchPosition).magnitude;
            // Each entry counts from the end of the caller's delay: the launch pause plus flight
            // time. For example, distance 4 with M5TrailSpeed 8 gives 0.5 +
            // MatchFiveTrailLaunchDelay.
            var duration = distance / Constants.M5TrailSpeed + Constants.MatchFiveTrailLaunchDelay;
            trailDurations.Add(duration);
        }
        // DefaultIfEmpty yields 0 when there are no destinations, so the end explosion then comes
        // IdolExplosionWait after the delay.
        var waitTime = trailDurations.DefaultIfEmpty().Max() + Constants.IdolExplosionWait;
        trailDurations.Add(waitTime);

        StartCoroutine(LaunchM5TrailsWithInterval(launchObj, destinations, color, 
            trailDurations, delay));
        // The end explosion and the LID_POP sound below both fire at waitTime plus the caller's
        // delay, that is, IdolExplosionWait after the slowest trail lands.
        StartCoroutine(InitPrefabAfterWait(
            Constants.Match5EndExplosion.Replace("$COLOR$", color.ToString()), 
            launchPosition, waitTime + delay));
        SingletonGameObject<AudioManager>.Instance.PlaySound(AudioIdentifier.LID_POP, waitTime + delay);
        return trailDurations;
    }

    private IEnumerator LaunchM5TrailsWithInterval(BoardBaseObject launchObj, List<Vector3> destinations, BoardPieceColor color, 
        List<float> trailDurations, float delay)
    {
        var launchPosition = launchObj.CachedTransform.position;
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        
        // Glow, sound and shaker start on the launch piece before any trail leaves.
        MatchFiveOrSixInitiation(launchObj, color, false, false);
        // This pause is the MatchFiveTrailLaunchDelay already counted in each returned duration.
        yield return new WaitForSeconds(Constants.MatchFiveTrailLaunchDelay);
        SingletonGameObject<AudioManager>.Instance.PlaySound(AudioIdentifier.MATCH_5_LINES, delay);
        var trailName = Constants.M5IdolTrailEffectName.Replace("$COLOR$", color.ToString());
        foreach (var destination in destinations)
        {
            // The index is looked up by value, so duplicate destinations all take the duration of
            // the first equal entry.
            var index = destinations.IndexOf(destination);
            var duration = trailDurations[index];
            // Init gets only the flight time: the stored duration minus the launch pause already
            // waited, which is 0.5 in the example above.
            var trail = SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool(trailName, launchPosition);
            (trail.MyComponent as BezierBaseTrail).Init(destination,
                duration - Constants.MatchFiveTrailLaunchDelay);
        }
    }
    #endregion

    #region Match 6 pieces VFX

    public List<float> LaunchM6Trails(BoardBaseObject launchObj, List<Vector3> destinations, BoardPieceColor color, float delay = 0f)
    {
        var launchPosition = launchObj.CachedTransform.position;
        var trailDurations = new List<float>();
        var launchDelays = new List<float>();
        var totalDestinations = destinations.Count;
        for (var i = 0; i < totalDestinations; i++)
        {
            // Each target gets a random launch offset that is a multiple of
            // MatchSixTrailLaunchInterval, chosen through RandomNumberManager.Range.
            var launchDelay = SingletonObject<RandomNumberManager>.Instance.Range(0, 3, false)*Constants.MatchSixTrailLaunchInterval;
            var distance = (destinations[i] - launchPosition).magnitude;
            // The duration includes the common launch pause and this trail's own offset, so the
            // returned times still run from the end of the caller's delay to arrival.
            var duration = distance / Constants.M6TrailSpeed + Constants.MatchSixTrailLaunchDelay + launchDelay;
            trailDurations.Add(duration);
            launchDelays.Add(launchDelay);
        }
        // Unlike the five-match version, the final entry is the slowest arrival with no extra
        // wait, and no end explosion or sound is scheduled here.
        var waitTime = trailDurations.Max();
        trailDurations.Add(waitTime);
        // The random offsets are passed along so the coroutine delays each trail by the same value
        // that was added to its duration.
        StartCoroutine(LaunchM6TrailsWithInterval(launchObj, destinations, color, 
            trailDurations, launchDelays, delay));
        return trailDurations;
    }

    private IEnumerator LaunchM6TrailsWithInterval(
        BoardBaseObject launchObj, List<Vector3> destinations, BoardPieceColor color,
        List<float> trailDurations, List<float> launchDelays, float delay)
    {
        var launchPosition = launchObj.CachedTransform.position;
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        
        MatchFiveOrSixInitiation(launchObj, color, true, false);
        // Calls MatchFiveOrSixInitiation with isGolden true, so the six-match sound and burst are
        // used.
        yield return new WaitForSeconds(Constants.MatchSixTrailLaunchDelay);
        var trailName = Constants.M6IdolTrailEffectName.Replace("$COLOR$", color.ToString());
        foreach (var destination in destinations)
        {
            // The same by-value index lookup as the five-match version: duplicate destinations
            // reuse the first match's duration and offset.
            var index = destinations.IndexOf(destination);
            var duration = trailDurations[index];
            var launchDelay = launchDelays[index];
            System.Action createTrail = () =>
            {
                var trail = SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool(trailName, launchPosition);
                (trail.MyComponent as BezierBaseTrail).Init(destination,
                    duration - Constants.MatchSixTrailLaunchDelay - launchDelay);
            };
            // Each trail waits only its own offset. An offset of 0 creates the trail at once,
            // inside this loop.
            StartCoroutine(CallActionAfterWait(launchDelay, createTrail));
        }
    }
    #endregion

    #region Gumball Explosion FX

    /// <summary>
    /// Returns one time per piece, spaced by MatchSixBeamLaunchInterval after a base 1/BeamSpeed,
    /// plus a final total. Example: 3 pieces give base, base+i, base+2i, then
    /// base+2i+IdolExplosionWait. An empty list gives the final entry alone.
    /// </summary>
    public List<float> InitGumballExplosionEffect(Vector3 centerPosition, List<BoardBaseObject> allPieces, float delay)
    {
        var waitTimes = new List<float>();
        var totalInterval = allPieces.Count;
        for (var interval = 0; interval < totalInterval; interval++)
        {
            // 1/BeamSpeed is a fixed base, and pieces are then spaced by the launch interval in
            // list order.
            var waitTime = 1/Constants.BeamSpeed + interval * Constants.MatchSixBeamLaunchInterval;
            waitTimes.Add(waitTime);
        }
        var totalWait = waitTimes.DefaultIfEmpty().Max() + Constants.IdolExplosionWait;
        waitTimes.Add(totalWait);
        // The end explosion waits the caller's delay plus the full total, while the returned times
        // exclude the delay.
        StartCoroutine(InitGumballExplosionAfterWait(centerPosition, delay+totalWait));
        return waitTimes;
    }

    private IEnumerator InitGumballExplosionAfterWait(Vector3 centerPosition, float delay)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        // No ReturnToPool is scheduled for this explosion here.
        SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool(Constants.Match6End, centerPosition);
    }

    #endregion

    #region Match 5x5 VFX
    //NB : we only launch arcs towards pieces that are destroyed this way - plenty other VFX pieces spotted across the field
    //no destinations = no point. 
    public List<float> CreateArcs(BoardBaseObject launchObj, Vector2 origin, List<BoardBaseObject> destinations, BoardPieceColor color, float delay = 0f)
    {
        var waitTimes = new List<float>();
        var totalInterval = destinations.Count;
        for (var interval = 0; interval < totalInterval; interval++)
        {
            // The same spacing as the gumball version, but using MatchFiveBeamLaunchInterval.
            var waitTime = 1/Constants.BeamSpeed + interval * Constants.MatchFiveBeamLaunchInterval;
            waitTimes.Add(waitTime);
        }
        var totalWait = waitTimes.Max() + Constants.IdolExplosionWait;
        waitTimes.Add(totalWait);
        // Only the bolt sequence is delayed. Like the gumball times, the returned times exclude
        // delay.
        StartCoroutine(CreateArcsWithInterval(launchObj, origin, destinations, color, delay));
        return waitTimes;
    }

    private IEnumerator CreateArcsWithInterval(
        BoardBaseObject launchObj, Vector2 origin, List<BoardBaseObject> destinations, BoardPieceColor color, float delay)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        
        // Shifts the launch piece 0.5 units along negative z. The shift adds to the current
        // position and is not undone in this class.
        launchObj.CachedTransform.position += new Vector3(0f, 0f, -0.5f);
        var bolts = new List<Bolt>();

        //init number of bolts: count-1
        for (var i = 0; i < destinations.Count - 1; i++)
        {
            // Bolts spawn at the world origin and are handed, together with the origin point and
            // the destinations, to PointToPointSystem.PerformArcEffect.
            var boltObject = SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool(Constants.LightningBolt, Vector3.zero);
            var bolt = boltObject.MyComponent as Bolt;
            bolts.Add(bolt);
        }

        //start sequence
        PointToPointSystem.Instance.PerformArcEffect(color, bolts, origin, destinations);
    }
    #endregion

    #region BoardGame Pieces Combo VFX

    public void FiveAndFive(Vector3 originPosition, Vector3 secondPosition, bool isHorizontal, List<string> spritesContentIds)
    {
        //Init VFX
        var center = SingletonGameObject<BoardManager>.Instance.BoardCenterPosition;
        // The intro spawns halfway between the two combined pieces. For example, pieces at (0,0)
        // and (1,0) put it at (0.5,0).
        var vfxPrefab = SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool(
            Constants.Match5x2Intro, (originPosition+secondPosition)/2, Quaternion.identity);
        // The pooled intro is handed to ReturnToPool five seconds beyond PieceM5x2Duration.
        vfxPrefab.ReturnToPool(Constants.PieceM5x2Duration + 5);
        var vfx = vfxPrefab.MyObject.GetComponent<DoubleSprinkle>();
        // The two time arguments, 0.5 and the intro tween duration less 0.5, add up to
        // PieceM5x2IntroTweenDuration.
        vfx.Init(center, 0.5f, Constants.PieceM5x2IntroTweenDuration - 0.5f, isHorizontal, spritesContentIds);
        
        //VFX for Shake Camera
        StartCoroutine(ShakeCamera(Constants.PieceM5x2ExplodeDelay));
        
        //Rings and explosion effect for Piece1
        StartCoroutine(InitPrefabAfterWait(Constants.Match5x2SlotCover, originPosition, 0, 
            destroyDelay: Constants.PieceM5x2ExplodeDelay));
        
        //Rings and explosion effect for Piece2
        StartCoroutine(InitPrefabAfterWait(Constants.Match5x2SlotCover, secondPosition, 0, 
            destroyDelay: Constants.PieceM5x2ExplodeDelay));

        //Play Sound
        SingletonGameObject<AudioManager>.Instance.PlaySound(AudioIdentifier.MATCH_5_AND_5);
    }

    public void FiveAndSix(Vector3 originPosition, Vector3 secondPosition, bool isHorizontal,
        BoardPieceColor sprinkleColor, BoardPieceColor gumballColor, string triggerName)
    {
        //Init VFX
        var center = SingletonGameObject<BoardManager>.Instance.BoardCenterPosition;
        var vfxPrefab = SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool(
            Constants.Match5x6Intro, (originPosition+secondPosition)/2);
        var vfx = vfxPrefab.MyObject.GetComponent<SprinkleAndGumball>();
        // Init receives the board center, the first piece's position, both colors as strings and
        // fixed numeric arguments.
        vfx.Init(center, 1, originPosition, 1, 4, isHorizontal, sprinkleColor.ToString(), gumballColor.ToString());
        // The animator trigger name comes from the caller, so the caller chooses which intro
        // variant plays.
        vfxPrefab.MyAnimator.SetTrigger(triggerName);
        // The intro's return, both slot covers, the final explosion and the shake all use
        // Match5x6Duration, so they end and fire together.
        vfxPrefab.ReturnToPool(Constants.Match5x6Duration);

        //Rings and explosion effect for Piece1
        StartCoroutine(InitPrefabAfterWait(Constants.Match5x2SlotCover, originPosition, 0, 
            destroyDelay: Constants.Match5x6Duration));
        
        //Rings and explosion effect for Piece2
        StartCoroutine(InitPrefabAfterWait(Constants.Match5x2SlotCover, secondPosition, 0, 
            destroyDelay: Constants.Match5x6Duration));
        
        //Play Sound
        SingletonGameObject<AudioManager>.Instance.PlaySound(AudioIdentifier.MATCH_5_AND_6);

        //Init final explosion
        StartCoroutine(InitPrefabAfterWait(Constants.Match5x2End,
            SingletonGameObject<BoardManager>.Instance.BoardCenterPosition, Constants.Match5x6Duration));
        // The shake coincides with the final explosion at the board center.
        StartCoroutine(ShakeCamera(Constants.Match5x6Duration));
    }
    
    public void SixAndSix(bool isSecondRound, List<string> spriteIds)
    {
        //Init VFX
        var center = SingletonGameObject<BoardManager>.Instance.BoardCenterPosition;
        var vfxPrefab = SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool(
            Constants.Match6x2Intro, center);
        // One prefab serves both rounds, and the trigger chooses which stage it plays.
        vfxPrefab.MyAnimator.SetTrigger(isSecondRound ? "Stage2" : "Stage1");
        
        if(!isSecondRound)
        {
            // Sprites are assigned only on the first round. spriteIds is not read on the second
            // round.
            vfxPrefab.MyObject.GetComponent<GumballAndGumball>().Init(spriteIds);
        }
    
        // Each call, first or second round, returns its own prefab after the full two-stage
        // duration.
        vfxPrefab.ReturnToPool(Constants.Match6x2TotalDuration);

        //Play Sound
        if (!isSecondRound)
        {
            SingletonGameObject<AudioManager>.Instance.PlaySound(AudioIdentifier.MATCH_6_AND_6);
        }
        else
        {
            SingletonGameObject<AudioManager>.Instance.PlaySound(AudioIdentifier.MATCH_6_AND_6_ROUND2);
        }

        //VFX for Shake Camera
        StartCoroutine(ShakeCamera(isSecondRound? Constants.Match6x2Explosion2Delay : Constants.Match6x2Explosion1Delay));
    }

    #endregion

    public void InitBonusPieceComboCenter(Vector3 position, List<Sprite> sprites, 
        string trigger, float duration, Quaternion rotation = default)
    {
        var vfx = SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool(
            Constants.BonusComboCenterEffect, position, rotation);
        // The trigger name comes from the caller and chooses the combo variant.
        vfx.MyAnimator.SetTrigger(trigger);
        var spriteRenderers = vfx.MyObject.GetComponentsInChildren<SpriteRenderer>();
        // Requires at least two SpriteRenderers under the effect and at least two sprites. Only
        // the first two of each are used, in child order.
        spriteRenderers[0].sprite = sprites[0];
        spriteRenderers[1].sprite = sprites[1];
        // Removed with Object.Destroy after duration rather than through ReturnToPool.
        Destroy(vfx.MyObject, duration);
        // The shake delay comes from BonusComboCenterEffectDuration, not from the duration
        // argument.
        StartCoroutine(ShakeCamera(Constants.BonusComboCenterEffectDuration));
    }

    public void InitBombBombEffect(Vector3 position, List<Sprite> sprites, string trigger, float duration)
    {
        var vfx = SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool(
            Constants.BonusComboBombBombEffect, position);
        vfx.MyAnimator.SetTrigger(trigger);
        var spriteRenderers = vfx.MyObject.GetComponentsInChildren<SpriteRenderer>();
        // Same two-renderer and two-sprite requirement as the combo center effect.
        spriteRenderers[0].sprite = sprites[0];
        spriteRenderers[1].sprite = sprites[1];
        // Also removed with Object.Destroy after duration rather than returned to the pool.
        Destroy(vfx.MyObject, duration);
    }

    public void TransformPieceColorBurst(BoardBaseObject obj, float delay, BoardPieceColor effectColor = BoardPieceColor.NoColor)
    {
        // Uses the piece's own color unless an override other than NoColor is given.
        var color = obj.Info.Color;
        if (effectColor != BoardPieceColor.NoColor)
        {
            color = effectColor;
        }
        StartCoroutine(InitPrefabAfterWait(Constants.Match6TransformationSplat.Replace("$COLOR$", color.ToString()), 
            obj.transform.position, delay));
    }

    public void ActivatePieceWithBeamBurst(BoardBaseObject obj, float delay, bool isMatchSix = false)
    {
        var color = obj.Info.Color;
        //default color, for when M4/5 boosted piece is hit
        if (!BoardPieceUtilities.IsRegularColor(color))
        {
            // Any color that IsRegularColor rejects falls back to Blue, so the color-keyed effect
            // name is still built from a regular color.
            color = BoardPieceColor.Blue;
        }
        StartCoroutine(ActivatePieceWithBeamBurstAfterWait(obj, color, delay, isMatchSix));
    }
    
    private IEnumerator ActivatePieceWithBeamBurstAfterWait(BoardBaseObject obj, BoardPieceColor color, float delay, bool isMatchSix = false)
    {
        // The parent is recorded before the wait. If the piece sits under a different parent when
        // the delay ends, the coroutine exits and nothing spawns.
        var initialParent = obj.transform.parent;
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }

        if(obj.transform.parent!=initialParent) yield break;
        
        // The hit burst spawns at the piece's current position, and no return is scheduled here.
        SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool((isMatchSix) ? Constants.Match6BeamHitBurst : Constants.Match5BeamHitBurst, obj.CachedTransform.position);
        string specialActionEffect = null;
        if (!isMatchSix)
        {
            // The five-match activation effect is color-keyed. The six-match one is a single
            // effect for all colors.
            specialActionEffect = Constants.M5PieceActivationEffect.Replace("$COLOR$", color.ToString());
        }
        else
        {
            specialActionEffect = Constants.M6PieceHitActivationEffect;
        }
        // Goes through ActivatePiece, so a piece that is already activated gets the hit burst but
        // no second activation effect.
        ActivatePiece(obj, specialActionEffect);
    }

    public void InitShuffleWindStorm()
    {
        var windStorm =
            SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool(Constants.ShuffleWindStormEffectName,
                SingletonGameObject<BoardManager>.Instance.BoardCenterPosition);
        // The storm spawns at the board center and is handed to ReturnToPool after 2 seconds.
        windStorm.ReturnToPool(2f);
    }

    public void InitCageBlockerBurst(Vector3 position, float delay)
    {
        // The cage burst is handed to ReturnToPool after 1 second.
        StartCoroutine(InitPrefabAfterWait(Constants.CageBurstName, position, delay,destroyDelay: 1f));
    }

    public void InitPostLevelWinTrail(Vector3 startPosition, Vector3 destination, System.Action onTweenEnds = null)
    {
        // The trail spawns at startPosition. BezierBaseTrail.Init gets the destination, the fixed
        // PostLevelTrailDuration and the optional callback.
        var trail = SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool(Constants.PostLevelWinCountdownTrailName, startPosition);
        (trail.MyComponent as BezierBaseTrail).Init(destination, Constants.PostLevelTrailDuration, onTweenEnds);
    }

    public void InitCollectorBurst(Vector3 position)
    {
        StartCoroutine(
            InitPrefabAfterWait(Constants.CollectorBurstEffectName, position, 0f));    
    }

    public void InitMLayerImmovableBreak(Vector3 position, int layer, float delay)
    {
        string effectName = null;
        float duration = -1;
        // With more than one layer left, the layer burst is used and this method gives it no
        // return delay. The last layer uses the final burst, which is returned after 1.5 seconds.
        if (layer > 1)
        {
            effectName = Constants.WaffleLayerBurstName;
        }
        else
        {
            effectName = Constants.WaffleBurstName;
            duration = 1.5f;
        }
        StartCoroutine(
            InitPrefabAfterWait(effectName, position, delay, destroyDelay: duration));
    }

    public void InitBehindBoardBurst(Vector3 position, int layer, float delay)
    {
        // The sound and the burst share the same delay. The burst is returned 0.8 seconds after it
        // spawns.
        SingletonGameObject<AudioManager>.Instance.PlaySound(AudioIdentifier.FROSTING_MATCH,delay);
        StartCoroutine(
            InitPrefabAfterWait(Constants.WrapperBreakingName, position, delay, destroyDelay: 0.8f));
    }

    public void InitMLayeredMovableBreak(Vector3 position, float delay, int layer, int originalLayer)
    {
        string effectName = null;
        // Pieces that started with one layer use their own effect. Multi-layer pieces use the
        // generic break effect, except at layer 2, which has its own.
        if (originalLayer == 1)
        {
            effectName = Constants.OneLayeredMovableBreakEffect;
        }
        else
        {
            effectName = Constants.MLayeredMoveableBreakName;
            if (layer == 2)
            {
                effectName = Constants.MLayeredMoveableLayerTwoBreakName;
            }
        }
        StartCoroutine(
            InitPrefabAfterWait(effectName, position, delay));
    }

    public void InitColorWheelGlow(Vector3 position)
    {
        StartCoroutine(
            InitPrefabAfterWait(Constants.ColorWheelGlowEffectName, position, 0f));
    }

    /// <summary>
    /// Play the found animations OR particles for objective generator it won't pass Animation, so it will initiate the particle instead
    /// </summary>
    /// <param name="position"></param>
    /// <param name="animation"></param>
    /// <param name="totalColor"></param>
    /// <param name="delay"></param>
    /// <returns></returns>
    public float InitColorWheelExplosion(Vector3 position, Animation animation, int totalColor, float delay)
    {
        string initVfx;
        // Only 5 and 6 colors have an explosion. Any other count returns 0 and starts nothing, not
        // even the animation.
        if (totalColor == 5)
        {
            initVfx = Constants.FiveColorWheelExplosionName;
        }
        else if (totalColor == 6)
        {
            initVfx = Constants.SixColorWheelExplosionName;
        }
        else
        {
            return 0f;
        }
        // Plays the Animation's default clip after delay, but not if that Animation is already
        // playing then. The explosion prefab follows ColorWheelExplosionDelay later.
        StartCoroutine(PlayAnimationAfterWait(animation, animation.clip.name, delay));
        StartCoroutine(InitPrefabAfterWait(initVfx, position, delay + Constants.ColorWheelExplosionDelay));
        // Returns the clip length alone, without the delay or the explosion offset.
        return animation.clip.length;
    }

    public void InitTreasureChestLayerEffect(Vector3 position, Animation animation, int layer, float delay)
    {        
        //for objective box
        if (layer != 1)
        {        
            // Any layer other than 1 gets a glow and the match sound at the delay.
            StartCoroutine(InitPrefabAfterWait(Constants.TreasureChestGlowEffectName, position, delay));
            SingletonGameObject<AudioManager>.Instance.PlaySound(AudioIdentifier.OBJECT_CREATOR_MATCH, delay);
        }
        //for object creator box
        else
        {
            // On layer 1 the destroy clip is forced MoveDuration after the delay, stopping
            // whatever the Animation is playing at that moment.
            StartCoroutine(PlayAnimationAfterWait(animation, Constants.ObjectCreatorDestroyAnimation, delay+Constants.MoveDuration, true));
            SingletonGameObject<AudioManager>.Instance.PlaySound(AudioIdentifier.OBJECT_CREATOR_CLEAR, delay);
        }
        // Layer 1 plays the fully-open clip and other layers play the open clip. It starts at
        // delay without force, so it is skipped if the Animation is busy then.
        string animName = layer == 1 ? Constants.TreasureChestFullyOpenAnimName : Constants.TreasureChestOpenAnimName;
        StartCoroutine(PlayAnimationAfterWait(animation, animName, delay));
    }

    /// <summary>
    /// For specific use
    /// </summary>
    /// <param name="position"></param>
    /// <param name="delay"></param>
    public void InitTreasureChestOpenBurstEffect(Vector3 position, float delay)
    {
        // Spawns the open burst after the delay. No return is scheduled here.
        StartCoroutine(InitPrefabAfterWait(Constants.TreasureChestOpenBurst, position, delay));
    }

    public void InitTreasureChestBreakEffect(Vector3 position, float delay)
    {
        var effectName = Constants.TreasureChestBreakEffectName;
        // Spawns the break effect after the delay. No return is scheduled here.
        StartCoroutine(InitPrefabAfterWait(effectName, position, delay));
    }

    public void InitSpreaderBreakEffect(Vector3 position, float delay)
    {
        StartCoroutine(InitPrefabAfterWait(Constants.HoneyBreakEffectName, position, delay));
    }

    public void InitLighthouseEffect(Transform parent)
    {
        var effectName = Constants.LighthouseGlowEffect;
        // With recycle and a parent, the glow is registered through the parent's BoardBaseObject,
        // so the parent must carry that component.
        StartCoroutine(InitPrefabAfterWait(effectName, parent.position, 0f, parent: parent, recycle: true));
    }

    /// <summary>
    /// Instead of invoker, this method will be called by the actual board start method, and the particles will initiate afterwards
    /// </summary>
    /// <param name="position"></param>
    /// <param name="delay"></param>
    /// <param name="animator"></param>
    /// <returns></returns>
    public float InitLighthousesBurst(Vector3 position, float delay, Animator animator)
    {
        // Adds a random extra wait up to LighthouseBurstMaxDelay, so several lighthouses started
        // together burst at different moments.
        var destroyDelay = delay + SingletonObject<RandomNumberManager>.Instance.Range(0f, Constants.LighthouseBurstMaxDelay, false);
        StartCoroutine(InitPrefabAfterWait(
            Constants.LighthouseBurstEffect, position, destroyDelay));
        //destroy the lighthouse too
        StartCoroutine(CallActionAfterWait(destroyDelay, () =>
        {
            // The Destroy trigger fires at the same random moment as the burst prefab.
            animator.SetTrigger("Destroy");
        }));
        // Tells the caller when the burst ends: delay, plus the random offset, plus
        // LighthouseBurstDuration.
        return destroyDelay + Constants.LighthouseBurstDuration;
    }

    public void ColorChangingEffect(BoardBaseObject obj, Sprite startSprite, Sprite endSprite, BoardPieceColor color)
    {
        // The start sprite shows at once while the change animation plays. The end sprite and glow
        // arrive a third of PostActionWaitDuration later.
        obj.UpdateSprite(startSprite);
        obj.AnimationPlay(Constants.ColorChangingAnimationName);
        StartCoroutine(CallActionAfterWait(Constants.PostActionWaitDuration / 3, () =>
        {
            obj.UpdateSprite(endSprite);
            var fx = SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool(Constants.ColorChangingGlowName.Replace("$COLOR$", color.ToString()),
                obj.CachedTransform.position);
            // The glow is parented and its scale reset. Unlike most piece effects here, it is not
            // registered through AddFx.
            fx.MyTransform.SetParent(obj.CachedTransform);
            fx.MyTransform.localScale = Vector3.one;
        }));
    }

    public void InitSuitcaseCartEffect(Vector3 position, Animation animation, float delay)
    {
        System.Action createCart = () =>
        {
            SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool(Constants.TwoByTwoBurstEffectName, position);
            // The burst always spawns after the delay. The matched clip plays only when an
            // Animation was given.
            if (animation != null)
            {
                animation.Play(Constants.TwoByTwoMatchedAnimation);
            }
        };
        StartCoroutine(CallActionAfterWait(delay, createCart));
    }

    /// <summary>
    /// Parents the drop effect to the slot and hands it to ReturnToPool after
    /// TwoByTwoCartOffDuration. recycle is off, so the slot needs no BoardBaseObject.
    /// </summary>
    public void InitSuitcaseDropAnimation(Transform slot, float delay)
    {
        //Drop one off screen
        StartCoroutine(
            InitPrefabAfterWait(Constants.TwoByTwoMatchedWithoutTweenAnimation, slot.position, 
                delay:delay, destroyDelay:Constants.TwoByTwoCartOffDuration, parent: slot));
    }

    public void InitSuitcaseCartOffscreenEffect(Transform slot, float delay)
    {
        // Same parenting and return time as the drop animation, using the off-screen effect.
        StartCoroutine(InitPrefabAfterWait(Constants.TwoByTwoOffScreenEffect,slot.position, 
            delay, destroyDelay: Constants.TwoByTwoCartOffDuration, parent: slot));
    }

    public void InitColorImmovableEffect(Vector3 position, BoardPieceColor color, float delay)
    {
        // The color fills the $COLOR$ placeholder, so each color has its own prefab.
        string effect = Constants.ColorImmovableEffectName.Replace("$COLOR$", color.ToString());
        StartCoroutine(InitPrefabAfterWait(effect, position, delay));
    }
    
    public BoosterEffect InitBoosterEffect(BoosterType type, Vector3 position, System.Action onComplete = null, System.Action onEvent = null, Transform parent = null)
    {
        string effectName = null;
        Vector3 boosterButtonPosition = Vector3.zero;
        bool tween = false;
        // Rotation stays identity for every booster type. The button position stays zero unless
        // the type flies from its button.
        Quaternion rotation = Quaternion.identity;
        switch (type)
        {
            case BoosterType.SINGLE_BREAKER:
                effectName = Constants.SingleBreakerBoosterEffectName;
                tween = true;
                // The single breaker starts 0.5 units above its HUD button.
                boosterButtonPosition = SingletonGameObject<UIManager>.Instance.BoardHUD.GetBoosterButtonComponent(type).transform.position + new Vector3(0, 0.5f, 0);
                break;
            case BoosterType.ROW_BREAKER:
                effectName = Constants.RowBreakerBoosterEffectName;
                break;
            case BoosterType.COLUMN_BREAKER:
                effectName = Constants.ColumnBreakerBoosterEffectName;
                break;
            case BoosterType.X_BREAKER:
                effectName = Constants.XBreakerBoosterEffectName;
                break;
            case BoosterType.COLOR_BREAKER:
                effectName = Constants.ColorBreakerEffectName;
                tween = true;
                boosterButtonPosition = SingletonGameObject<UIManager>.Instance.BoardHUD.GetBoosterButtonComponent(type).transform.position;
                break;
            default:
                // Booster types without a case return null and spawn nothing.
                return null;
        }

        var prefab = SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool(effectName, position, rotation);

        if (tween)
        {
            // Tweened effects start at the booster button rather than at position and fly to
            // position over MoveDuration.
            prefab.MyTransform.position = boosterButtonPosition;
            Vector3 middlePos, endPos;
            var difference = 3f;
            // Orientation swaps the bend. In LandscapeLeft the control point near the button drops
            // 3 units and the one near the target shifts 3 right; otherwise the button control
            // shifts right and the target control drops.
            if (SingletonGameObject<GameCanvas>.Instance.CurrentOrientation == ScreenOrientation.LandscapeLeft)
            {
                middlePos = boosterButtonPosition + new Vector3(0, -difference);
                endPos = position + new Vector3(difference, 0);
            }
            else
            {
                middlePos = boosterButtonPosition + new Vector3(difference, 0);
                endPos = position + new Vector3(0, -difference);
            }
            // LeanTween takes bezier points in the order start, control near the end, control near
            // the start, end.
            var path = new LTBezierPath(new Vector3[]
                {boosterButtonPosition, endPos, middlePos, position});
            LeanTween.move(prefab.MyObject, path, Constants.MoveDuration).setEase(LeanTweenType.easeInOutQuad);
        }

        if (parent != null)
        {
            // Parenting happens after the tween is set up, so the object is moved while already
            // under the parent.
            prefab.MyTransform.SetParent(parent);
        }

        // The as cast gives null if the component is not a BoosterEffect. In that case no
        // callbacks are wired and null is returned.
        var boosterEffect = prefab.MyComponent as BoosterEffect;
        if (boosterEffect != null)
        {
            // The completion event is added after the caller's callback. Combining with a null
            // delegate leaves only the event raise, so onComplete may be omitted.
            onComplete += () =>
            {
                Events.Instance.Raise(new BoosterEvent(){Event = BoosterEvent.EventType.BOOSTER_EFFECT_COMPLETED, BoosterType = type});
            };
            boosterEffect.Init(onComplete, onEvent);
        }

        return boosterEffect;
    }

    public void BonusCreatorEffect(BoardBaseObject oldObj, BoardPieceInfo pieceToCreate, Slot parentSlot)
    {
        float delay = 0;
        if (oldObj != null)
        {
            // The wait is whatever AnimationPlay returns for the out clip. The old piece is
            // destroyed after that wait, at the same moment the new one appears.
            delay = oldObj.AnimationPlay(Constants.BonusCreatorOutAnimationName);
            SingletonGameObject<BoardManager>.Instance.CurrentBoard.DestroyPiece(oldObj, delay);
        }

        System.Action actionAfterDelay = () =>
        {
            SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool(Constants.BonusCreatorEffectName, parentSlot.CachedTransform.position);
            var piece = SingletonGameObject<BoardManager>.Instance.CreatePiece(pieceToCreate, false);
            SingletonGameObject<BoardManager>.Instance.LayoutElement(piece.CachedTransform, parentSlot.CachedTransform.position, parentSlot.CachedTransform);
            piece.AnimationPlay(Constants.BonusCreatorInAnimationName);
        };
        // With no old piece the delay stays 0, so the new piece is created during this call.
        StartCoroutine(CallActionAfterWait(delay, actionAfterDelay));
    }

    public IEnumerator ShufflePieces(Dictionary<BoardBaseObject, Slot> destinations, System.Action onComplete)
    {
        //wait until all pieces on board stop moving
        while (SingletonGameObject<BoardManager>.Instance.CurrentBoard.CheckAnyPieceMoving())
        {
            yield return null;
        }
        
        InitShuffleWindStorm();
        var delay = 0f;
        foreach (var pieceAndSlot in destinations)
        {
            var piece = pieceAndSlot.Key;
            var newSlot = pieceAndSlot.Value;
            var obj = piece.CachedTransform;
            Events.Instance.Raise(new SpriteMaskUpdateEvent()
            {
                EventType = SpriteMaskUpdateEvent.Type.Unmask,
                SpriteTransform = obj
            });
            // Each piece starts 0.01 seconds after the previous one. With 10 pieces, the last
            // starts 0.09 seconds after the first.
            LeanTween.move(obj.gameObject, newSlot.CachedTransform.position, Constants.PieceShufflePeriodOut)
                .setEase(LeanTweenType.easeInOutCubic).setDelay(delay).setOnStart(()=>
                {
                    // The sorting order is taken from the target row when each move actually
                    // begins.
                    piece.UpdateSpriteSortingOrder(newSlot.Info.Row);
                });
            delay += 0.01f;
        }
        SingletonGameObject<AudioManager>.Instance.PlaySound(AudioIdentifier.SHUFFLE);
        // Waits one tween length. Later pieces started later, so the loop below waits frame by
        // frame for each one to arrive.
        yield return new WaitForSeconds(Constants.PieceShufflePeriodOut);
        //Set the slots afterwards
        foreach (var kvp in destinations)
        {
            var piece = kvp.Key;
            var newSlot = kvp.Value;
            // Unity's Vector3 equality allows a tiny tolerance, so this loop ends once the tween
            // has placed the piece on the slot.
            while (piece.CachedTransform.position != newSlot.CachedTransform.position)
            {
                yield return null;
            }
            // Reparented only after arriving, then masked again.
            piece.CachedTransform.SetParent(newSlot.CachedTransform);
            Events.Instance.Raise(new SpriteMaskUpdateEvent()
            {
                EventType = SpriteMaskUpdateEvent.Type.Mask,
                SpriteTransform = piece.CachedTransform
            });
        }
        // Invoked directly, so onComplete must not be null.
        onComplete.Invoke();
    }

    public void MovePieceTo(Transform obj, Vector3 startPosition, Vector3 targetPosition, 
        float duration = -1, System.Action onComplete = null, LeanTweenType curve = LeanTweenType.linear, Sprite shadowSprite = null)
    {
        // Unity's null check also catches a destroyed transform, in which case nothing happens.
        if (!obj)
        {
            return;
        }
        // The object snaps to startPosition even when no move follows.
        obj.position = startPosition;
        // If start and target are equal, there is no tween, no mask change and no onComplete call.
        if (startPosition == targetPosition)
        {
            return;
        }

        // -1 is the sentinel for the default MoveDuration.
        if (duration == -1)
        {
            duration = Constants.MoveDuration;
        }

        var offset = 3.0f;
        // Both control points sit 3 units above their ends, so the piece arcs upward between start
        // and target.
        var middlePos = startPosition + new Vector3(0, offset);
        var endPos = targetPosition + new Vector3(0, offset);
        var path = new LTBezierPath(new[]
            {startPosition, endPos, middlePos, targetPosition});
        Events.Instance.Raise(new SpriteMaskUpdateEvent()
        {
            EventType = SpriteMaskUpdateEvent.Type.Unmask,
            SpriteTransform = obj
        });
        // Moved to the effects layer for the flight. The completion handler puts it back on the
        // board layer.
        obj.gameObject.SetGameObjectLayerRecursively(Constants.EffectsRaycastLayerName);

        if (shadowSprite != null)
        {
            var shadows = SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool(
                Constants.PieceShadowPrefabName, startPosition);
            shadows.MyTransform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
            shadows.MySpriteRenderer.sprite = shadowSprite;
            LeanTween.value(gameObject, val =>
            {
                float yOffset = 0;
                // The offset rises from 0 to -1 at the halfway point and back to 0. At val 0.25 it
                // is -0.5, so the shadow sits 0.25 left of and 0.5 below the piece.
                if (val < 0.5f)
                {
                    yOffset = -2f * val;
                }
                else
                {
                    yOffset = -2f * (1f - val);
                }
                shadows.MyTransform.position = obj.transform.position + new Vector3(yOffset / 2f, yOffset, 0);
            }, 0f, 1f, duration).setEase(curve).setOnComplete(() =>
            {
                // The shadow is handed back to the pool when the value tween ends.
                shadows.ReturnToPool(0);
            });
        }
  
        LeanTween.move(obj.gameObject, path, duration).setEase(curve).setOnComplete(() =>
            {
                // Masking and the board layer are restored before onComplete runs.
                Events.Instance.Raise(new SpriteMaskUpdateEvent()
                {
                    EventType = SpriteMaskUpdateEvent.Type.Mask,
                    SpriteTransform = obj
                });
                obj.gameObject.SetGameObjectLayerRecursively(Constants.BoardRaycastLayerName);
                if (onComplete != null)
                {
                    onComplete();
                }
            });
    }

    public void PrelevelBoosterEffect(Transform obj, Vector3 startPosition, Vector3 destination, System.Action destroyPiece, Sprite sprite)
    {
        System.Action onComplete = () =>
        {
            //Match piece
            obj.transform.position = destination;
            // The position is forced to the destination before the burst, and destroyPiece runs
            // last.
            SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool(Constants.PrelevelBoosterReplacementBurst, destination);
            //destroy old piece
            destroyPiece();
        };
        
        // Flies with the shadow sprite and cubic ease over PrelevelBoosterTweenDuration.
        MovePieceTo(obj, startPosition, destination, Constants.PrelevelBoosterTweenDuration, onComplete, LeanTweenType.easeInOutCubic, sprite);
    }

    public void TurnColorOff(SpriteRenderer renderer, BoardBaseObject obj, float delay)
    {
        System.Action switchOff = () =>
        {
            // Unity's null check covers a renderer destroyed during the delay; in that case
            // TapRelease is skipped too.
            if (renderer == null)
            {
                return;
            }
            renderer.sprite = null;
            TapRelease(obj);
        };
        StartCoroutine(CallActionAfterWait(delay, switchOff));
    }

    public void InitDualColorBreakingBurst(Vector3 position, float delay)
    {
        StartCoroutine(
            InitPrefabAfterWait(Constants.DualColorBurst, position, delay));
    }

    public void HintPiece(BoardBaseObject pieceToHint)
    {
        var renderers = pieceToHint.GetComponentsInChildren<SpriteRenderer>();
        // Alpha runs from 1 to 0.5 over 0.8 seconds and ping-pongs with no loop limit until
        // cancelled. The renderers are gathered once, so ones added later do not pulse.
        LeanTween.value(pieceToHint.gameObject, (value) =>
        {
            foreach (var sprite in renderers)
            {
                sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, value);
            }
        }, 1f, 0.5f, 0.8f).setLoopPingPong(-1);
        // A piece hinted twice is listed twice. StopHintPieces handles that, since it only cancels
        // and resets.
        _hintedPieces.Add(pieceToHint);
    }

    public void StopHintPieces()
    {
        foreach (var piece in _hintedPieces)
        {
            if(piece == null) continue;
            // Cancels every LeanTween tween on the piece's object, not just the pulse.
            LeanTween.cancel(piece.gameObject);
            var renderers = piece.GetComponentsInChildren<SpriteRenderer>();
            foreach (var sprite in renderers)
            {
                sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1f);
            }
        }
        
        _hintedPieces.Clear();
    }

    public void FadeOutPiece(BoardBaseObject pieceToFade)
    {
        var renderers = pieceToFade.GetComponentsInChildren<SpriteRenderer>();
        // The fade waits 0.2 seconds, then takes alpha from 1 to 0 over 0.2 seconds.
        LeanTween.value(pieceToFade.gameObject, (value) =>
        {
            foreach (var sprite in renderers)
            {
                sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, value);
            }
        }, 1f, 0f, 0.2f).setDelay(0.2f).setOnComplete(() =>
        {
            // Opacity is restored to 1 once the fade completes.
            foreach (var sprite in renderers)
            {
                sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1f);
            }
        });
    }
    
    public string Landing(BoardBaseObject piece)
    {
        // The side is always Down, whatever the piece's own gravity. The clip name is returned so
        // the caller can refer to the same clip.
        var animation = Constants.PieceSoftLandingAnimationName.Replace("$SIDE$", Gravity.Down.ToString());
        piece.AnimationPlay(animation);
        return animation;
    }

    public void Teleport(BoardBaseObject obj, Portal entryPortal, Portal exitPortal, Transform destination, Side inletDirection, Side outletDirection,
        System.Action onComplete)
    {

        // The sides fill the $SIDE$ placeholder to pick the directional portal clips.
        var inAnimation = Constants.PortalInAnimName.Replace("$SIDE$", inletDirection.ToString());
        var outAnimation = Constants.PortalOutAnimName.Replace("$SIDE$", outletDirection.ToString());
        StartCoroutine(TeleportObject(obj, destination, inAnimation, outAnimation, entryPortal, exitPortal, onComplete));
    }
    
    private IEnumerator TeleportObject(BoardBaseObject obj, Transform destination, 
        string PortalInAnimation, string PortalOutAnimation, Portal entryPortal, Portal exitPortal, System.Action onComplete)
    {
        //Portal In animation
        if (obj.HasAnimation())
        {
            // Both clip lengths are read up front and used as the waits for the in and out phases.
            var inDuration = obj.GetClipLength(PortalInAnimation);
            var outDuration = obj.GetClipLength(PortalOutAnimation);

            entryPortal.Open();
            entryPortal.Emit();
            
            obj.AnimationPlay(PortalInAnimation);
            yield return new WaitForSeconds(inDuration);
            SingletonGameObject<AudioManager>.Instance.PlaySound(AudioIdentifier.PORTAL);
            //Move obj
            obj.CachedTransform.position = destination.position;
            // After the in clip, the object jumps to the destination and becomes its child before
            // the exit portal opens.
            obj.CachedTransform.SetParent(destination);

            exitPortal.Open();
            exitPortal.Emit();
            
            obj.AnimationPlay(PortalOutAnimation);
            yield return new WaitForSeconds(outDuration);
        }
        else
        {
            // Without animations, the portals stay closed. Because this branch never yields,
            // onComplete runs inside the Teleport call.
            obj.CachedTransform.position = destination.position;
            obj.CachedTransform.SetParent(destination);
        }

        onComplete();
    }

    public float BonusIntro(BoardBaseObject bonusPiece, BoardPieceType type, List<BoardBaseObject> piecesToTween, Renderer[] renderers, int level)
    {
        var position = bonusPiece.transform.position;
        // May be null. The return value below then omits the intro clip length.
        var animation = bonusPiece.gameObject.GetComponent<Animation>();
    
        foreach (var piece in piecesToTween)
        {
            //add glow effect to them so they don't get confused
            var glowFx = SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool(Constants.BonusCreationBlockGlow, piece.CachedTransform.position);
            glowFx.MyTransform.SetParent(piece.CachedTransform);
            piece.AddFx(glowFx as PooledParticleItem);
            // The bonus piece itself gets the larger sorting boost and is not tweened.
            if (piece.Info.Row == bonusPiece.Info.Row &&
                piece.Info.Column == bonusPiece.Info.Column)
            {
                //Make sure the bonus pieces are in front of all 
                IncreaseSortingOrder(piece.gameObject,15);
                continue;
            }
            // The other pieces draw above the board but below the bonus piece, and their current
            // animation is stopped.
            IncreaseSortingOrder(piece.gameObject, 10);
            piece.AnimationStop();
            //move them a little bit out for fancy effect
            var direction = (piece.transform.position-position).normalized;
            // Normalized, so each piece steps 0.2 units away from the bonus piece whatever its
            // distance. A piece 1 unit to the right goes out to 1.2, then back to the center.
            var betweenPos = direction/5 + piece.transform.position;
            // Pieces inside the active scrim keep their layer and masking.
            if (!SingletonGameObject<ScrimController>.Instance.IsGameObjectInActiveScrimLayer(piece.gameObject))
            {
                piece.gameObject.SetGameObjectLayerRecursively(Constants.EffectsRaycastLayerName);
                Events.Instance.Raise(new SpriteMaskUpdateEvent()
                {
                    EventType = SpriteMaskUpdateEvent.Type.Unmask,
                    SpriteTransform = piece.CachedTransform
                });
            }
            LeanTween.move(piece.gameObject, betweenPos, Constants.BonusCreationTweenOutDuration).setEaseOutSine();
            // The inward tween is delayed by the outward duration, so the two run back to back.
            LeanTween.move(piece.gameObject, position, Constants.BonusCreationTweenInDuration).setEaseInQuad().setDelay(Constants.BonusCreationTweenOutDuration).setOnComplete(() =>
            {
                // Restores only pieces still on the effects layer, which leaves pieces in the
                // scrim untouched.
                if(piece.gameObject.layer != LayerMask.NameToLayer(Constants.EffectsRaycastLayerName)) return;
                piece.gameObject.SetGameObjectLayerRecursively(Constants.BoardRaycastLayerName);
                Events.Instance.Raise(new SpriteMaskUpdateEvent()
                {
                    EventType = SpriteMaskUpdateEvent.Type.Mask,
                    SpriteTransform = piece.CachedTransform
                });
            });
        }

        System.Action outTween = () =>
        {
            // Level 1 uses the tier-1 effect, and any other level uses tier 2.
            var effectName = level == 1 ? Constants.Tier1BonusPieceCreationEffectName : Constants.Tier2BonusPieceCreationEffectName;
            var effect = SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool(effectName, position);
            bonusPiece.AddFx(effect as PooledParticleItem);
            effect.MyTransform.SetParent(bonusPiece.CachedTransform);
            // The passed renderers are turned on only at this moment, after all pieces have
            // gathered.
            foreach (var renderer in renderers)
            {
                renderer.enabled = true;
            }
            if (animation != null)
            {
                animation.Play(Constants.BonusIntroAnimName);
            }
        };
        
        var totalWait = Constants.BonusCreationTweenOutDuration + Constants.BonusCreationTweenInDuration;
        
        StartCoroutine(CallActionAfterWait(totalWait, outTween));
        if (animation == null)
        {
            return totalWait;
        }
        // The total adds the intro clip length, which GetClip must find under BonusIntroAnimName.
        return animation.GetClip(Constants.BonusIntroAnimName).length + totalWait;
    }

    public void TapRelease(BoardBaseObject obj)
    {
        obj.AnimationPlay(Constants.PieceTapReleaseAnimationName);

        if (obj.Info.Type == BoardPieceType.Collectible)
        {
            var animType = Collectible.CollectibleAnimationType.GB_Idle_Poke;
            //raise the gingerbread from its behind so the animation is played
            obj.UpdateSpriteSortingOrder(10);
            StartCoroutine(CallActionAfterWait(0.5f, () =>
            {
                obj.UpdateSpriteSortingOrder(obj.Info.Row);
            }));
            (obj as Collectible).SpineAnimate(animType, false, 0, false);
            (obj as Collectible).SpineAnimate(Collectible.CollectibleAnimationType.GB_Idle, true, 0, true);
        }
    }

    #region Helpers

    /// <summary>
    /// Plays animation after a delayed duration
    /// </summary>
    /// <param name="anim"></param>
    /// <param name="clipName"></param>
    /// <param name="delay"></param>
    /// <param name="forcePlay"></param>
    /// <returns></returns>
    private IEnumerator PlayAnimationAfterWait(Animation anim, string clipName, float delay, bool forcePlay = false)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        
        // Skips when there is no Animation. Also skips when it is busy and forcePlay is false;
        // with forcePlay true, the running clip is stopped first.
        if (anim == null || anim.isPlaying)
        {
            if (!forcePlay || anim == null)
            {
                yield break;  
            }
            //if the animation is on board, new matched ones have to interrupt, this is for used for only cart pieces currently
            anim.Stop();
        }
        anim.Play(clipName);
    }
    
    /// <summary>
    /// This method shakes the board camera default settings
    /// </summary>
    /// <param name="delay"></param>
    /// <returns></returns>
    private IEnumerator ShakeCamera(float delay)
    {
        // Always yields WaitForSeconds, even when delay is 0.
        yield return new WaitForSeconds(delay);

        var shaker = EZCameraShake.CameraShaker.Instance.StartShake(_cameraShakeParams.magnitude,
            _cameraShakeParams.roughness,
            _cameraShakeParams.fadeIn);
        // Starts with a fade-in, holds for the configured duration, then fades out.
        // DeleteOnInactive is set on the shake instance.
        shaker.DeleteOnInactive = true;
        yield return new WaitForSeconds(_cameraShakeParams.duration);
        shaker.StartFadeOut(_cameraShakeParams.fadeOut);
        shaker = null;
    }
    
    /// <summary>
    /// This method sets the object name to init from the pooler after the delay time.
    /// </summary>
    /// <param name="name"></param>
    /// <param name="position"></param>
    /// <param name="delay"></param>
    /// <param name="rotation"></param>
    /// <param name="destroyDelay"></param>
    /// <param name="parent"></param>
    /// <returns></returns>
    private IEnumerator InitPrefabAfterWait(string name, Vector3 position, float delay, 
        Quaternion rotation = default, float destroyDelay = -1, Transform parent = null, bool recycle = false)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        
        var effect = SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool(name, position, rotation);
        if (parent != null)
        {
            effect.MyTransform.SetParent(parent);
        }

        // recycle works only together with a parent and needs a BoardBaseObject on that parent.
        if (parent != null && recycle)
        {
            parent.gameObject.GetComponent<BoardBaseObject>().AddFx(effect as PooledParticleItem);
        }
        
        // Zero or the default -1 schedules no return from here.
        if (destroyDelay > 0)
        {
            effect.ReturnToPool(destroyDelay);
        }
    }
    
    /// <summary>
    /// This method takes a game object, finds all sprite renderers and increases their depth of layering (layer also applies). 
    /// Used for effects that need to take place on front of pieces.
    /// </summary>
    /// <param name="go"></param>
    /// <param name="by">increment value, 1 by default</param>
    private void IncreaseSortingOrder(GameObject go, int by = 1)
    {
        var spriteRenderers = go.GetComponentsInChildren<SpriteRenderer>();
        foreach (var sprite in spriteRenderers)
        {
            // Adds to the current order, so repeated calls accumulate.
            sprite.sortingOrder += by;
        }
    }

    /// <summary>
    /// This method takes a game object, finds all sprite renderers and decreases their depth of layering (layer also applies).
    /// Used for effects that need to take place to the back of pieces.
    /// </summary>
    /// <param name="go"></param>
    /// <param name="by">decrement value, 1 by default</param>
    private void DecreaseSortingOrder(GameObject go, int by = 1)
    {
        var spriteRenderers = go.GetComponentsInChildren<SpriteRenderer>();
        foreach (var sprite in spriteRenderers)
        {
            sprite.sortingOrder -= by;
        }
    }
    
    /// <summary>
    /// This method is called when other animations need to be synced with the invokers
    /// </summary>
    /// <param name="delay"></param>
    /// <param name="call"></param>
    /// <returns></returns>
    private IEnumerator CallActionAfterWait(float delay, System.Action call)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        // With a delay of zero or less, the action runs inside StartCoroutine before it returns.
        call.Invoke();
    }
    #endregion
}
