namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Direction pieces fall in a slot; Down is 0, the value an omitted gravity reads back as.
    /// </summary>
    public enum Gravity
    {
        Down,
        Up,
        Left,
        Right
    }
}
