/// <summary>
/// Transaction error event wrapping an ErrorContext set once by the constructor.
/// </summary>
public class TransactionErrorEvent : GameEvent
{
    public TransactionErrorEvent(ErrorContext context)
    {
        Context = context;
    }

    public ErrorContext Context { get; private set; }
}
