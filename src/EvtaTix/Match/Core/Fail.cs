/*
 * Handles a lost level once per visit to this state. Level editing raises a Lose stat and ends the
 * level unless the AI plays, unsolvable boards end at once, and otherwise an out-of-moves popup
 * opens.
 */
namespace EvtaTix.Match.Core
{
    public class Fail : RGState<BoardManager>
    {
        private bool _showedLossPopup;

        public override void Begin()
        {
            // Reset on each entry so each visit handles the loss exactly once.
            _showedLossPopup = false;
        }

        public override void Reason()
        {
            if (_showedLossPopup) return;

            _showedLossPopup = true;
            if (_context.CurrentSession.LevelEditingEnabled)
            {
                // Level editing mode
                Events.Instance.Raise(new LevelStatEvent { Type = LevelStatEvent.EventType.Lose });
                if (!SingletonGameObject<LevelTestManager>.Instance.ShouldUseAI)
                    _context.HandleLevelLoss();
            }
            else if (_context.InSolvable)
            {
                _context.HandleLevelLoss();
            }
            else
            {
                SingletonGameObject<UIManager>.Instance.OpenPopup<OutOfMovesPopupController>(null, false, true).Init();
            }
        }

        public override void Update(float deltaTime)
        {
        }
    }
}
