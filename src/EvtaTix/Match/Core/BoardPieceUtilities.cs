using System;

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

        public static bool IsAffectedByAdjcentMatch(BoardPieceType type)
        {
            throw new NotImplementedException();
        }

        public static bool IsAffectedByColorAdjcentMatch(BoardPieceType type)
        {
            throw new NotImplementedException();
        }

        public static bool ShouldAffectByBonus(BoardPieceType type)
        {
            throw new NotImplementedException();
        }

        public static bool IsAffectByColorBreaker(BoardPieceType type)
        {
            throw new NotImplementedException();
        }

        public static bool IsShufflable(BoardPieceType type)
        {
            throw new NotImplementedException();
        }

        public static bool IsRegularPieceID(string contentId)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Content id of a rainbow bonus in a colour, e.g. "RED_MATCH_FIVE_PIECE".
        /// </summary>
        public static string GetRainbowPieceID(BoardPieceType type, BoardPieceColor color)
        {
            string typeName = type == BoardPieceType.MatchSix ? "MATCH_SIX" : "MATCH_FIVE";
            return color.ToString().ToUpper() + "_" + typeName + "_PIECE";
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
