/*
 * An above-board tile that keeps a bonus piece in its cell. At the end of each turn, OnPostTurn
 * reads the piece under it; unless that piece already fits the wanted bonus (a BonusCombo, or the
 * same type and the same color unless the bonus color is RandomColor), it asks the VFX manager to
 * turn the cell into a new piece built from Info.BonusToCreate and returns a wait time. Matched is
 * empty, so matches never remove it. Each frame, Update locks the piece under it in place except
 * while the board is in the Boosting state.
 */
using EvtaTix.Constants;
using EvtaTix.Enumerations;
using UnityEngine;
using UnityEngine.Serialization;

namespace EvtaTix.Match.Core
{
    public class BonusCreator : AboveBoardBaseObject
    {
        [SerializeField]
        private SpriteRenderer _backRenderer;
        
        protected override void UpdateSprite()
        {
            base.UpdateSprite();
            
            if (ContentManager.Instance != null)
            {
                // The back layer uses the same content ID with a suffix, e.g. an ID of Tile loads
                // the sprite Tile_BACK.
                _backRenderer.sprite = ContentManager.Instance.GetSprite(_contentID + "_BACK");
            }
        }
        
        public override void Matched(float visualDelay = 0)
        {
        }

        /// <summary>
        /// created the bonus piece with vfx etc.
        /// </summary>
        public void SpawnBonusPiece(BoardBaseObject oldObj)
        {
            // Copies the configured bonus so the template in Info is not altered, then places the
            // copy on this tile's cell.
            BoardPieceInfo newPiece = new BoardPieceInfo(Info.BonusToCreate);
            newPiece.Row = Info.Row;
            newPiece.Column = Info.Column;
            
            var slot = _gameBoard.GetSlot(Info.Row, Info.Column);
            SingletonGameObject<VFXManager>.Instance.BonusCreatorEffect(oldObj, newPiece, slot);
        }

        public override float OnPostTurn()
        {
            BoardBaseObject curPiece = _gameBoard.GetPiece(Info.Row, Info.Column);
            if (curPiece != null && IsAssignedBouns(curPiece))
            {
                return 0f;
            }

            SpawnBonusPiece(curPiece == null ? null : curPiece);

            // Returning PostActionWaitDuration rather than 0 signals that a piece was spawned this
            // turn.
            return Constants.Constants.PostActionWaitDuration;
        }
        
        private bool IsAssignedBouns(BoardBaseObject piece)
        {
            if (piece.Info.Type == BoardPieceType.BonusCombo)
            {
                return true;
            }

            if (piece == null ||
                piece.Info.Type != Info.BonusToCreate.Type ||
                (piece.Info.Color != Info.BonusToCreate.Color && Info.BonusToCreate.Color != BoardPieceColor.RandomColor))
            {
                return false;
            }

            return true;
        }
        
        private void Update()
        {
            BoardBaseObject curPiece = _gameBoard.GetPiece(Info.Row, Info.Column);
            if (curPiece == null)
                return;
            
            // So booster script won't purge the bonuses when they are just created.
            if (SingletonGameObject<BoardManager>.Instance.IsBoardInState<Boosting>())
            {
                curPiece.Info.IsMovable = true;
            }
            else if (curPiece.Info.IsMovable)
            {
                curPiece.Info.IsMovable = false;
            }
        }
    }
}
