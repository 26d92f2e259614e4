using EvtaTix.Match.Core;

/// <summary>
/// One level's file as the level data keeps it: the level profile, under the level's id.
/// </summary>
public class LevelData : LevelProfile, IVersionableData
{
	public int DataId { get; set; }
}
