/// <summary>
/// The map characters; each name is the content key of the character's prefab.
/// </summary>
public enum Characters
{
	Joy
}
