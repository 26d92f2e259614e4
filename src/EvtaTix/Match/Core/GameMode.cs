namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Level objective type; None is 0, the value an omitted game type reads back as.
    /// </summary>
    public enum GameMode
    {
        None,
        Generic,
        Collection,
        ClearBehindBoard,
        Invasion,
        Survive
    }
}
