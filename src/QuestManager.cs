using System.Collections.Generic;

/// <summary>
/// Which quests the player has under way, and whether a quest sequence is playing on the map.
/// </summary>
public class QuestManager : SingletonObject<QuestManager>
{
    public bool InQuestSequence { get; set; }

    /// <summary>
    /// The region's quests not completed yet, in the region's order; of a multi-part quest only
    /// the first part not completed yet is under way. A new list each call.
    /// </summary>
    public List<string> GetInProgressQuests(RegionData regionData)
    {
        List<string> completed = SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerData.CompletedQuests;
        List<string> inProgress = new List<string>();
        foreach (KeyValuePair<string, QuestData> quest in regionData.Quests)
        {
            if (completed.Contains(quest.Key))
            {
                continue;
            }

            List<string> parts = quest.Value.MultiParts;
            if (parts != null && parts.Count > 0 && parts.Find(part => !completed.Contains(part)) != quest.Key)
            {
                continue;
            }

            inProgress.Add(quest.Key);
        }
        return inProgress;
    }
}
