/// <summary>
/// Queued command that opens the rate-our-game popup at its own priority and initialises it; it
/// completes when that popup closes.
/// </summary>
public class OpenRateOurGameCommand : OpenPopupCommand<RateOurGamePopupController>
{
    public OpenRateOurGameCommand()
    {
        Priority = CommandQueue.CommandPriority.OPEN_RATE_GAME_POPUP;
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
