using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One layer of the game canvas (background, HUD, popups...): the parent of the UI elements shown in
/// it.
/// </summary>
public class UIGroup : MonoBehaviour
{
	private Transform _cachedTransform;

	public Transform CachedTransform
	{
		get
		{
			if (_cachedTransform == null)
			{
				_cachedTransform = transform;
			}
			return _cachedTransform;
		}
	}

	/// <summary>
	/// Back to its starting state: empty and shown.
	/// </summary>
	public void Reset()
	{
		ClearAll();
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Destroys every element in the group.
	/// </summary>
	public void ClearAll()
	{
		foreach (Transform child in GetAllChildren())
		{
			Destroy(child.gameObject);
		}
	}

	/// <summary>
	/// Destroys the element of that name, if the group holds one.
	/// </summary>
	public void RemoveChild(string childName)
	{
		Transform child = CachedTransform.Find(childName);
		if (child != null)
		{
			Destroy(child.gameObject);
		}
	}

	public List<Transform> GetAllChildren()
	{
		List<Transform> children = new List<Transform>();
		foreach (Transform child in CachedTransform)
		{
			children.Add(child);
		}
		return children;
	}
}
