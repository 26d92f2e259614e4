/// <summary>
/// A <see cref="AbstractCommand"/> that processes a single FTUE.
/// </summary>
public class FtueCommand : AbstractCommand
{
    public FtueCommand()
    {
        Priority = CommandQueue.CommandPriority.OPEN_FTUE;
    }

    public override bool CanExecute()
    {
        // Always ready, so it runs as soon as it reaches the front of the queue.
        return true;
    }

    public override void Execute()
    {
        // Both success and failure listeners are added before the Map_Load trigger is raised, so
        // either outcome completes the command. The trigger carries the player's next incomplete
        // level id.
        Events.Instance.AddListener<FTUECompleteEvent>(OnFTUEComplete);
        Events.Instance.AddListener<FTUETriggerFailedEvent>(OnFTUETriggerFailed);

        Events.Instance.Raise(new FTUETriggerEvent(FTUETrigger.Map_Load,
            SingletonGameObject<PlayerPersistenceManager>.Instance.NextIncompleteLevelId));
    }

    private void OnFTUEComplete(FTUECompleteEvent evt)
    {
        Complete();
    }

    private void OnFTUETriggerFailed(FTUETriggerFailedEvent evt)
    {
        Complete();
    }

    protected override void Complete()
    {
        // Both listeners are removed before base.Complete, so later FTUE events cannot complete
        // this command a second time.
        Events.Instance.RemoveListener<FTUECompleteEvent>(OnFTUEComplete);
        Events.Instance.RemoveListener<FTUETriggerFailedEvent>(OnFTUETriggerFailed);

        base.Complete();
    }
}
