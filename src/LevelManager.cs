using System;
using EvtaTix.LevelEditor;
using EvtaTix.Match.Core;

/// <summary>
/// The levels: the profile of the level being played, built from the level data, and the kinds
/// of the levels whose data is loaded.
/// </summary>
public class LevelManager : SingletonObject<LevelManager>
{
	/// <summary>
	/// The level being played or edited, with its loss-prevention variants.
	/// </summary>
	public LevelProfile AllLevelInfos { get; private set; }

	public SingleLevelProfile CurrentLevelInfo
	{
		get { return AllLevelInfos == null ? null : AllLevelInfos.SingleLevelData; }
	}

	/// <summary>
	/// Loads the level's data and hands on the profile to play, or null when the level has no data.
	/// </summary>
	public void GenerateLevelProfile(int levelId, Action<SingleLevelProfile> onComplete)
	{
		SingletonGameObject<GameManager>.Instance.LevelDataManager.GetDataById(levelId, data =>
		{
			AllLevelInfos = data;
			onComplete(data == null ? null : data[LossPreventionTier.NONE]);
		});
	}

	public bool IsHardLevel(int levelId)
	{
		LevelProfile level = GetLoadedLevel(levelId);
		return level != null && level.IsHard;
	}

	public bool IsExtremeLevel(int levelId)
	{
		LevelProfile level = GetLoadedLevel(levelId);
		return level != null && level.OverallDifficulty == (int)LevelDifficulty.ObjectiveDifficultyType.Extreme;
	}

	/// <summary>
	/// The level's profile when its data is loaded. Otherwise its loading starts, so that later
	/// calls find it, and the answer is null.
	/// </summary>
	private LevelProfile GetLoadedLevel(int levelId)
	{
		LevelDataManager levels = SingletonGameObject<GameManager>.Instance.LevelDataManager;
		LevelProfile level = null;
		if (levels.IsDataLoaded(levelId))
		{
			levels.GetDataById(levelId, data => level = data);
		}
		else if (levels.DataExists(levelId))
		{
			levels.GetDataById(levelId);
		}

		return level;
	}
}
