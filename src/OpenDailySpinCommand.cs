/// <summary>
/// A <see cref="AbstractCommand"/> that opens and processes a single daily spin.
/// </summary>
public class OpenDailySpinCommand : OpenPopupCommand<DailySpinPopupController>
{
    public OpenDailySpinCommand()
    {
        Priority = CommandQueue.CommandPriority.OPEN_DAILY_SPIN;
    }

    public override bool CanExecute()
    {
        return true;
    }
    /// <summary>
    /// Init must follow base.Execute, which opens the popup and assigns PopupController; the
    /// command completes when this popup closes.
    /// </summary>
    public override void Execute()
    {
        base.Execute();

        PopupController.Init();
    }
}
