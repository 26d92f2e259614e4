/// <summary>
/// Queued command at deep-link priority that opens the store popup and initialises it with
/// "deep_link"; it completes when that popup closes.
/// </summary>
public class OpenDeepLinkStoreCommand : OpenPopupCommand<StorePopupController>
{
    public OpenDeepLinkStoreCommand()
    {
        Priority = CommandQueue.CommandPriority.OPEN_DEEPLINK_POPUP;
    }

    public override bool CanExecute()
    {
        return true;
    }

    public override void Execute()
    {
        base.Execute();

        PopupController.Init("deep_link");
    }
}
