/*
 * The recorder builds a compact text log of one level session for later replay. StartRecording
 * writes a pipe-separated header and subscribes to LevelEvent. While recording, RecordSwap and
 * RecordBooster append fixed-width codes, and each purchased move appends a continue code.
 * StopRecording appends the win flag and end time and unsubscribes. Init sets the stopped state,
 * because the RecordingState default is RECORDING_IN_PROGRESS and IsRecording would otherwise
 * report true before StartRecording.
 */
using System;
using System.Collections.Generic;
using EvtaTix.Match.Core;
using EvtaTix.Utilities;

/// <summary>
/// GameplayRecorder
/// 
/// Data and simulated events written to object owned by GameManager.Instance.GameSession
/// 
/// GameplayRecorderVersion|Time|gameVersion|levelId|levelDifficulty|levelVersion|randomSeed|...|win|Time
/// 
/// GameplayRecorderVersion: for keeping track of the gameplayRecorder file format in case of future changes
/// gameVersion: for keeping track of game changes which might affect the logic and results of playing levels due to bug fixes or enhancements
/// levelId: human readable name of the daily challenge or map level number
/// levelDifficulty: ingame difficulty setting
/// levelVersion: for keeping track of changes to level definition
/// randomSeed: for randomness simulation after actual playing session
/// </summary>
public class GameplayRecorder
{
    /// <summary>
    /// This value is written as the first header field of every recording.
    /// </summary>
    private static readonly int _gameplayRecorderVersion = 2; // this must be changed everytime the recording pattern is modified to adapt for future code changes

    /// <summary>
    /// INVALID_RECORD_TYPE has value 0 and has no code in the dictionary. RecordSwap uses it to
    /// mean no direction was found.
    /// </summary>
    private enum GameplayRecordType
    {
        INVALID_RECORD_TYPE = 0,
        MOVE_UP,
        MOVE_DOWN,
        MOVE_LEFT,
        MOVE_RIGHT,
        CONTINUE_PLAYING,
        PRELEVEL_BOOSTER,
        NEW_BOARD_INDEX,
        USE_BOOSTER,
    }

    /// <summary>
    /// RECORDING_IN_PROGRESS is the first member, so it is the enum's default value until Init or
    /// StopRecording changes the state.
    /// </summary>
    private enum RecordingState
    {
        RECORDING_IN_PROGRESS,
        RECORDING_STOPPED,
    }

    private Dictionary<GameplayRecordType, string> _gameplayRecordDictionary;
    private string _currentRecordingString;
    private RecordingState _recordingState;
    private bool _verboseConsoleOutput;

    public string CurrentRecordingString
    {
        get { return _currentRecordingString; }
        // Every assignment, including each += below, passes through this setter, so verbose mode
        // calls the console output after every appended code.
        private set
        {
            _currentRecordingString = value;

            if (_verboseConsoleOutput)
            {
                OutputCurrentRecordingToConsole();
            }
        }
    }

    public GameplayRecorder()
    {
        // Each record type maps to one letter, and these letters are the markers in the move
        // section of the recording.
        Dictionary<GameplayRecordType, string> tempDict = new Dictionary<GameplayRecordType, string>();
        tempDict.Add(GameplayRecordType.USE_BOOSTER, "B");
        tempDict.Add(GameplayRecordType.MOVE_DOWN, "D");
        tempDict.Add(GameplayRecordType.NEW_BOARD_INDEX, "I");
        tempDict.Add(GameplayRecordType.CONTINUE_PLAYING, "K");
        tempDict.Add(GameplayRecordType.MOVE_LEFT, "L");
        tempDict.Add(GameplayRecordType.PRELEVEL_BOOSTER, "P");
        tempDict.Add(GameplayRecordType.MOVE_RIGHT, "R");
        tempDict.Add(GameplayRecordType.MOVE_UP, "U");
        _gameplayRecordDictionary = tempDict;
    }

    public void Init()
    {
        _recordingState = RecordingState.RECORDING_STOPPED;
        _verboseConsoleOutput = false;
    }

    public void OnDestory()
    {
        StopEventListeners();
    }

    private void StartEventListeners()
    {
        Events.Instance.AddListener<LevelEvent>(HandleLevelEvents);
    }

    private void StopEventListeners()
    {
        Events.Instance.RemoveListener<LevelEvent>(HandleLevelEvents);
    }

    /// <summary>
    /// Only MovePurchased appends anything, one "K" per event, and nothing is appended once
    /// recording has stopped.
    /// </summary>
    private void HandleLevelEvents(LevelEvent msg)
    {
        if (!IsRecording()) { return; }
        
        if (msg.Type == LevelEvent.EventType.MovePurchased)
        {
            CurrentRecordingString += String.Format("{0}", _gameplayRecordDictionary[GameplayRecordType.CONTINUE_PLAYING]);
        }
    }

