using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The map regions' data: one file a region (Regions/Region{id}.bytes) with the version list
/// Regions/RegionHashes.bytes. Every region is loaded once the files are known, so the player's
/// current region can be read at once.
/// </summary>
public class RegionDataManager : VersionableDataManager<RegionData>
{
	/// <summary>
	/// The region after the last completed one, or the last region once all are completed; null
	/// while its data is not loaded.
	/// </summary>
	public RegionData CurrentRegion
	{
		get
		{
			int regionId = System.Math.Min(SingletonGameObject<PlayerPersistenceManager>.Instance.HighestCompletedRegionId + 1, HighestAvailableRegion);
			RegionData region = null;
			if (IsDataLoaded(regionId))
			{
				GetDataById(regionId, data => region = data);
			}
			return region;
		}
	}

	public int HighestAvailableRegion
	{
		get { return GetDataCount() == 0 ? 0 : GetAllDataIds().Max(); }
	}

	protected override bool ParseDataIntoObject(string jsonData, ref RegionData outData)
	{
		return LevelDataManager.ParseJson(jsonData, ref outData);
	}

	protected override void HandlePendingDataDownloaded()
	{
		List<int> regionIds = GetAllDataIds();
		int remaining = regionIds.Count;
		if (remaining == 0)
		{
			Events.Instance.Raise(new RegionDataLoadedEvent());
			return;
		}
		foreach (int regionId in regionIds)
		{
			GetDataById(regionId, data =>
			{
				remaining--;
				if (remaining == 0)
				{
					Events.Instance.Raise(new RegionDataLoadedEvent());
				}
			});
		}
	}

	protected override string GetDataName()
	{
		return "Region";
	}

	protected override string GetDataPath()
	{
		return "Regions/";
	}
}
