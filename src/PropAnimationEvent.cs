/// <summary>
/// Sends an animator trigger and a bool setting to the prop named propName.
/// </summary>
public class PropAnimationEvent : GameEvent
{
    public string propName;
    public string animationTrigger;
    public string animationBool;
    public bool setBool;
    public int id;
}
