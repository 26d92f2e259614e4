namespace EvtaTix.Match.Core
{
    /// <summary>
    /// One end of a portal pair on a slot: the cell of the other end and this end's portal object.
    /// </summary>
    public class Tunnel
    {
        public Tunnel(bool isOutlet, int tunneledRow, int tunneledColumn, Portal portal)
        {
            IsOutlet = isOutlet;
            TunneledRow = tunneledRow;
            TunneledColumn = tunneledColumn;
            Portal = portal;
        }

        public bool IsOutlet { get; private set; }
        public int TunneledRow { get; private set; }
        public int TunneledColumn { get; private set; }
        public Portal Portal { get; private set; }
    }
}
