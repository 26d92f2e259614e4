/*
 * Drives a Cinemachine virtual camera that frames a group of queued map targets plus the main
 * character. Callers queue targets with AddTarget, then EnableCamera(true) adds the character,
 * copies the list into the target group and activates both objects. EnableCamera(false) empties
 * the group, can pass the camera's current position to the map camera, and deactivates this
 * object.
 */
using UnityEngine;

using Cinemachine;
using System.Collections.Generic;

/// <summary>
/// MapCinematicCamera
/// </summary>
public class MapCinematicCamera : MonoBehaviour
{
    [SerializeField]
    private CinemachineVirtualCamera _virtualCamera;
    [SerializeField]
    private CinemachineTargetGroup _targetGroup;

    /// <summary>
    /// Fetched in Awake. GetCinemachineComponent returns null when the virtual camera has no
    /// framing transposer, and EnableCamera(true) needs it to be non-null.
    /// </summary>
    private CinemachineFramingTransposer _transposer;

    private List<CinemachineTargetGroup.Target> _targets = new List<CinemachineTargetGroup.Target>();

    public CinemachineVirtualCamera VirtualCamera
    {
        get
        {
            return _virtualCamera;
        }
    }

    private void Awake()
    {
        _transposer = _virtualCamera.GetCinemachineComponent<CinemachineFramingTransposer>();
    }

    /// <summary>
    /// Discards queued targets whenever the component is disabled, including when DisableCamera
    /// deactivates the GameObject at its end.
    /// </summary>
    private void OnDisable()
    {
        _targets.Clear();
    }

    public void AddTarget(Transform targetTF, float radius = 0, float weight = 1)
    {
        CinemachineTargetGroup.Target targetInfo = new CinemachineTargetGroup.Target
        {
            target = targetTF,
            radius = 1,
            weight = 1
        };

        // Queued only: the target group sees it after the next EnableCamera(true).
        _targets.Add(targetInfo);
    }

    public void AddTarget(Transform[] targetsTF, float radius = 0, float weight = 1)
    {
        foreach (Transform targetTF in targetsTF)
        {
            AddTarget(targetTF, radius, weight);
        }
    }

    public void EnableCamera(bool enabled, float characterWeight = 1, bool matchCinematicTarget = true)
    {
        if (enabled)
        {
            Transform characterTransform = CharacterManager.Instance.MainCharacter.transform;
            CinemachineTargetGroup.Target characterInfo = new CinemachineTargetGroup.Target
            {
                target = characterTransform,
                radius = 1,
                weight = characterWeight
            };
            // The character goes into the same list, so enabling twice without disabling in
            // between adds the character twice.
            _targets.Add(characterInfo);

            // ToArray copies the list, so AddTarget calls made after this have no effect on the
            // group until the next enable.
            _targetGroup.m_Targets = _targets.ToArray();
            
            _targetGroup.gameObject.SetActive(true);
            gameObject.SetActive(true);

            _transposer.m_MinimumOrthoSize = MapGeometryManager.Instance.MapCamera.ZoomLowerLimit;
        }
        else
        {
            DisableCamera(matchCinematicTarget);
        }
    }

    private void DisableCamera(bool matchCinematicTarget)
    {
        _targets.Clear();

        // Pushing the now-empty array leaves the group with no targets before it is hidden.
        _targetGroup.m_Targets = _targets.ToArray();
        _targetGroup.gameObject.SetActive(false);

        // Only x and y are passed; this Vector3 constructor sets z to 0.
        if (matchCinematicTarget)
            MapGeometryManager.Instance.MapCamera.MatchCinematicTarget(new Vector3(_virtualCamera.transform.position.x, _virtualCamera.transform.position.y));
        
        gameObject.SetActive(false);
    }
}
