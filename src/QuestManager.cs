using System;
using System.Collections.Generic;

/// <summary>
/// Which quests the player has under way, and whether a quest sequence is playing on the map.
/// </summary>
public class QuestManager : SingletonObject<QuestManager>
{
    public bool InQuestSequence { get; set; }

    public List<string> GetInProgressQuests(RegionData regionData)
    {
        throw new NotImplementedException();
    }
}
