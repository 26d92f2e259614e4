/*
 * On Awake, sizes this virtual camera from the map camera: with a framing transposer it sets the
 * minimum orthographic size to the zoom lower limit, and without one it sets the lens size to the
 * default zoom.
 */
using UnityEngine;
using Cinemachine;

/// <summary>
/// QuestVirtualCamera
/// </summary>
public class QuestVirtualCamera : MonoBehaviour
{
    [SerializeField]
    private CinemachineVirtualCamera _virtualCamera;

    private CinemachineFramingTransposer _transposer;

    private void Awake()
    {
        _transposer = _virtualCamera.GetCinemachineComponent<CinemachineFramingTransposer>();
        
        // Runs once in Awake, so later changes to the map camera's zoom values are not picked up.
        if (_transposer != null)
            _transposer.m_MinimumOrthoSize = MapGeometryManager.Instance.MapCamera.ZoomLowerLimit;
        else
            _virtualCamera.m_Lens.OrthographicSize = MapGeometryManager.Instance.MapCamera.GetDefaultZoom();
    }
}
