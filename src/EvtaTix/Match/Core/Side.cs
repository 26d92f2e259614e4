namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Values 1..8 are the eight neighbours in the order the board frames read them.
    /// </summary>
    public enum Side
    {
        Null,
        Top,
        Bottom,
        Right,
        Left,
        TopRight,
        TopLeft,
        BottomRight,
        BottomLeft
    }
}
