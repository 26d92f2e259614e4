using System.Collections.Generic;
using EvtaTix.Match.Core;

/// <summary>
/// The level the player last started: which one, how, and whether it was won.
/// </summary>
public class LevelInfo
{
	public int LevelId { get; set; }

	public bool IsLeagueLevel { get; set; }

	public bool Success { get; set; }

	public List<BoosterType> PrelevelBoosters { get; set; } = new List<BoosterType>();
}
