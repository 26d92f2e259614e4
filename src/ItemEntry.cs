using System;
using UnityEngine;

/// <summary>
/// Content for an item: its sprite and, for items shown in the world, its model prefab.
/// </summary>
[Serializable]
public class ItemEntry : ContentEntry
{
	public Sprite ItemSprite;
	public GameObject Model;
}
