/// <summary>
/// Carries no data; listeners react only to this event type being raised.
/// </summary>
public class AnimationTriggerEvent : GameEvent { }
