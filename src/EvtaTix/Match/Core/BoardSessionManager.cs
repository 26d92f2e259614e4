/*
 * Holds per-level match state: moves left and made, target counts per objective, and whether the
 * level is won. Init registers a CollectEvent listener that OnDestroy must remove. Each collect of
 * a tracked objective lowers its count and starts a mode-specific HUD tween on the BoardManager.
 * IsLevelObjectivesMet reports a win once every target count is zero and raises LevelComplete only
 * the first time, while IsLevelConstraintsMet reports running out of moves.
 */
using System.Collections.Generic;

namespace EvtaTix.Match.Core
{
    public class BoardSessionManager
    {
        private int _moves;

        public BoardSessionManager()
        {
        }
        
        public bool TurnMade { get; set; }
        public bool LevelEditingEnabled { get; set; }
        public GameMode Mode { get; private set; }
        
        /// <summary>
        /// Every assignment, including the one in Init, raises UPDATE_MOVES with the new value.
        /// ResetMoves writes the field directly and so raises nothing.
        /// </summary>
        public int Moves
        {
            get
            {
                return _moves;
            }
            set
            {
                _moves = value;
                
                Events.Instance.Raise(new BoardHUDUpdateEvent()
                {
                    Event = BoardHUDUpdateEvent.UpdateEvent.UPDATE_MOVES,
                    Moves = _moves
                });
            }
        }
        //Internal counter to keep track of the number of user clicks.
        public int MovesMade { get; private set; }

        //Internal counter to keep track of the number of moves remaining in the case of a win.
        public int MovesRemaining { get; private set; }
        public int LevelId { get; private set; }
        
        public int MaxAllowedCollectiblesOnBoard { get; private set; }
        
        /// <summary>
        /// Initial amount of collectibles on boards at the beginning of the level at tile setup
        /// </summary>
        public int InitialCollectibleCount { get; private set; }
        
        /// <summary>
        /// This is for traditional combo modes, that's why we are not using custom dictionary here
        /// </summary>
        public Dictionary<string, int> TotalTargets { get; private set; }
        public bool IsLevelSucceed { get; private set; }
        public int CurrentOutOfMovesCount { get; set; }
        public bool SpreaderRemovedLastTurn { get; set; }
        public bool IsLeagueLevel { get; set; }

        public void Init(SingleLevelProfile level)
        {
            // Pair each Init with OnDestroy; otherwise OnCollect stays registered and a later Init
            // adds it again.
            Events.Instance.AddListener<CollectEvent>(OnCollect);
            
            Moves = level.Moves;
            MovesMade = 0;
            // Starts at the full move count and is overwritten with the current Moves at the
            // moment the level is won.
            MovesRemaining = Moves;
            LevelId = level.LevelID;
            Mode = level.GameType;
            IsLevelSucceed = false;
            TurnMade = false;
            TotalTargets = level.GetTotalTargets();
            SpreaderRemovedLastTurn = false;

            if(Mode == GameMode.Collection)
            {
                //just get the values from the beginning!
                LevelObjective levelObjective = level.LevelBoards[0].BoardObjectives;
                // Only Collection mode sets these two values; in other modes they keep their
                // values from an earlier Init, or zero.
                MaxAllowedCollectiblesOnBoard = levelObjective.CollectibleMaxAllowedOnBoard;
                InitialCollectibleCount = levelObjective.CollectibleInitalCount;
            }
        }
        
        public void DecreaseMoves()
        {
            // Does nothing at zero, so this method never drives Moves below zero. Example: Moves 1
            // becomes 0, MovesMade goes up by one and TurnMade is set.
            if (Moves > 0)
            {
                Moves--;
                MovesMade++;
                TurnMade = true;
            }
        }
        
        public void ResetMoves()
        {
            _moves = 0;
        }
        
