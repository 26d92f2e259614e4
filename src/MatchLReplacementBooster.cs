/*
 * Replaces one random piece with a match-L piece and requests the booster's use. It always returns
 * true, ignores the targets and never invokes onComplete.
 */
using UnityEngine;
using EvtaTix.Match.Core;

public class MatchLReplacementBooster : Booster
{
    public MatchLReplacementBooster() : base(BoosterType.MATCHL_RANDOM_REPLACEMENT)
    {
    }

    public override bool ExecuteBooster(EvtaTix.Match.Core.BoardManager boardManager,
               BoardBaseObject[] targetBoardBaseObjects,
               Vector2 targetRowCol,
               System.Action onComplete)
    {
        boardManager.ReplaceRandomPiece(BoardPieceType.MatchL, BoardPieceColor.NoColor, BoardPieceColor.RandomColor);
        RequestUseBooster();

        return true;
    }
}
