/// <summary>
/// Game data kept in versioned files, one per id.
/// </summary>
public interface IVersionableData
{
	int DataId { get; set; }
}
