namespace EvtaTix.Match.Core
{
    /// <summary>
    /// A blocker that is switched on by matches; when every lighthouse of the board is on, they are
    /// all collected.
    /// </summary>
    public class LighthouseBlocker : BoardBaseObject
    {
        public bool IsOn { get; private set; }

        public override void Init(Board board, BoardPieceInfo info, bool placeholder = false)
        {
            base.Init(board, info, placeholder);
            IsOn = false;
        }

        /// <summary>
        /// A match switches it on once; it stays on the board until the last one is on.
        /// </summary>
        public override void Matched(bool isAdjacentMatch = false, float visualDelay = 0f)
        {
            if (IsOn || IsDestroyed || GameBoard == null)
            {
                return;
            }

            IsOn = true;
            SingletonGameObject<VFXManager>.Instance.InitLighthouseEffect(CachedTransform);
            GameBoard.RegisterLighthouseOn(this, visualDelay);
        }

        public void CollectBlocker(float delay)
        {
            float destroyDelay = SingletonGameObject<VFXManager>.Instance.InitLighthousesBurst(transform.position, delay, _animator);
            RaiseCollectionEvent(delay);
            GameBoard.DestroyPiece(this, destroyDelay);
            IsDestroyed = true;
        }
    }
}
