public class SceneEvent : GameEvent
{
    public enum EventType
    {
        LEVEL_WAS_LOADED,
        SceneUnloaded,
    };

    /// <summary>
    /// LEVEL_WAS_LOADED is the only type raised.
    /// </summary>
    public EventType Type { get; set; }
    public SceneType Scene { get; set; }
}
