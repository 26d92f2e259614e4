/// <summary>
/// A Facebook friend as the Graph API lists one.
/// </summary>
public class FbFriend
{
	public string Id { get; set; }

	public string Name { get; set; }

	public FbPicture Picture { get; set; }
}
