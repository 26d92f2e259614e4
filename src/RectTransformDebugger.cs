/*
 * Debug helper that logs, as warnings, the name, local and world position and sizeDelta of every
 * RectTransform on this object and its active children.
 */
using System;
using UnityEngine;

public class RectTransformDebugger : MonoBehaviour {
    public void DumpRectTransformData() {
        // The result includes this object's own RectTransform and, by default, skips inactive
        // children.
        RectTransform[] rectTransforms = GetComponentsInChildren<RectTransform>();

        if (rectTransforms.Length == 0) {
            Debug.LogWarning("No rectTransforms found");
            return;
        }

        foreach (RectTransform rectTransform in rectTransforms) {
            Debug.LogWarning("\n============================================");
            Debug.LogWarning(String.Format("Name: {0}", rectTransform.gameObject.name));
            Debug.LogWarning(String.Format("Local Pos: {0}", rectTransform.localPosition));
            Debug.LogWarning(String.Format("World Pos: {0}", rectTransform.position));
            Debug.LogWarning(String.Format("Size Delta: {0}", rectTransform.sizeDelta));
        }
    }
}
