using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A content asset: a list of entries, loaded from Resources/Content or from an asset bundle.
/// </summary>
public class ContentCollection<T> : ScriptableObject where T : ContentEntry
{
	public List<T> ContentItems = new List<T>();

	/// <summary>
	/// Called once the content manager holds the entries; collections that prepare their entries
	/// override it.
	/// </summary>
	public virtual void OnContentAdded()
	{
	}

	/// <summary>
	/// Called when the content manager drops the collection; collections that hold loaded assets
	/// release them here.
	/// </summary>
	public virtual void UnloadContent()
	{
	}
}
