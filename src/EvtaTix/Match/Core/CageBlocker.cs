/*
 * An above-board cage whose layer count comes from Info.Layer. Each frame, Update cages whatever
 * piece is in its cell. Each match removes one layer and swaps the sprite to the contentID_layer
 * sprite after the visual delay, until the last layer destroys the cage and frees the piece.
 * _matchedForThisTurn allows one layer per matching pass, and Update clears it once the board
 * leaves the Matching state. Each counted match raises a LayerRemoval MatchEvent and plays a burst
 * effect unless the cage is a level objective.
 */
using System.Collections;
using EvtaTix.Constants;
using EvtaTix.Enumerations;
using UnityEngine;
using UnityEngine.Serialization;

namespace EvtaTix.Match.Core
{
    public class CageBlocker : AboveBoardBaseObject
    {
        private BoardBaseObject _cagedPiece;
        protected int _currentLayer;
        private bool _matchedForThisTurn;
        /// <summary>
        /// Left empty because the sprite depends on the layer, so Init and WaitToSwitchSprites set
        /// it instead of OnEnable.
        /// </summary>
        protected override void UpdateSprite()
        {
        }

        public override void Init(Board board, AboveBoardPieceInfo info)
        {
            base.Init(board, info);
            
            _cagedPiece = null;
            // Runs after base.Init, so Info holds the copied layer; a layer of 3 loads the sprite
            // ID ending in _3.
            _renderer.sprite = ContentManager.Instance.GetSprite(_contentID+"_"+Info.Layer);
            _currentLayer = Info.Layer;
            _matchedForThisTurn = false;
        }

        public override void Matched(float visualDelay = 0)
        {
            if(_isDestroyed || _matchedForThisTurn)
                return;

            _matchedForThisTurn = true;
            
            // Example: a cage with Layer 2 drops to 1 on its first match and shows the _1 sprite;
            // a match in a later pass destroys it.
            if (_currentLayer == 1)
            {
                base.Matched(visualDelay);
                SingletonGameObject<AudioManager>.Instance.PlaySound(AudioIdentifier.CAGE_CLEAR, visualDelay);

                if (_cagedPiece != null)
                {
                    _cagedPiece.Free(visualDelay);
                }
            }
            else if( _currentLayer > 1)
            {
                //it's a multi layer cage, but it is not the last one, switch current layer and raise
                //its still destructible
                _currentLayer--;
                
                if (_cagedPiece != null)
                {
                    _cagedPiece.DeActivate(visualDelay);
                }
                
                StartCoroutine(WaitToSwitchSprites(visualDelay));
            }

            RaiseCollectionEvent(visualDelay);
            Events.Instance.Raise(new MatchEvent
            {
                EventType = MatchEvent.Type.LayerRemoval
            });

            if (!SingletonGameObject<BoardManager>.Instance.CurrentSession.IsObjective(_contentID))
            {
                SingletonGameObject<VFXManager>.Instance.InitCageBlockerBurst(transform.position, visualDelay);
            }
        }

        private void Update()
        {
            if (_isDestroyed)
                return;

            if (_matchedForThisTurn && !SingletonGameObject<BoardManager>.Instance.IsBoardInState<Matching>())
            {
                _matchedForThisTurn = false;
            }

            CagePiece();
        }

        public void CagePiece()
        {
            // Skips re-caging while the same piece is still in the cell; a new piece that arrives
            // is caged on the next frame.
            if (_cagedPiece != null && _cagedPiece == _gameBoard.GetPiece(Info.Row, Info.Column))
            {
                return;
            }

            _cagedPiece = _gameBoard.GetPiece(Info.Row, Info.Column);

            if (_cagedPiece == null)
                return;

            _cagedPiece.Cage();
        }
        
        /// <summary>
        /// Wait the provided delay and then switch the sprite to the new layer
        /// </summary>
        /// <param name="delay"></param>
        protected virtual IEnumerator WaitToSwitchSprites(float delay)
        {
            if (delay > 0)
                yield return new WaitForSeconds(delay);
            _renderer.sprite = ContentManager.Instance.GetSprite(_contentID+"_"+_currentLayer);
        }
    }
}
