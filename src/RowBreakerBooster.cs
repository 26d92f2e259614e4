/*
 * The row breaker needs one target that passes the default rule, meaning it is not a Booster
 * piece. It spawns a booster piece at targetRowCol and processes it as a match.
 */
using EvtaTix.Match.Core;
using UnityEngine;

public class RowBreakerBooster : Booster
{
    public RowBreakerBooster() : base(BoosterType.ROW_BREAKER)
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

        // RandomColor is used unless the target has a regular color, in which case the spawned
        // breaker takes that color.
        BoardPieceColor color = BoardPieceColor.RandomColor;
        if (BoardPieceUtilities.IsRegularColor(targetBoardBaseObjects[0].Info.Color))
        {
            color = targetBoardBaseObjects[0].Info.Color;
        }
        BoardBaseObject rowBreaker = CreateBoosterPiece(boardManager, targetBoardBaseObjects[0].Info, color, targetRowCol);
        return ProcessBoosterExecution(boardManager, rowBreaker, targetBoardBaseObjects, onComplete);
    }
}
