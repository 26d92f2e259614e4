namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Base of the cell-bound level data: the cell and the name of the object placed there.
    /// </summary>
    public class ObjectInfo
    {
        private string _name;

        public ObjectInfo()
        {
        }

        public ObjectInfo(int row, int column, string name)
        {
            Row = row;
            Column = column;
            _name = name;
        }

        public int Row { get; set; }
        public int Column { get; set; }

        public virtual string Name
        {
            get { return _name; }
            set { _name = value; }
        }
    }
}
