/// <summary>
/// Base for commands that open a popup of type T through UIManager. Each one completes once a
/// ClosePopup event names that same popup instance, and removes its listener first, so closing
/// other popups has no effect.
/// </summary>
public abstract class OpenPopupCommand<T> : AbstractCommand where T: PopupController
{
    protected T PopupController;
    
    protected OpenPopupCommand()
    {
    }

    public override void Execute()
    {
        Events.Instance.AddListener<PopupEvent>(OnPopupEvent);

        PopupController = SingletonGameObject<UIManager>.Instance.OpenPopup<T>();
    }

    void OnPopupEvent(PopupEvent evt)
    {
        if (evt.Type == PopupEvent.EventType.ClosePopup && PopupController == evt.PopupController)
        {
            Events.Instance.RemoveListener<PopupEvent>(OnPopupEvent);

            Complete();
        }
    }
}
