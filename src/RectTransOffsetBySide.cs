/*
 * Moves a RectTransform's anchored position away from its anchor by a multiple of its own size in
 * one direction, plus a fixed offset, recomputing on Start and on every dimension change, in the
 * editor too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RectTransOffsetBySide : MonoBehaviour {
    // EDITOR
    [SerializeField]
    private OffsetDirection _offsetDirection = OffsetDirection.Left;
    [SerializeField]
    private Vector2 _offset = Vector2.zero;
    [SerializeField]
    private bool _useLongestSide = false;
    [SerializeField]
    private RectTransform _rectTransform = null;
    [SerializeField]
    private float _proportionalOffset = 1;

    // CODE
    void Start() {
        Offset();
    }

    private void OnRectTransformDimensionsChange() {
        Offset();
    }

    private void Offset() {
        // break fast
        if (_rectTransform == null) {
            return;
        }

        Vector2 sizeDelta = _rectTransform.rect.size;

        // Both axes then use the larger side, so a 100 by 50 rect moves 100 up or down as well as
        // sideways.
        if (_useLongestSide) {
            float hyp = Mathf.Max(sizeDelta.x, sizeDelta.y);
            sizeDelta.x = sizeDelta.y = hyp;
        }

        Vector2 newPos = Vector2.zero;
        switch(_offsetDirection) {
            case OffsetDirection.Down:
                newPos = new Vector2(0.0f, -sizeDelta.y * _proportionalOffset) + _offset;
                break;
            // Example: Left with a 100 by 50 rect, proportion 1 and _offset (5, 0) gives (-95, 0).
            case OffsetDirection.Left:
                newPos = new Vector2(-sizeDelta.x * _proportionalOffset, 0.0f) + _offset;
                break;
            case OffsetDirection.Right:
                newPos = new Vector2(sizeDelta.x * _proportionalOffset, 0.0f) + _offset;
                break;
            case OffsetDirection.Up:
                newPos = new Vector2(0.0f, sizeDelta.y * _proportionalOffset) + _offset;
                break;
        }
        _rectTransform.anchoredPosition = newPos;
    }

    private enum OffsetDirection {
        Left,
        Up,
        Right,
        Down
    }
}
