namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Each tier builds on the one below it (tier - 1).
    /// </summary>
    public enum LossPreventionTier
    {
        NONE,
        COLOR_WEIGHTS,
        OBJECTIVES
    }
}
