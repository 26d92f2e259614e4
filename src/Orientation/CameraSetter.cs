/*
 * Writes portrait or landscape camera settings from two serialized data sets when the orientation
 * changes, and skips any set whose saved flag is off.
 */
using System;
using EvtaTix.Utilities;
using UnityEngine;

namespace Orientation
{
    [Serializable]
    public class CameraSetterData : BaseComponentSetterData
    {
        public float FieldOfView;
        public float FarClipPlane;
        public float NearClipPlane;
        public float OrthographicSize;
    }

    public class CameraSetter : BaseComponentSetter
    {
        [SerializeField] private Camera _camera = null;
        [Space, SerializeField] private CameraSetterData _portraitData = null;
        [Space, SerializeField] private CameraSetterData _landscapeData = null;


        public override void LoadComponentData(ScreenOrientation orientation)
        {
            if (_camera == null)
            {
                DebugLog.LogWarning("_camera not assigned. Data not saved.");
                return;
            }

            // Any value other than the two portrait ones, including both landscape values, selects
            // the landscape data.
            if (orientation == ScreenOrientation.Portrait || orientation == ScreenOrientation.PortraitUpsideDown)
            {
                LoadData(_portraitData);
            }
            else
            {
                LoadData(_landscapeData);
            }
        }

        private void LoadData(CameraSetterData data)
        {
            if (!data.DataIsSaved)
            {
                DebugLog.LogWarning("No data saved, skipping.");
                return;
            }
            
            // All four values are written whatever the projection. A perspective camera uses
            // fieldOfView and an orthographic camera uses orthographicSize, so the other value
            // only matters if the projection is switched later.
            _camera.fieldOfView = data.FieldOfView;
            _camera.farClipPlane = data.FarClipPlane;
            _camera.nearClipPlane = data.NearClipPlane;
            _camera.orthographicSize = data.OrthographicSize;
        }
    }
}
