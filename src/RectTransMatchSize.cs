/*
 * Keeps every target RectTransform the same width and height as a source RectTransform, applying
 * the size on Start and whenever this object's rect dimensions change, in edit mode too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RectTransMatchSize : MonoBehaviour {
    // EDITOR
    [SerializeField]
    private RectTransform _rectTransform = null;
    [SerializeField]
    private RectTransform[] _targetTransforms = null;

    // CODE
    void Start() {
        MatchSize();
    }

    private void OnRectTransformDimensionsChange() {
        MatchSize();
    }

    private void MatchSize() {
        // break fast
        if (_rectTransform == null || _targetTransforms == null) {
            return;
        }

        // Size is applied per axis with current anchors, so stretched targets end up at this size
        // as well.
        Vector2 size = _rectTransform.rect.size;
        
        foreach (RectTransform rectTransform in _targetTransforms) {
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
        }
    }
}
