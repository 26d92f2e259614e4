/// <summary>
/// A prop whose configuration is chosen as a quest reward rather than bought.
/// </summary>
public class ProgressionPropGroup : CustomPropGroup
{
}
