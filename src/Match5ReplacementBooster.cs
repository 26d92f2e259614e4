/*
 * Replaces one random piece with a rainbow match-five piece and requests the booster's use. It
 * always returns true, ignores the targets and never invokes onComplete.
 */
using UnityEngine;
using EvtaTix.Match.Core;

public class Match5ReplacementBooster : Booster
{
    public Match5ReplacementBooster() : base(BoosterType.MATCH5_RANDOM_REPLACEMENT)
    {
    }

    public override bool ExecuteBooster(EvtaTix.Match.Core.BoardManager  boardManager,
               BoardBaseObject[] targetBoardBaseObjects,
               Vector2 targetRowCol,
               System.Action onComplete)
    {
        boardManager.ReplaceRandomPiece(BoardPieceType.MatchFive, BoardPieceColor.Rainbow, BoardPieceColor.RandomColor);
        RequestUseBooster();

        return true;
    }
}
