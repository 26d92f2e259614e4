namespace EvtaTix.LevelEditor
{
    /// <summary>
    /// A level's overall difficulty as the level data stores it (LevelProfile.OverallDifficulty holds the
    /// value as an int); None means it was never assigned.
    /// </summary>
    public static class LevelDifficulty
    {
        public enum ObjectiveDifficultyType
        {
            None,
            Normal,
            Hard,
            Extreme
        }
    }
}