        public void IncreaseObjectives(string objective)
        {
            // Untracked names and negative counts are ignored. Example: "red" at 0 becomes 1,
            // which makes that objective count again in IsObjective and IsLevelObjectivesMet.
            if (!TotalTargets.ContainsKey(objective) || TotalTargets[objective] < 0)
            {
                return;
            }

            TotalTargets[objective]++;
            
            Events.Instance.Raise(new BoardHUDUpdateEvent()
            {
                Event = BoardHUDUpdateEvent.UpdateEvent.INCREASE_TARGET_COUNT,
                Name = objective
            });
        }

        public void OnDestroy()
        {
            Events.Instance.RemoveListener<CollectEvent>(OnCollect);
        }

        private void OnCollect(CollectEvent msg)
        {
            // Collects of untracked names, or of targets already at zero, are ignored, so counts
            // never drop below zero here.
            if (!TotalTargets.ContainsKey(msg.Name) || TotalTargets[msg.Name] <= 0)
            {
                return;
            }

            TotalTargets[msg.Name]--;

            var msgCollectedTile = new BoardHUDUpdateEvent()
            {
                Event = BoardHUDUpdateEvent.UpdateEvent.DECREASE_TARGET_COUNT,
                Name = msg.Name,
                OriginatedPosition = msg.Position,
                Delay = msg.Delay,
                SpecialId = msg.SpecialId,
                OriginatedRotation = msg.Rotation
            };

            // Generic and Invasion share the objective tween, and Collection passes its index and
            // total for multi-event collects. Any other mode gets no tween, although its count
            // still drops.
            if (Mode == GameMode.Generic)
            {
                SingletonGameObject<BoardManager>.Instance.InitObjectiveTween(msgCollectedTile, msg.Color, msg.SkipTween);
            }
            else if (Mode == GameMode.Collection)
            {
                SingletonGameObject<BoardManager>.Instance.InitCollectionTween(msgCollectedTile, msg.IndexOfMultipleEvents, msg.TotalEvents);
            }
            else if (Mode == GameMode.ClearBehindBoard)
            {
                SingletonGameObject<BoardManager>.Instance.InitBehindBoardPieceTween(msgCollectedTile);
            }
            else if (Mode == GameMode.Invasion)
            {
                SingletonGameObject<BoardManager>.Instance.InitObjectiveTween(msgCollectedTile, msg.Color, msg.SkipTween);
            }
        }

        public bool IsLevelObjectivesMet()
        {
            // Survive mode never wins by objectives. An empty target set counts as met, and once
            // won the method keeps returning true without raising again. Example: {red:0, blue:2}
            // gives false; when blue reaches 0 it raises LevelComplete with MovesRemaining set to
            // the current Moves and returns true.
            if(Mode == GameMode.Survive)
            {
                return false;
            }

            if (IsLevelSucceed)
            {
                return true;
            }

            foreach (int count in TotalTargets.Values)
            {
                if (count != 0)
                {
                    return false;
                }
            }

            if (!IsLevelSucceed)
            {
                MovesRemaining = Moves;
                Events.Instance.Raise(new LevelEvent()
                {
                    LevelID = LevelId,
                    Type = LevelEvent.EventType.LevelComplete,
                    MovesRemaining = MovesRemaining,
                    MovesMade = MovesMade
                });
            }

            IsLevelSucceed = true;

            return true;
        }
        
        public bool IsLevelConstraintsMet()
        {
            // True only when Moves is exactly zero.
            if(Moves == 0)
            {
                return true;
            }

            return false;
        }

        public bool IsObjective(string objectID)
        {
            // True while the object is a tracked target with a non-zero count, negative counts
            // included. False when the count is zero, the name is untracked, or targets are not
            // set yet.
            Dictionary<string, int> holder = TotalTargets;

            if (holder != null && holder.ContainsKey(objectID))
            {
                if (holder[objectID] == 0)
                {
                    return false;
                }
                return true;
            }
            return false;
        }
    }
}
