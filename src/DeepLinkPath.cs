/// <summary>
/// Where a deep link leads; the names are the link's path segments.
/// </summary>
public enum DeepLinkPath
{
	none,
	inbox,
	store
}
