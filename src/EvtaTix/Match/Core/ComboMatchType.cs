namespace EvtaTix.Match.Core
{
    /// <summary>
    /// A combo is the OR of the kinds of its two pieces.
    /// </summary>
    [System.Flags]
    public enum ComboMatchType
    {
        None = 0,
        Regular = 1,
        MatchFour = 2,
        MatchFive = 4,
        MatchSix = 8,
        MatchL = 16
    }
}
