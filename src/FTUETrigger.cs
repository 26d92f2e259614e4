/// <summary>
/// When a tutorial can start; the names are the triggers in the tutorial data.
/// </summary>
public enum FTUETrigger
{
	Map_Load,
	Board_Load
}
