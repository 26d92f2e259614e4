using System;

/// <summary>
/// The map regions' data and their experiment variants (issue C: game data; issue D: the map).
/// </summary>
public class RegionDataManager
{
	public RegionData CurrentRegion
	{
		get { throw new NotImplementedException(); }
	}

	public int HighestAvailableRegion
	{
		get { throw new NotImplementedException(); }
	}

	public void GetDataById(int dataId, Action<RegionData> callback = null)
	{
		throw new NotImplementedException();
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
