using System;

/// <summary>
/// One piece of content (a sprite, a prefab...) that a content collection holds, found by its key.
/// </summary>
[Serializable]
public class ContentEntry
{
	public string ContentKey;
}
