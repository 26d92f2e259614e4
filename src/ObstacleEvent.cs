/// <summary>
/// Obstacle event carrying only a QuestId string.
/// </summary>
public class ObstacleEvent : GameEvent
{
    public ObstacleEvent() { }
    public string QuestId { get; set; }
}
