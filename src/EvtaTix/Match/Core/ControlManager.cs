/*
 * Turns mouse or first-touch input into TouchEvent messages for the match board. Each frame,
 * unless time is paused or a popup blocks input, it reads the touch or mouse phase and converts
 * the screen point to a world point with ControlCamera. It raises an event only when that point
 * lies within BoardMaskRenderer's bounds. BoardControlEvent sets or clears a list of restricted
 * board coordinates, which is attached to every TouchEvent and also changes how popups block
 * input. Init must be called to set the platform flag and subscribe, and OnDestroy unsubscribes.
 */
using System.Collections.Generic;
using EvtaTix.Constants;
using EvtaTix.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;

namespace EvtaTix.Match.Core
{
    public class ControlManager : SingletonGameObject<ControlManager>
    {
        public Camera ControlCamera;
        public Renderer BoardMaskRenderer;

        /// <summary>
        /// Null means unrestricted; the list is held by reference as the event sender supplied it.
        /// </summary>
        private List<BoardCoordinates> _customRestrictedCoords = null;
        /// <summary>
        /// Stays false until Init runs, so before then Update takes the desktop path.
        /// </summary>
        private bool _isMobilePlatform;
        /// <summary>
        /// Start of the current press, set on a touch Began or on mouse down, even when it falls
        /// outside the board.
        /// </summary>
        private Vector3 _firstTouchPoint;

        private bool _popupBlockingInput;
        private bool _sequenceBlockingInput;

        public void Init()
        {
            _customRestrictedCoords = null;
            _isMobilePlatform = Application.isMobilePlatform;

            _popupBlockingInput = false;
            _sequenceBlockingInput = false;

            Events.Instance.AddListener<PopupEvent>(HandlePopupEvent);
            Events.Instance.AddListener<BoardControlEvent>(HandleBoardControlEvent);
        }

        public override void OnDestroy()
        {
            Events.Instance.RemoveListener<BoardControlEvent>(HandleBoardControlEvent);
            Events.Instance.RemoveListener<PopupEvent>(HandlePopupEvent);
            base.OnDestroy();
        }

        private void HandlePopupEvent(PopupEvent e)
        {
            // Blocks while any popup remains, except when coordinates are restricted and exactly
            // one popup is left. Restricted with 1 remaining lets input through; 2 remaining
            // blocks; unrestricted with 1 remaining blocks; 0 remaining never blocks.
            if (e.PopupCountRemaining > 0 && (_customRestrictedCoords == null || e.PopupCountRemaining > 1))
            {
                _popupBlockingInput = true;
            }
            else
            {
                _popupBlockingInput = false;
            }
        }

        private void HandleBoardControlEvent(BoardControlEvent msg)
        {
            switch (msg.Event)
            {
                case BoardControlEvent.EventType.RESTRICT_BOARD_INPUT:
                    // Stored as given; a null list here acts the same as unrestricting.
                    _customRestrictedCoords = msg.RestrictedInputCoordinates;
                    break;

                case BoardControlEvent.EventType.UNRESTRICT_BOARD_INPUT:
                    _customRestrictedCoords = null;
                    break;
            }
        }

        private void Update()
        {
            // A zero timeScale counts as paused, and no input is read.
            if (Time.timeScale == 0.0f)
            {
                return;
            }
            if (_popupBlockingInput || _sequenceBlockingInput)
            {
                return;
            }

            if (_isMobilePlatform)
            {
                MobileUpdate();
            }
            else
            {
                DesktopUpdate();
            }
        }

