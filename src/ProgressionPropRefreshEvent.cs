/// <summary>
/// Shows configuration Index on the quest prop named PropName.
/// </summary>
public class ProgressionPropRefreshEvent : GameEvent
{
    public string PropName { get; set; }
    public int Index { get; set; }
    public bool PlayAnimation { get; set; }
}
