/// <summary>
/// Sound toggle event; the constructor fixes Disabled, which is read-only afterwards.
/// </summary>
public class PlayerSoundDisabledEvent : GameEvent
{
    public PlayerSoundDisabledEvent(bool disabled)
    {
        Disabled = disabled;
    }

    public bool Disabled { get; private set; }
}
