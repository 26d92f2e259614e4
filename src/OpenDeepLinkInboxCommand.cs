/// <summary>
/// Queued command at deep-link priority that opens the inbox popup and initialises it; it completes
/// when that popup closes.
/// </summary>
public class OpenDeepLinkInboxCommand : OpenPopupCommand<InboxPopupController>
{
    public OpenDeepLinkInboxCommand()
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

        PopupController.Init();
    }
}
