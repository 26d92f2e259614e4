/*
 * Boosters are modelled as an abstract base class with one subclass per booster type. The static
 * Create method picks the subclass for a BoosterType. Each subclass's ExecuteBooster checks its
 * targets and then either spawns a booster piece through CreateBoosterPiece or uses the target
 * itself, and passes it to ProcessBoosterExecution. That step appends the piece as a match to the
 * BoardManager's CurrentMatches, raises a BOOSTER_EXECUTED event, asks PlayerPersistenceManager to
 * consume the booster unless level editing is on, and then runs onComplete. The random-replacement
 * subclasses skip the match path and call RequestUseBooster directly.
 */
using EvtaTix.Analytics;
using EvtaTix.Utilities;
using UnityEngine;

public abstract class Booster
{
    protected EvtaTix.Match.Core.BoosterType _type;

    protected Booster(EvtaTix.Match.Core.BoosterType type)
    {
        _type = type;
    }

    public EvtaTix.Match.Core.BoosterType Type
    {
        get { return _type; }
    }

    public abstract bool ExecuteBooster(EvtaTix.Match.Core.BoardManager boardManager,
               EvtaTix.Match.Core.BoardBaseObject[] targetBoardBaseObjects = null,
               Vector2 targetRowCol = new Vector2(),
               System.Action onComplete = null);

    /// <summary>
    /// Builds Booster-type piece info from the target's layer, but overwrites its row and column
    /// with targetRowCol, where x is the row and y the column. For example, targetRowCol (3,5) puts
    /// the piece on row 3, column 5 whatever slot the target occupies. The float components are
    /// truncated by the int casts, and the created object is then snapped to that slot's world
    /// position.
    /// </summary>
    protected EvtaTix.Match.Core.BoardBaseObject CreateBoosterPiece(EvtaTix.Match.Core.BoardManager boardManager, EvtaTix.Match.Core.BoardPieceInfo targetPiece,
        EvtaTix.Match.Core.BoardPieceColor color, Vector2 targetRowCol)
    {
        EvtaTix.Match.Core.BoardPieceInfo boosterPieceInfo = new EvtaTix.Match.Core.BoardPieceInfo(targetPiece.Row, targetPiece.Column, targetPiece.Layer,
            EvtaTix.Match.Core.BoardPieceType.Booster, color);

        boosterPieceInfo.Row = (int)targetRowCol.x;
        boosterPieceInfo.Column = (int)targetRowCol.y;


        EvtaTix.Match.Core.BoardBaseObject result = boardManager.CreateBoosterPiece(_type, boosterPieceInfo, false);
        result.transform.position = boardManager.CurrentBoard.GetSlot(boosterPieceInfo.Row, boosterPieceInfo.Column).transform.position;
        return result;
    }

    /// <summary>
    /// Always returns true, because the validation failures are returned as false by the subclasses
    /// before they reach this call.
    /// </summary>
    protected bool ProcessBoosterExecution(EvtaTix.Match.Core.BoardManager boardManager, EvtaTix.Match.Core.BoardBaseObject boosterPiece, EvtaTix.Match.Core.BoardBaseObject[] targetBoardBaseObjects, System.Action onComplete) {
        ProcessBoosterExecutionInternal(boardManager, boosterPiece, targetBoardBaseObjects, onComplete);
        return true;
    }

    /// <summary>
    /// The booster match is queued first, then the event is raised and the use is requested, and
    /// onComplete runs last, so a callback sees the booster already counted as used.
    /// </summary>
    private void ProcessBoosterExecutionInternal(EvtaTix.Match.Core.BoardManager boardManager, EvtaTix.Match.Core.BoardBaseObject boosterPiece, EvtaTix.Match.Core.BoardBaseObject[] targets, System.Action onComplete)
    {
        AddToBoardManagerCurrentMatches(boardManager, boosterPiece);
        FinalizeBoosterExecution();
        if (onComplete != null)
        {
            onComplete();
        }
    }

    private void FinalizeBoosterExecution()
    {
        SendExecutedBoosterEvent();
        RequestUseBooster();
    }

    /// <summary>
    /// Reads the session from BoardManager.Instance, not from the boardManager passed to the other
    /// methods. While level editing is enabled, no use request reaches PlayerPersistenceManager.
    /// </summary>
    protected void RequestUseBooster()
    {
        if (!EvtaTix.Match.Core.BoardManager.Instance.CurrentSession.LevelEditingEnabled)
        {
            PlayerPersistenceManager.Instance.RequestUseBooster(Type);
        }
    }

    // called for right away booster execution
    protected void AddToBoardManagerCurrentMatches(EvtaTix.Match.Core.BoardManager boardManager, EvtaTix.Match.Core.BoardBaseObject boosterObj)
    {
        // current match info
        EvtaTix.Match.Core.MatchInfo matchInfo = new EvtaTix.Match.Core.MatchInfo(boosterObj, true);

        // The match collection is created only when none is pending, so the booster's match is
        // appended to any matches already queued instead of replacing them.
        if (boardManager.CurrentMatches == null)
        {
            boardManager.CurrentMatches = new EvtaTix.Match.Core.MatchesInfo();
        }

        boardManager.CurrentMatches.AddMatchInfo(matchInfo);
    }

    private void SendExecutedBoosterEvent()
    {
        BoosterEvent boosterEvent = new BoosterEvent();
        boosterEvent.Event = BoosterEvent.EventType.BOOSTER_EXECUTED;
        boosterEvent.BoosterType = _type;
        Events.Instance.Raise(boosterEvent);
    }

    /// <summary>
    /// This is the rule used by breakers that don't override it; SingleBreakerBooster falls back to
    /// it after its own checks. It rejects any target whose type is Booster and accepts every other
    /// type.
    /// </summary>
    protected virtual bool AffectedByBooster(EvtaTix.Match.Core.BoardBaseObject obj)
    {
        // by default, booster pieces affects each other
        if (obj.Info.Type == EvtaTix.Match.Core.BoardPieceType.Booster)
            return false;
        return true;
    }

    #region static methods

    /// <summary>
    /// For a type with no case, this logs an error and returns null, so callers must check the
    /// result before calling ExecuteBooster.
    /// </summary>
    public static Booster Create(EvtaTix.Match.Core.BoosterType type)
    {
        Booster result = null;
        switch (type)
        {
            case EvtaTix.Match.Core.BoosterType.SINGLE_BREAKER:
                result = new SingleBreakerBooster();
                break;
            case EvtaTix.Match.Core.BoosterType.ROW_BREAKER:
                result = new RowBreakerBooster();
                break;
            case EvtaTix.Match.Core.BoosterType.COLUMN_BREAKER:
                result = new ColumnBreakerBooster();
                break;
            case EvtaTix.Match.Core.BoosterType.X_BREAKER:
                result = new XBreakerBooster();
                break;
            case EvtaTix.Match.Core.BoosterType.COLOR_BREAKER:
                result = new ColorBreakerBooster();
                break;
            case EvtaTix.Match.Core.BoosterType.MATCH5_RANDOM_REPLACEMENT:
                result = new Match5ReplacementBooster();
                break;
            case EvtaTix.Match.Core.BoosterType.MATCHL_RANDOM_REPLACEMENT:
                result = new MatchLReplacementBooster();
                break;
            case EvtaTix.Match.Core.BoosterType.MATCH4_RANDOM_REPLACEMENT:
                result = new Match4ReplacementBooster();
                break;
            default:
                DebugLog.LogError("Unknown booster type: " + type.ToString());
                break;
        }
        return result;
    }

    #endregion
}
