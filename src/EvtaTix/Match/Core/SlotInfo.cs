namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Level data of one board cell: its gravity and whether it is an invisible cell.
    /// </summary>
    public class SlotInfo : ObjectInfo
    {
        public SlotInfo()
        {
        }

        public SlotInfo(int row, int col, Gravity gravity, bool invisible)
        {
            Row = row;
            Column = col;
            GravityDirection = gravity;
            Invisible = invisible;
        }

        public SlotInfo(SlotInfo info) : this(info.Row, info.Column, info.GravityDirection, info.Invisible)
        {
        }

        public Gravity GravityDirection { get; set; }
        public bool Invisible { get; set; }
    }
}
