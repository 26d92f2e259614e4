/*
 * Places and rotates an arrow: Init pins both anchors to one point, offsets from that point, then
 * adds the rotation about Z before calling the base Init.
 */
using EvtaTix;
using UnityEngine;

public class FTUEArrowComponent : ComponentController
{
    [SerializeField]
    private RectTransform _arrowRoot;

    public void Init(float rotation, Vector3 offset, Vector2 anchor)
    {
        _arrowRoot.anchorMax = anchor;
        _arrowRoot.anchorMin = anchor;
        _arrowRoot.anchoredPosition = offset;

        _arrowRoot.transform.Rotate(new Vector3(0.0f, 0.0f, rotation));

        base.Init();
    }
}
