namespace EvtaTix.Match.Core
{
    /// <summary>
    /// RandomColor is 0, the value an omitted colour reads back as. The six regular colours follow
    /// in the index order of the colour weight tables (blue, red, yellow, orange, green, purple).
    /// </summary>
    public enum BoardPieceColor
    {
        RandomColor,
        Blue,
        Red,
        Yellow,
        Orange,
        Green,
        Purple,
        NoColor,
        Rainbow
    }
}
