using System.Linq;
using Newtonsoft.Json;

/// <summary>
/// The levels' data: one file a level (Levels/Level{id}.bytes) with the version list
/// Levels/LevelHashes.bytes. Levels are loaded on demand through GetDataById.
/// </summary>
public class LevelDataManager : VersionableDataManager<LevelData>
{
	public int HighestAvailableLevelId
	{
		get { return GetDataCount() == 0 ? 0 : GetAllDataIds().Max(); }
	}

	protected override bool ParseDataIntoObject(string jsonData, ref LevelData outData)
	{
		return ParseJson(jsonData, ref outData);
	}

	/// <summary>
	/// The object that the JSON text holds, for this manager and RegionDataManager; false, and outData
	/// left as it is, when the text holds none.
	/// </summary>
	public static bool ParseJson<T>(string jsonData, ref T outData) where T : class
	{
		T data;
		try
		{
			data = JsonConvert.DeserializeObject<T>(jsonData);
		}
		catch (JsonException)
		{
			return false;
		}
		if (data == null)
		{
			return false;
		}
		outData = data;
		return true;
	}

	protected override void HandlePendingDataDownloaded()
	{
		Events.Instance.Raise(new LevelDataUpdatedEvent());
	}

	protected override string GetDataName()
	{
		return "Level";
	}

	protected override string GetDataPath()
	{
		return "Levels/";
	}
}
