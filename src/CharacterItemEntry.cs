using System;
using UnityEngine;

/// <summary>
/// Content for a map character: its prefab, and the quest that must be complete before it appears
/// (empty for none).
/// </summary>
[Serializable]
public class CharacterItemEntry : ContentEntry
{
	public Characters characterName;
	public string questDependency;
	public GameObject characterPrefab;
}
