/// <summary>
/// Whether a prop configuration is offered in the picker; a disabled one is listed only once owned.
/// </summary>
public enum PropConfigState
{
    Enabled,
    Disabled
}
