/// <summary>
/// Where a Facebook profile picture can be downloaded.
/// </summary>
public class FbPicture
{
	public string Url { get; set; }
}
