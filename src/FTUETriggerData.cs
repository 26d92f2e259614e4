using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

/// <summary>
/// A moment a tutorial can start at: a trigger on a level.
/// </summary>
public class FTUETriggerData
{
	public FTUETriggerData()
	{
	}

	public FTUETriggerData(FTUETrigger trigger, int levelId)
	{
		Trigger = trigger;
		LevelId = levelId;
	}

	[JsonConverter(typeof(StringEnumConverter))]
	public FTUETrigger Trigger { get; set; }

	public int LevelId { get; set; }
}
