namespace EvtaTix.Match.Core
{
    /// <summary>
    /// This is the state before the board got to the matchable state. All preparations for the matchable state are done here.
    /// </summary>
    public class Preparation : RGState<BoardManager>
    {
        /// <summary>
        /// This flag is only set to false in the shown code, so Reason moves on to Matchable on the
        /// first check.
        /// </summary>
        private bool _waitingForPreparations;

        public override void Begin()
        {
            _waitingForPreparations = false;
            // Symbols are updated before Matchable is entered, so the board shows its current
            // state when input opens.
            _context.UpdateRegularPieceSymbols();
        }

        public override void Reason()
        {
            if (!_waitingForPreparations)
            {
                _machine.ChangeState<Matchable>();
            }
        }

        public override void Update(float deltaTime)
        {
        }

        public override void End()
        {
        }
    }
}
