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

        /// <summary>
        /// A match on its cell takes one layer with its burst; each layer counts toward the goal, and
        /// the blocker goes with its last one.
        /// </summary>
        public override void Matched(float visualDelay = 0)
        {
            if (IsDestroyed || GameBoard == null)
                return;

            SingletonGameObject<VFXManager>.Instance.InitBehindBoardBurst(transform.position, _currentLayer, visualDelay);
            _currentLayer--;
            if (_currentLayer > 0)
            {
                Events.Instance.Raise(new CollectEvent(_contentID, transform.position, visualDelay));
                return;
            }

            RaiseCollectionEvent(visualDelay);
            base.Matched(visualDelay);
        }
    }
}
