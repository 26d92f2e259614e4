using System.Collections.Generic;

/// <summary>
/// What the game remembers about the player for this session only: quest panel and progression chest
/// state.
/// </summary>
public class PlayerSessionData
{
	public List<string> NewlyUnlockedQuests { get; set; } = new List<string>();

	public string JustCompletedQuestId { get; set; } = string.Empty;

	/// <summary>
	/// -1 when no quest was just completed.
	/// </summary>
	public int JustCompletedQuestIdx { get; set; } = -1;

	public int LowestUnclaimedChest { get; set; }

	public bool DisplayProgressionChestOnQuestButton { get; set; }

	public bool HasOpenedQuestAfterNewQuest { get; set; }

	public int LevelWhenQuestPanelWasLastOpened { get; set; }
}
