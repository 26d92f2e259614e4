namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Level data of a collector; Name is the pool name of its object.
    /// </summary>
    public class CollectorInfo : ObjectInfo
    {
        public CollectorInfo()
        {
        }

        public CollectorInfo(CollectorInfo info) : base(info.Row, info.Column, info.Name)
        {
        }
    }
}
