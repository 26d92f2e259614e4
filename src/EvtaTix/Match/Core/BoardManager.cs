/*
 * Builds, runs and tears down one match-board session. It chooses a level profile, fills a Board
 * with pooled slots, pieces, portals, spawners and collectors, lays them out around a fixed
 * center, and then advances play by ticking a state machine every frame. Setup runs OnEnable →
 * SetupBoardScene → FinishSetupBoardScene → InitCurrentBoard. Teardown goes through
 * CleanUpBoardScene, which RestartBoard, QuitBoard and the application-restart event all share.
 * States and other systems call its public helpers to create, replace and spawn pieces, build
 * bonuses and combos, run post-turn spreading, show hints and play post-win effects; event
 * listeners added in FinishSetupBoardScene are removed in CleanUpBoardScene, so the two must stay
 * paired.
 */
using EvtaTix.Constants;
using EvtaTix.Core;
using EvtaTix.Enumerations;
using EvtaTix.LevelEditor;
using EvtaTix.Match.UI;
using EvtaTix.Utilities;
using System.Collections;
using System.Collections.Generic;
using EvtaTix.Match;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Reached through SingletonGameObject&lt;BoardManager&gt;.Instance, which is how
    /// OnBoardStateEvent reaches its own recorder.
    /// </summary>
    public class BoardManager : SingletonGameObject<BoardManager>
    {        
        public MatchesInfo CurrentMatches { get; set; }
        /// <summary>
        /// Recreated empty at every setup. PostWinTransformation appends one match per new bonus,
        /// and CreatePendingPieces reads it so gems already in a pending match are not replaced.
        /// </summary>
        public List<MatchInfo> PendingMatches { get; set; }
        public List<BoardBaseObject> CollectedPieces { get; set; }
        /// <summary>
        /// Work list of replacements that CreatePendingPieces consumes and then clears; recreated
        /// empty at every setup.
        /// </summary>
        public List<CreatedObjectInfo> CreatedPieces { get; set; }
        /// <summary>
        /// Copied at setup from the last played level or from the editor's choice.
        /// ExecutePrelevelBoosters runs each entry once, and OnBoardStateEvent records them when
        /// recording starts.
        /// </summary>
        public List<BoosterType> PrelevelBoosters { get; set; }
        public Booster CurrentBooster { get; set; }
        /// <summary>
        /// Set to true by ShuffleBoard when it reaches its retry limit, and set back to false at
        /// every setup.
        /// </summary>
        public bool InSolvable { get; set; }
        /// <summary>
        /// Captured in Awake before anything moves the board. Layout offsets every cell from it,
        /// and cleanup moves _boardObject back to it.
        /// </summary>
        public Vector3 BoardCenterPosition { get; private set; }
        /// <summary>
        /// Resolved through UIManager on every read rather than cached, so it follows whatever HUD
        /// the UI manager currently holds.
        /// </summary>
        public BoardHUD BoardHUD { get { return SingletonGameObject<UIManager>.Instance.BoardHUD; } }

        public Board CurrentBoard { get; private set; }
        public BoardSessionManager CurrentSession { get; private set; }
        public GameplayRecorder GameRecorder { get; private set; }
       
        /// <summary>
        /// When true, CheckMoves ends at once and no hint is shown. Set from BoardHintDisableEvent
        /// and cleared at each setup.
        /// </summary>
        private bool _hintDisabled = false;

        private SingleLevelProfile _level;
        /// <summary>
        /// Null before the first setup and again after cleanup; Update and IsBoardInState treat
        /// null as "no board running".
        /// </summary>
        private RGStateMachine<BoardManager> _stateMachine;
        /// <summary>
        /// Holds the running hint coroutine so that StopCheckingForMoves can stop that exact
        /// instance.
        /// </summary>
        private IEnumerator _moveCheckingRoutine;
        /// <summary>
        /// Raised by OnBoardSessionFailed and consumed by the next Update, which shows the error
        /// popup at the start of a frame.
        /// </summary>
        private bool _showErrorPopup;
        [SerializeField] private Transform _boardObject;
        [SerializeField] private BoardFrameController _BoardFrameController;
        /// <summary>
        /// Guards ExecutePrelevelBoosters so its boosters run at most once per session; reset in
        /// FinishSetupBoardScene.
        /// </summary>
        private bool _prelevelBoostersExecuted;
        /// <summary>
        /// When true, Update skips the state-machine tick; driven by BoardStatePauseEvent and reset
        /// at setup.
        /// </summary>
        private bool _pauseBoard;

        private void Awake()
        {
            // Cached once, so every later layout and the cleanup reset use this starting position
            // even if the board object moves during play.
            BoardCenterPosition = _boardObject.transform.position;
        }

        private void OnEnable()
        {
            // Locks screen rotation for the board; QuitBoard re-enables it.
            SingletonGameObject<UIManager>.Instance.DisableAllOrientation(UIManager.BlockRotationType.Default);

            // Controls and pooling are initialized before SetupBoardScene, because building the
            // board takes every slot and piece from the pool.
            SingletonGameObject<ControlManager>.Instance.Init();

            if (SingletonGameObject<PoolingManager>.Exists)
            {
                SingletonGameObject<PoolingManager>.Instance.Init();
            }

            SetupBoardScene();

            if (LevelEditorManager.IsEditMode)
            {
                // Only in the level editor; a normal play session never creates the test AI.
                StartAILevelTestManager();
            }
        }

        private void StartAILevelTestManager()
        {
            // The AI player is used only when a LevelTestManager exists and asks for AI.
            bool useAI = SingletonGameObject<LevelTestManager>.Exists && SingletonGameObject<LevelTestManager>.Instance.ShouldUseAI;
            
            // The start stat event is raised in edit mode whether or not the AI is used.
            Events.Instance.Raise(new LevelStatEvent() { Type = LevelStatEvent.EventType.Start });
            
            if (useAI)
            {
                SingletonGameObject<LevelTestManager>.Instance.CreateAIPlayer();
            }
        }

        public void InitGameModeBannner()
        {
            // Fills the banner with game-mode info before opening it; nothing in this class calls
            // this.
            BoardHUD.GameModeBanner.PopulateGameModeInfo();
            BoardHUD.GameModeBanner.Open();
        }

        public void HandleLevelLoss()
        {
            // Normal play opens the lose popup with the level and league flag. The editor instead
            // opens its end popup, whose action is RestartBoard.
            if (!CurrentSession.LevelEditingEnabled)
            {
                SingletonGameObject<UIManager>.Instance.OpenPopup<PostLevelLosePopupController>().Init(_level, CurrentSession.IsLeagueLevel);
            }
            else
            {
                SingletonGameObject<UIManager>.Instance.OpenPopup<LevelEditorEndPopup>().Init("You lost!", RestartBoard);
            }
        }

        private void SetupBoardScene()
        {
            // The seed is regenerated first, so every random draw of this session (piece colors,
            // collectible swaps, shuffles, post-win picks) follows the new seed. OnBoardStateEvent
            // writes that seed into the recording.
            SingletonObject<RandomNumberManager>.Instance.RegenerateBoardSessionSeed();

            // Read once, so the callback below and both branches see the same value.
            bool isEditMode = LevelEditorManager.IsEditMode;

            // reset match solver if needed
            InSolvable = false;

            // flag for showing error at start of update
            _showErrorPopup = false;

            // reset pause state
            _pauseBoard = false;

            // reset hint state
            _hintDisabled = false;

            if (!isEditMode)
            {
                // get the right level to load
                LevelInfo playerCurrentLevel = SingletonGameObject<PlayerPersistenceManager>.Instance.LastPlayedLevel;
                // FinishSetupBoardScene runs inside this callback, so the rest of setup happens
                // whenever GenerateLevelProfile invokes it. The fade check at the end of this
                // method runs right after the request is made.
                SingletonObject<LevelManager>.Instance.GenerateLevelProfile(playerCurrentLevel.LevelId, (levelProfile) =>
                {
                    _level = levelProfile;

                    //store prelevel boosters (after loading the settings object to not lose values between start/restart)
                    PrelevelBoosters = new List<BoosterType>(playerCurrentLevel.PrelevelBoosters);
                    // The copy on the line above keeps this session's boosters. Emptying the
                    // source list afterward means a later load of the same level starts without
                    // them.
                    playerCurrentLevel.PrelevelBoosters.Clear();

                    //prelevel boosters are now executed after initializing the HUD
                    FinishSetupBoardScene(isEditMode);
                });
            }
            else
            {
                // The editor supplies its own booster list, and any loss-prevention data left from
                // a previous test is cleared before a tier is chosen.
                PrelevelBoosters = new List<BoosterType>(SingletonGameObject<LevelEditorManager>.Instance.AppliedPreLevelBooster);
                SingletonObject<LevelManager>.Instance.AllLevelInfos.ClearLossPreventionData();

                // LossPrevention2 takes priority over LossPrevention1 when both are set. The
                // chosen tier's profile is built and then read back from AllLevelInfos by tier;
                // with neither flag set, the plain current level is used.
                if (SingletonGameObject<LevelEditorManager>.Instance.LossPrevention2)
                {
                    SingletonObject<LevelManager>.Instance.AllLevelInfos.CreateLossPreventionData(LossPreventionTier.OBJECTIVES);
                    _level = SingletonObject<LevelManager>.Instance.AllLevelInfos[LossPreventionTier.OBJECTIVES];
                }
                else if (SingletonGameObject<LevelEditorManager>.Instance.LossPrevention1)
                {
                    SingletonObject<LevelManager>.Instance.AllLevelInfos.CreateLossPreventionData(LossPreventionTier.COLOR_WEIGHTS);
                    _level = SingletonObject<LevelManager>.Instance.AllLevelInfos[LossPreventionTier.COLOR_WEIGHTS];
                }
                else
                {
                    _level = SingletonObject<LevelManager>.Instance.CurrentLevelInfo;
                }

                //prelevel boosters are now executed after initializing the HUD
                FinishSetupBoardScene(isEditMode);
            }

            // Fades back in only if the screen is currently fully covered.
            if (SingletonGameObject<ScreenFader>.Instance.IsOpaque)
            {
                SingletonGameObject<ScreenFader>.Instance.FadeInToTransparent();
            }
        }

        private void FinishSetupBoardScene(bool isEditMode)
        {
            // reset prelevel booster state
            _prelevelBoostersExecuted = false;

            // With no level, an error popup is flagged and setup stops before any session, board,
            // state machine or listener exists.
            if (_level == null)
            {
                DebugLog.LogError("Level not found");
                OnBoardSessionFailed();

                return;
            }

            // initialize a new session
            CurrentSession = new BoardSessionManager();
            // The session is initialized from the level before the edit-mode and league flags are
            // set on it.
            CurrentSession.Init(_level);
            CurrentSession.LevelEditingEnabled = isEditMode;

            if (!isEditMode)
            {
                // The league flag comes from the persisted last-played level and is set only
                // outside the editor.
                CurrentSession.IsLeagueLevel = SingletonGameObject<PlayerPersistenceManager>.Instance.LastPlayedLevel.IsLeagueLevel;
            }

            // Create new recording
            GameRecorder = new GameplayRecorder();
            GameRecorder.Init();

            //Reset State Machine Previous Match List
            PendingMatches = new List<MatchInfo>();
            // Both work lists start empty, so effects queued by an earlier session cannot leak
            // into this one.
            CreatedPieces = new List<CreatedObjectInfo>();

            // init board object
            BoardProfile boardProfile = _level.LevelBoards[0];
            // Only the first board profile of the level is used, and the board is built at its row
            // and column counts.
            CurrentBoard = new Board(boardProfile.RowCount, boardProfile.ColumnCount, GameBoardType.SingleBoard, 0, 0);

            // On failure, setup stops with no state machine and no listeners, so Update only shows
            // the error popup. The move-check failure inside InitCurrentBoard has already flagged
            // that popup.
            if (!InitCurrentBoard(boardProfile))
            {
                DebugLog.LogError("Failed to init single board");
                return;
            }

            // The state machine is created only after CurrentBoard is fully built and laid out.
            SetupStateMachine();

            // listen session events
            Events.Instance.AddListener<SessionEvent>(OnChangeSession);
            // Every listener added here is removed in CleanUpBoardScene. That pairing keeps
            // RestartBoard from subscribing twice.
            Events.Instance.AddListener<BoardStateEvent>(OnBoardStateEvent);
            Events.Instance.AddListener<ApplicationRestartEvent>(HandleApplicationRestart);
            Events.Instance.AddListener<BoardStatePauseEvent>(OnBoardStatePaused);
            Events.Instance.AddListener<BoardHintDisableEvent>(OnBoardHintDisabled);

            if (!isEditMode)
            {
                // The league config is used only to fill LeagueId, and only for league levels;
                // otherwise LeagueId is an empty string.
                LeagueConfig leagueConfig = SingletonGameObject<PlayerEventManager>.Instance.CurrentLeague;

                Events.Instance.Raise(new LevelEvent
                {
                    LevelID = _level.LevelID,
                    Type = LevelEvent.EventType.Start,
                    MovesRemaining = _level.Moves,
                    IsLeagueLevel = CurrentSession.IsLeagueLevel,
                    LeagueId = CurrentSession.IsLeagueLevel && leagueConfig != null ? leagueConfig.Id : string.Empty,
                    LeagueLevelDisplayId = SingletonGameObject<PlayerPersistenceManager>.Instance.NextLeagueLevelDisplayId
                });

                // Play mode specific music - as opposed to mode specific sound effects
                SingletonGameObject<AudioManager>.Instance.GlobalMusicPlayer.PlayModeSpecificMusic();
            }

            // Init board hud
            BoardHUD.gameObject.SetActive(true);
            // The HUD is activated and initialized after the board exists, and the board frames
            // are set up after that.
            BoardHUD.InitUI();
            
            _BoardFrameController.SetupBoardFrames();

            // The board-load tutorial trigger is skipped for league levels.
            if (!CurrentSession.IsLeagueLevel)
            {
                Events.Instance.Raise(new FTUETriggerEvent(FTUETrigger.Board_Load, _level.LevelID));
            }
        }

        private void SetupStateMachine()
        {
            // The first call builds the machine from these ten state instances and hooks
            // OnStateChanged. CleanUpBoardScene nulls the field, so a restart builds a fresh
            // machine. The else branch runs only when setup repeats while a machine still exists,
            // sending it back to Init.
            if (_stateMachine == null)
            {
                var states = new List<RGState<BoardManager>>()
                {
                    new Init(),
                    new Unstable(),
                    new Stable(),
                    new Matchable(),
                    new Boosting(),
                    new Preparation(),
                    new Matching(),
                    new Success(),
                    new Fail(),
                    new End(),
                };
                _stateMachine = new RGStateMachine<BoardManager>(this, states);

                //setup state machine callback for fx listeners
                _stateMachine.OnStateChanged += () =>
                {
                    // Every state change is broadcast with the previous and current state types;
                    // OnBoardStateEvent uses the first change out of Init to begin recording.
                    Events.Instance.Raise(new BoardStateEvent
                    {
                        PreviousStateType = _stateMachine.PreviousState.GetType(),
                        CurrentStateType = _stateMachine.CurrentState.GetType(),
                        Event = BoardStateEvent.StateEvent.STATE_CHANGED
                    });
                };
            }
            else
            {
                _stateMachine.ChangeState<Init>();
            }
        }

        public bool IsBoardInState<T>() where T : RGState<BoardManager>
        {
            // With no state machine (before setup or after cleanup), the board counts as being in
            // no state.
            if (_stateMachine == null)
            {
                return false;
            }

            // Compares exact types, so a state that derives from T does not count as T.
            return _stateMachine.CurrentState.GetType() == typeof(T) ? true : false;
        }

        public List<BoosterType> GetAllowedBoosters()
        {
            // Reads the shared AllLevelInfos, not the _level profile this session was built from.
            return SingletonObject<LevelManager>.Instance.AllLevelInfos.AllowedBoosters;
        }

        private void LayoutCurrentBoard()
        {
            // Positions every slot and the objects on it. Slots are parented to _boardObject;
            // pieces, behind and above layers, and collectors are parented to their slot.
            int rowCount = CurrentBoard.RowCount, colCount = CurrentBoard.ColCount;

            for (int r = 0; r < rowCount; r++)
            {
                for (int c = 0; c < colCount; c++)
                {
                    Slot slot = CurrentBoard.GetSlot(r, c);
                    // Holes in the grid have no slot, so nothing is laid out there.
                    if (slot == null)
                    {
                        continue;
                    }

                    BoardBaseObject obj = CurrentBoard.GetPiece(r, c);
                    BehindBoardBaseObject behindObj = CurrentBoard.GetBehindBoardPiece(r, c);
                    AboveBoardBaseObject aboveObj = CurrentBoard.GetAboveBoardPiece(r, c);
                    Collector collector = CurrentBoard.GetCollector(r, c);

                    // Centers the grid on BoardCenterPosition with one unit per cell, and rows
                    // grow upward. On 8 columns and 9 rows, cell (0,0) lands at (-3.5, -4) and
                    // cell (8,7) at (3.5, 4) relative to the center.
                    Vector3 pos = new Vector3(c - (colCount - 1) / 2.0f, r - (rowCount - 1) / 2.0f) + BoardCenterPosition;
                    LayoutElement(slot.CachedTransform, pos, _boardObject);

                    if (slot.Tunnel != null)
                    {
                        Portal portal = slot.Tunnel.Portal;
                        // Outlets are turned 180 degrees so they face the opposite way from
                        // inlets.
                        float rot = slot.Tunnel.IsOutlet ? 180 : 0;
                        portal.CachedTransform.rotation = Quaternion.Euler(0f, 0f, rot);
                        Vector3 portalPos = pos;
                        // An outlet with no slot in the row above (row + 1) is raised by 0.22
                        // units.
                        if (slot.Tunnel.IsOutlet && CurrentBoard.GetSlot(slot.Info.Row + 1, slot.Info.Column) == null)
                        {
                            portalPos += new Vector3(0, 0.22f, 0);
                        }
                        LayoutElement(portal.CachedTransform, portalPos, _boardObject);
                    }

                    // When GetPiece returns a piece whose own row and column differ from this
                    // cell, the piece is skipped here. It is laid out only from the cell its Info
                    // names.
                    if (obj != null && obj.Info.Row == r && obj.Info.Column == c)
                    {
                        Vector3 objPos = pos;
                        if (obj.Info.Type == BoardPieceType.TwoByTwoImmovable)
                        {
                            // Shifts the 2x2 piece half a slot in +x and -y, toward column c + 1
                            // and row r - 1 in world space.
                            objPos += new Vector3(EvtaTix.Constants.Constants.SlotWidth / 2, -EvtaTix.Constants.Constants.SlotWidth / 2);
                        }
                        LayoutElement(obj.CachedTransform, objPos, slot.CachedTransform);
                    }

                    if (behindObj != null)
                    {
                        LayoutElement(behindObj.CachedTransform, pos, slot.CachedTransform);
                    }

                    if (aboveObj != null)
                    {
                        LayoutElement(aboveObj.CachedTransform, pos, slot.CachedTransform);
                    }

                    if (collector != null)
                    {
                        // Collectors sit 0.8 units below the center of their slot.
                        Vector3 collectorPos = pos + new Vector3(0, -0.8f, 0);
                        LayoutElement(collector.CachedTransform, collectorPos, slot.CachedTransform);
                    }
                }
            }
        }

        private bool InitCurrentBoard(BoardProfile bp)
        {
            // create slots & place board units
            List<BoardPieceInfo> specialPiecesToCreate = new List<BoardPieceInfo>();

            int rowCount = bp.RowCount, colCount = bp.ColumnCount;
            // The profile's spawn parameters are applied to the board before the first piece is
            // created.
            CurrentBoard.SetBoardSpawnParameters(bp);

            for (int rIdx = 0; rIdx < rowCount; ++rIdx)
            {
                for (int cIdx = 0; cIdx < colCount; ++cIdx)
                {
                    SlotInfo slotInfo = bp.Slots[rIdx, cIdx];
                    BoardPieceInfo pieceInfo = bp.BoardPieces[rIdx, cIdx];
                    SpawnerInfo spawnerInfo = bp.Spawners[rIdx, cIdx];
                    BehindBoardPieceInfo behindPieceInfo = bp.BehindBoardPieces[rIdx, cIdx];
                    // A null AboveBoardPieces array or an empty Collectors array counts as
                    // "nothing in this cell" for every cell.
                    AboveBoardPieceInfo abovePieceInfo = bp.AboveBoardPieces != null ? bp.AboveBoardPieces[rIdx, cIdx] : null;
                    CollectorInfo collectorInfo = bp.Collectors.Length > 0 ? bp.Collectors[rIdx, cIdx] : null;

                    // A null slot is a hole: any piece, spawner or layer data for that cell is
                    // ignored.
                    if (slotInfo == null)
                    {
                        continue;
                    }

                    // Checkerboard colouring: (0,0) and (1,1) get the "EmptySlotB" slot, while
                    // (0,1) and (1,0) get "EmptySlotW".
                    bool isBlack = (rIdx + cIdx) % 2 == 0;
                    CreateSlot(isBlack, slotInfo);

                    // An invisible slot still gets a slot object, but no piece, layer, spawner or
                    // collector is created on it.
                    if (slotInfo.Invisible == true)
                    {
                        continue;
                    }

                    if (pieceInfo != null)
                    {
                        // These two types are not created during the grid pass; they are created
                        // after every slot and portal exists.
                        if (pieceInfo.Type == BoardPieceType.TwoByTwoImmovable || pieceInfo.Type == BoardPieceType.FilmCanisterBlocker)
                        {
                            specialPiecesToCreate.Add(pieceInfo);
                        }
                        else
                        {
                            CreatePiece(pieceInfo);
                        }
                    }

                    if (behindPieceInfo != null)
                    {
                        CreateBehindBoardPiece(behindPieceInfo);
                    }

                    if (abovePieceInfo != null)
                    {
                        CreateAboveBoardPiece(abovePieceInfo);
                    }

                    // The spawner comes after the cell's piece because CreateSpawner inspects that
                    // piece to decide whether it spawns collectibles.
                    if (spawnerInfo != null)
                    {
                        CreateSpawner(spawnerInfo);
                    }

                    if (collectorInfo != null)
                    {
                        CreateCollector(collectorInfo);
                    }
                }
            }

            // Portals are created after the full grid pass, since CreatePortal looks up both end
            // slots and logs an error when either is missing.
            foreach (PortalInfo portalInfo in bp.Portals)
            {
                CreatePortal(portalInfo);
            }

            foreach (BoardPieceInfo specialPieceInfo in specialPiecesToCreate)
            {
                CreatePiece(specialPieceInfo);
            }

            // In collection mode, this trims surplus collectibles down to the objective's starting
            // count before reachability and the move check.
            if (!RandomizeCollectibles(bp))
            {
                return false;
            }

            // Slot reachability is computed only after all pieces and portals are in place.
            CurrentBoard.CalcAllSlotsReachabilities();

            // Runs only on a board with pieces. If no move exists, a non-animated shuffle is
            // tried. If that also fails, the error popup is flagged and the board is rejected; an
            // empty board skips the check.
            if (CurrentBoard.GetAllPieces().Count > 0 && MatchSolver.GetRandomMove(CurrentBoard) == null && !ShuffleBoard(false))
            {
                DebugLog.LogError("Cannot correctly init board with moves, check level settings!");
                OnBoardSessionFailed();
                return false;
            }

            // layout board (positions, rotations)
            LayoutCurrentBoard();

            // initialize base sprites; the boosters can change things after these
            UpdateRegularPieceSymbols();

            return true;
        }

        public void ExecutePrelevelBoosters(System.Action onComplete)
        {
            // A second call within one session just runs onComplete right away, so boosters are
            // never applied twice.
            if (_prelevelBoostersExecuted)
            {
                onComplete();
                return;
            }

            //execute booster with no position provided since it's prelevel
            foreach (BoosterType boosterType in PrelevelBoosters)
            {
                // Booster types that Booster.Create turns into null are skipped.
                Booster boosterObject = Booster.Create(boosterType);
                if (boosterObject != null)
                {
                    boosterObject.ExecuteBooster(this);
                }
            }

            // Set before the wait, so a call made during the tween already takes the early-return
            // path.
            _prelevelBoostersExecuted = true;

            // With no boosters the delay is zero, and DelayCall calls onComplete inside
            // StartCoroutine without waiting a frame. Otherwise onComplete runs once, after a
            // single tween duration for all boosters.
            StartCoroutine(DelayCall(onComplete, PrelevelBoosters.Count == 0 ? 0.0f : EvtaTix.Constants.Constants.PrelevelBoosterTweenDuration));
        }

        private void CreateSlot(bool isBlack, SlotInfo info)
        {
            PooledItem<Component> pooledItem = null;
            // Invisible takes priority over the checkerboard colour; the chosen pool key decides
            // which slot prefab is used.
            if (info.Invisible)
            {
                pooledItem = SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool("InvisibleSlot", Vector3.zero, default(Quaternion));
            }
            else if (isBlack)
            {
                pooledItem = SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool("EmptySlotB", Vector3.zero, default(Quaternion));
            }
            else
            {
                pooledItem = SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool("EmptySlotW", Vector3.zero, default(Quaternion));
            }

            (pooledItem.MyComponent as Slot).Init(CurrentBoard, info);
        }

        public BoardBaseObject CreatePiece(BoardPieceInfo info, bool placeholder = false)
        {
            // The original colours are saved so that info can be restored after the piece has been
            // initialized.
            BoardPieceColor color = info.Color;
            BoardPieceColor secondaryColor = info.SecondaryColor;
            // RandomColor is resolved from the board's cumulative colour probabilities. For
            // DualColorMovable pieces, the second colour is redrawn until it differs from the
            // first.
            if (info.Color == BoardPieceColor.RandomColor)
            {
                info.Color = BoardPieceUtilities.SpawnRandomColor(CurrentBoard.BoardColorCumulativeProb);

                if (info.Type == BoardPieceType.DualColorMovable)
                {
                    do
                    {
                        info.SecondaryColor = BoardPieceUtilities.SpawnRandomColor(CurrentBoard.BoardColorCumulativeProb);
                    }
                    while (info.SecondaryColor == info.Color);
                }
            }

            // A Rainbow piece with a RandomColor secondary gets a random secondary colour.
            if (info.Color == BoardPieceColor.Rainbow && info.SecondaryColor == BoardPieceColor.RandomColor)
            {
                info.SecondaryColor = BoardPieceUtilities.SpawnRandomColor(CurrentBoard.BoardColorCumulativeProb);
            }

            // The pool key is the piece's Name.
            PooledItem<Component> pooledItem = SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool(info.Name, Vector3.zero, default(Quaternion));
            BoardBaseObject piece = pooledItem.MyComponent as BoardBaseObject;

            piece.Init(CurrentBoard, info, placeholder);

            // Init has already received the resolved colours. Restoring afterward leaves info
            // exactly as the caller passed it, so a RandomColor info used again is rolled afresh.
            info.Color = color;
            info.SecondaryColor = secondaryColor;

            return piece;
        }

        public BoardBaseObject CreateBoosterPiece(BoosterType boosterType, BoardPieceInfo info, bool isOnBoard = false)
        {
            // Saved so a resolved RandomColor can be put back after Init.
            BoardPieceColor originColor = info.Color;
            if (info.Color == BoardPieceColor.RandomColor)
            {
                info.Color = BoardPieceUtilities.SpawnRandomColor(CurrentBoard.BoardColorCumulativeProb);
            }

            // The pool key is the booster type's enum name rather than a piece name.
            PooledItem<Component> pooledItem = SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool(boosterType.ToString(), Vector3.zero, default(Quaternion));

            BoardBaseObject boosterPiece = pooledItem.MyComponent as BoardBaseObject;
            // If the pooled component is not a BoardBaseObject, Init is skipped and null is
            // returned.
            if (boosterPiece != null)
            {
                // A booster piece that is not on the board is initialized as a placeholder.
                boosterPiece.Init(CurrentBoard, info, !isOnBoard);
            }

            info.Color = originColor;

            return boosterPiece;
        }

        private void CreateBehindBoardPiece(BehindBoardPieceInfo info)
        {
            // Taken from the pool by Name and given the board and its info.
            var pooledObject = SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool(info.Name, Vector3.zero, default(Quaternion));
            BehindBoardBaseObject behindBoardObject = pooledObject.MyComponent as BehindBoardBaseObject;
            behindBoardObject.Init(CurrentBoard, info);
        }

        private void CreateAboveBoardPiece(AboveBoardPieceInfo info)
        {
            var pooledObject = SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool(info.Name, Vector3.zero, default(Quaternion));
            AboveBoardBaseObject aboveBoardObject = pooledObject.MyComponent as AboveBoardBaseObject;
            aboveBoardObject.Init(CurrentBoard, info);

            // Cage pieces immediately cage whatever piece is in their cell.
            if (info.Type == BoardPieceType.Cage)
            {
                (aboveBoardObject as CageBlocker).CagePiece();
            }
        }

        private void CreateSpawner(SpawnerInfo info)
        {
            // The Spawner is constructed directly rather than pooled, and this class keeps no
            // reference to it.
            Spawner spawner = new Spawner(CurrentBoard, info);
            BoardBaseObject pieceOnSpawner = CurrentBoard.GetPiece(info.Row, info.Column);

            // if there is a piece on top of an collectible swner, set spawner as collectible spawner
            if (pieceOnSpawner != null && pieceOnSpawner.Info.Type.Equals(BoardPieceType.Collectible))
            {
                // The collectible's layer is passed along to the spawner.
                spawner.SetAsCollectibleSpawner(pieceOnSpawner.Info.Layer);
            }
        }

        private void CreateCollector(CollectorInfo info)
        {
            // Taken from the pool by Name and initialized with the board and its info.
            var pooledObject = SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool(info.Name, Vector3.zero, default(Quaternion));
            Collector collector = pooledObject.MyComponent as Collector;
            collector.Init(CurrentBoard, info);
        }

        private void CreatePortal(PortalInfo info)
        {
            // Both ends are looked up by their row and column; a portal needs a slot at each end.
            Slot inSlot = CurrentBoard.GetSlot(info.InletRow, info.InletColumn);
            Slot outSlot = CurrentBoard.GetSlot(info.OutletRow, info.OutletColumn);

            // If either end has no slot, an error is logged and neither pooled object is fetched.
            if (inSlot == null || outSlot == null)
            {
                DebugLog.LogError("No slot available for portal");
                return;
            }

            var inletObject = SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool(info.InletName, Vector3.zero, default(Quaternion));
            var outletObject = SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool(info.OutletName, Vector3.zero, default(Quaternion));

            // Each end receives the same PortalInfo with its own pooled Portal object.
            inSlot.SetPortal(info, inletObject.MyComponent as Portal);
            outSlot.SetPortal(info, outletObject.MyComponent as Portal);
        }

        public void CreateBonus(BonusInfo bonusInfo, List<BoardBaseObject> creators)
        {
            // The bonus is created on the slot at the bonus's row and column, and that slot's
            // world position is used for placement.
            Slot slot = CurrentBoard.GetSlot(bonusInfo.Row, bonusInfo.Column);

            Vector3 position = slot.CachedTransform.position;
            BoardPieceInfo bpi = new BoardPieceInfo(bonusInfo.Row, bonusInfo.Column, 1, bonusInfo.BonusType, bonusInfo.BonusColor);
            List<BoardBaseObject> activator = new List<BoardBaseObject>();
            // Bonus types whose enum value is below MatchFive pass a sound count of 1; MatchFive
            // and anything after it pass 2.
            int soundCount = bonusInfo.BonusType < BoardPieceType.MatchFive ? 1 : 2;
            // Creators and any target piece are matched over the full tween-in plus tween-out
            // time.
            float totalDuration = EvtaTix.Constants.Constants.BonusCreationTweenInDuration + EvtaTix.Constants.Constants.BonusCreationTweenOutDuration;

            // MatchFive and MatchSix bonuses become Rainbow pieces that carry the match colour as
            // their SecondaryColor.
            if (bonusInfo.BonusType == BoardPieceType.MatchFive || bonusInfo.BonusType == BoardPieceType.MatchSix)
            {
                bpi.SecondaryColor = bpi.Color;
                bpi.Color = BoardPieceColor.Rainbow;
            }

            // Every creator is matched with its own effects skipped, but only uncaged creators are
            // passed to BonusIntro as activators.
            foreach (BoardBaseObject obj in creators)
            {
                if (!obj.IsCaged)
                {
                    activator.Add(obj);
                }
                
                obj.SkipEffects = true;
                obj.Matched(false, totalDuration);
            }

            // A piece already in the bonus cell is matched too, clearing the cell for the bonus.
            BoardBaseObject target = CurrentBoard.GetPiece(bonusInfo.Row, bonusInfo.Column);
            if (target != null)
            {
                target.Matched(false, totalDuration);
            }

            BoardBaseObject bonusPiece = CreatePiece(bpi);
            // While the intro runs, the bonus sits on the effects raycast layer and is unmasked.
            // ResetScaleAfterWait reverses both after the intro duration.
            GameObjectUtils.SetGameObjectLayerRecursively(bonusPiece.gameObject, EvtaTix.Constants.Constants.EffectsRaycastLayerName);
            LayoutElement(bonusPiece.CachedTransform, position, slot.CachedTransform);

            Events.Instance.Raise(new SpriteMaskUpdateEvent
            {
                EventType = SpriteMaskUpdateEvent.Type.Unmask,
                SpriteTransform = bonusPiece.CachedTransform
            });

            // hide the piece until pop animation starts
            Renderer[] rends = bonusPiece.GetComponentsInChildren<Renderer>();
            // Hidden until the pop animation; the same renderers are passed to BonusIntro.
            foreach (var rend in rends)
            {
                rend.enabled = false;
            }

            // The intro duration returned here drives both the slot locks and the delayed reset.
            float duration = SingletonGameObject<VFXManager>.Instance.BonusIntro(bonusPiece, bonusInfo.BonusType, activator, rends, soundCount);

            // lock slots for a while
            foreach (BoardBaseObject creator in creators)
            {
                // Each creator's slot is locked for the whole intro.
                Slot creatorSlot = CurrentBoard.GetSlot(creator.Info.Row, creator.Info.Column);
                creatorSlot.LockSlot(duration);
            }

            Events.Instance.Raise(new LevelEvent
            {
                Type = LevelEvent.EventType.BonusCreated,
                BonusTypes = new List<BoardPieceType>() { bonusInfo.BonusType }
            });

            StartCoroutine(ResetScaleAfterWait(duration, bonusPiece));
        }

        private IEnumerator ResetScaleAfterWait(float waitDuration, BoardBaseObject piece)
        {
            // Waits for the intro duration from CreateBonus, then undoes its temporary changes:
            // the layer goes back to the board raycast layer, the mask is reapplied, and the scale
            // returns to 1.
            yield return new WaitForSeconds(waitDuration);

            GameObjectUtils.SetGameObjectLayerRecursively(piece.gameObject, EvtaTix.Constants.Constants.BoardRaycastLayerName);
            Events.Instance.Raise(new SpriteMaskUpdateEvent
            {
                EventType = SpriteMaskUpdateEvent.Type.Mask,
                SpriteTransform = piece.CachedTransform
            });
            
            piece.CachedTransform.localScale = Vector3.one;
        }

        public void HandleBonusComboMatch(MatchInfo match)
        {
            // BonusPlayed is raised for every call, combo or not, listing the types of all matched
            // pieces.
            Events.Instance.Raise(new LevelEvent()
            {
                Type = LevelEvent.EventType.BonusPlayed,
                BonusTypes = match.AllMatchedPieces.ConvertAll(p => p.Info.Type),
            });

            if (match.ComboType != ComboMatchType.None)
            {
                Events.Instance.Raise(new LevelEvent()
                {
                    Type = LevelEvent.EventType.ComboPlayed,
                    ComboType = match.ComboType
                });

                ComboMatchType combo = match.ComboType;

                // When ComboType is not None, BonusComboOrigins must hold at least two pieces.
                BoardBaseObject bonusObject1 = match.BonusComboOrigins[0];
                BoardBaseObject bonusObject2 = match.BonusComboOrigins[1];
                BoardBaseObject matchMainObj = match.Origin;
                BoardBaseObject pieceContainsDestination, pieceNotContainsDestination;

                string replDestID = null;
                bool useDestObj = false;
                // Both originals are destroyed with zero delay. Their Info and ContentID are still
                // read below to build the combo piece.
                CurrentBoard.DestroyPiece(bonusObject1, 0);
                CurrentBoard.DestroyPiece(bonusObject2, 0);

                // MatchFive combined with any other flag, except MatchSix alone, makes the
                // MatchFive piece the destination, and its ContentID is reused for the combo
                // piece.
                if ((combo & ComboMatchType.MatchFive) != 0 && combo != ComboMatchType.MatchFive && combo != (ComboMatchType.MatchFive | ComboMatchType.MatchSix))
                {
                    pieceContainsDestination = bonusObject1.Info.Type == BoardPieceType.MatchFive ? bonusObject1 : bonusObject2;
                    pieceNotContainsDestination = pieceContainsDestination == bonusObject1 ? bonusObject2 : bonusObject1;
                    replDestID = pieceContainsDestination.ContentID;
                }
                else if ((combo & ComboMatchType.MatchSix) != 0 && combo != ComboMatchType.MatchSix && combo != (ComboMatchType.MatchFive | ComboMatchType.MatchSix))
                {
                    pieceContainsDestination = bonusObject1.Info.Type == BoardPieceType.MatchSix ? bonusObject1 : bonusObject2;
                    pieceNotContainsDestination = pieceContainsDestination == bonusObject1 ? bonusObject2 : bonusObject1;
                }
                else
                {
                    // In every other case, the match origin is the destination if it is one of the
                    // two bonuses, otherwise bonusObject1; the combo piece is then created as a
                    // placeholder.
                    pieceContainsDestination = matchMainObj != bonusObject1 && matchMainObj != bonusObject2 ? bonusObject1 : matchMainObj;
                    pieceNotContainsDestination = pieceContainsDestination == bonusObject1 ? bonusObject2 : bonusObject1;
                    useDestObj = true;
                }

                var origins = new List<string>() { pieceContainsDestination.ContentID, pieceNotContainsDestination.ContentID };
                // The new combo piece becomes the match origin. Origin content IDs are listed with
                // the destination first.
                match.Origin = CreateBonusComboPiece(pieceContainsDestination.Info, pieceNotContainsDestination.Info, combo, placeholder: useDestObj, contentID: replDestID, originContentIds: origins);

                // The two originals are removed so they are not handled again as ordinary matched
                // pieces.
                match.AllMatchedPieces.Remove(bonusObject1);
                match.AllMatchedPieces.Remove(bonusObject2);
            }
        }

        public BonusComboPiece CreateBonusComboPiece(BoardPieceInfo piece1, BoardPieceInfo piece2, ComboMatchType comboType, bool isPending = false, string contentID = null, List<string> originContentIds = null, bool placeholder = false)
        {
            // The combo piece always starts at piece1's slot position.
            Slot slot = CurrentBoard.GetSlot(piece1.Row, piece1.Column);
            var pooledObject = SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool("BonusComboPiece", slot.CachedTransform.position, default(Quaternion));
            BonusComboPiece bonusComboPiece = pooledObject.MyComponent as BonusComboPiece;
            bonusComboPiece.Init(CurrentBoard, piece1, piece2, comboType, isPending, contentID, originContentIds, placeholder);
            // Only pending combo pieces are parented to that slot.
            if (isPending)
            {
                pooledObject.MyTransform.SetParent(slot.CachedTransform);
            }

            return bonusComboPiece;
        }

        public void SpawnPieceOnBoard(BoardPieceInfo newPieceInfo)
        {
            // get the target slot
            Slot slot = CurrentBoard.GetSlot(newPieceInfo.Row, newPieceInfo.Column);
            // A position with no slot spawns nothing.
            if (slot != null)
            {
                Vector3 position = slot.CachedTransform.position;
                // The piece starts one offset away from the slot on the side opposite gravity,
                // then moves to the slot through its waypoint.
                position = SpawnPositionOffset(slot, position);

                // create new object, add it to board
                BoardBaseObject newObject = CreatePiece(newPieceInfo);
                // With no parent passed, the new piece starts unparented at the offset position.
                LayoutElement(newObject.CachedTransform, position);
                newObject.AddWaypoint(slot);
            }
        }

        private Vector3 SpawnPositionOffset(Slot slot, Vector3 position)
        {
            // With Down gravity, the start is raised by the offset so the piece falls into the
            // slot. Gravity values not listed here leave the position unchanged.
            switch (slot.Info.GravityDirection)
            {
                case Gravity.Down:
                    position.y += EvtaTix.Constants.Constants.SpawnPositionOffset;
                    break;
                case Gravity.Up:
                    position.y -= EvtaTix.Constants.Constants.SpawnPositionOffset;
                    break;
                case Gravity.Right:
                    position.x -= EvtaTix.Constants.Constants.SpawnPositionOffset;
                    break;
                case Gravity.Left:
                    position.x += EvtaTix.Constants.Constants.SpawnPositionOffset;
                    break;
            }
            return position;
        }

        public BoardBaseObject ReplacePiece(BoardBaseObject oldObject, BoardPieceInfo newPieceInfo, bool withAnimation = false, 
            Vector3 animationStartPosition = default(Vector3), float visualDelay = 0.0f, BoardBaseObject newGo = null, System.Action onComplete = null)
        {
            // get the target slot
            Slot slot = CurrentBoard.GetSlot(oldObject.Info.Row, oldObject.Info.Column);
            Transform parent = slot.transform;
            Vector3 position = parent.position;
            // Read before the old piece is destroyed so the cage can be reapplied to the
            // replacement.
            bool wasCaged = oldObject.IsCaged;

            // For example, a visualDelay of 0.2 with animation gives the old piece a destroy delay
            // of 0.2 + MoveDuration; without animation it is just 0.2.
            float delay = withAnimation ? visualDelay + EvtaTix.Constants.Constants.MoveDuration : visualDelay;

            CurrentBoard.DestroyPiece(oldObject, delay);

            if (oldObject.Info.Type == BoardPieceType.ObjectCreator)
            {
                // Treasures Chest need a break effect
                SingletonGameObject<VFXManager>.Instance.InitTreasureChestBreakEffect(position, delay);
            }

            // create new object, add it to board
            if (newGo == null)
            {
                // A caller-supplied newGo is reused instead of creating a new piece from
                // newPieceInfo.
                newGo = CreatePiece(newPieceInfo);
            }

            // The new piece is placed and parented at once, but stays hidden until
            // WaitToReplacePiece enables its renderers.
            newGo.CachedTransform.position = position;
            newGo.CachedTransform.parent = parent;

            if (withAnimation)
            {
                // The target slot stays locked for the full animated delay.
                CurrentBoard.GetSlot(newPieceInfo.Row, newPieceInfo.Column).LockSlot(delay);
            }

            Renderer[] rends = newGo.GetComponentsInChildren<Renderer>();
            foreach (var rend in rends)
            {
                rend.enabled = false;
            }

            if (wasCaged)
            {
                // Expects a CageBlocker above the new piece's cell, which then cages the
                // replacement.
                CageBlocker cage = CurrentBoard.GetAboveBoardPiece(newPieceInfo.Row, newPieceInfo.Column) as CageBlocker;
                cage.CagePiece();
            }

            // Returns the piece right away; it only becomes visible after visualDelay.
            StartCoroutine(WaitToReplacePiece(visualDelay, withAnimation, newGo, parent, rends, animationStartPosition, onComplete));

            return newGo;
        }

        private IEnumerator WaitToReplacePiece(float delay, bool animation, BoardBaseObject newObject, Transform oldParent, Renderer[] objRenderers, Vector3 startPosition, System.Action onComplete)
        {
            // Waits only visualDelay, not the longer destroy delay, before showing the new piece.
            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
            }

            foreach (var rend in objRenderers)
            {
                // Renderers destroyed during the wait compare equal to null in Unity and are
                // skipped.
                if (rend == null)
                {
                    continue;
                }

                rend.enabled = true;
            }
            
            if (newObject != null)
            {
                // The piece is laid out again into the old slot, in case it moved while hidden.
                LayoutElement(newObject.CachedTransform, oldParent.position, oldParent);
                
                if (animation)
                {
                    // The animated path pops the piece, moves it from startPosition to the slot,
                    // and plays the swap-end animation on arrival.
                    newObject.AnimationPlay(EvtaTix.Constants.Constants.ObjectCreatorGemPopAnimation);
                    SingletonGameObject<VFXManager>.Instance.MovePieceTo(newObject.CachedTransform, startPosition, 
                        oldParent.position, onComplete: () =>
                        {
                            newObject.AnimationPlay(EvtaTix.Constants.Constants.FreeSwapBoosterSwapEndAnimName);
                        }, 
                            curve: LeanTweenType.easeOutSine, shadowSprite: ContentManager.Instance.GetSprite(newObject.ContentID));
                }
            }

            // onComplete runs even when the new object was destroyed during the wait.
            onComplete.SafeInvoke();
        }

        public void LayoutElement(Transform obj, Vector3 position, Transform parent = null)
        {
            // The parent is set first and the world position second, so the final world position
            // holds whatever the parent is; a null parent moves the object to the scene root.
            obj.SetParent(parent);
            obj.position = position;
        }

        private bool RandomizeCollectibles(BoardProfile bp)
        {
            // Only collection mode trims collectibles, and every path returns true.
            if (CurrentSession.Mode != GameMode.Collection)
            {
                return true;
            }

            List<BoardBaseObject> collectibles = new List<BoardBaseObject>();
            // GetCollectibleCount fills the list and returns the count.
            int amount = CurrentBoard.GetCollectibleCount(collectibles);
            int startingCollectibles = bp.BoardObjectives.CollectibleInitalCount;
            // For example, 5 collectibles with a starting count of 2 leaves amount = 3, so three
            // randomly chosen collectibles become gems.
            if (amount <= startingCollectibles)
            {
                return true;
            }

            amount -= startingCollectibles;

            for (int i = 0; i < amount; i++)
            {
                int idx = SingletonObject<RandomNumberManager>.Instance.Range(0, collectibles.Count);
                BoardBaseObject collectible = collectibles[idx];
                int r = collectible.Info.Row;
                int c = collectible.Info.Column;
                // Removing each pick from the list keeps the same collectible from being chosen
                // twice.
                collectibles.RemoveAt(idx);

                CurrentBoard.DestroyPiece(collectible);

                // Each removed collectible is replaced in place by a gem of random colour.
                BoardPieceInfo newPieceInfo = new BoardPieceInfo(r, c, 1, BoardPieceType.Gem, BoardPieceColor.RandomColor);
                CreatePiece(newPieceInfo);
            }

            return true;
        }

        public void PostWinEffects(int totalCount, System.Action onComplete)
        {
            // Moves are reset before the post-win conversion starts.
            CurrentSession.ResetMoves();
            StartCoroutine(RandomizePiecesToBonuses(totalCount, onComplete));
        }

        public void ReplaceRandomPiece(BoardPieceType type, BoardPieceColor pieceColor, BoardPieceColor secondaryColor = BoardPieceColor.RandomColor)
        {
            List<BoardBaseObject> gems = CurrentBoard.FindAllVisiblePieces(BoardPieceType.Gem);
            int rndIndex = 0;
            BoardBaseObject rndPiece = null;
            // Keeps drawing until it finds an uncaged visible gem.
            do
            {
                rndIndex = SingletonObject<RandomNumberManager>.Instance.Range(0, gems.Count);
                rndPiece = gems[rndIndex];
            }
            while (rndPiece.IsCaged);
            
            BoardPieceInfo newBonusInfo = new BoardPieceInfo(rndPiece.Info.Row, rndPiece.Info.Column, 1, type, pieceColor, secondaryColor: secondaryColor);
            var boardPiece = CreatePiece(newBonusInfo);
            // The new piece takes the picked gem's position and parent.
            LayoutElement(boardPiece.transform, rndPiece.transform.position, rndPiece.transform.parent);

            // The effect starts from the booster widget in portrait and from the quit button
            // otherwise.
            var boosterBarPos = SingletonGameObject<GameCanvas>.Instance.CurrentOrientation == UnityEngine.ScreenOrientation.Portrait ? BoardHUD.GetBoosterWidgetPosition() : BoardHUD.GetQuitButtonPosition();
            // The replaced gem is destroyed only when the effect's completion callback runs.
            SingletonGameObject<VFXManager>.Instance.PrelevelBoosterEffect(boardPiece.transform, boosterBarPos, rndPiece.transform.position,
                () => { CurrentBoard.DestroyPiece(rndPiece); }, ContentManager.Instance.GetSprite(boardPiece.ContentID));
        }

        private IEnumerator RandomizePiecesToBonuses(int totalCount, System.Action onComplete)
        {
            // The gem list is captured once; each pick is removed, so no gem is converted twice.
            List<BoardBaseObject> regularPieces = CurrentBoard.FindAllVisiblePieces(BoardPieceType.Gem);

            BoardHUD.TurnWinTrailGlowOn();

            yield return new WaitForSeconds(0.5f);

            // The HUD move countdown is started with the full number of remaining moves.
            BoardHUD.StartMoveCountdown(totalCount);

            // Fetched once for the coin tweens below.
            var _postLevelWinPopup = SingletonGameObject<UIManager>.Instance.GetActivePopup<PostLevelWinPopupController>();

            // One gem turns into a bonus for each remaining move, and the loop stops early when
            // gems run out.
            for (int i = 0; i < totalCount; i++)
            {
                if (regularPieces.Count == 0)
                {
                    break;
                }

                System.Action OnBonusPieceCreated = null;

                // spawn random bonus on board in a match
                int rndIndex = SingletonObject<RandomNumberManager>.Instance.Range(0, regularPieces.Count);
                BoardBaseObject rndPiece = regularPieces[rndIndex];
                regularPieces.RemoveAt(rndIndex);

                float rnd = SingletonObject<RandomNumberManager>.Instance.GenerateFloat();
                BoardPieceType newBonusType;
                // If GenerateFloat returns 0.4, it is above 0.25 and not above 0.625, so the piece
                // becomes VMatchFour; 0.1 gives MatchL and 0.9 gives HMatchFour.
                if (rnd <= 0.25f)
                {
                    newBonusType = BoardPieceType.MatchL;
                }
                else if (rnd <= 0.625f)
                {
                   newBonusType = BoardPieceType.VMatchFour;
                }
                else
                {
                    newBonusType = BoardPieceType.HMatchFour;
                }

                BoardPieceInfo newBonusInfo = new BoardPieceInfo(rndPiece.Info.Row, rndPiece.Info.Column, 1, newBonusType, BoardPieceColor.NoColor);
                // Iterations whose index is a multiple of MoveRemainingPerBonusCurrency also tween
                // a coin to the win popup; with a divisor of 3, that is i = 0, 3, 6 and so on.
                if (i % EvtaTix.Constants.Constants.MoveRemainingPerBonusCurrency == 0)
                {
                    OnBonusPieceCreated = () =>
                    {
                        _postLevelWinPopup.CreateBonusTweenToJoyCoin(rndPiece.CachedTransform.position);
                    };
                }

                SingletonGameObject<VFXManager>.Instance.InitPostLevelWinTrail(BoardHUD.GetWinTrailLocation(), rndPiece.CachedTransform.position);
                // Each gem turns into a bonus only after its trail duration, while the loop moves
                // on after the shorter transform interval.
                StartCoroutine(PostWinTransformation(rndPiece, newBonusInfo, EvtaTix.Constants.Constants.PostLevelTrailDuration, OnBonusPieceCreated));

                yield return new WaitForSeconds(EvtaTix.Constants.Constants.PostLevelTransformInterval);
            }

            // One more trail duration lets the last started transformation finish before the glow
            // is turned off and onComplete runs.
            yield return new WaitForSeconds(EvtaTix.Constants.Constants.PostLevelTrailDuration);

            BoardHUD.TurnWinTrailGlowOff(false);

            onComplete();
        }

        private IEnumerator PostWinTransformation(BoardBaseObject oldObj, BoardPieceInfo newPiece, float delay = 0f, System.Action callback = null)
        {
            if (delay > 0.0f)
            {
                yield return new WaitForSeconds(delay);
            }

            // A burst effect and a flash play at the old piece's position before it is replaced.
            SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool(EvtaTix.Constants.Constants.BonusBurst, oldObj.CachedTransform.position, default(Quaternion));
            SingletonGameObject<VFXManager>.Instance.InitTransformationFlash(oldObj.CachedTransform.position, 0.0f);

            BoardBaseObject newBonusPiece = ReplacePiece(oldObj, newPiece);

            Events.Instance.Raise(new MatchEvent { EventType = MatchEvent.Type.SpecialBonus });

            SingletonGameObject<VFXManager>.Instance.ActivatePiece(newBonusPiece);

            // The new bonus is queued as a pending match, created with the flag true.
            PendingMatches.Add(new MatchInfo(newBonusPiece, true));
            
            // The coin-tween callback runs after the bonus exists, if one was given.
            callback.SafeInvoke();
        }

        public void CreatePendingPieces()
        {
            // Does nothing when no replacements are queued.
            if (CreatedPieces.Count == 0)
            {
                return;
            }

            List<BoardBaseObject> regularPieces = CurrentBoard.FindAllVisiblePieces(BoardPieceType.Gem);
            // Iterates over a copy so pieces can be removed from the list during the loop.
            // Destroyed or caged gems, and gems already in a pending match, are not eligible.
            foreach (BoardBaseObject piece in regularPieces.ToArray())
            {
                if (piece.IsDestroyed || piece.IsCaged)
                {
                    regularPieces.Remove(piece);
                }
                else if (PendingMatches.Count != 0)
                {
                    foreach (MatchInfo match in PendingMatches)
                    {
                        if (match.AllMatchedPieces.Contains(piece))
                        {
                            regularPieces.Remove(piece);
                            break;
                        }
                    }
                }
            }

            // Each entry replaces its origin object first and then Count - 1 random eligible gems;
            // for example, Count 3 converts the origin plus two gems, or fewer if the gems run
            // out.
            foreach (CreatedObjectInfo createInfo in CreatedPieces)
            {
                float delay = createInfo.Delay;
                int countCreated = createInfo.Count;
                BoardBaseObject pendingObject = createInfo.OriginObj.GetComponent<BoardBaseObject>();
                Vector3 position = pendingObject.CachedTransform.position;

                BoardPieceInfo infoCR = new BoardPieceInfo(createInfo.Info);

                // Every replacement animates out from the origin's position with that entry's
                // delay.
                ReplacePiece(pendingObject, infoCR, true, position, delay);

                for (int i = 0; i < countCreated - 1; i++)
                {
                    if (regularPieces.Count == 0)
                    {
                        break;
                    }

                    int rndIndex = SingletonObject<RandomNumberManager>.Instance.Range(0, regularPieces.Count);
                    BoardBaseObject rnd = regularPieces[rndIndex];
                    regularPieces.RemoveAt(rndIndex);

                    BoardPieceInfo infoRN = new BoardPieceInfo(createInfo.Info);

                    infoRN.Row = rnd.Info.Row;
                    infoRN.Column = rnd.Info.Column;

                    ReplacePiece(rnd, infoRN, true, position, delay);
                }
            }

            // Cleared so the same replacements are not applied twice.
            CreatedPieces.Clear();
        }

        private void Update()
        {
            // error popup triggered on end of last frame. Showing the popup in the middle of the update steps will result in UI bugs
            if (_showErrorPopup)
            {
                _showErrorPopup = false; //reset instantly, loop back in scene reload is possible
                MessagePopupController errorPopup = SingletonGameObject<UIManager>.Instance.OpenPopup<MessagePopupController>();

                System.Action<bool> finishAction;
                // In the editor, the popup's action closes the popup and then quits; outside the
                // editor it only quits.
                if (LevelEditorManager.IsEditMode)
                {
                    finishAction = (result) =>
                    {
                        SingletonGameObject<UIManager>.Instance.ClosePopup(errorPopup);
                        QuitBoard();
                    };
                }
                else
                {
                    finishAction = (result) =>
                    {
                        QuitBoard();
                    };
                }
                // The message and title are passed as keys to the popup.
                errorPopup.Init(MessagePopupController.MessageType.Info, "Board_Error_Msg", "Error", false, finishAction);

                // The state machine does not tick on the frame the popup opens.
                return;
            }

            if (_stateMachine == null || _pauseBoard)
            {
                return;
            }

            // Advances the state machine by the frame time when it exists and the board is not
            // paused.
            _stateMachine.Update(Time.deltaTime);
        }

        public bool IsHUDUpdated()
        {
            // Delegates entirely to the HUD's sync check.
            return BoardHUD.IsHUDSynced();
        }

        public float StartPostTurnActions(System.Action onComplete)
        {
            // The returned delay is the longest post-turn delay reported by any piece, the spread,
            // or any above-board piece.
            float delay = 0;

            List<BoardBaseObject> allPieces = CurrentBoard.GetAllPieces();
            foreach (BoardBaseObject piece in allPieces)
            {
                delay = Mathf.Max(delay, piece.OnPostTurn());
            }

            // Spreading is skipped for one turn after a spreader is removed, and the flag is
            // cleared so the next turn spreads again.
            if (!CurrentSession.SpreaderRemovedLastTurn)
            {
                BoardBaseObject spreadTarget; // just for keeping the target
                delay = Mathf.Max(delay, CurrentBoard.Spread(out spreadTarget));

                // If no target, there is no spreading at all
                if (spreadTarget != null)
                {
                    // replaced the spread target with spreader piece
                    BoardPieceInfo newPieceInfo = new BoardPieceInfo(spreadTarget.Info.Row, spreadTarget.Info.Column, 1, BoardPieceType.Spreader, BoardPieceColor.NoColor, false, false);
                    // The spread target is swapped for a new Spreader that appears after 0.4
                    // seconds while the old piece fades out.
                    BoardBaseObject newObject = ReplacePiece(spreadTarget, newPieceInfo, visualDelay: 0.4f);

                    SingletonGameObject<VFXManager>.Instance.FadeOutPiece(spreadTarget);
                    (newObject as Spreader).Spread();

                    // increase spreader objective for every spread operation
                    CurrentSession.IncreaseObjectives(newObject.ContentID);
                    SingletonGameObject<AudioManager>.Instance.PlaySound(AudioIdentifier.HONEY_SPREAD);
                }
            }
            else
            {
                CurrentSession.SpreaderRemovedLastTurn = false;
            }


            List<AboveBoardBaseObject> abovePieces = CurrentBoard.GetAllVisibleAbovePieces();
            foreach (AboveBoardBaseObject piece in abovePieces)
            {
                delay = Mathf.Max(delay, piece.OnPostTurn());
            }

            // this is a little trick to avoid weird pauses in the flow
            if (delay > 0.0f)
            {
                // onComplete is invoked here only when the delay is positive; with zero, callers
                // must act on the returned 0 themselves.
                StartCoroutine(DelayCall(onComplete, delay));
            }

            return delay;
        }

        public void UpdateRegularPieceSymbols()
        {
            // The regular-piece symbols are refreshed through MatchSolver for the whole board.
            MatchSolver.UpdateRegularPieceSymbol(CurrentBoard);
        }

        public void StartCheckingForMoves()
        {
            // Any running hint routine is stopped and its hints cleared before a new one starts.
            StopCheckingForMoves();

            _moveCheckingRoutine = CheckMoves();
            StartCoroutine(_moveCheckingRoutine);
        }

        public void StopCheckingForMoves()
        {
            if (_moveCheckingRoutine != null)
            {
                // Stops exactly the routine started by StartCheckingForMoves.
                StopCoroutine(_moveCheckingRoutine);
                _moveCheckingRoutine = null;
            }

            // No matter what, if we stop, we must clean up all visible hints on the board
            SingletonGameObject<VFXManager>.Instance.StopHintPieces();
        }

        private IEnumerator CheckMoves()
        {
            // With hints disabled, the routine ends before waiting.
            if (_hintDisabled)
            {
                yield break;
            }

            yield return new WaitForSeconds(EvtaTix.Constants.Constants.HintingWaitDuration);

            // After the wait, a random available move is chosen; with none, nothing is hinted.
            BoardMoveData moveData = MatchSolver.GetRandomMove(CurrentBoard);
            if (moveData == null)
            {
                yield break;
            }

            // animate matched pieces, too
            foreach (BoardBaseObject piece in moveData.MatchedPieces)
            {
                SingletonGameObject<VFXManager>.Instance.HintPiece(piece);
            }
        }

        public void InitObjectiveTween(BoardHUDUpdateEvent evt, BoardPieceColor color, bool skip)
        {
            // With skip, the HUD update event is raised immediately and no swoosh plays.
            if (skip)
            {
                Events.Instance.Raise(evt);
            }
            else
            {
                var item = BoardHUD.GetObjectiveItem(evt.Name);
                // When the HUD has no objective item under evt.Name, neither the swoosh nor the
                // event happens here.
                if (item != null)
                {
                    // SpecialId, when present, takes precedence over Name for the swoosh.
                    string typeColor = evt.SpecialId != null ? evt.SpecialId : evt.Name;
                    var pooledItem = SingletonGameObject<PoolingManager>.Instance.GetObjectFromPool(EvtaTix.Constants.Constants.CollectSwoosh);
                    (pooledItem.MyComponent as CollectSwoosh).Init(evt, color, typeColor, evt.OriginatedPosition, item);
                }
            }
        }
        
        public void InitCollectionTween(BoardHUDUpdateEvent evt, int idx, int total)
        {
            // Assumes the HUD has an objective item under evt.Name.
            var item = BoardHUD.GetObjectiveItem(evt.Name);
            Vector3 itemPos = item.transform.position;

            System.Action animationCompleteAction = () =>
            {
                // The HUD update event is raised only when the effect completes, and the item
                // plays its burst only if it allows FX.
                Events.Instance.Raise(evt);

                if (item.CanPlayFx)
                {
                    string fx = EvtaTix.Constants.Constants.GoalsBurstName.Replace("$COLOR$", "Blue");
                    item.PlayFX(fx);
                }
            };
            
            // idx and total are passed through to the effect.
            SingletonGameObject<VFXManager>.Instance.InitGingerbreadManEffect(evt.OriginatedPosition, itemPos, idx, total, animationCompleteAction);
        }

        public void InitBehindBoardPieceTween(BoardHUDUpdateEvent evt)
        {
            // Behind-board objectives update the HUD at once, with no tween.
            Events.Instance.Raise(evt);
        }

        private IEnumerator DelayCall(System.Action call, float delay)
        {
            // A zero or negative delay calls the action without waiting a frame.
            if (delay > 0.0f)
            {
                yield return new WaitForSeconds(delay);
            }

            call();
        }

        // Gem shuffling
        public bool ShuffleBoard(bool withAnimation, System.Action OnAnimationComplete = null)
        {
            // Gathers every shufflable, uncaged piece and reshuffles their attributes until
            // MatchSolver finds a move or the retry limit is hit. Positions stay fixed, and only
            // an animated call moves the visuals.
            int shuffleCount = 0;
            int loopStart = 0;
            int loopEnd = CurrentBoard.RowCount - 1;
            int loopStartCol = 0;
            int loopEndCol = CurrentBoard.ColCount - 1;
            
            List<BoardBaseObject> swapPiecesList = new List<BoardBaseObject>();
            // The collection order runs from the last row and column down to 0,0.
            for (int r = loopEnd; r >= loopStart; r--)
            {
                for (int c = loopEndCol; c >= loopStartCol; c--)
                {
                    Slot slot = CurrentBoard.GetSlot(r, c);
                    BoardBaseObject obj = CurrentBoard.GetPiece(r, c);
                    // Holes, empty cells, unshufflable types and caged pieces keep their content.
                    if (slot == null || obj == null || !BoardPieceUtilities.IsShufflable(obj.Info.Type) || obj.IsCaged)
                    {
                        continue;
                    }

                    swapPiecesList.Add(obj);
                }
            }

            int count = swapPiecesList.Count;

            // Reshuffle until there are some combos exist
            do
            {
                // The counter is incremented before each attempt, so with a limit of 10 at most 9
                // shuffles run before the board is marked unsolvable and false is returned.
                if (++shuffleCount == EvtaTix.Constants.Constants.BoardShuffleFailureCount)
                {
                    InSolvable = true;
                    return false;
                }

                // Fisher-Yates shuffle to shuffle up combos
                for (int i = count - 1; i >= 1; i--)
                {
                    // swap piece attributes only conserving where they are on the board
                    BoardBaseObject obj1 = swapPiecesList[i];
                    // The partner index is drawn from Range(0, i + 1), so a piece may be paired
                    // with itself.
                    BoardBaseObject obj2 = swapPiecesList[SingletonObject<RandomNumberManager>.Instance.Range(0, i + 1)];

                    CurrentBoard.Swap(obj1, obj2);
                }
            } while (MatchSolver.GetRandomMove(CurrentBoard) == null);

            if (!withAnimation)
            {
                return true;
            }

            // Each shuffled piece is mapped to the slot it now belongs to, and that map drives the
            // shuffle animation.
            Dictionary<BoardBaseObject, Slot> objectSlotDictionary = new Dictionary<BoardBaseObject, Slot>();

            foreach (var obj in swapPiecesList)
            {
                if (obj == null)
                {
                    continue;
                }

                Slot parentSlot = CurrentBoard.GetSlot(obj.Info.Row, obj.Info.Column);
                objectSlotDictionary.Add(obj, parentSlot);
            }

            StartCoroutine(SingletonGameObject<VFXManager>.Instance.ShufflePieces(objectSlotDictionary, OnAnimationComplete));

            return true;
        }

        private void DestroyBoardObjects()
        {
            // Safe to call before any board exists.
            if (CurrentBoard != null)
            {
                CurrentBoard.DestroyBoard();
            }
        }

        private void CleanUpBoardScene()
        {
            // A recording is stopped only if the level was not won.
            if (CurrentSession != null && GameRecorder != null && !CurrentSession.IsLevelSucceed)
            {
                GameRecorder.StopRecording(false);
            }

            // make sure current state which has exit logic gets triggered before it gets to time out
            if (_stateMachine != null && !this.IsBoardInState<End>())
            {
                _stateMachine.ChangeState<End>();
            }
            // Nulling the machine makes Update idle and lets the next setup build a fresh one.
            _stateMachine = null;

            // The board, its frames, the session and the recorder are destroyed in that order, and
            // each reference is cleared.
            DestroyBoardObjects();
            _BoardFrameController.DestroyBoardFrames();
            if (CurrentSession != null)
            {
                CurrentSession.OnDestroy();
            }
            CurrentSession = null;

            if (GameRecorder != null)
            {
                GameRecorder.OnDestory();
            }
            GameRecorder = null;

            // All coroutines are stopped, including hints, delayed calls and post-win sequences,
            // so none runs against the destroyed board.
            StopAllCoroutines();
            _moveCheckingRoutine = null;

            // clean up the UI as well
            _boardObject.transform.position = BoardCenterPosition;
            // The board object is moved back to its Awake position first; the HUD is then cleaned
            // only if it exists.
            if (BoardHUD != null)
            {
                BoardHUD.CleanUpUI();
            }

            // remove listeners
            Events.Instance.RemoveListener<SessionEvent>(OnChangeSession);
            // Mirrors the listeners added in FinishSetupBoardScene.
            Events.Instance.RemoveListener<BoardStateEvent>(OnBoardStateEvent);
            Events.Instance.RemoveListener<ApplicationRestartEvent>(HandleApplicationRestart);
            Events.Instance.RemoveListener<BoardStatePauseEvent>(OnBoardStatePaused);
            Events.Instance.RemoveListener<BoardHintDisableEvent>(OnBoardHintDisabled);
        }

        public void RestartBoard()
        {
            // Cleanup runs before setup so the old listeners, state machine and board are gone
            // before new ones are created.
            CleanUpBoardScene();
            SetupBoardScene();

            Events.Instance.Raise(new RestartEvent());
            
            // Fades in over 0.75 seconds with no extra wait.
            SingletonGameObject<ScreenFader>.Instance.FadeInToTransparent(null, 0.75f, 0f);
        }

        public void QuitBoard()
        {
            // The editor unloads the board scene right away; normal play first enters End, then
            // fades out before cleaning up, unloading, and loading the map scene.
            if (LevelEditorManager.IsEditMode)
            {
                CleanUpBoardScene();
                SingletonGameObject<LevelTestManager>.Instance.Reset();
                SingletonGameObject<UIManager>.Instance.CloseBoardHUD(true);
                SceneManager.UnloadSceneAsync("BoardScene");
                Events.Instance.Raise(new LevelEditorBoardUnloadEvent());
            }
            else
            {
                // make sure current state which has exit logic gets triggered before it gets to time out
                if (_stateMachine != null && !this.IsBoardInState<End>())
                {
                    _stateMachine.ChangeState<End>();
                }

                SingletonGameObject<ScreenFader>.Instance.FadeOutToOpaque(() =>
                {
                    CleanUpBoardScene();
                    SingletonGameObject<BoardSceneLoader>.Instance.UnloadBoard();
                    SingletonGameObject<GameSceneManager>.Instance.LoadScene(SceneType.MapScene);
                });
            }

            // Rotation is unlocked immediately, even while the fade-out is still running.
            SingletonGameObject<UIManager>.Instance.EnableAllOrientation(UIManager.BlockRotationType.Default);
        }

        private void OnChangeSession(SessionEvent msg)
        {
            // Adds moves to the session, for example 5 extra moves, and a board in Fail returns to
            // Stable so play continues.
            CurrentSession.Moves += msg.AddMove;
            if (this.IsBoardInState<Fail>())
            {
                _stateMachine.ChangeState<Stable>();
            }
        }

        private void OnBoardStateEvent(BoardStateEvent msg)
        {
            // Only state changes that happen while nothing is being recorded are considered.
            if (msg.Event != BoardStateEvent.StateEvent.STATE_CHANGED || GameRecorder.IsRecording())
            {
                return;
            }

            // Recording starts on the first change out of Init, tagged "Editor" in edit mode and
            // carrying the level ID and session seed.
            if (msg.PreviousStateType == typeof(Init))
            {
                GameRecorder.StartRecording(LevelEditorManager.IsEditMode ? "Editor" : string.Empty, _level.LevelID.ToString(), "1", "0", SingletonObject<RandomNumberManager>.Instance.CurrentBoardSessionSeed.ToString(), false);

                // If prelevel boosters already ran, each is recorded with zero coordinates and the
                // true flag.
                if (_prelevelBoostersExecuted)
                {
                    foreach (BoosterType t in PrelevelBoosters)
                    {
                        SingletonGameObject<BoardManager>.Instance.GameRecorder.RecordBooster(t, 0, 0, 0, 0, true);
                    }
                }
            }
        }

        private void OnBoardStatePaused(BoardStatePauseEvent evt)
        {
            // Update reads this flag each frame to decide whether to tick the state machine.
            _pauseBoard = evt.Pause;
        }

        private void OnBoardHintDisabled(BoardHintDisableEvent evt)
        {
            // Takes effect the next time CheckMoves starts.
            _hintDisabled = evt.Disable;
        }

        private void HandleApplicationRestart(ApplicationRestartEvent msg)
        {
            // Only cleans up; no new board is set up here.
            CleanUpBoardScene();
        }

        private void OnBoardSessionFailed()
        {
            // The popup is deferred to the next Update rather than opened immediately.
            _showErrorPopup = true;
        }
    }
}
