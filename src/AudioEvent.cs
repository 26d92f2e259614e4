/// <summary>
/// Sound toggle event: Event says enabled or disabled, and Name is a plain string.
/// </summary>
public class AudioEvent : GameEvent
{
	public AudioEvent() { }

	public enum EventType
	{
		SOUND_ENABLED,
		SOUND_DISABLED,
    }

	public EventType Event { get; set; }

    public string Name;
}
