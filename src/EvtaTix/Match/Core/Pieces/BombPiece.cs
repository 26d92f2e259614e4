using System.Collections.Generic;

namespace EvtaTix.Match.Core.Pieces
{
    /// <summary>
    /// The bonus of a group of seven or more (MatchL): it blows up the pieces up to two cells away
    /// from it, and the ring beyond ripples.
    /// </summary>
    public class BombPiece : BonusPiece
    {
        public override void Matched(bool isAdjacentMatch = false, float visualDelay = 0f)
        {
            if (!Fire())
            {
                return;
            }

            List<BoardBaseObject> pieces = new List<BoardBaseObject>();
            List<Slot> slots = new List<Slot>();
            List<BoardBaseObject> ripple = new List<BoardBaseObject>();
            GameBoard.GetAoE(Info.Row, Info.Column, 3, pieces, slots, 1, ripple);
            ripple.RemoveAll(pieces.Contains);

            SingletonGameObject<VFXManager>.Instance.InitAoe3Explosion(transform.position, slots.ConvertAll(s => s.transform.position), visualDelay, true, ripple, this);
            LockSlots(slots, visualDelay + EvtaTix.Constants.Constants.AOE3ExplosionDuration);

            BreakPieces(pieces, _ => visualDelay + EvtaTix.Constants.Constants.AOE3ExplosionDuration / 2f);

            base.Matched(isAdjacentMatch, visualDelay);
        }
    }
}
