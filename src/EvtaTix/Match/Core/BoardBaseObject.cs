/*
 * Base Unity component for every board piece: it caches its own components, renders a sprite,
 * plays clips and moves a piece from slot to slot. Awake caches components and copies VFXManager
 * clips into the Animation; Init must then run before the first Update, because it creates the
 * waypoint queue and the Info copy that Update reads. Each frame, Update takes the head of the
 * waypoint queue. It either accelerates the piece toward that slot or hands it to
 * VFXManager.Teleport through a closed tunnel portal, and plays a landing clip when the queue
 * empties. Matched, Cage and Free change board state through the Board. Equality is by grid cell
 * only.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvtaTix.Constants;
using EvtaTix.Utilities;
using UnityEngine;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// As an equality comparer, two pieces are equal when they sit in the same row and column,
    /// whatever else differs.
    /// </summary>
    public abstract class BoardBaseObject:MonoBehaviour, IEqualityComparer<BoardBaseObject>
    {
        [SerializeField]
        protected string _contentID;

        /// <summary>
        /// These two flags let the score event and the collection event each be raised at most once
        /// between Init calls.
        /// </summary>
        private bool _hasRaisedScore = false;
        private bool _hasRaisedCollection = false;
        /// <summary>
        /// Fall speed grows by FallAcceleration every frame the piece is moving, and goes back to
        /// PieceInitialVelocity whenever it stops.
        /// </summary>
        private float _velocity;
        /// <summary>
        /// Movability is captured at Init so that Free can restore it after Cage forced IsMovable
        /// to false.
        /// </summary>
        private bool _originalMovable;
        /// <summary>
        /// Name of the clip returned by VFXManager.Landing, kept so it can be stopped when the
        /// piece starts moving again.
        /// </summary>
        private string _landingAnimation;
        /// <summary>
        /// While true, MoveAlongWaypoints does nothing; the teleport completion callback clears it.
        /// </summary>
        private bool _isTeleporting;
        /// <summary>
        /// Slots are visited in enqueue order. The head is the current target and is dequeued only
        /// on arrival.
        /// </summary>
        private Queue<Slot> _wayPoints;
        /// <summary>
        /// Particles attached through AddFx; ClearEffects returns each one to its pool and empties
        /// the list.
        /// </summary>
        private List<PooledParticleItem> _fxParticles;

        protected SpriteRenderer _renderer;
        protected Animator _animator;
        protected Animation _animation;
        protected Transform _thisTransform;

        public virtual bool IsDestroyed { get; set; }
        public virtual bool IsCaged { get; set; }

        public virtual BoardPieceInfo Info { get; set; }
        public bool IsMoving { get; set; }
        public virtual bool IsActivated { get; set; }
        protected virtual Board GameBoard { get; set; }
        public virtual Action<float> PlaySoundAction { get; set; }
        public bool SkipEffects { get; set; }

        public string ContentID { get { return _contentID; } }

        public Transform CachedTransform { get { return _thisTransform; } }

        /// <summary>
        /// Setup must come first because LoadAnimations needs the cached Animation reference.
        /// </summary>
        protected virtual void Awake()
        {
            Setup();
            LoadAnimations();
        }

        protected virtual void OnEnable()
        {
            // On each enable the sprite is fetched again by content ID, but only when an ID is set
            // and the ContentManager exists; the renderer is then switched on either way.
            if (!string.IsNullOrEmpty(_contentID) && ContentManager.Instance != null)
            {
                UpdateSprite(ContentManager.Instance.GetSprite(_contentID));
            }

            ShowSprite(true);
        }

        /// <summary>
        /// Only missing references are looked up, so values already assigned are kept and repeated
        /// calls are harmless.
        /// </summary>
        private void Setup()
        {
            if (_thisTransform == null)
            {
                _thisTransform = GetComponent<Transform>();
            }
            if (_renderer == null)
            {
                _renderer = GetComponent<SpriteRenderer>();
            }
            if (_animation == null)
            {
                _animation = GetComponent<Animation>();
            }
            if (_animator == null)
            {
                _animator = GetComponent<Animator>();
            }
            if (_fxParticles == null)
            {
                _fxParticles = new List<PooledParticleItem>();
            }
        }

        public void ShowSprite(bool show)
        {
            if (_renderer != null)
            {
                _renderer.enabled = show;
            }
        }

        public void UpdateSprite(Sprite sprite)
        {
            if (_renderer != null)
            {
                _renderer.sprite = sprite;
            }
        }

        /// <summary>
        /// The row is scaled by ten, so row 3 gives order 30, which leaves gaps between rows.
        /// </summary>
        public virtual void UpdateSpriteSortingOrder(int order)
        {
            if (_renderer != null)
            {
                _renderer.sortingOrder = order * 10;
            }
        }

        #region ANIMATIONS

        public bool HasAnimation()
        {
            return _animation != null;
        }

        /// <summary>
        /// Returns 0 when there is no Animation component, the name is empty, or no clip has that
        /// name.
        /// </summary>
        public float GetClipLength(string clip)
        {
            var clipLength = 0f;
            if (_animation != null && !string.IsNullOrEmpty(clip) && _animation.GetClip(clip) != null)
            {
                clipLength = _animation.GetClip(clip).length;
            }
            return clipLength;
        }

        /// <summary>
        /// Returns the played clip's length so callers can wait for it, or 0 when nothing was
        /// played.
        /// </summary>
        public float AnimationPlay(string anim)
        {
            var clipLength = 0f;
            if (_animation != null && !string.IsNullOrEmpty(anim) && _animation.GetClip(anim) != null)
            {
                _animation.Play(anim);
                clipLength = GetClipLength(anim);
            }
            return clipLength;
        }

        public void AnimationStop()
        {
            if (_animation.isPlaying)
            {
                _animation.Stop();
            }
        }

        public void AnimationReset(string clip)
        {
            // Acts only while some clip is playing. It rewinds the named clip to 0, samples to
            // apply that first-frame pose, then stops it.
            if (!string.IsNullOrEmpty(clip) && _animation != null && AnimationIsPlaying())
            {
                _animation[clip].time = 0;
                _animation.Sample();
                _animation.Stop(clip);
            }
        }

        public bool AnimationIsPlaying()
        {
            return _animation != null ? _animation.isPlaying : false;
        }

        public void AnimatorTrigger(string trigger)
        {
            if (_animator != null)
            {
                _animator.SetTrigger(trigger);
            }
        }
        #endregion

        protected virtual void LoadAnimations()
        {
            if (_animation != null)
            {
                // Every clip from VFXManager is added under its own name, which is what
                // AnimationPlay later looks up. Null entries are logged and skipped.
                var animations = SingletonGameObject<VFXManager>.Instance.GetAllAnimationClips();
                foreach (var clip in animations)
                {
                    if (clip == null)
                    {
                        DebugLog.LogError("Null animation clip returned by the VFXManager!");
                        continue;
                    }
                    _animation.AddClip(clip, clip.name);
                }
            }
        }

        public void AddFx(PooledParticleItem item)
        {
            _fxParticles.Add(item);
        }

        #region COMPARISON

        /// <summary>
        /// This method checks if last and the new pieces match.
        /// In case of having different color names return false.
        /// </summary>
        /// <param name="otherObject"></param>
        /// <returns></returns>
        public virtual bool IsMatched(BoardBaseObject otherObject)
        {
            // All five conditions must hold. Two pieces of the same regular colour still fail if
            // either one is not matchable.
            return Info.IsMatchable
                && otherObject.Info.IsMatchable
                && BoardPieceUtilities.IsRegularColor(Info.Color)
                && BoardPieceUtilities.IsRegularColor(otherObject.Info.Color)
                    && Info.Color.Equals(otherObject.Info.Color);
        }

        #endregion

        /// <summary>
        /// Initializes the game piece.
        /// </summary>
        /// <param name="board"></param>
        /// <param name="info"></param>
        /// <param name="placeholder"></param>
        public virtual void Init(Board board, BoardPieceInfo info, bool placeholder = false)
        {
            // Every per-use field is reset here, so a piece that is initialised again starts with
            // no leftover flags, waypoints or sound action.
            _hasRaisedCollection = false;
            _hasRaisedScore = false;
            IsDestroyed = false;
            IsCaged = false;
            _velocity = Constants.Constants.PieceInitialVelocity;
            IsMoving = false;
            _landingAnimation = null;
            _wayPoints = new Queue<Slot>();
            IsActivated = false;
            PlaySoundAction = null;
            _isTeleporting = false;
            SkipEffects = false;

            GameBoard = board;
            // A copy is stored, so later changes such as Cage clearing IsMovable do not alter the
            // caller's info.
            Info = new BoardPieceInfo(info);

            _originalMovable = Info.IsMovable; 

            // Placeholder pieces get the state reset but are not written into the board grid.
            if(GameBoard != null && !placeholder)
            {
                GameBoard.SetPiece(Info.Row, Info.Column, this);
            }

            UpdateSpriteSortingOrder(Info.Row);
        }

        /// <summary>
        /// Call when the object has been matched/activated
        /// </summary>
        public virtual void Matched(bool isAdjacentMatch = false, float visualDelay = 0)
        {
            // IsDestroyed is set only at the end, so a second call on the same piece returns here
            // without destroying it twice.
            if (IsDestroyed || GameBoard == null)
            {
                return;
            }
            if (Info.IsMovable)
            {
                ClearWaypoints();
            }

            if (PlaySoundAction != null)
            {
                PlaySoundAction(visualDelay);
            }
            // Effects are cleared after the same visualDelay that is passed to the board's
            // destruction.
            StartCoroutine(ClearEffectsAfterDelay(visualDelay));

            GameBoard.DestroyPiece(this, visualDelay);

            IsDestroyed = true;
        }

        /// <summary>
        /// Does nothing in the base class.
        /// </summary>
        public virtual void Matched(BoardPieceColor color, float visualDelay = 0)
        {
            
        }

        /// <summary>
        /// Used for things like a immovable counter decrement.  Delay needs to be 0 if the tile isn't movable otherwise make sure it is set
        /// to the delay related to the drop.  This is also used for game pieces like the ColorWheel
        /// </summary>
        public virtual float OnPostTurn()
        {
            return 0f;
        }

        protected IEnumerator ClearEffectsAfterDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            ClearEffects();
        }

        public void ClearEffects()
        {
            if (_fxParticles != null)
            {
                for (int i = 0; i < _fxParticles.Count; ++i)
                {
                    _fxParticles[i].ReturnToPool();
                }
                _fxParticles.Clear();
            }
            if ((_animation != null) && (_animation.isPlaying))
            {
                _animation.Stop();
            }
        }

        public virtual void RaiseMatchEvent(bool raiseEvent = true)
        {
            // The flag is set even when raiseEvent is false, so a silent call suppresses any later
            // event.
            if(!_hasRaisedScore)
            {
                _hasRaisedScore = true;
                if (raiseEvent)
                {
                    Events.Instance.Raise(new MatchEvent { EventType = MatchEvent.Type.Destroy });
                }
            }            
        }

        public virtual void RaiseCollectionEvent(float delay = 0)
        {
            if (!_hasRaisedCollection)
            {
                _hasRaisedCollection = true;
                Events.Instance.Raise(new CollectEvent(_contentID, transform.position, delay, null, color: Info.Color));
            }
        }

        /// <summary>
        /// Calling it again does nothing. Once caged, the piece is immovable, so Update just keeps
        /// resetting its movement, and its slot is blocked on the board.
        /// </summary>
        public virtual void Cage()
        {
            if (IsCaged)
            {
                return;
            }

            Info.IsMovable = false;            
            IsCaged = true;
            GameBoard.BlockSlot(Info.Row, Info.Column);
        }

        public virtual void Free(float visualDelay = 0)
        {
            // Free acts only on caged pieces. The slot is unblocked only if the piece was movable
            // at Init; otherwise it stays blocked.
            if (IsCaged)
            {
                DeActivate(visualDelay);
                Info.IsMovable = _originalMovable;
                IsCaged = false;

                if (_originalMovable)
                {
                    GameBoard.UnblockSlot(Info.Row, Info.Column);
                }
            }
        }

        public void DeActivate(float delay)
        {
            StartCoroutine(Deactivate(delay));
        }

        /// <summary>
        /// Waits only when the delay is positive, and clears effects only if the piece was
        /// activated.
        /// </summary>
        protected virtual IEnumerator Deactivate(float delay)
        {
            if (delay > 0)
            {
                yield return new WaitForSeconds(delay);
            }
            if (IsActivated)
            {
                IsActivated = false;
                StartCoroutine(ClearEffectsAfterDelay(0f));
            }
        }

        /// <summary>
        /// Use for pieces with a parent board piece.  Can add to the destroyed query and must be carefule about 
        /// double destruction.
        /// </summary>
        public virtual void MatchAbovePiece(float visualDelay = 0)
        {
            // When no piece lies above this cell, the piece is freed instead.
            AboveBoardBaseObject above = GameBoard.GetAboveBoardPiece(Info.Row, Info.Column);
            if(above == null)
            {
                Free();
                return;
            }
            above.Matched(visualDelay);
        }

        /// <summary>
        /// A match on the piece reaches the blocker under its cell.
        /// </summary>
        public void MatchBehindPiece(float visualDelay = 0)
        {
            BehindBoardBaseObject behind = GameBoard.GetBehindBoardPiece(Info.Row, Info.Column);
            if (behind != null)
            {
                behind.Matched(visualDelay);
            }
        }

        /// <summary>
        /// Immovable pieces never follow waypoints; their speed and moving flag are reset every
        /// frame.
        /// </summary>
        public virtual void Update()
        {
            if (Info.IsMovable == false)
            {
                ResetPieceMovement();
                return;
            }
            
            if (_wayPoints.Count > 0)
            {
                IsMoving = true;
                MoveAlongWaypoints();
            }
            else
            {
                ResetPieceMovement();
            }
        }

        private void MoveAlongWaypoints()
        {
            // After the level succeeds, both the acceleration and the speed cap are 1.5 times
            // higher.
            float speedMultiplier = SingletonGameObject<BoardManager>.Instance.CurrentSession.IsLevelSucceed ? 1.5f : 1.0f;

            Slot targetSlot = _wayPoints.Peek();
            Slot startSlot = transform.parent == null ? null : transform.parent.GetComponent<Slot>();

            BoardBaseObject targetObject = targetSlot.GetComponentInChildren<BoardBaseObject>();

            bool tunneledMovement = false;
            Side startSide = Side.Null, endSide = Side.Null;


            // The piece waits in place while a teleport runs, or while another moving piece still
            // occupies the target slot.
            if (_isTeleporting)
            {
                return;
            }

            if (targetObject != null && targetObject != this && targetObject.IsMoving)
            {
                return;
            }

            Vector3 targetPosition = targetSlot.transform.position;

            // Reparenting happens once per target. On later frames the parent already equals the
            // target, so the tunnel check is skipped.
            if (transform.parent != targetSlot.transform)
            {
                tunneledMovement = GameBoard.IsTunneledSlots(startSlot, targetSlot);
                // A closed portal starts a teleport. Its callback dequeues only if the queue is
                // non-empty, because Matched may have cleared it meanwhile; it then runs
                // OnReachSlot and plays a landing clip if the piece is the last in the queue and
                // not activated.
                if (tunneledMovement && !startSlot.Tunnel.Portal.IsOpened)
                {
                    _isTeleporting = true;
                    startSide = GravityUtils.ToSide(startSlot.Info.GravityDirection);
                    endSide = GravityUtils.OppositeSide(GravityUtils.ToSide(targetSlot.Info.GravityDirection));

                    SingletonGameObject<VFXManager>.Instance.Teleport(this, startSlot.Tunnel.Portal, targetSlot.Tunnel.Portal, targetSlot.CachedTransform, startSide, endSide,
                        () =>
                        {
                            if (_wayPoints.Count >0)
                            {
                                _wayPoints.Dequeue();
                            }
                            OnReachSlot(targetSlot);
                            _isTeleporting = false;
                            if (_wayPoints.Count == 0 && !IsActivated)
                            {
                                _landingAnimation = SingletonGameObject<VFXManager>.Instance.Landing(this);
                            }
                        }
                    );
                    return;
                }
                transform.parent = targetSlot.transform;
            }

            // A landing clip still running from an earlier stop is cut off once the piece moves
            // again.
            if (_animation != null && _landingAnimation != null)
            {
                _animation.Stop(_landingAnimation);
                _landingAnimation = null;
            }

            // A tunnel whose portal is open makes the piece jump straight to the target with no
            // interpolation.
            if (tunneledMovement)
            {
                transform.position = targetPosition;
                _wayPoints.Dequeue();
                OnReachSlot(targetSlot);
                if (_wayPoints.Count == 0 && tunneledMovement && !IsActivated)
                {
                    _landingAnimation = SingletonGameObject<VFXManager>.Instance.Landing(this);
                }
            }
            else
            {
                Vector3 direction = (targetPosition - transform.position).normalized;
                // Velocity builds up frame by frame and is capped at VelocityLimit times the
                // multiplier.
                _velocity += Constants.Constants.FallAcceleration * Time.deltaTime * speedMultiplier;

                if (_velocity > Constants.Constants.VelocityLimit * speedMultiplier)
                {
                    _velocity = Constants.Constants.VelocityLimit * speedMultiplier;
                }

                var frameSpeed = direction * _velocity;
                if (transform.localRotation != Quaternion.identity)
                {
                    transform.localRotation = Quaternion.identity;
                }

                // The piece snaps when the remaining distance is within this frame's step. For
                // example, velocity 10 and deltaTime 0.02 give a step of 0.2, so a distance of
                // 0.15 snaps rather than overshooting.
                if (Vector3.Distance(transform.position, targetPosition) <= _velocity * Time.deltaTime)
                {
                    transform.position = targetPosition;
                    _wayPoints.Dequeue();
                    OnReachSlot(targetSlot);
                    // With more waypoints left, the velocity is kept so the piece carries on next
                    // frame without a landing clip.
                    if(_wayPoints.Count > 0)
                    {
                        return;
                    }

                    if (!IsActivated)
                    {
                        _landingAnimation = SingletonGameObject<VFXManager>.Instance.Landing(this);
                    }
                }
                else
                {
                    transform.position += frameSpeed * Time.deltaTime;
                }
            }
        }

        /// <summary>
        /// The sorting order follows the row of each slot the piece reaches.
        /// </summary>
        protected virtual void OnReachSlot(Slot slot)
        {
            UpdateSpriteSortingOrder(slot.Info.Row);
        }

        /// <summary>
        /// Because velocity is reset, the next fall starts again from the initial speed.
        /// </summary>
        private void ResetPieceMovement()
        {
            _velocity = Constants.Constants.PieceInitialVelocity;
            IsMoving = false;
            transform.localScale = Vector3.one;
        }

        public void AddWaypoint(Slot nextSlot)
        {
            _wayPoints.Enqueue(nextSlot);
        }

        private void ClearWaypoints()
        {
            _wayPoints.Clear();
        }

        /// <summary>
        /// Stopping coroutines here prevents delayed ClearEffects or Deactivate calls from running
        /// after the object is disabled.
        /// </summary>
        protected virtual void OnDisable()
        {
            transform.localScale = Vector3.one;
            transform.localRotation = Quaternion.identity;
            StopAllCoroutines();
        }

        private void OnDestroy()
        {
            GameBoard = null;
            Info = null;
        }

        public bool Equals(BoardBaseObject obj1, BoardBaseObject obj2)
        {
            if (obj1.Info.Row == obj2.Info.Row   && obj1.Info.Column == obj2.Info.Column)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Int hashes are their own values, so (2,3) and (3,2) both hash to 1; Equals then tells
        /// them apart.
        /// </summary>
        public int GetHashCode(BoardBaseObject obj)
        {
            return obj.Info.Row.GetHashCode() ^ obj.Info.Column.GetHashCode();
        }
    }
}
