namespace EvtaTix.Match.Core
{
    /// <summary>
    /// The combo of two pieces is the OR of their kinds; a piece that is no bonus counts as Regular.
    /// </summary>
    public static class ComboMatchTypeUtilities
    {
        public static ComboMatchType GetComboType(BoardPieceType type1, BoardPieceType type2)
        {
            return ToComboType(type1) | ToComboType(type2);
        }

        private static ComboMatchType ToComboType(BoardPieceType type)
        {
            switch (type)
            {
                case BoardPieceType.HMatchFour:
                case BoardPieceType.VMatchFour:
                    return ComboMatchType.MatchFour;
                case BoardPieceType.MatchL:
                    return ComboMatchType.MatchL;
                case BoardPieceType.MatchFive:
                    return ComboMatchType.MatchFive;
                case BoardPieceType.MatchSix:
                    return ComboMatchType.MatchSix;
                default:
                    return ComboMatchType.Regular;
            }
        }
    }
}
