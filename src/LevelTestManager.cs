using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvtaTix.Match.Core;

/// <summary>
/// Manager for running AI to test some levels
/// </summary>
public class LevelTestManager : SingletonGameObject<LevelTestManager>
{    
    #region Properties

    /// <summary>
    /// Whether or not to actually use the AI
    /// </summary>
    public bool ShouldUseAI { get; set; }

    /// <summary>
    /// How many times should the AI test the level
    /// </summary>
    public int TotalRuns { get; set; }

    /// <summary>
    /// Reference to the AI instance we're using
    /// </summary>
    public AIPlayer AIPlayer { get; private set; }

    /// <summary>
    /// Whether or not to display stats on screen when we're done playing AI
    /// </summary>
    public bool ShowStats { get; set; }

    /// <summary>
    /// How many times the player has succesfully "beat" this board
    /// </summary>
    private int _numWins;

    /// <summary>
    /// Tracks the staticsitics for the most recently played game
    /// </summary>
    private PlayStatistics _currentPlayStats;

    /// <summary>
    /// Tracks the statistics for the last game of the previously played game
    /// </summary>
    private PlayStatistics _lastPlayStats;

    /// <summary>
    /// Used for printing the statistics.
    /// </summary>
    private GUIStyle _debugTextStyle;

    // Tracking overall play statistics
    private int _numPlayed;                                         // How many times we've tried
    /// <summary>
    /// Each running average below is weighted by its own entry count: plays, wins or losses.
    /// </summary>
    private float _avgPlaytime;                                     // Average playtime before winning or losing
    private float _avgBonusCreated;                                 // Num bonus created
    private Dictionary< string, float > _averageObjectivesRemaining; // Running average of each objective remaining when the player lost
    private float _avgAvgObjectivePerTurn;                          // Number of objectives collected per turn
    private float _avgAvgBrokenPerTurn;                             // Objectives broken per turn
    private float _avgMovesRemainingAfterWin;                       // Number of moves left after successfully


    #endregion
    
    /// <summary>
    /// Set up the debug text style and start tracking play statistics
    /// </summary>
    private void Start()
    {
        // The style is built once here and reused by every label drawn in OnGUI.
        _debugTextStyle = new GUIStyle();
        _debugTextStyle.normal.textColor = Color.green;
        _debugTextStyle.fontSize         = 18;
        _debugTextStyle.fontStyle        = FontStyle.Bold;
        // A 1x1 texture stretched behind each label gives it a translucent black background.
        _debugTextStyle.normal.background = MakeTex(1, 1, new Color(0f, 0f, 0f, 0.8f));
        
        // Reset runs before the stats object exists, so its null check skips the stats reset on
        // this first call.
        Reset();
        _currentPlayStats = new PlayStatistics();
        _currentPlayStats.StartTracking();
        // This listener is added after the stats object starts tracking; if events are delivered
        // in order of adding, the stats capture their finish values before ProcessPlayStats reads
        // them.
        Events.Instance.AddListener<LevelStatEvent>(OnLevelStatEvent, false);
    }

    /// <summary>
    /// http://forum.unity3d.com/threads/background-color-for-gui-textarea-and-gui-textfield.66433/
    /// </summary>
    private Texture2D MakeTex(int width, int height, Color col)
    {
        Color[] pix = new Color[width * height];
        for (int i = 0; i < pix.Length; i++)
        {
            pix[i] = col;
        }
        Texture2D result = new Texture2D(width, height);
        result.SetPixels(pix);
        result.Apply();
        return result;
    }

    /// <summary>
    /// Reset the manager
    /// </summary>
    public void Reset()
    {
        _averageObjectivesRemaining = new Dictionary< string, float >();
        _numPlayed                  = 0;
        _numWins                    = 0;
        _avgPlaytime                = 0;
        _avgBonusCreated            = 0;
        _avgAvgObjectivePerTurn     = 0;
        _avgAvgBrokenPerTurn        = 0;
        _avgMovesRemainingAfterWin  = 0;

        if (_currentPlayStats != null)
        {
            _currentPlayStats.Reset();
        }

        _lastPlayStats = null;
        // Dropping the AI reference means CreateAIPlayer must be called again before the next test
        // batch.
        AIPlayer = null;
        ShowStats = false;
    }
    
