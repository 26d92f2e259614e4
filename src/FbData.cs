/// <summary>
/// The game's payload of a Facebook app request: what kind of request, and how many lives it gives.
/// </summary>
public class FbData
{
	public FbRequestType Type { get; set; }

	public int Lives { get; set; }
}
