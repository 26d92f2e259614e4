/// <summary>
/// Music toggle event; the constructor fixes Disabled, which is read-only afterwards.
/// </summary>
public class PlayerMusicDisabledEvent : GameEvent
{
    public PlayerMusicDisabledEvent(bool disabled)
    {
        Disabled = disabled;
    }

    public bool Disabled { get; private set; }
}
