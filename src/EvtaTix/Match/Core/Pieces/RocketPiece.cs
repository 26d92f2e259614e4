using System.Collections.Generic;

namespace EvtaTix.Match.Core.Pieces
{
    /// <summary>
    /// The bonus of a group of five or more (HMatchFour, VMatchFour): it clears its row or its
    /// column, each piece as the rocket passes it.
    /// </summary>
    public class RocketPiece : BonusPiece
    {
        private bool _fired;

        public override void Init(Board board, BoardPieceInfo info, bool placeholder = false)
        {
            base.Init(board, info, placeholder);
            _fired = false;
        }

        public override void Matched(bool isAdjacentMatch = false, float visualDelay = 0f)
        {
            if (_fired || IsDestroyed || GameBoard == null)
            {
                return;
            }

            _fired = true;
            bool horizontal = Info.Type == BoardPieceType.HMatchFour;
            float speed = 2f * EvtaTix.Constants.Constants.BonusTrailMoveSpeed;
            List<BoardBaseObject> pieces = new List<BoardBaseObject>();
            List<Slot> slots = new List<Slot>();
            if (horizontal)
            {
                GameBoard.GetEntireRow(Info.Row, Info.Column, pieces, slots);
            }
            else
            {
                GameBoard.GetEntireColumn(Info.Row, Info.Column, pieces, slots);
            }

            SingletonGameObject<VFXManager>.Instance.InitLineBreakerEffect(horizontal, transform.position, visualDelay);
            float length = horizontal ? GameBoard.ColCount : GameBoard.RowCount;
            LockSlots(slots, visualDelay + length / speed + EvtaTix.Constants.Constants.BonusTrailFreezeDuration);

            foreach (BoardBaseObject piece in pieces)
            {
                if (piece == this || piece.IsDestroyed || !BoardPieceUtilities.ShouldAffectByBonus(piece.Info.Type))
                {
                    continue;
                }

                piece.Matched(false, visualDelay + (piece.transform.position - transform.position).magnitude / speed);
            }

            base.Matched(isAdjacentMatch, visualDelay);
        }
    }
}
