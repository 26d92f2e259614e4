/// <summary>
/// Data-less event identified only by its type.
/// </summary>
public class PressPlayEvent : GameEvent
{
	public PressPlayEvent() { }
}
