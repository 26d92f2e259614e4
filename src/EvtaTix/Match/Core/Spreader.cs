namespace EvtaTix.Match.Core
{
    /// <summary>
    /// A piece that spreads into a neighbouring piece after each turn. Breaking one stops the
    /// spreading for the next turn.
    /// </summary>
    public class Spreader : BoardBaseObject
    {
        /// <summary>
        /// This piece has just taken over its cell.
        /// </summary>
        public void Spread()
        {
            AnimatorTrigger("Spread");
        }

        public override void Matched(bool isAdjacentMatch = false, float visualDelay = 0f)
        {
            if (IsDestroyed || GameBoard == null)
            {
                return;
            }

            SingletonGameObject<BoardManager>.Instance.CurrentSession.SpreaderRemovedLastTurn = true;
            SingletonGameObject<VFXManager>.Instance.InitSpreaderBreakEffect(transform.position, visualDelay);
            RaiseCollectionEvent(visualDelay);
            base.Matched(isAdjacentMatch, visualDelay);
        }
    }
}
