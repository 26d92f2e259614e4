/// <summary>
/// Signals that UI content identified by ContentID has loaded.
/// </summary>
public class UIContentLoadedEvent : GameEvent
{
    public UIContentLoadedEvent() { }
    public string ContentID { get; set; }
}
