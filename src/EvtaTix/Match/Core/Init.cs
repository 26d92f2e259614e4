/*
 * Opening board state. The first Reason starts the game-mode banner, and the pre-level boosters
 * run only once the board doors have opened. After those boosters report completion, Update times
 * how long the board stays still, and Reason moves to Unstable once that time passes
 * BoardSettleWaitingDuration.
 */
using EvtaTix.Constants;

namespace EvtaTix.Match.Core
{
    public class Init : RGState<BoardManager>
    {
        /// <summary>
        /// Seconds of stillness since the last board activity. It is zeroed whenever anything
        /// updates or moves.
        /// </summary>
        private float _pauseTimer;
        private bool _prelevelSequenceStarted;
        private bool _prelevelSequenceComplete;

        public override void Begin()
        {
            _pauseTimer = 0;
            _prelevelSequenceComplete = false;
            _prelevelSequenceStarted = false;
            Events.Instance.AddListener<BoardDoorsOpenedEvent>(OnBoardDoorsOpened);
        }

        private void OnBoardDoorsOpened(BoardDoorsOpenedEvent ev)
        {
            ExecutePrelevelBoosters();
        }

        public override void Reason()
        {
            if (!_prelevelSequenceStarted)
            {
                // This won't overlap with pre level booster, since we no longer run pre-level boosters until the board doors are opened
                _prelevelSequenceStarted = true;
                _context.InitGameModeBannner();
            }

            // Needs both a board and the completed pre-level sequence before the settle timer can
            // count.
            if (_context.CurrentBoard == null || !_prelevelSequenceComplete) return;

            // need to wait for a while to make sure the board is stable.
            if (_pauseTimer > Constants.Constants.BoardSettleWaitingDuration)
            {
                _machine.ChangeState<Unstable>();
            }
        }

        public override void Update(float deltaTime)
        {
            if (_context.CurrentBoard == null || !_prelevelSequenceComplete) return;

            // UpdateBoard(0) returning true, or any moving piece, counts as activity and restarts
            // the wait. For example, one frame of motion after 0.9 s of stillness sets the timer
            // back to 0.
            if (!_context.CurrentBoard.UpdateBoard(0) && !_context.CurrentBoard.CheckAnyPieceMoving())
            {
                _pauseTimer += deltaTime;
            }
            else
            {
                _pauseTimer = 0;
            }
        }

        public override void End()
        {
            // Unsubscribing here keeps a later doors event from starting the boosters again once
            // the board has left Init.
            Events.Instance.RemoveListener<BoardDoorsOpenedEvent>(OnBoardDoorsOpened);
            Events.Instance.Raise(new BoardStateEvent { CurrentStateType = typeof(Init), Event = BoardStateEvent.StateEvent.LEAVING_INIT });
        }

        private void PrelevelSequenceComplete()
        {
            _prelevelSequenceComplete = true;
            Events.Instance.Raise(new BoardStateEvent { CurrentStateType = typeof(Init), Event = BoardStateEvent.StateEvent.PRE_LEVEL_SEQUENCE_COMPLETED });
        }

        private void ExecutePrelevelBoosters()
        {
            // The callback sets the completion flag that unlocks the settle wait.
            _context.ExecutePrelevelBoosters(PrelevelSequenceComplete);
        }
    }
}
