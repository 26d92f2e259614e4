/*
 * Holds one league's settings and builds its play order: the regular levels in a seeded shuffle,
 * with extreme levels inserted at a fixed interval.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Debug = EvtaTix.Utilities.DebugLog;
using SimpleJSON;

/// <summary>
/// Just a convenience wrapper for a single active league
/// </summary>
public class LeagueConfig
{

	public string Id { get; set; }
	public long EndTimeUtc { get; set; }

	public int RandomLevelSeed { get; set; }
	public int ExtremeLevelOffset { get; set; }
	public int StartLevelId{ get; set; }
	public int EndLevelId{ get; set; }

	public int RegularLevelPoint{ get; set; }
	public int ExtremeLevelPoint { get; set; }

	public bool JustRegistered { get; set; }
	public bool JustCompleted { get; set; }

	public List<LeagueRewards> Rewards { get; set; }

	/// <summary>
	/// True once the player clock passes EndTimeUtc; an equal time does not count as expired.
	/// </summary>
	public bool Expired => PlayerClockManager.CurrentEpoch > EndTimeUtc;
	public List<int> ShuffleLevels()
	{
		int leagueLevelCount = EndLevelId - StartLevelId + 1;
		
		List<int> regularLevels = Enumerable.Range(StartLevelId, leagueLevelCount)
			.Where(x => !SingletonObject<LevelManager>.Instance.IsExtremeLevel(x)).ToList();

		List<int> allExtremeLevels = Enumerable.Range(StartLevelId, leagueLevelCount)
			.Where(x => SingletonObject<LevelManager>.Instance.IsExtremeLevel(x)).ToList();

		PlayerData data = SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerData;
		int maxLevelIndex = data.MaxEventLevels[this.Id];

		// There is one extreme slot per ExtremeLevelOffset - 1 regular levels, so the offset must
		// be at least 2. Example: 20 regular levels with offset 5 give 5 extreme slots and a cycle
		// of 25. A saved index of 30 gives count 1, so the shuffle seed becomes RandomLevelSeed +
		// 1, changing only after each full cycle.
		int extremeLevels = regularLevels.Count / (ExtremeLevelOffset-1);
		int count = maxLevelIndex / (regularLevels.Count + extremeLevels);

		List<int> shuffledRegularLevels = new List<int>(regularLevels);
		shuffledRegularLevels.Shuffle(RandomLevelSeed + count);
		List<int> extremeLevelsItems = new List<int>(allExtremeLevels);
		extremeLevelsItems.Shuffle(RandomLevelSeed + count);
		for (int i = 0; i < extremeLevels; i++)
		{
			// Pick a random extreme level 
			int extremeIndex = i % extremeLevelsItems.Count;
			// Inserts go to positions offset - 1, 2 × offset - 1 and so on, counted in the growing
			// list. With offset 5 the inserts go to 4, 9, 14, 19 and 24, making every fifth entry
			// extreme. The modulo repeats extreme levels when there are fewer of them than slots.
			int position = i * ExtremeLevelOffset+(ExtremeLevelOffset-1);
			if(position>shuffledRegularLevels.Count)
				break;

			shuffledRegularLevels.Insert(position,extremeLevelsItems[extremeIndex]);
		}

		string debugLevels = string.Empty;
		foreach (var indx in shuffledRegularLevels)
		{
			debugLevels += indx.ToString() + ",";
		}
		return shuffledRegularLevels;
	}
}
