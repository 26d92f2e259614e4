/// <summary>
/// Catalogue tags of a virtual good; the names are the server's tag strings.
/// </summary>
public enum ItemTag
{
	IGNORE,
	IAP,
	BUNDLE,
	ONE_TIME_BUNDLE,
	BUYABLE_ITEM
}
