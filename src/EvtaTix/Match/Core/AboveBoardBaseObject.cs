/*
 * Base behaviour for pieces that sit above a board cell. Awake caches the transform and
 * SpriteRenderer, and OnEnable loads the sprite for _contentID. Init copies the layout info and
 * registers the piece in its cell on the board. Matched hands the piece to the board for removal,
 * and RaiseCollectionEvent publishes a CollectEvent; each runs at most once between Init calls,
 * guarded by flags that Init resets. Subclasses override UpdateSprite, Matched and OnPostTurn to
 * add their own behaviour.
 */
using EvtaTix.Constants;
using EvtaTix.Enumerations;
using UnityEngine;

namespace EvtaTix.Match.Core
{
    public abstract class AboveBoardBaseObject : MonoBehaviour
    {
        [SerializeField]
        protected string _contentID;
        protected SpriteRenderer _renderer;
        private Transform _thisTransform;

        /// <summary>
        /// Cached transform of the component.
        /// </summary>
        public Transform CachedTransform
        {
            get { return _thisTransform; }
        }
        
        protected Board _gameBoard { get; set; }
        protected bool _isDestroyed { get; set; }
        protected bool _hasRaisedCollection { get; set; }
        protected bool _hasRaisedScore { get; set; }
        
        public AboveBoardPieceInfo Info { get; set; }

        /// <summary>
        /// Awake runs before OnEnable, so the renderer is cached before UpdateSprite uses it.
        /// </summary>
        private void Awake()
        {
            Setup();
        }

        private void OnEnable()
        {
            UpdateSprite();
        }
        
        private void Setup()
        {
            if (_thisTransform == null)
            {
                _thisTransform = GetComponent<Transform> ();
            }

            if (_renderer == null)
            {
                _renderer = GetComponent<SpriteRenderer>();
            }
        }

        /// <summary>
        /// Leaves the current sprite unchanged when no ContentManager exists yet or the content ID
        /// is empty.
        /// </summary>
        protected virtual void UpdateSprite()
        {
            if (ContentManager.Instance != null && !string.IsNullOrEmpty(_contentID))
            {
                _renderer.sprite = ContentManager.Instance.GetSprite(_contentID);
            }
        }
        
        public virtual void Init(Board board, AboveBoardPieceInfo info)
        {
            // Keeps a copy, so later changes to Info leave the caller's info object untouched.
            Info = new AboveBoardPieceInfo(info);
            
            _gameBoard = board;
            _isDestroyed = false;
            
            _hasRaisedCollection = false;
            _hasRaisedScore = false;
            
            if (_gameBoard != null)
            {
                _gameBoard.SetAboveBoardPiece(Info.Row, Info.Column, this);
            }
        }

        /// <summary>
        /// The destroyed flag makes repeated matches no-ops, and a piece given no board in Init is
        /// never removed here.
        /// </summary>
        public virtual void Matched(float visualDelay = 0)
        {
            if (_isDestroyed || _gameBoard == null)
                return;

            _gameBoard.DestroyAboveBoardPiece(this, visualDelay);
            _isDestroyed = true;
        }
        
        public virtual void RaiseCollectionEvent(float delay = 0)
        {
            if (_hasRaisedCollection)
                return;

            _hasRaisedCollection = true;
            Events.Instance.Raise<CollectEvent>(new CollectEvent(_contentID, transform.position, delay));
        }
        
        /// <summary>
        /// Returns how long the turn should wait after this piece acts; the base piece asks for no
        /// wait.
        /// </summary>
        public virtual float OnPostTurn()
        {
            return 0;
        }
        
        /// <summary>
        /// Drops the references so a destroyed object no longer points at the board or its info.
        /// </summary>
        private void OnDestroy()
        {
            _gameBoard = null;
            Info = null;
        }
    }
}
