namespace EvtaTix.Match.Core
{
    /// <summary>
    /// An inclusive rectangle of board cells.
    /// </summary>
    public class VisibleArea
    {
        public int MinRow;
        public int MaxRow;
        public int MinColumn;
        public int MaxColumn;
    }
}
