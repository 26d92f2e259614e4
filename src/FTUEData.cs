using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// The tutorials ("ftue" data): each tutorial's name, which is also its prefab's content key, with
/// the trigger that starts it.
/// </summary>
public class FTUEData
{
	public Dictionary<string, FTUETriggerData> Ftues { get; set; } = new Dictionary<string, FTUETriggerData>();

	/// <summary>
	/// The data in the JSON text, or null when the text is not tutorial data.
	/// </summary>
	public static FTUEData ParseFTUEData(string json)
	{
		try
		{
			return JsonConvert.DeserializeObject<FTUEData>(json);
		}
		catch (JsonException)
		{
			return null;
		}
	}

	/// <summary>
	/// The name of the tutorial that this trigger starts, or null.
	/// </summary>
	public string GetFTUEbyTrigger(FTUETriggerData triggerData)
	{
		foreach (KeyValuePair<string, FTUETriggerData> ftue in Ftues)
		{
			if (ftue.Value.Trigger == triggerData.Trigger && ftue.Value.LevelId == triggerData.LevelId)
			{
				return ftue.Key;
			}
		}
		return null;
	}
}
