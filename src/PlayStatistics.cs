using UnityEngine;
using System.Collections.Generic;
using EvtaTix.Match.Core;
using EvtaTix.LevelEditor;

/// <summary>
/// Class for storing and tracking generic statistics about each play session
/// </summary>
public class PlayStatistics
{
    public int TotalObjectivesCollected { get; private set; }
    public bool Won { get; private set; }    // Did they win or lose?
    public int NumBonusCreated { get; private set; }
    
    // Moves made before winning
    public int MovesMade { get; private set; }

    // Pieces destroyed
    public int PiecesBroken { get; private set; }

    /// <summary>
    /// How long the play session lasted
    /// </summary>
    public float TotalPlayTime
    {
        // Only meaningful after a Win or Lose has set the finish time; before that the finish time
        // is 0, so this returns minus the start time.
        get { return _playFinishTime - _playStartTime; }
    }
    private float _playStartTime;
    private float _playFinishTime;

    /// <summary>
    /// How many moves the player has remaining when they won (this will be invalid
    /// number of moves if they lost)
    /// </summary>
    public int RemainingMoves { get; private set; }

    /// <summary>
    /// The objectives remaining when they run out of moves.
    /// 
    /// This is a dictionary with the name of each object mapped to the
    /// remaining amount of that object that needs to be destroyed.
    /// i.e. red = 5, yellow = 7
    /// </summary>
    public Dictionary<string, int> RemainingObjectives { get; private set; }

    public PlayStatistics()
    {
        // Reset stamps the start with Time.time, so a new instance starts timing at construction
        // until a Start event overwrites it.
        Reset();
    }
    
    public void Reset()
    {
        // A fresh dictionary rather than Clear, so a Clone taken before Reset keeps its own copy
        // untouched.
        RemainingObjectives = new Dictionary<string, int>();
        RemainingMoves     = 0;
        PiecesBroken       = 0;
        MovesMade          = 0;
        TotalObjectivesCollected  = 0;
        _playStartTime     = Time.time;       // Keep track of global time
        _playFinishTime    = 0;
        NumBonusCreated    = 0;
        Won                = false;
    }

    /// <summary>
    /// Start listening for the events that feed the statistics
    /// </summary>
    public void StartTracking()
    {
        // Every StartTracking must be paired with StopTracking, or a discarded instance keeps
        // receiving events.
        Events.Instance.AddListener<MatchEvent>(OnMatchResultEvent, false);
        Events.Instance.AddListener<LevelStatEvent>(OnLevelStatEvent, false);
        Events.Instance.AddListener<CollectEvent>(OnCollect, false);
    }

    public void StopTracking()
    {
        Events.Instance.RemoveListener<MatchEvent>(OnMatchResultEvent);
        Events.Instance.RemoveListener<LevelStatEvent>(OnLevelStatEvent);
        Events.Instance.RemoveListener<CollectEvent>(OnCollect);
    }

    private void OnCollect(CollectEvent msg)
    {
        BoardSessionManager currentSession = BoardManager.Instance.CurrentSession;
        // Collected items count only when the current session has a positive target for that name;
        // other collects are ignored.
        if (!currentSession.TotalTargets.ContainsKey(msg.Name) || currentSession.TotalTargets[msg.Name] <= 0)
            return;
        
        TotalObjectivesCollected++;
    }

    /// <summary>
    /// Communicates updates to the stats
    /// </summary>
    /// <param name="ev"></param>
    private void OnMatchResultEvent(MatchEvent ev)
    {
        // Each match type adds its own piece count; Match5 and MatchL both add 5, and every match
        // of four or more also counts one bonus. Event types not listed leave the stats unchanged.
        switch (ev.EventType)
        {
            case MatchEvent.Type.Destroy:
            case MatchEvent.Type.LayerRemoval:
            case MatchEvent.Type.RegularBlocker:
                PiecesBroken++;
                break;

            case MatchEvent.Type.Match3:
                PiecesBroken += 3;
                break;

            case MatchEvent.Type.Match4:
                PiecesBroken += 4;
                NumBonusCreated++;
                break;

            case MatchEvent.Type.Match5:
            case MatchEvent.Type.MatchL:
                PiecesBroken += 5;
                NumBonusCreated++;
                break;

            case MatchEvent.Type.Match6:
                PiecesBroken += 6;
                NumBonusCreated++;
                break;
        }
    }

    /// <summary>
    /// Communicates updates to the stats
    /// </summary>
    /// <param name="ev"></param>
    private void OnLevelStatEvent(LevelStatEvent ev)
    {
        BoardSessionManager currentSession = BoardManager.Instance.CurrentSession;
        switch (ev.Type)
        {
            case LevelStatEvent.EventType.Start:
                _playStartTime = Time.time;
                break;

            // Win and Lose share the capture so the snapshot is taken the same way whatever the
            // outcome.
            case LevelStatEvent.EventType.Win:
            case LevelStatEvent.EventType.Lose:
                _playFinishTime = Time.time;
                // On a loss this holds whatever moves the session reports, which is not a count
                // left after winning.
                RemainingMoves = currentSession.Moves;
                MovesMade = currentSession.MovesMade;
                Won = (ev.Type == LevelStatEvent.EventType.Win);
                // Taken as a copy at finish time so later changes to the session targets do not
                // alter the recorded result.
                RemainingObjectives = GetObjectivesRemaining();
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Create a dictionary of all the remaining objectives
    /// </summary>
    /// <returns></returns>
    private static Dictionary<string, int> GetObjectivesRemaining()
    {
        var remaining = new Dictionary<string, int>();
        
        BoardSessionManager currentSession = BoardManager.Instance.CurrentSession;
        foreach (var kvp in currentSession.TotalTargets)
        {
            // Copies every target, including ones already at zero.
            remaining[kvp.Key] = kvp.Value;
        }

        return remaining;
    }

    /// <summary>
    /// Copies the remaining objectives into a new dictionary, so a Reset on the source after
    /// cloning leaves the clone unchanged.
    /// </summary>
    public PlayStatistics Clone()
    {
        var clone = new PlayStatistics();
        clone._playStartTime = _playStartTime;
        clone._playFinishTime = _playFinishTime;
        clone.TotalObjectivesCollected = TotalObjectivesCollected;
        clone.Won = Won;
        clone.NumBonusCreated = NumBonusCreated;
        clone.MovesMade = MovesMade;
        clone.PiecesBroken = PiecesBroken;
        clone.RemainingMoves = RemainingMoves;
        clone.RemainingObjectives = new Dictionary<string, int>();
        foreach (KeyValuePair<string, int> kvp in RemainingObjectives)
        {
            clone.RemainingObjectives[kvp.Key] = kvp.Value;
        }

        return clone;
    }
}
