using UnityEngine;

/// <summary>
/// A group of map obstacles (its children) that stand until the player completes their quest.
/// </summary>
public class ObstacleGroup : MonoBehaviour
{
    [SerializeField]
    private string _questId;

    private void Awake()
    {
        Events.Instance.AddListener<ObstacleEvent>(OnObstacleEvent);
    }

    private void OnDestroy()
    {
        Events.Instance.RemoveListener<ObstacleEvent>(OnObstacleEvent);
    }

    public void Refresh()
    {
        ShowObstacles(!SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerData.CompletedQuests.Contains(_questId));
    }

    /// <summary>
    /// The quest's sequence clears the obstacles; the characters may then walk where they stood.
    /// </summary>
    private void OnObstacleEvent(ObstacleEvent ev)
    {
        if (ev.QuestId == _questId)
        {
            ShowObstacles(false);
            SingletonGameObject<MapGeometryManager>.Instance.PolyNav.GenerateMap(false);
        }
    }

    private void ShowObstacles(bool show)
    {
        foreach (Transform obstacle in transform)
        {
            obstacle.gameObject.SetActive(show);
        }
    }
}
