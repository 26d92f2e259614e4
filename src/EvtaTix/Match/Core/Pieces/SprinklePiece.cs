using System.Collections.Generic;
using System.Linq;

namespace EvtaTix.Match.Core.Pieces
{
    /// <summary>
    /// The bonus of a group of nine or more (MatchFive), a rainbow piece that keeps the group's
    /// colour as its secondary colour: it sends a trail to every piece of that colour and breaks
    /// them all.
    /// </summary>
    public class SprinklePiece : BonusPiece
    {
        public override void Init(Board board, BoardPieceInfo info, bool placeholder = false)
        {
            base.Init(board, info, placeholder);
            _contentID = BoardPieceUtilities.GetRainbowPieceID(Info.Type, Info.SecondaryColor);
            UpdateSprite(ContentManager.Instance.GetSprite(_contentID));
        }

        public override void Matched(bool isAdjacentMatch = false, float visualDelay = 0f)
        {
            if (!Fire())
            {
                return;
            }

            BoardPieceColor color = Info.SecondaryColor;
            List<BoardBaseObject> targets = ColorTargets(color);
            float sweepTime = 0f;
            if (targets.Count > 0)
            {
                List<float> hitTimes = SingletonGameObject<VFXManager>.Instance.LaunchM5Trails(this, targets.ConvertAll(p => p.transform.position), color, visualDelay);
                sweepTime = hitTimes.Last();
                float lockTime = visualDelay + sweepTime + EvtaTix.Constants.Constants.IdolExplosionDuration;
                GameBoard.GetSlot(Info.Row, Info.Column).LockSlot(lockTime);
                for (int i = 0; i < targets.Count; i++)
                {
                    GameBoard.GetSlot(targets[i].Info.Row, targets[i].Info.Column).LockSlot(lockTime);
                    SingletonGameObject<VFXManager>.Instance.ActivatePieceWithBeamBurst(targets[i], visualDelay + hitTimes[i]);
                }

                foreach (BoardBaseObject target in targets)
                {
                    target.Matched(false, visualDelay + sweepTime);
                }
            }

            base.Matched(isAdjacentMatch, visualDelay + sweepTime);
        }
    }
}
