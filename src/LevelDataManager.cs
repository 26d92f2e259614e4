using System;

/// <summary>
/// The levels' data and their experiment variants (issue C: game data; issue E: levels).
/// </summary>
public class LevelDataManager
{
	public int HighestAvailableLevelId
	{
		get { throw new NotImplementedException(); }
	}

	public void ClearExperimentData()
	{
		throw new NotImplementedException();
	}

	public void SetExperiment(int id, string experiment)
	{
		throw new NotImplementedException();
	}

	public string GetExperimentSuffixForId(int id)
	{
		throw new NotImplementedException();
	}
}
