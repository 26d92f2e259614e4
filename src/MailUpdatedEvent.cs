/// <summary>
/// Raised when the mail list has changed.
/// </summary>
public class MailUpdatedEvent : GameEvent
{
}
