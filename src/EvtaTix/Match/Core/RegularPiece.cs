using System;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// A gem. It shows the symbol of the bonus that its group would create when tapped.
    /// </summary>
    public class RegularPiece : BoardBaseObject
    {
        public BoardPieceType HintedPieceType { get; private set; }

        public void UpdateSymbol(BoardPieceType type)
        {
            throw new NotImplementedException();
        }
    }
}
