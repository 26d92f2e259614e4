using UnityEngine;

/// <summary>
/// The map's background overlay: each region beyond the player's current one stays covered.
/// </summary>
public class MapBackgroundOverlay : MonoBehaviour
{
    /// <summary>
    /// The cover of each region, the first region's first.
    /// </summary>
    [SerializeField]
    private GameObject[] _regionOverlays;

    /// <summary>
    /// Covers the regions after regionId and uncovers the others, fading a cover out over time.
    /// </summary>
    public void Refresh(int regionId, float time)
    {
        for (int i = 0; i < _regionOverlays.Length; i++)
        {
            GameObject overlay = _regionOverlays[i];
            if (i + 1 > regionId)
            {
                overlay.SetActive(true);
            }
            else if (time > 0 && overlay.activeSelf)
            {
                LeanTween.alpha(overlay, 0f, time).setOnComplete(() => overlay.SetActive(false));
            }
            else
            {
                overlay.SetActive(false);
            }
        }
    }
}
