using System.Collections.Generic;

/// <summary>
/// One map region: its quests by quest id.
/// </summary>
public class RegionData : IVersionableData
{
	public int DataId { get; set; }

	public Dictionary<string, QuestData> Quests { get; set; } = new Dictionary<string, QuestData>();
}
