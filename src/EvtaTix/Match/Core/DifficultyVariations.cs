namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Level difficulty classes; the names are keys of the rank move table.
    /// </summary>
    public enum DifficultyVariations
    {
        Normal,
        Hard,
        Extreme
    }
}