    /// <summary>
    /// Create the AI player attached to this board
    /// </summary>
    public void CreateAIPlayer()
    {
        AIPlayer = global::AIPlayer.Create(BoardManager.Instance.CurrentSession);
    }

    /// <summary>
    /// Clean up
    /// </summary>
    public override void OnDestroy()
    {
        Events.Instance.RemoveListener<LevelStatEvent>(OnLevelStatEvent);
        if (_currentPlayStats != null)
        {
            _currentPlayStats.StopTracking();
        }

        base.OnDestroy();
    }

    /// <summary>
    /// Callback for when we lose or win a game
    /// </summary>
    private void OnLevelStatEvent(LevelStatEvent ev)
    {
        switch (ev.Type)
        {
            case LevelStatEvent.EventType.Win:
            case LevelStatEvent.EventType.Lose:
                // Process first, then clone for display, then reset, so the next run starts from
                // zero counters while OnGUI still shows the finished game.
                ProcessPlayStats(_currentPlayStats);
                _lastPlayStats = _currentPlayStats.Clone();
                _currentPlayStats.Reset();
                
                // Try again
                if (ShouldUseAI && EvtaTix.LevelEditor.LevelEditorManager.IsEditMode)
                {
                    // Restarts through a named method after 1.5 seconds; renaming RestartBoard
                    // breaks this call without any compile error.
                    Invoke("RestartBoard", 1.5f);
                }
                break;
        }
    }

    /// <summary>
    /// Process the statisitcs to keep a running average
    /// </summary>
    private void ProcessPlayStats(PlayStatistics stats)
    {
        // Incremented first, so the later averages pass _numPlayed - 1 as the count of earlier
        // entries.
        _numPlayed++;

        if (stats.Won)
        {
            // Wins are counted after the average update, so _numWins here is the number of earlier
            // wins. Example: average 4 over 2 wins, next value 7 gives (4*2+7)/3 = 5.
            _avgMovesRemainingAfterWin = UpdateAverage(_avgMovesRemainingAfterWin, stats.RemainingMoves, _numWins);
            _numWins++;
        }
        else
        {
            // First lost is entry 0
            int numLost = _numPlayed - _numWins;
            foreach (var kvp in stats.RemainingObjectives)
            {
                // Hashtable defaults to 0, that should be what us
                // default to as well
                float currentAvg = 0;
                // A key seen for the first time starts from an average of 0.
                _averageObjectivesRemaining.TryGetValue(kvp.Key, out currentAvg);

                // numLost already includes this loss, so numLost - 1 is the count of earlier
                // losses. A key missing from earlier losses is averaged as if it had started at 0
                // with that many entries.
                var newAvg = UpdateAverage(currentAvg, kvp.Value, numLost - 1);
                _averageObjectivesRemaining[kvp.Key] = newAvg;
            }
        }

        // Track number of pieces broken
        var broken     = _currentPlayStats.PiecesBroken / (float)_currentPlayStats.MovesMade;
        _avgAvgBrokenPerTurn = UpdateAverage(_avgAvgBrokenPerTurn, broken,  _numPlayed - 1);

        var avgObjectivePerTurn =  _currentPlayStats.TotalObjectivesCollected / (float)_currentPlayStats.MovesMade;
        _avgAvgObjectivePerTurn = UpdateAverage(_avgAvgObjectivePerTurn, avgObjectivePerTurn, _numPlayed - 1);

        // Track playtime
        _avgPlaytime     = UpdateAverage(_avgPlaytime,     stats.TotalPlayTime, _numPlayed - 1);
        _avgBonusCreated = UpdateAverage(_avgBonusCreated, stats.NumBonusCreated, _numPlayed - 1);

        // Once the requested number of runs is reached, the AI stops and the summary appears. With
        // TotalRuns at 0 or below, this happens after the first game.
        if (_numPlayed >= TotalRuns)
        {
            ShouldUseAI = false;
            AIPlayer    = null;
            ShowStats   = true;
        }
    }

