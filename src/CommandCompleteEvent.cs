/// <summary>
/// An event that triggers when a <see cref="AbstractCommand"/> is completed.
/// </summary>
public class CommandCompleteEvent : GameEvent
{
    public AbstractCommand CompletedCommand;
}

/// <summary>
/// An event that triggers when a command is command is not currently being executed and can start execution.
/// </summary>
public class ExecuteCommandEvent : GameEvent
{
}