        private void MobileUpdate()
        {
            // Only touch 0 is read, and Stationary and Canceled phases raise nothing, though
            // TouchCount reports every active touch.
            if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
            {
                // The ray origin serves as the touch's world point.
                _firstTouchPoint = ControlCamera.ScreenPointToRay(Input.GetTouch(0).position).origin;

                if (TouchPointInBoundCheck(_firstTouchPoint))
                {
                    Events.Instance.Raise(new TouchEvent()
                    {
                        TouchPoint = _firstTouchPoint,
                        TouchState = TouchPhase.Began,
                        TouchCount = Input.touchCount,
                        RestrictedBoardCoordinates = _customRestrictedCoords
                    });
                }
            }
            else if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                // Each moved frame is checked on its own, so a drag can leave the bounds and come
                // back.
                Vector3 currentTouchPoint = ControlCamera.ScreenPointToRay(Input.GetTouch(0).position).origin;

                if (TouchPointInBoundCheck(currentTouchPoint))
                {
                    Events.Instance.Raise(new TouchEvent()
                    {
                        TouchPoint = currentTouchPoint,
                        TouchState = TouchPhase.Moved,
                        TouchCount = Input.touchCount,
                        RestrictedBoardCoordinates = _customRestrictedCoords
                    });
                }
            }
            else if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                Vector3 currentTouchPoint = ControlCamera.ScreenPointToRay(Input.GetTouch(0).position).origin;

                if (TouchPointInBoundCheck(currentTouchPoint))
                {
                    Events.Instance.Raise(new TouchEvent()
                    {
                        TouchPoint = currentTouchPoint,
                        TouchState = TouchPhase.Ended,
                        TouchCount = Input.touchCount,
                        RestrictedBoardCoordinates = _customRestrictedCoords
                    });
                }
            }
        }

        private void DesktopUpdate()
        {
            // Mouse events always report a TouchCount of 1.
            if (Input.GetMouseButtonDown(0))
            {
                _firstTouchPoint = ControlCamera.ScreenPointToRay(Input.mousePosition).origin;

                if (TouchPointInBoundCheck(_firstTouchPoint))
                {
                    Events.Instance.Raise(new TouchEvent()
                    {
                        TouchPoint = _firstTouchPoint,
                        TouchState = TouchPhase.Began,
                        TouchCount = 1,
                        RestrictedBoardCoordinates = _customRestrictedCoords
                    });
                }
            }
            else if (Input.GetMouseButton(0))
            {
                Vector3 currentTouchPoint = ControlCamera.ScreenPointToRay(Input.mousePosition).origin;

                // A drag counts only if both the press point and the current point are on the
                // board.
                if (!TouchPointInBoundCheck(_firstTouchPoint) ||
                    !TouchPointInBoundCheck(currentTouchPoint))
                {
                    return;
                }

                // The comparison is with the press point, not the previous frame, so a held mouse
                // away from its start raises Moved every frame.
                if (!currentTouchPoint.Equals(_firstTouchPoint))
                {
                    Events.Instance.Raise(new TouchEvent()
                    {
                        TouchPoint = currentTouchPoint,
                        TouchState = TouchPhase.Moved,
                        TouchCount = 1,
                        RestrictedBoardCoordinates = _customRestrictedCoords
                    });
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                // Ended is raised when the release point is on the board, even if the press was
                // not.
                Vector3 currentTouchPoint = ControlCamera.ScreenPointToRay(Input.mousePosition).origin;

                if (TouchPointInBoundCheck(currentTouchPoint))
                {
                    Events.Instance.Raise(new TouchEvent()
                    {
                        TouchPoint = currentTouchPoint,
                        TouchState = TouchPhase.Ended,
                        TouchCount = 1,
                        RestrictedBoardCoordinates = _customRestrictedCoords
                    });
                }
            }
        }

        private bool TouchPointInBoundCheck(Vector3 point)
        {
            if (BoardMaskRenderer == null)
            {
                // Without a mask renderer no point is in bounds, so no TouchEvent is raised.
                return false;
            }

            // With z set to 0, a point counts only if the renderer's world-space bounds span z = 0
            // and contain its x and y.
            point.z = 0;

            return BoardMaskRenderer.bounds.Contains(point);
        }
    }
}
