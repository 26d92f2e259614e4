namespace EvtaTix.Match.Core
{
    /// <summary>
    /// The names are used as store item ids, sprite ids and pool names.
    /// </summary>
    public enum BoosterType
    {
        NONE,
        SINGLE_BREAKER,
        ROW_BREAKER,
        COLUMN_BREAKER,
        X_BREAKER,
        COLOR_BREAKER,
        MATCH4_RANDOM_REPLACEMENT,
        MATCH5_RANDOM_REPLACEMENT,
        MATCHL_RANDOM_REPLACEMENT
    }
}
