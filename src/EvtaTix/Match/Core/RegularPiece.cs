namespace EvtaTix.Match.Core
{
    /// <summary>
    /// A gem. It shows the symbol of the bonus that its group would create when tapped, and counts
    /// toward the objective of its content id when it breaks.
    /// </summary>
    public class RegularPiece : BoardBaseObject
    {
        public BoardPieceType HintedPieceType { get; private set; }

        public override void Init(Board board, BoardPieceInfo info, bool placeholder = false)
        {
            base.Init(board, info, placeholder);
            HintedPieceType = BoardPieceType.Gem;
        }

        /// <summary>
        /// The piece's animator shows the symbol through the state named after the bonus type.
        /// </summary>
        public void UpdateSymbol(BoardPieceType type)
        {
            if (type == HintedPieceType)
            {
                return;
            }

            HintedPieceType = type;
            AnimatorTrigger(type.ToString());
        }

        /// <summary>
        /// A gem that is no objective bursts; an objective one flies to the HUD with its collect
        /// event instead.
        /// </summary>
        public override void Matched(bool isAdjacentMatch = false, float visualDelay = 0f)
        {
            if (IsDestroyed || GameBoard == null)
            {
                return;
            }

            bool isObjective = SingletonGameObject<BoardManager>.Instance.CurrentSession.IsObjective(_contentID);
            SingletonGameObject<VFXManager>.Instance.StartPieceBreakingEffect(transform.position, Info.Color, visualDelay, isObjective);
            RaiseCollectionEvent(visualDelay);
            MatchBehindPiece(visualDelay);

            base.Matched(isAdjacentMatch, visualDelay);
        }
    }
}
