using System.Collections.Generic;
using UnityEngine;

namespace EvtaTix.Match.Core.Pieces
{
    /// <summary>
    /// The piece a row, column or X (cross) breaker booster sets on the tapped cell, pooled under the
    /// booster's name. Matched, it plays the booster's effect there and breaks its row, its column or
    /// both, each piece as the breaker passes it.
    /// </summary>
    public class LineBreakerBoosterPiece : BoardBaseObject
    {
        [SerializeField]
        private BoosterType _boosterType;

        public override void Matched(bool isAdjacentMatch = false, float visualDelay = 0f)
        {
            if (IsDestroyed || GameBoard == null)
            {
                return;
            }

            List<BoardBaseObject> pieces = new List<BoardBaseObject>();
            List<Slot> slots = new List<Slot>();
            if (_boosterType != BoosterType.COLUMN_BREAKER)
            {
                GameBoard.GetEntireRow(Info.Row, Info.Column, pieces, slots);
            }
            if (_boosterType != BoosterType.ROW_BREAKER)
            {
                GameBoard.GetEntireColumn(Info.Row, Info.Column, pieces, slots);
            }

            SingletonGameObject<VFXManager>.Instance.InitBoosterEffect(_boosterType, transform.position);
            float speed = EvtaTix.Constants.Constants.BonusTrailMoveSpeed;
            float length = Mathf.Max(GameBoard.RowCount, GameBoard.ColCount);
            foreach (Slot slot in slots)
            {
                slot.LockSlot(visualDelay + length / speed + EvtaTix.Constants.Constants.BonusTrailFreezeDuration);
            }

            foreach (BoardBaseObject piece in pieces)
            {
                if (piece.IsDestroyed || !BoardPieceUtilities.ShouldAffectByBonus(piece.Info.Type))
                {
                    continue;
                }

                piece.Matched(false, visualDelay + (piece.transform.position - transform.position).magnitude / speed);
            }

            base.Matched(isAdjacentMatch, visualDelay);
        }
    }
}
