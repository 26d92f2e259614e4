/// <summary>
/// A Facebook app request the player received.
/// </summary>
public class FbRequest
{
	public string Id { get; set; }

	public string Message { get; set; }

	public FbFriend From { get; set; }

	public FbData Data { get; set; }
}
