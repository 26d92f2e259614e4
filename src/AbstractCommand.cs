using UnityEngine;

/// <summary>
/// Encapsulates a Command. Commands are added to the <see cref="CommandQueue"/> and executed in the order in which they are added. Execution begins once a Command is added.
/// </summary>
public abstract class AbstractCommand
{
    public CommandQueue.CommandPriority Priority;

    public abstract bool CanExecute();
    public abstract void Execute();

    /// <summary>
    /// Called by <see cref="CommandQueue.FlushCommandQueue"/>. Extend to handle cases where your command gets flushed.
    /// </summary>
    public virtual void Terminate()
    {
        // By default a terminated command completes normally so the queue can move on.
        Complete();
    }

    /// <summary>
    /// Marks the command as complete, triggering <see cref="CommandQueue.ExecuteCommand"/> to move to the next command in the queue. <br></br>
    /// Extend this method to add any necessary listener / cleanup logic. MUST call base.Complete() after.
    /// </summary>
    protected virtual void Complete()
    {
        Events.Instance.Raise(new CommandCompleteEvent()
        {
            CompletedCommand = this
        });
    }
}
