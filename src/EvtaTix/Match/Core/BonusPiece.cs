using System.Collections.Generic;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Base of the bonus pieces. A matched bonus that counts toward an objective raises the collect
    /// event under its objective name.
    /// </summary>
    public class BonusPiece : BoardBaseObject
    {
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

        protected void LockSlots(List<Slot> slots, float duration)
        {
            foreach (Slot slot in slots)
            {
                slot.LockSlot(duration);
            }
        }
    }
}
