/*
 * Base behaviour for pieces that sit behind a board cell. Awake caches the transform and renderer,
 * and Init copies the info and registers the piece in its cell via SetBehindBoardPiece. Matched
 * asks the board to destroy the piece once, and RaiseCollectionEvent sends one CollectEvent per
 * Init. Unlike the above-board base, it exposes IsDestroyed, the content ID and a current layer to
 * other code, and it does not load its sprite on enable.
 */
using EvtaTix.Constants;
using EvtaTix.Enumerations;
using UnityEngine;

namespace EvtaTix.Match.Core
{
    public abstract class BehindBoardBaseObject : MonoBehaviour
    {
        [SerializeField]
        protected string _contentID;
        /// <summary>
        /// Read through CurrentLayer; this base never assigns it, so it stays 0 unless a subclass
        /// sets it.
        /// </summary>
        protected int _currentLayer;
        protected Transform _thisTransform;
        protected SpriteRenderer _renderer;

        private bool _hasRaisedCollection;

        /// <summary>
        /// Cached transform of the component.
        /// </summary>
        public Transform CachedTransform
        {
            get { return _thisTransform; }
        }
        
        protected virtual Board GameBoard { get; set; }

        public virtual BehindBoardPieceInfo Info { get; set; }

        public string ContentID
        {
            get { return _contentID; }
        }

        public int CurrentLayer
        {
            get { return _currentLayer; }
        }
        
        public bool IsDestroyed { get; set; }

        private void Awake()
        {
            Setup();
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
        
        public virtual void Init(Board board, BehindBoardPieceInfo info)
        {
            _hasRaisedCollection = false;
            IsDestroyed = false;
            
            GameBoard = board;
            Info = new BehindBoardPieceInfo(info);
            
            if (GameBoard != null)
            {
                GameBoard.SetBehindBoardPiece(Info.Row, Info.Column, this);
            }
        }
        
        /// <summary>
        /// Returns early once destroyed or when Init got no board, so each piece is removed at most
        /// once per Init.
        /// </summary>
        public virtual void Matched(float visualDelay = 0)
        {
            if (IsDestroyed || GameBoard == null)
                return;

            GameBoard.DestroyBehindBoardPiece(this, visualDelay);

            IsDestroyed = true;
        }
        
        public virtual void RaiseCollectionEvent(float delay = 0f)
        {
            if (_hasRaisedCollection)
                return;

            _hasRaisedCollection = true;
            Events.Instance.Raise<CollectEvent>(new CollectEvent(_contentID, transform.position, delay));
        }
        
        private void OnDestroy()
        {
            GameBoard = null;
            Info = null;
        }
    }
}