    /// <summary>
    /// Update the running average
    /// </summary>
    private float UpdateAverage(float currentAvg, float nextValue, int numEntries)
    {
        // Undoes the mean back to a total, then adds the new value. Example: avg 2 over 3 entries,
        // next 6 gives (6+6)/4 = 3.
        float numItems = numEntries;
        float prev = currentAvg * numItems;
        prev += nextValue;

        return prev / (numItems + 1);
    }

    /// <summary>
    /// Print a debug string on screen
    /// </summary>
    private void CreateGUILabel(int x, int y, string str)
    {
        GUI.Label(new Rect(x, y, 600, 20), str, _debugTextStyle);
    }

    /// <summary>
    /// Print the staistics on the screen
    /// </summary>
    private void OnGUI() 
    {
        // Nothing is drawn until the run set finishes and at least one game has been recorded.
        if (!ShowStats || _numPlayed == 0 || _lastPlayStats == null)
            return;

        int y        = 20;
        int startX   = 0;
        int startY   = 0;
        
        CreateGUILabel(startX, startY, "CURRENT STATS (" + _numPlayed + " tries)");
        startY += y;
        CreateGUILabel(startX, startY, "Remaining Objectives:");
        startY += y;
        // Rows are listed from the last game's objectives; a key never seen in a loss shows N/A.
        foreach (KeyValuePair<string, int> kvp in _lastPlayStats.RemainingObjectives)
        {
            string avgRemaining = "N/A";
            if (_averageObjectivesRemaining.ContainsKey(kvp.Key))
            {
                avgRemaining = _averageObjectivesRemaining[kvp.Key].ToString();
            }

            string line = " - " + kvp.Key + " = " + kvp.Value + "  (avg " + avgRemaining + " after loss)";
            CreateGUILabel(startX, startY, line);
            startY += y;
        }

        float winRate = (_numWins / (float)_numPlayed) * 100;
        CreateGUILabel(startX, startY, "Won? " + _lastPlayStats.Won.ToString() + "  (win rate " + winRate + "%)");
        startY += y;
        CreateGUILabel(startX, startY, "Moves Remaining = " + _lastPlayStats.RemainingMoves + " (avg after win " + _avgMovesRemainingAfterWin + ")");
        startY += y;

        // Values are for the last game only; a game with zero moves shows infinity or NaN here.
        float brokenPerTurn = _lastPlayStats.PiecesBroken / (float)_lastPlayStats.MovesMade;
        CreateGUILabel(startX, startY, "Avg Broken Per Turn = " + brokenPerTurn + " (avg " + _avgAvgBrokenPerTurn + ")");
        startY += y;
        
        float objPerTurn = _lastPlayStats.TotalObjectivesCollected / (float)_lastPlayStats.MovesMade;
        CreateGUILabel(startX, startY, "Avg Objectives Per Turn = " + objPerTurn + " (avg " + _avgAvgObjectivePerTurn + ")");
        startY += y;

        CreateGUILabel(startX, startY, "Play time = " + _lastPlayStats.TotalPlayTime + " (avg " + _avgPlaytime + " sec)");
        startY += y;
        CreateGUILabel(startX, startY, "Num Bonus Created = " + _lastPlayStats.NumBonusCreated + " (avg " + _avgBonusCreated + ")");
        startY += y;
    }

    /// <summary>
    /// Callback to implement the delayed reset
    /// </summary>
    private void RestartBoard()
    {
        BoardManager.Instance.RestartBoard();
    }
}
