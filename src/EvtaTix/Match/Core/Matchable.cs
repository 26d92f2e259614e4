/*
 * Board state that waits for a tap that makes a match. On entry the pause button is enabled. If a
 * level-test AI player exists, its next move is tried at once. Otherwise device rotation is
 * allowed, and turning a booster button on switches to Boosting. A matching tap stores the match,
 * spends a move and goes to Matching, while a non-match gives feedback and clears the selection.
 * Leaving turns off pause and rotation and raises LEAVING_MATCHABLE.
 */
namespace EvtaTix.Match.Core
{
    using EvtaTix.Enumerations;
    using UnityEngine;

    public class Matchable : BoardPieceSelectState
    {
        protected override void BeginState()
        {
            Events.Instance.Raise(new BoardHUDUpdateEvent { Event = BoardHUDUpdateEvent.UpdateEvent.ENABLE_PAUSE_BUTTON });
            // The AI path adds no booster listener and does not unlock rotation. If its move
            // yields no match, the state stays here with touch input still active from the base
            // Begin.
            if (SingletonGameObject<LevelTestManager>.Exists && SingletonGameObject<LevelTestManager>.Instance.AIPlayer != null)
            {
                BoardMoveData bestMove = SingletonGameObject<LevelTestManager>.Instance.AIPlayer.GetNextMove();
                // Only the first piece of the AI move is used, and the solver finds the match
                // again from it.
                BoardBaseObject firstBoardPiece = bestMove.MatchedPieces[0];
                MatchInfo info = MatchSolver.GetMatches(_context.CurrentBoard, firstBoardPiece);
                if (info != null)
                {
                    // A new MatchesInfo replaces any earlier one, and Matching reads
                    // CurrentMatches in its Begin.
                    _context.CurrentMatches = new MatchesInfo();
                    _context.CurrentMatches.AddMatchInfo(info);
                    _context.CurrentSession.DecreaseMoves();
                    _machine.ChangeState<Matching>();
                }
            }
            else
            {
                // Allow the user to rotate the device while the board is matchable
                SingletonGameObject<UIManager>.Instance.EnableAllOrientation(UIManager.BlockRotationType.Default);
                Events.Instance.AddListener<BoosterUIEvent>(BoosterUIEventHandler, false);
            }
        }

        protected override void EndState()
        {
            Events.Instance.Raise(new BoardHUDUpdateEvent { Event = BoardHUDUpdateEvent.UpdateEvent.DISABLE_PAUSE_BUTTON });
            Events.Instance.RemoveListener<BoosterUIEvent>(BoosterUIEventHandler);
            SingletonGameObject<UIManager>.Instance.DisableAllOrientation(UIManager.BlockRotationType.Default);
            Events.Instance.Raise(new BoardStateEvent
            {
                Event = BoardStateEvent.StateEvent.LEAVING_MATCHABLE
            });
        }

        public override void Update(float deltaTime)
        {
        }

        protected override void FirstBoardPieceSelected(BoardBaseObject firstBoardPiece, Vector2 touchPosition)
        {
            // Null means the tapped piece is not part of any match.
            MatchInfo info = MatchSolver.GetMatches(_context.CurrentBoard, firstBoardPiece);
            if (info != null)
            {
                _context.CurrentMatches = new MatchesInfo();
                _context.CurrentMatches.AddMatchInfo(info);
                _context.CurrentSession.DecreaseMoves();
                _machine.ChangeState<Matching>();
            }
            else
            {
                if (firstBoardPiece.Info.IsMovable)
                {
                    // Tap feedback plays only for movable pieces, but the selection is cleared
                    // either way.
                    SingletonGameObject<VFXManager>.Instance.TapRelease(firstBoardPiece);
                    SingletonGameObject<AudioManager>.Instance.PlaySound(AudioIdentifier.MISMATCH);
                }

                // Clearing makes the next tap a first selection again, so the empty second-piece
                // and unselect hooks are never reached.
                ClearSelection();
            }
        }

        protected override void FirstBoardPieceUnSelected(BoardBaseObject firstBoardPiece)
        {
        }

        protected override void SecondBoardPieceSelected(BoardBaseObject firstBoardPiece, BoardBaseObject secondBoardPiece, Vector2 touchPosition)
        {
        }

        protected override void PreClearSelection(BoardBaseObject firstBoardPiece)
        {
        }

        private void BoosterUIEventHandler(BoosterUIEvent msg)
        {
            // Turning a button off is ignored here, and only turning one on leaves for Boosting.
            if (msg.Event == BoosterUIEvent.UpdateEvent.BOOSTER_BUTTON_TOGGLED && msg.Enabled)
            {
                // Stored before the switch so Boosting finds the booster when it starts.
                _context.CurrentBooster = msg.SelectedBooster;
                _machine.ChangeState<Boosting>();
            }
        }
    }
}
