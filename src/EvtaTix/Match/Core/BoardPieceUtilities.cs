namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Tables of what each piece type and colour is, and the weighted colour draw.
    /// </summary>
    public static class BoardPieceUtilities
    {
        public static bool IsBonusPiece(this BoardPieceType type)
        {
            return type == BoardPieceType.HMatchFour
                || type == BoardPieceType.VMatchFour
                || type == BoardPieceType.MatchL
                || type == BoardPieceType.MatchFive
                || type == BoardPieceType.MatchSix;
        }

        public static bool IsRegularColor(BoardPieceColor color)
        {
            return color >= BoardPieceColor.Blue && color <= BoardPieceColor.Purple;
        }

        /// <summary>
        /// Blockers are hit by a match beside them; gems, bonuses and collectibles are not.
        /// </summary>
        public static bool IsAffectedByAdjcentMatch(BoardPieceType type)
        {
            switch (type)
            {
                case BoardPieceType.Blocker:
                case BoardPieceType.CageBlocker:
                case BoardPieceType.MultiLayeredBlocker:
                case BoardPieceType.ColorWheel:
                case BoardPieceType.ColorMatchable:
                case BoardPieceType.ColorChangingBlocker:
                case BoardPieceType.DualColorMovable:
                case BoardPieceType.TwoByTwoImmovable:
                case BoardPieceType.FilmCanisterBlocker:
                case BoardPieceType.LighthouseBlocker:
                case BoardPieceType.ObjectCreator:
                case BoardPieceType.Spreader:
                case BoardPieceType.SpreaderBase:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The blockers that react to the colour of the match beside them.
        /// </summary>
        public static bool IsAffectedByColorAdjcentMatch(BoardPieceType type)
        {
            return type == BoardPieceType.ColorWheel
                || type == BoardPieceType.ColorMatchable
                || type == BoardPieceType.ColorChangingBlocker
                || type == BoardPieceType.DualColorMovable;
        }

        /// <summary>
        /// Everything on the board but collectibles, which only collectors take.
        /// </summary>
        public static bool ShouldAffectByBonus(BoardPieceType type)
        {
            return type != BoardPieceType.Collectible;
        }

        /// <summary>
        /// The pieces a colour sweep takes: those that carry one of the regular colours.
        /// </summary>
        public static bool IsAffectByColorBreaker(BoardPieceType type)
        {
            return type == BoardPieceType.Gem || IsAffectedByColorAdjcentMatch(type);
        }

        /// <summary>
        /// Gems and bonus pieces change places in a shuffle; blockers and collectibles stay.
        /// </summary>
        public static bool IsShufflable(BoardPieceType type)
        {
            return type == BoardPieceType.Gem || type.IsBonusPiece();
        }

        /// <summary>
        /// A gem's content id is its piece name: its colour and "Gem", e.g. "RedGem".
        /// </summary>
        public static bool IsRegularPieceID(string contentId)
        {
            for (BoardPieceColor color = BoardPieceColor.Blue; color <= BoardPieceColor.Purple; color++)
            {
                if (contentId == color + BoardPieceType.Gem.ToString())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Content id of a rainbow bonus in a colour, e.g. "RED_MATCH_FIVE_PIECE"; with no regular
        /// colour (a bonus made by a combo), the plain one, e.g. "MATCH_FIVE_PIECE".
        /// </summary>
        public static string GetRainbowPieceID(BoardPieceType type, BoardPieceColor color)
        {
            string typeName = type == BoardPieceType.MatchSix ? "MATCH_SIX" : "MATCH_FIVE";
            return (IsRegularColor(color) ? color.ToString().ToUpper() + "_" : "") + typeName + "_PIECE";
        }

        /// <summary>
        /// Draws a regular colour from the cumulative probabilities, whose index i stands for the
        /// i-th regular colour. A draw past the last step gives the last colour that has a weight.
        /// </summary>
        public static BoardPieceColor SpawnRandomColor(float[] cumulativeProb)
        {
            float draw = SingletonObject<RandomNumberManager>.Instance.GenerateFloat();
            int last = 0;
            for (int i = 0; i < cumulativeProb.Length; i++)
            {
                if (draw < cumulativeProb[i])
                {
                    return BoardPieceColor.Blue + i;
                }

                if (cumulativeProb[i] > (i == 0 ? 0f : cumulativeProb[i - 1]))
                {
                    last = i;
                }
            }

            return BoardPieceColor.Blue + last;
        }
    }
}
