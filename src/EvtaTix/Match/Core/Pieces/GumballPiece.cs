/*
 * Fires the rainbow bonus in two timed phases. After Fire succeeds, it picks one other regular
 * colour at random among board pieces a colour breaker can hit, sends trails to that colour's
 * pieces and recolours the gems among them into its secondary colour, adding them all to its
 * targets. Then one explosion effect covers every target, their slots and its own are locked until
 * the explosions end, and the targets break together. The piece itself breaks last, and every time
 * used is an offset added to visualDelay.
 */
using System.Collections.Generic;
using System.Linq;
using EvtaTix.Enumerations;
using UnityEngine;

namespace EvtaTix.Match.Core.Pieces
{
    /// <summary>
    /// The bonus of a group of thirteen or more (MatchSix), a rainbow piece that keeps the group's
    /// colour as its secondary colour: it turns the gems of one other colour on the board into its
    /// colour, then breaks every piece of its colour.
    /// </summary>
    public class GumballPiece : BonusPiece
    {
        public override void Init(Board board, BoardPieceInfo info, bool placeholder = false)
        {
            base.Init(board, info, placeholder);
            // The content id joins type and secondary colour, so the sprite shows the group's
            // colour.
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

            // The other colour is drawn among those still on the board.
            List<BoardPieceColor> others = GameBoard.GetAllPieces()
                .Where(p => p.Info.Color != color && BoardPieceUtilities.IsRegularColor(p.Info.Color) && BoardPieceUtilities.IsAffectByColorBreaker(p.Info.Type))
                .Select(p => p.Info.Color).Distinct().OrderBy(c => c).ToList();
            // Stays 0 when no other colour is found, so the explosion phase starts right at
            // visualDelay.
            float convertTime = 0f;
            if (others.Count > 0)
            {
                // Sorting the distinct colours makes the pick depend only on the set of colours
                // and the random number.
                List<BoardBaseObject> converted = ColorTargets(others[SingletonObject<RandomNumberManager>.Instance.Range(0, others.Count)]);
                List<float> hitTimes = SingletonGameObject<VFXManager>.Instance.LaunchM6Trails(this, converted.ConvertAll(p => p.transform.position), color, visualDelay);
                convertTime = hitTimes.Last();
                SingletonGameObject<AudioManager>.Instance.PlaySound(AudioIdentifier.MATCH_6_ARC_SOUND, EvtaTix.Constants.Constants.MatchSixTrailLaunchDelay + visualDelay);
                for (int i = 0; i < converted.Count; i++)
                {
                    BoardBaseObject piece = converted[i];
                    // Only gems are replaced by a copy in the new colour, 0.2 s after their trail
                    // hits; other converted pieces join the targets unchanged, and for gems the
                    // replacement is what later breaks.
                    if (piece.Info.Type == BoardPieceType.Gem)
                    {
                        BoardPieceInfo info = new BoardPieceInfo(piece.Info);
                        info.Color = color;
                        piece = SingletonGameObject<BoardManager>.Instance.ReplacePiece(piece, info, false, new Vector3(), visualDelay + hitTimes[i] + 0.2f);
                        SingletonGameObject<VFXManager>.Instance.TransformPieceColorBurst(piece, visualDelay + hitTimes[i]);
                    }

                    targets.Add(piece);
                }
            }

            float breakTime = convertTime;
            if (targets.Count > 0)
            {
                List<float> explosionTimes = SingletonGameObject<VFXManager>.Instance.InitGumballExplosionEffect(transform.position, targets, visualDelay + convertTime);
                // Example: a last trail time of 0.6 and a last explosion time of 0.9 give
                // breakTime 1.5, and the slots lock until visualDelay + 1.5 +
                // IdolExplosionDuration.
                breakTime = convertTime + explosionTimes.Last();
                float lockTime = visualDelay + breakTime + EvtaTix.Constants.Constants.IdolExplosionDuration;
                GameBoard.GetSlot(Info.Row, Info.Column).LockSlot(lockTime);
                SingletonGameObject<AudioManager>.Instance.PlaySound(AudioIdentifier.MATCH_6_WOOSH, visualDelay + convertTime);
                for (int i = 0; i < targets.Count; i++)
                {
                    GameBoard.GetSlot(targets[i].Info.Row, targets[i].Info.Column).LockSlot(lockTime);
                    SingletonGameObject<VFXManager>.Instance.ActivatePieceWithBeamBurst(targets[i], visualDelay + convertTime + explosionTimes[i], true);
                    // Each target bursts at its own explosion time but every one breaks at the
                    // common breakTime.
                    targets[i].Matched(false, visualDelay + breakTime);
                }
            }

            // The piece breaks after its targets, or right after conversion when there are none.
            base.Matched(isAdjacentMatch, visualDelay + breakTime);
        }
    }
}
