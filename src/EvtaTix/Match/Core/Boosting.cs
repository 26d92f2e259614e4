/*
 * Applies a chosen booster to the tapped piece. Turning a booster button on clears the selection
 * and stores that booster, and turning it off returns to Matchable. The first tapped piece runs
 * the booster. On success the use is recorded and the machine moves to Matching, either at once
 * or, for the single breaker, after its visual effect ends. The second-selection, unselect and
 * pre-clear hooks do nothing here.
 */
using System;
using EvtaTix.Enumerations;
using UnityEngine;

namespace EvtaTix.Match.Core
{
    public class Boosting : BoardPieceSelectState
    {
        private bool _usingBooster;
        /// <summary>
        /// Setting true also disables the booster buttons, and setting false raises nothing.
        /// </summary>
        protected bool UsingBooster
        {
            get { return _usingBooster; }
            set
            {
                _usingBooster = value;
                if (value)
                {
                    // Disable booster buttons while a booster is in use
                    Events.Instance.Raise(new BoardHUDUpdateEvent { Event = BoardHUDUpdateEvent.UpdateEvent.DISABLE_BOOSTER_BUTTONS });
                }
            }
        }

        protected override void BeginState()
        {
            Events.Instance.AddListener<BoosterUIEvent>(BoosterUIEventHandler, false);
            // Reset on each entry, after the base Begin has re-enabled the buttons.
            UsingBooster = false;
        }

        protected override void EndState()
        {
            Events.Instance.RemoveListener<BoosterUIEvent>(BoosterUIEventHandler);
        }

        public override void Update(float deltaTime)
        {
        }

        protected override void FirstBoardPieceSelected(BoardBaseObject firstBoardPiece, Vector2 touchPosition)
        {
            // Once a booster has fired, further taps do nothing until the state changes.
            if (UsingBooster)
                return;

            // Store the type before running ExecuteBooster.
            BoosterType type = _context.CurrentBooster.Type;
            // The booster gets a one-piece array and the row/column position from the base class,
            // not screen coordinates.
            bool success = _context.CurrentBooster.ExecuteBooster(_context, new[] {firstBoardPiece}, touchPosition, null);
            if (success)
            {
                UsingBooster = true;
                _context.GameRecorder.RecordBooster(type, firstBoardPiece.Info.Row, firstBoardPiece.Info.Column);

                // Other boosters leave at once. The single breaker waits for its effect callback,
                // which also plays the base match sound when the target is a base piece.
                if (type != BoosterType.SINGLE_BREAKER)
                {
                    _machine.ChangeState<Matching>();
                }
                else
                {
                    SingletonGameObject<VFXManager>.Instance.InitBoosterEffect(type, firstBoardPiece.transform.position, null, () =>
                    {
                        _machine.ChangeState<Matching>();

                        if (firstBoardPiece.Info.Type == BoardPieceType.BasePiece)
                        {
                            SingletonGameObject<AudioManager>.Instance.PlaySound(AudioIdentifier.BASE_MATCH);
                        }
                    }, null);
                }
            }
            else
            {
                // On failure the selection is dropped, so the next tap counts as a new first
                // selection.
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
            if (msg.Event == BoosterUIEvent.UpdateEvent.BOOSTER_BUTTON_TOGGLED)
            {
                if (msg.Enabled)
                {
                    // Switching boosters clears any pending selection before the new booster is
                    // stored.
                    ClearSelection();
                    _context.CurrentBooster = msg.SelectedBooster;
                }
                else
                {
                    _machine.ChangeState<Matchable>();
                }
            }
        }
    }
}
