/// <summary>
/// App lifecycle event; the constructor fixes EventType, which names the stage.
/// </summary>
public class AppEvent : GameEvent
{
    public enum Type
    {
        Start = 0,
        Open = 1,
        Close = 2,
        Terminated = 3,
    }

    public Type EventType;

    public AppEvent(Type type)
    {
        EventType = type;
    }
}