    /// <summary>
    /// For example, version "1.0", level "L12", difficulty "hard", level version "3" and seed "42"
    /// give "2|&lt;seconds&gt;|1.0|L12|hard|3|42|". The trailing pipe separates the header from the
    /// move codes.
    /// </summary>
    public void StartRecording(string version, string levelId, string levelDifficulty, string levelVersion, string randomSeed, bool verboseOutput = false)
    {
        _recordingState = RecordingState.RECORDING_IN_PROGRESS;
        _verboseConsoleOutput = verboseOutput;
        CurrentRecordingString = String.Format("{0}|{1}|{2}|{3}|{4}|{5}|{6}|",
            _gameplayRecorderVersion, GetTimeString(), version, levelId, levelDifficulty, levelVersion, randomSeed);
        StartEventListeners();
    }

    /// <summary>
    /// The state check means a second stop appends nothing. A win appends "|1|&lt;seconds&gt;" and
    /// a loss appends "|0|&lt;seconds&gt;".
    /// </summary>
    public void StopRecording(bool isWinCondition)
    {
        if (_recordingState != RecordingState.RECORDING_STOPPED)
        {
            string winString = isWinCondition ? "1" : "0";
            CurrentRecordingString += String.Format("|{0}|{1}", winString, GetTimeString());
            _recordingState = RecordingState.RECORDING_STOPPED;
            StopEventListeners();
        }
    }

    /// <summary>
    /// The direction comes from obj1 relative to obj2, with rows checked before columns, so a
    /// diagonal pair records only the row change. For example, obj1 at (4,5) and obj2 at (3,5)
    /// gives "U0305": the code, then obj2's row and column.
    /// </summary>
    public void RecordSwap(int obj1Row, int obj1Column, int obj2Row, int obj2Column)
    {
        if (!IsRecording()) { return; }

        GameplayRecordType recordType = GameplayRecordType.INVALID_RECORD_TYPE;
        if (obj1Row > obj2Row)
        {
            recordType = GameplayRecordType.MOVE_UP;
        }
        else if (obj1Row < obj2Row)
        {
            recordType = GameplayRecordType.MOVE_DOWN;
        }
        else if (obj1Column > obj2Column)
        {
            recordType = GameplayRecordType.MOVE_RIGHT;
        }
        else if (obj1Column < obj2Column)
        {
            recordType = GameplayRecordType.MOVE_LEFT;
        }

        // Compares against the enum's zero value, INVALID_RECORD_TYPE, which remains only when
        // both cells are identical.
        if (recordType == 0)
        {
            DebugLog.LogError("Cannot determine the swap direction to record the move.");
            return;
        }

        // "D2" pads to at least two digits, so a row or column of 100 or more writes three digits.
        CurrentRecordingString += String.Format("{0}{1}{2}",
            _gameplayRecordDictionary[recordType], obj2Row.ToString("D2"), obj2Column.ToString("D2"));
    }

    public void RecordBooster(BoosterType type, int obj1Row = 0, int obj1Column = 0, int obj2Row = 0, int obj2Column = 0, bool isPrelevelBooster = false)
    {
        if (!IsRecording()) { return; }

        String swapLocation = String.Empty;

        // A booster of enum value 3 used at row 2, column 7 appends "B00030207". As a pre-level
        // booster it appends "PB0003" with no location.
        if (!isPrelevelBooster)
        {
            swapLocation += String.Format("{0}{1}", 
                obj1Row.ToString("D2"), obj1Column.ToString("D2"));
        }

        String preLevelBoosterIndicator = string.Empty;
        if (isPrelevelBooster){
            preLevelBoosterIndicator += _gameplayRecordDictionary[GameplayRecordType.PRELEVEL_BOOSTER];
        }

        CurrentRecordingString += String.Format("{0}{1}{2}{3}",
            preLevelBoosterIndicator, _gameplayRecordDictionary[GameplayRecordType.USE_BOOSTER], ((int)type).ToString("D4"), swapLocation);
    }

    public void OutputCurrentRecordingToConsole()
    {
    }

    public bool IsRecording()
    {
        return _recordingState == RecordingState.RECORDING_IN_PROGRESS;
    }

    private string GetTimeString()
    {
        // Gives whole seconds since Constants.Epoch; the fraction is dropped by the int cast
        // before the value is widened to long.
        long timeStamp = (int)(DateTime.UtcNow - EvtaTix.Constants.Constants.Epoch).TotalSeconds;
        return timeStamp.ToString();
    }

}
