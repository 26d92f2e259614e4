using System.Collections.Generic;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// The board after a turn: it waits for the board to settle, runs the post-turn actions once
    /// for a move that was made, lets the collectors take their pieces (those are handled by
    /// Matching), and goes to Stable once nothing is left to do. Hints start again when the board
    /// is stable.
    /// </summary>
    public class Unstable : RGState<BoardManager>
    {
        private float _settleTimer;
        private bool _postTurnStarted;
        private bool _postTurnComplete;

        public override void Begin()
        {
            _settleTimer = 0f;
            _postTurnStarted = false;
            _postTurnComplete = false;
            _context.StopCheckingForMoves();
        }

        public override void Update(float deltaTime)
        {
            Board board = _context.CurrentBoard;
            if (board.UpdateBoard(0) || board.CheckAnyPieceMoving())
            {
                _settleTimer = 0f;
                return;
            }

            _settleTimer += deltaTime;
            if (_settleTimer <= EvtaTix.Constants.Constants.BoardSettleWaitingDuration)
            {
                return;
            }

            if (!_postTurnStarted)
            {
                _postTurnStarted = true;
                if (!_context.CurrentSession.TurnMade || _context.StartPostTurnActions(OnPostTurnComplete) <= 0f)
                {
                    _postTurnComplete = true;
                }

                _context.CurrentSession.TurnMade = false;
                _settleTimer = 0f;
                return;
            }

            if (!_postTurnComplete)
            {
                return;
            }

            List<BoardBaseObject> collected = board.CollectAllPieces();
            if (collected.Count > 0)
            {
                _context.CollectedPieces = collected;
                _machine.ChangeState<Matching>();
                return;
            }

            _machine.ChangeState<Stable>();
            _context.StartCheckingForMoves();
        }

        private void OnPostTurnComplete()
        {
            _postTurnComplete = true;
        }
    }
}
