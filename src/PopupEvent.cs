/// <summary>
/// Popup lifecycle event. The constructor snapshots UIManager.PopupCount, so PopupCountRemaining
/// reflects the count when the event was built, not when it is handled.
/// </summary>
public class PopupEvent : GameEvent
{
    public enum EventType
    {
        OpenPopup,
        ClosePopup,
        TransitionIn,
        TransitionOut,
        TransitionInComplete,
    }

    public PopupController PopupController { get; private set; }
    public int PopupCountRemaining { get; private set; }
    public EventType Type { get; set; }

    public PopupEvent(PopupController controller, EventType type)
    {
        PopupController = controller;
        PopupCountRemaining = SingletonGameObject<UIManager>.Instance.PopupCount;
        Type = type;
    }
}
