using System.Collections.Generic;
using System.Linq;

namespace EvtaTix.Match.Core.Pieces
{
    /// <summary>
    /// The piece a colour breaker booster sets on the tapped cell, in the tapped piece's colour. Matched,
    /// its effect flies in from the booster's button, takes the colour, and every piece of that colour
    /// breaks in turn; the effect ends with the last one.
    /// </summary>
    public class ColorBreakerBoosterPiece : BoardBaseObject
    {
        public override void Matched(bool isAdjacentMatch = false, float visualDelay = 0f)
        {
            if (IsDestroyed || GameBoard == null)
            {
                return;
            }

            BoardPieceColor color = Info.Color;
            List<BoardBaseObject> targets = GameBoard.FindAllVisiblePieces(color)
                .Where(p => !p.IsDestroyed && !p.IsCaged && BoardPieceUtilities.IsAffectByColorBreaker(p.Info.Type)).ToList();
            float arrival = visualDelay + EvtaTix.Constants.Constants.MoveDuration;
            float interval = EvtaTix.Constants.Constants.MatchFiveBeamLaunchInterval;
            float end = arrival + targets.Count * interval;

            var effect = (ColorBreakerBoosterEffect)SingletonGameObject<VFXManager>.Instance.InitBoosterEffect(BoosterType.COLOR_BREAKER, transform.position);
            effect.SetColor(color);
            effect.EndEffect(end);

            for (int i = 0; i < targets.Count; i++)
            {
                GameBoard.GetSlot(targets[i].Info.Row, targets[i].Info.Column).LockSlot(end);
                targets[i].Matched(false, arrival + i * interval);
            }

            base.Matched(isAdjacentMatch, visualDelay);
        }
    }
}
