/*
 * Replaces one random piece with a horizontal match-four piece and another with a vertical one,
 * then requests the booster's use. It always returns true, ignores the targets, never invokes
 * onComplete, and neither raises the executed event nor queues a match.
 */
using UnityEngine;
using EvtaTix.Match.Core;

public class Match4ReplacementBooster : Booster
{
    public Match4ReplacementBooster() : base(BoosterType.MATCH4_RANDOM_REPLACEMENT)
    {
    }

    public override bool ExecuteBooster(EvtaTix.Match.Core.BoardManager boardManager,
               BoardBaseObject[] targetBoardBaseObjects,
               Vector2 targetRowCol,
               System.Action onComplete)
    {
        boardManager.ReplaceRandomPiece(BoardPieceType.HMatchFour, BoardPieceColor.NoColor, BoardPieceColor.RandomColor);
        boardManager.ReplaceRandomPiece(BoardPieceType.VMatchFour, BoardPieceColor.NoColor, BoardPieceColor.RandomColor);
        RequestUseBooster();

        return true;
    }
}
