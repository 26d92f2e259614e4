namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Layered blocker drawn under a cell; the clear-behind goal counts its layers.
    /// </summary>
    public class MLayeredBehindBoardBlocker : BehindBoardBaseObject
    {
        public override void Init(Board board, BehindBoardPieceInfo info)
        {
            base.Init(board, info);

            _currentLayer = Info.Layer;
        }
    }
}
