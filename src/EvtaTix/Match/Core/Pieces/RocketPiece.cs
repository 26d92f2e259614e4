/*
 * When fired, the rocket takes its row's or column's pieces and slots from the board, starts the
 * line effect, locks those slots for the whole sweep and breaks each piece as the rocket reaches
 * it, before its own base match.
 */
using System.Collections.Generic;

namespace EvtaTix.Match.Core.Pieces
{
    /// <summary>
    /// The bonus of a group of five or more (HMatchFour, VMatchFour): it clears its row or its
    /// column, each piece as the rocket passes it.
    /// </summary>
    public class RocketPiece : BonusPiece
    {
        public override void Matched(bool isAdjacentMatch = false, float visualDelay = 0f)
        {
            if (!Fire())
            {
                return;
            }

            // HMatchFour sweeps the row; any other type sweeps the column.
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
            // With 8 columns, the row's slots stay locked for visualDelay + 8/speed + the freeze
            // time.
            float length = horizontal ? GameBoard.ColCount : GameBoard.RowCount;
            LockSlots(slots, visualDelay + length / speed + EvtaTix.Constants.Constants.BonusTrailFreezeDuration);

            // Nearer pieces get shorter delays, so they break first.
            BreakPieces(pieces, piece => visualDelay + (piece.transform.position - transform.position).magnitude / speed);

            base.Matched(isAdjacentMatch, visualDelay);
        }
    }
}
