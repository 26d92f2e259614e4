/// <summary>
/// Level statistic event whose Type is Start, Win or Lose.
/// </summary>
public class LevelStatEvent : GameEvent
{
    public LevelStatEvent() { }

    public enum EventType
    {
        Start,
        Win,
        Lose,
    }

    public EventType Type { get; set; }
}
