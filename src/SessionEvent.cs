/// <summary>
/// Session event carrying an integer AddMove value.
/// </summary>
public class SessionEvent : GameEvent
{
    public SessionEvent() { }

    public int AddMove { get; set; }
}
