using HutongGames.PlayMaker;
using EvtaTix.Match.Core;
using System;

namespace EvtaTix.Playmaker.Actions
{
    /// <summary>
    /// Waits for a board state event of the chosen kind and, when that kind is STATE_CHANGED, also for
    /// the chosen board state.
    /// </summary>
    [ActionCategory("Redemption")]
    public class WaitForGameBoardState : FsmStateAction
    {
        /*
        /// -----------------------------------------------------------------------------------------
        /// Variables
        /// -----------------------------------------------------------------------------------------
        */
        [RequiredField]
        public BoardStateEvent.StateEvent BoardEventType;

        /// <summary>
        /// Only used when BoardEventType is STATE_CHANGED; other event kinds ignore it.
        /// </summary>
        public BoardState BoardStateToWait;

        /// <summary>
        /// Optional event sent after finishing; null means only Finish is called.
        /// </summary>
        public FsmEvent finishEvent;
        private Type _boardState;

        /*
        /// -----------------------------------------------------------------------------------------
        /// Public Methods
        /// -----------------------------------------------------------------------------------------
        */
        public override void Reset()
        {
            finishEvent = null;
        }

        public override void OnEnter()
        {
            // Maps the enum to the board state class used in events; any unlisted value falls back
            // to Preparation.
            switch (BoardStateToWait)
            {
                case BoardState.Matchable:
                    _boardState = typeof(Matchable);
                    break;
                case BoardState.Matching:
                    _boardState = typeof(Matching);
                    break;
                case BoardState.Boosting:
                    _boardState = typeof(Boosting);
                    break;
                case BoardState.Preparation:
                default:
                    _boardState = typeof(Preparation);
                    break;
            }

            Events.Instance.AddListener<BoardStateEvent>(OnBoardStateEvent, false);
        }

        public override void OnExit()
        {
            Events.Instance.RemoveListener<BoardStateEvent>(OnBoardStateEvent);
        }

        private void OnBoardStateEvent(BoardStateEvent evt)
        {
            if (evt.Event != BoardEventType)
                return;

            // For STATE_CHANGED, the state type must match exactly, so subclasses of the target state
            // do not count.
            if (BoardEventType == BoardStateEvent.StateEvent.STATE_CHANGED)
            {
                if (evt.CurrentStateType != _boardState)
                    return;
            }

            // Finish comes before the event; sending finishEvent leaves the state, which removes
            // the listener in OnExit.
            Finish();
            if (finishEvent != null)
                Fsm.Event(finishEvent);
        }
    }
}
