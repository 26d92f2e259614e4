namespace EvtaTix.Match.Core
{
    /// <summary>
    /// A portal pair: pieces entering the inlet cell come out of the outlet cell. The names are the
    /// pool names of the two portal objects.
    /// </summary>
    public class PortalInfo
    {
        public PortalInfo()
        {
        }

        public PortalInfo(PortalInfo info)
        {
            InletRow = info.InletRow;
            InletColumn = info.InletColumn;
            OutletRow = info.OutletRow;
            OutletColumn = info.OutletColumn;
            InletName = info.InletName;
            OutletName = info.OutletName;
        }

        public int InletRow { get; set; }
        public int InletColumn { get; set; }
        public int OutletRow { get; set; }
        public int OutletColumn { get; set; }
        public string InletName { get; set; }
        public string OutletName { get; set; }
    }
}
