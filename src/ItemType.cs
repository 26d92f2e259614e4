/// <summary>
/// Kinds of virtual good; the names are the server's type strings.
/// </summary>
public enum ItemType
{
	VGOOD,
	CURRENCY,
	CONSUMABLE
}
