/*
 * The single breaker spawns no new piece: the selected target itself is queued as the match. The
 * target must be the only selection and pass the rules below.
 */
using UnityEngine;
using EvtaTix.Match.Core;

public class SingleBreakerBooster : Booster
{
    public SingleBreakerBooster() : base(BoosterType.SINGLE_BREAKER)
    {
    }

    public override bool ExecuteBooster(EvtaTix.Match.Core.BoardManager boardManager,
               BoardBaseObject[] targetBoardBaseObjects,
               Vector2 targetRowCol,
               System.Action onComplete)
    {
        if (targetBoardBaseObjects.Length != 1)
            return false;

        if (!AffectedByBooster(targetBoardBaseObjects[0]))
        {
            return false;
        }

        return ProcessBoosterExecution(boardManager, targetBoardBaseObjects[0], targetBoardBaseObjects, onComplete);
    }

    /// <summary>
    /// Collectibles and lit lighthouse blockers are rejected first. Everything else falls through
    /// to the base rule, which rejects Booster pieces.
    /// </summary>
    protected override bool AffectedByBooster(BoardBaseObject obj)
    {
        if (obj.Info.Type == BoardPieceType.Collectible)
        {
            return false;
        }

        if(obj.Info.Type == BoardPieceType.LighthouseBlocker)
        {
            // if lighthouse is actived, single breaker can not break the lighthouse
            if ((obj as LighthouseBlocker).IsOn)
            {
                return false;
            }
        }
        return base.AffectedByBooster(obj);
    }

    /// <summary>
    /// Exposes the protected rule publicly so other code can test a target with the same checks
    /// ExecuteBooster uses.
    /// </summary>
    public bool AffectedBySingleBreaker(BoardBaseObject obj)
    {
        return AffectedByBooster(obj);
    }
}
