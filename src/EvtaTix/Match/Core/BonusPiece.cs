using System;
using System.Collections.Generic;
using System.Linq;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Base of the bonus pieces. A matched bonus that counts toward an objective raises the collect
    /// event under its objective name.
    /// </summary>
    public class BonusPiece : BoardBaseObject
    {
        private bool _fired;

        public override void Init(Board board, BoardPieceInfo info, bool placeholder = false)
        {
            base.Init(board, info, placeholder);
            _fired = false;
        }

        public override void Matched(bool isAdjacentMatch = false, float visualDelay = 0f)
        {
            if (IsDestroyed || GameBoard == null)
            {
                return;
            }

            string spriteId;
            string objectiveName = GetObjectivePieceName(out spriteId);
            if (objectiveName != null)
            {
                Events.Instance.Raise(new CollectEvent(objectiveName, transform.position, visualDelay, spriteId));
            }

            MatchBehindPiece(visualDelay);

            base.Matched(isAdjacentMatch, visualDelay);
        }

        /// <summary>
        /// The objective this piece counts toward: its bonus kind, e.g. "MATCH_FOUR_PIECE" for either
        /// rocket, shown with the piece's own sprite.
        /// </summary>
        protected virtual string GetObjectivePieceName(out string spriteId)
        {
            spriteId = _contentID;
            switch (Info.Type)
            {
                case BoardPieceType.HMatchFour:
                case BoardPieceType.VMatchFour:
                    return "MATCH_FOUR_PIECE";
                case BoardPieceType.MatchL:
                    return "MATCH_L_PIECE";
                case BoardPieceType.MatchFive:
                    return "MATCH_FIVE_PIECE";
                case BoardPieceType.MatchSix:
                    return "MATCH_SIX_PIECE";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Whether the bonus's effect goes off now: only the first match of a piece still on a board fires it.
        /// </summary>
        protected bool Fire()
        {
            if (_fired || IsDestroyed || GameBoard == null)
            {
                return false;
            }

            _fired = true;
            return true;
        }

        /// <summary>
        /// Breaks the pieces that a bonus affects among those given, other than this one, each after its delay.
        /// </summary>
        protected void BreakPieces(List<BoardBaseObject> pieces, Func<BoardBaseObject, float> delay)
        {
            foreach (BoardBaseObject piece in pieces)
            {
                if (piece == this || piece.IsDestroyed || !BoardPieceUtilities.ShouldAffectByBonus(piece.Info.Type))
                {
                    continue;
                }

                piece.Matched(false, delay(piece));
            }
        }

        /// <summary>
        /// The other pieces of the colour on the board that a colour breaker affects.
        /// </summary>
        protected List<BoardBaseObject> ColorTargets(BoardPieceColor color)
        {
            return GameBoard.FindAllVisiblePieces(color)
                .Where(p => p != this && !p.IsDestroyed && BoardPieceUtilities.IsAffectByColorBreaker(p.Info.Type)).ToList();
        }

        protected void LockSlots(List<Slot> slots, float duration)
        {
            foreach (Slot slot in slots)
            {
                slot.LockSlot(duration);
            }
        }
    }
}
