namespace EvtaTix.Match.Core
{
    /// <summary>
    /// A data holder class that holds information about a piece that should spawn on a board because it was matched or chained to a match.
    /// Pieces can spawn if there are enough pieces matched together in a row, or if they're chained from multiple rows crossed together.
    /// </summary>
    public class BonusInfo
    {
        /// <summary>
        /// Bonus type that holds the information for its data like colorbomb, or leBump.
        /// </summary>
        public BoardPieceType BonusType;

        /// <summary>
        /// If the bonus type is only for a specific color then it's stored in this parameter.
        /// </summary>
        public BoardPieceColor BonusColor;

        /// <summary>
        /// The row the bonus was created or should appear.
        /// </summary>
        public int Row;

        /// <summary>
        /// The column the bonus was created or should appear.
        /// </summary>
        public int Column;

        /// <summary>
        /// Assigns bonus informatino to a bonus object. This is auto assigned by the characteristics of a match and just follows the match rules.
        /// </summary>
        /// <param name="type">The type to assign to the bonus</param>
        /// <param name="color">The color to assign to the bonus</param>
        /// <param name="r">The row to start the bonus from</param>
        /// <param name="c">The column to start the bonus from</param>
        public void Assign(BoardPieceType type, BoardPieceColor color, int r, int c)
        {
            this.BonusType = type;
            this.BonusColor = color;
            this.Row = r;
            this.Column = c;
        }
    }
}
