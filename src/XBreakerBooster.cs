/*
 * The X breaker needs one target that passes the default rule, meaning it is not a Booster piece.
 * It spawns a booster piece at targetRowCol and processes it as a match.
 */
using UnityEngine;
using EvtaTix.Match.Core;

public class XBreakerBooster : Booster
{
    public XBreakerBooster() : base(BoosterType.X_BREAKER)
    {
    }

    public override bool ExecuteBooster(EvtaTix.Match.Core.BoardManager boardManager,
               BoardBaseObject[] targetBoardBaseObjects,
               Vector2 targetRowCol,
               System.Action onComplete)
    {
        // requires a selected target
        if (targetBoardBaseObjects.Length != 1)
            return false;

        if (!AffectedByBooster(targetBoardBaseObjects[0]))
        {
            return false;
        }

        // RandomColor is the fallback for targets without a regular color; otherwise the spawned
        // breaker takes the target's color.
        BoardPieceColor color = BoardPieceColor.RandomColor;
        if (BoardPieceUtilities.IsRegularColor(targetBoardBaseObjects[0].Info.Color))
        {
            color = targetBoardBaseObjects[0].Info.Color;
        }
        BoardBaseObject xBreaker = CreateBoosterPiece(boardManager, targetBoardBaseObjects[0].Info, color, targetRowCol);
        // process the booster after executed
        return ProcessBoosterExecution(boardManager, xBreaker, targetBoardBaseObjects, onComplete);
    }
}
