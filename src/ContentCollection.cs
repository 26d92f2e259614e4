using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A content asset: a list of entries, loaded from Resources/Content or from an asset bundle.
/// </summary>
public class ContentCollection<T> : ScriptableObject where T : ContentEntry
{
	public List<T> ContentItems = new List<T>();

	// The content manager calls these when it has added the collection and when it drops it; the
	// collections here prepare and release nothing.
	public void OnContentAdded() { }
	public void UnloadContent() { }
}
