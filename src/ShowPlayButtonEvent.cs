/// <summary>
/// Data-less event identified only by its type.
/// </summary>
public class ShowPlayButtonEvent : GameEvent
{
    public ShowPlayButtonEvent() { }
}
