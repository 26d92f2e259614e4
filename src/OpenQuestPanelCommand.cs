/// <summary>
/// Queued command that opens the quest panel popup at its own priority and initialises it; it
/// completes when that popup closes.
/// </summary>
public class OpenQuestPanelCommand : OpenPopupCommand<QuestPanelPopupController>
{
    public OpenQuestPanelCommand()
    {
        Priority = CommandQueue.CommandPriority.OPEN_QUEST_PANEL;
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
