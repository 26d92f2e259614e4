/*
 * The color breaker accepts exactly one target that has a regular color, isn't caged and has a
 * type the color breaker affects. It spawns a booster piece with that target's color at
 * targetRowCol and hands the piece to the shared match processing.
 */
using UnityEngine;
using EvtaTix.Match.Core;

public class ColorBreakerBooster : Booster
{
    public ColorBreakerBooster() : base(BoosterType.COLOR_BREAKER)
    {
    }

    public override bool ExecuteBooster(EvtaTix.Match.Core.BoardManager boardManager,
        BoardBaseObject[] targetBoardBaseObjects,
        Vector2 targetRowCol,
        System.Action onComplete)
    {
        // An empty or multi-object selection returns false before anything is created, raised or
        // consumed.
        if (targetBoardBaseObjects.Length != 1)
        {
            return false;
        }
        
        if (!AffectedByBooster(targetBoardBaseObjects[0]))
        {
            return false;
        }

        BoardBaseObject colorBreakerPiece = CreateBoosterPiece(boardManager, targetBoardBaseObjects[0].Info, targetBoardBaseObjects[0].Info.Color, targetRowCol);
        return ProcessBoosterExecution(boardManager, colorBreakerPiece, targetBoardBaseObjects, onComplete);
    }

    /// <summary>
    /// This replaces the base rule instead of extending it, so the Booster-type exclusion doesn't
    /// apply here. A piece passes only the color, cage and type checks below.
    /// </summary>
    protected override bool AffectedByBooster(BoardBaseObject obj)
    {
        if (!BoardPieceUtilities.IsRegularColor(obj.Info.Color) || obj.IsCaged || !BoardPieceUtilities.IsAffectByColorBreaker(obj.Info.Type))
        {
            return false;
        }
        return true;
    }
}
