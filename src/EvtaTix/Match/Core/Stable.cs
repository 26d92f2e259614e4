using EvtaTix.Constants;

namespace EvtaTix.Match.Core
{
    public class Stable : RGState<BoardManager>
    {
        private bool _isShuffling;
        private bool _oneTimeCheckCompleted;
        private bool _goToSuccess;
        private bool _goToFail;

        /// <summary>
        /// All flags are reset on entry, because one state instance handles every time the board
        /// settles.
        /// </summary>
        public override void Begin()
        {
            _isShuffling = false;
            _oneTimeCheckCompleted = false;
            _goToSuccess = false;
            _goToFail = false;
        }

        public override void Reason()
        {
            // Do a one time check for win/lose current state 
            if (!_oneTimeCheckCompleted)
            {
                // This flips a false flag to true, so the check runs only once per entry.
                _oneTimeCheckCompleted = !_oneTimeCheckCompleted;
                if (OneTimeConditionCheck()) return;
            }

            // Go to preparation for a possible solvable condition, even if there wasn't a solvable condition
            if (!_isShuffling && !_goToSuccess && !_goToFail)
            {
                // This runs only if the one-time check has not already changed state; while a
                // shuffle runs, the board stays here until it is done.
                _machine.ChangeState<Preparation>();
            }
        }

        public override void Update(float deltaTime)
        {
            // Wait for board to finish updating and then change to Success/Fail
            if (!_goToSuccess && !_goToFail) return;
            
            // Success or Fail waits until the HUD has caught up, so the result appears after the
            // final counts are shown.
            if (!_context.IsHUDUpdated()) return;

            if (_goToSuccess)
            {
                _machine.ChangeState<Success>();
            }

            if (_goToFail)
            {
                _machine.ChangeState<Fail>();
            }
        }

        private bool IsLevelPassed()
        {
            return _context.CurrentSession.IsLevelObjectivesMet();
        }

        private bool IsLevelFailed()
        {
            // A true result means the level's constraints have been used up, which counts as a
            // loss.
            return _context.CurrentSession.IsLevelConstraintsMet();
        }

        private bool OneTimeConditionCheck()
        {
            // Check for pending matches that were waiting for the board to settle
            if (_context.PendingMatches.Count != 0)
            {
                HandlePendingMatches();

                // If we actually had direct matches go to Matching
                if (_context.CurrentMatches.AllMatchesInfo.Count > 0)
                {
                    _machine.ChangeState<Matching>();
                    return true;
                }
                // If nothing was left, the empty match set is dropped so that Matching does not
                // pick it up later.
                _context.CurrentMatches = null;
            }

            // Win is checked before loss, so a final move that meets the objectives wins even if
            // it also uses up the constraints.
            if (IsLevelPassed()) // Check for win condition
            {
                _goToSuccess = true;
                return true;
            }

            if (IsLevelFailed()) // Check for lose condition
            {
                _goToFail = true;
                return true;
            }

            // With no valid move, a shuffle starts. Returning false leaves the state until
            // OnShuffleComplete clears the flag.
            if (MatchSolver.GetRandomMove(_context.CurrentBoard) == null)
            {
                _isShuffling = true;
                // No move left: shuffle the board, or change to Fail state if it can't be shuffled
                if (!_context.ShuffleBoard(true, OnShuffleComplete))
                {
                    _isShuffling = false;
                    _machine.ChangeState<Fail>();
                    return true;
                }
                return false;
            }

            _machine.ChangeState<Preparation>();
            return true;
        }

        private void HandlePendingMatches()
        {
            _context.CurrentMatches = new MatchesInfo();
            // ToArray takes a copy, so matches can be removed from the list while it is walked.
            foreach (MatchInfo info in _context.PendingMatches.ToArray())
            {
                // Remove comboMatches containing destroyed special pieces that shouldn't cause chains
                if (info.IsSpecialMatch && info.Origin.IsDestroyed)
                {
                    _context.PendingMatches.Remove(info);
                }
            }

            int totalPendingMatches = _context.PendingMatches.Count;
            if (totalPendingMatches == 0) return;

            // countToTake equals the list length, so all pending matches move into the current
            // matches.
            int countToTake = totalPendingMatches;
            // Move the pending matches into the current matches
            foreach (MatchInfo matchInfo in _context.PendingMatches.ToArray())
            {
                if (countToTake == 0) break;
                countToTake--;
                _context.PendingMatches.Remove(matchInfo);
                _context.CurrentMatches.AddMatchInfo(matchInfo);
            }
        }

        private void OnShuffleComplete()
        {
            _isShuffling = false;

            // Trigger shuffle stat here. This will trigger only if shuffle was successful.
            Events.Instance.Raise(new LevelEvent { Type = LevelEvent.EventType.Shuffle });
        }
    }
}
