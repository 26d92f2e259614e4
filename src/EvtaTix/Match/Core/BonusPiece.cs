using System;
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
        /// The objective this piece counts toward, or null.
        /// </summary>
        protected virtual string GetObjectivePieceName(out string spriteId)
        {
            throw new NotImplementedException();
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
