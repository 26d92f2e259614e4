/*
 * Turns finished touches into board-piece selections for a board state machine, and leaves what a
 * selection means to subclasses through abstract hooks. Begin clears any selection, subscribes to
 * touch events, enables the booster buttons and then calls BeginState, and End undoes these steps
 * and calls EndState last. Each ended touch is raycast against the scrim layer or the board layer
 * and filtered by moving pieces and optional coordinate limits. It then becomes a first selection,
 * a second selection or a deselection of the same piece. The only state is the first selected
 * piece, which ClearSelection resets after handing it to PreClearSelection.
 */
using System;
using EvtaTix.Constants;
using EvtaTix.Enumerations;
using UnityEngine;

namespace EvtaTix.Match.Core
{
    public abstract class BoardPieceSelectState : RGState<BoardManager>
    {
        /// <summary>
        /// Null means nothing is selected. Only the touch handler sets it, and ClearSelection
        /// resets it.
        /// </summary>
        private BoardBaseObject FirstSelectedBoardPiece { get; set; }

        protected abstract void BeginState();

        protected abstract void EndState();

        /// <summary>
        /// Note that in some cases touch position can differ from the regular first board piece's row and column.
        /// </summary>
        protected abstract void FirstBoardPieceSelected(BoardBaseObject firstBoardPiece, Vector2 touchPosition);

        protected abstract void FirstBoardPieceUnSelected(BoardBaseObject firstBoardPiece);

        protected abstract void SecondBoardPieceSelected(BoardBaseObject firstBoardPiece, BoardBaseObject secondBoardPiece, Vector2 touchPosition);

        protected abstract void PreClearSelection(BoardBaseObject firstBoardPiece);

        /// <summary>
        /// PreClearSelection runs before the reset so subclasses still see the dropped piece, which
        /// is null when nothing was selected, for example on Begin.
        /// </summary>
        protected void ClearSelection()
        {
            PreClearSelection(FirstSelectedBoardPiece);
            FirstSelectedBoardPiece = null;
        }

        public override void Begin()
        {
            // Clearing first drops any selection left over from an earlier visit to this state.
            ClearSelection();
            Events.Instance.AddListener<TouchEvent>(TouchEventHandler);
            Events.Instance.Raise(new BoardHUDUpdateEvent { Event = BoardHUDUpdateEvent.UpdateEvent.ENABLE_BOOSTER_BUTTONS });
            BeginState();
        }

        public override void End()
        {
            Events.Instance.Raise(new BoardHUDUpdateEvent { Event = BoardHUDUpdateEvent.UpdateEvent.DISABLE_BOOSTER_BUTTONS });
            Events.Instance.RemoveListener<TouchEvent>(TouchEventHandler);
            ClearSelection();
            EndState();
        }

        private void TouchEventHandler(TouchEvent msg)
        {
            // Only ended touches count, so a piece is selected when the finger lifts, not when it
            // goes down.
            if (msg.TouchState != TouchPhase.Ended)
            {
                return;
            }

            int boardLayer;
            // While the scrim is on, the mask holds only the scrim layer, so only objects on that
            // layer can be hit.
            if (SingletonGameObject<ScrimController>.Instance.ScrimEnabled)
            {
                boardLayer = LayerMask.GetMask(Constants.Constants.ScrimLayerName);
            }
            else
            {
                boardLayer = LayerMask.GetMask(Constants.Constants.BoardRaycastLayerName);
            }

            // A zero direction makes the ray a point test at the touch position.
            RaycastHit2D raycastHit = Physics2D.Raycast(msg.TouchPoint, Vector2.zero, float.PositiveInfinity, boardLayer);

            BoardBaseObject boardBaseObject = null;
            if (raycastHit.collider != null)
                boardBaseObject = raycastHit.collider.gameObject.GetComponent<BoardBaseObject>();

            // Misses, hits without a BoardBaseObject and pieces still moving are ignored and leave
            // the selection unchanged.
            if (boardBaseObject == null || boardBaseObject.IsMoving)
            {
                return;
            }

            // A null list means no limit. An empty list rejects every touch, because isPermitted
            // stays false.
            if (msg.RestrictedBoardCoordinates != null)
            {
                bool isPermitted = false;
                foreach (BoardCoordinates coordinates in msg.RestrictedBoardCoordinates)
                {
                    if (coordinates.row == boardBaseObject.Info.Row && coordinates.column == boardBaseObject.Info.Column)
                    {
                        isPermitted = true;
                        break;
                    }
                }

                if (!isPermitted)
                {
                    return;
                }
            }

            // A first tap selects. A tap on a different piece completes a pair. A tap on the same
            // piece deselects it.
            if (FirstSelectedBoardPiece == null)
            {
                FirstSelectedBoardPiece = boardBaseObject;
                FirstBoardPieceSelected(boardBaseObject, GetRowColPosition(boardBaseObject, msg.TouchPoint));
                Events.Instance.Raise(new BoardStateEvent { Event = BoardStateEvent.StateEvent.FIRST_BOARD_PIECE_SELECTED });
            }
            else if (FirstSelectedBoardPiece != boardBaseObject)
            {
                // An immovable second piece is ignored, and the first piece stays selected.
                if (!boardBaseObject.Info.IsMovable)
                {
                    return;
                }
                // The position passed is the second piece's row and column, not the raw touch, and
                // the selection is cleared right after so the next tap starts fresh.
                SecondBoardPieceSelected(FirstSelectedBoardPiece, boardBaseObject, GetRowColPosition(boardBaseObject, msg.TouchPoint));
                ClearSelection();
            }
            else
            {
                // The piece is kept in a local because ClearSelection nulls the property before
                // the unselect hook runs.
                BoardBaseObject prevFirstSelected = FirstSelectedBoardPiece;
                ClearSelection();
                FirstBoardPieceUnSelected(prevFirstSelected);
            }
        }

        /// <summary>
        /// Returns (row, column) packed as x and y. For a TwoByTwoImmovable piece it checks the
        /// slots at col+1, row-1, and row-1/col+1 in that order. For example, an anchor at (5,2)
        /// with the touch inside slot (4,3) yields (4,3). A touch in none of them keeps the anchor.
        /// </summary>
        private Vector2 GetRowColPosition(BoardBaseObject selectedObj, Vector3 touchPosition)
        {
            Vector2 rowAndCol = new Vector2(selectedObj.Info.Row, selectedObj.Info.Column);
            touchPosition.z = 0.0f;
            if (selectedObj.Info.Type == BoardPieceType.TwoByTwoImmovable)
            {
                int row = selectedObj.Info.Row;
                int col = selectedObj.Info.Column;
                if (_context.CurrentBoard.GetSlot(row, col + 1).ContainsPoint(touchPosition))
                {
                    rowAndCol.y = col + 1;
                }
                else if (_context.CurrentBoard.GetSlot(row - 1, col).ContainsPoint(touchPosition))
                {
                    rowAndCol.x = row - 1;
                }
                else if (_context.CurrentBoard.GetSlot(row - 1, col + 1).ContainsPoint(touchPosition))
                {
                    rowAndCol.x = row - 1;
                    rowAndCol.y = col + 1;
                }
            }
            return rowAndCol;
        }
    }
}
