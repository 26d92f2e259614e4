using System;
using EvtaTix.Match.Core;

/// <summary>
/// The levels: their profiles and kinds (issue E: levels from level data).
/// </summary>
public class LevelManager : SingletonObject<LevelManager>
{
	/// <summary>
	/// The level being edited, with its loss-prevention variants (level editor).
	/// </summary>
	public LevelProfile AllLevelInfos
	{
		get { throw new NotImplementedException(); }
	}

	public SingleLevelProfile CurrentLevelInfo
	{
		get { throw new NotImplementedException(); }
	}

	public void GenerateLevelProfile(int levelId, Action<SingleLevelProfile> onComplete)
	{
		throw new NotImplementedException();
	}

	public bool IsHardLevel(int levelId)
	{
		throw new NotImplementedException();
	}

	public bool IsExtremeLevel(int levelId)
	{
		throw new NotImplementedException();
	}
}
