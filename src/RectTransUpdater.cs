/*
 * While any ForceRebuildRectTransEvent requests are outstanding, marks a RectTransform's layout
 * for rebuild every frame, counting true events up and false events down.
 */
using UnityEngine;
using UnityEngine.UI;

public class RectTransUpdater : MonoBehaviour {
    // EDITOR
    [SerializeField]
    private RectTransform _rectTransform = null;
    private int _forceCount = 0;

    // CODE
    void Start() {
        _forceCount = 0;
        Events.Instance.AddListener<ForceRebuildRectTransEvent>(OnForceRebuildRectTransEvent);
    }

    private void OnDestroy() {
        Events.Instance.RemoveListener<ForceRebuildRectTransEvent>(OnForceRebuildRectTransEvent);
    }

    // Update is called once per frame
    void Update() {
        // Two true events and one false leave the count at 1 and rebuilding continues; extra false
        // events push it below 0, which also stops it.
        if (_forceCount <= 0)
            return;

        if (_rectTransform != null) {
            LayoutRebuilder.MarkLayoutForRebuild(_rectTransform);
        }
    }

    private void OnForceRebuildRectTransEvent(ForceRebuildRectTransEvent ev) {
        if (ev.Force) {
            _forceCount++;
        }
        else {
            _forceCount--;
        }
    }
}

public class ForceRebuildRectTransEvent : GameEvent {
    public bool Force;
    public ForceRebuildRectTransEvent(bool force) {
        Force = force;
    }
}
