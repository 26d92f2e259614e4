/*
 * Restores a RectTransform's pivot, size, anchors, offsets, anchored position, rotation and scale
 * from saved portrait or landscape data, applying nothing when the chosen set is not marked saved.
 */
using System;
using EvtaTix.Utilities;
using UnityEngine;

namespace Orientation
{
    [Serializable]
    public class RectTransformSetterData : BaseComponentSetterData
    {
        public Vector2 RectPivot;
        public Vector2 RectSizeDelta;
        public Vector2 RectAnchorMin;
        public Vector2 RectAnchorMax;
        public Vector2 RectOffsetMin;
        public Vector2 RectOffsetMax;
        /// <summary>
        /// Stored as a Vector3 but assigned to the Vector2 anchoredPosition, which drops z.
        /// </summary>
        public Vector3 RectAnchoredPosition;
        public Vector3 TransformLocalPosition;
        public Quaternion TransformLocalRotation;
        public Vector3 TransformLocalScale;
    }

    public class RectTransformSetter : BaseComponentSetter
    {
        [SerializeField] private RectTransform _rectTransform = null;
        [Space, SerializeField] private RectTransformSetterData _portraitData = null;
        [Space, SerializeField] private RectTransformSetterData _landscapeData = null;


        public override void LoadComponentData(ScreenOrientation orientation)
        {
            if (_rectTransform == null)
            {
                DebugLog.LogWarning("_rectTransform not assigned. Data not saved.");
                return;
            }

            // Portrait and PortraitUpsideDown select the portrait set; every other value selects
            // the landscape set.
            if (orientation == ScreenOrientation.Portrait || orientation == ScreenOrientation.PortraitUpsideDown)
            {
                LoadData(_portraitData);
            }
            else
            {
                LoadData(_landscapeData);
            }
        }

        private void LoadData(RectTransformSetterData data)
        {
            if (!data.DataIsSaved)
            {
                DebugLog.LogWarning("No data saved, skipping.");
                return;
            }
            
            // sizeDelta, the anchors, the offsets and anchoredPosition all describe the same
            // rectangle relative to its anchors, so each assignment can change values set before
            // it. anchoredPosition is written last, so it fixes the final position.
            _rectTransform.pivot = data.RectPivot;
            _rectTransform.sizeDelta = data.RectSizeDelta;
            _rectTransform.anchorMin = data.RectAnchorMin;
            _rectTransform.anchorMax = data.RectAnchorMax;
            _rectTransform.offsetMin = data.RectOffsetMin;
            _rectTransform.offsetMax = data.RectOffsetMax;
            _rectTransform.anchoredPosition = data.RectAnchoredPosition;
            // Rotation and scale are set on the Transform after the rect values.
            _rectTransform.transform.localRotation = data.TransformLocalRotation;
            _rectTransform.transform.localScale = data.TransformLocalScale;
        }
    }
}
