using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A store row for a bundle bought with real money: a row of its own items (each with its count)
/// besides what a pack row shows.
/// </summary>
public class StoreBundleComponent : StoreItemComponent
{
	[SerializeField] private Transform _itemRoot;
	[SerializeField] private BundleItemComponent _itemTemplate;

	public override void Init(StoreItem bundle, string context, StorePopupEventHandler popupEventHandler)
	{
		base.Init(bundle, context, popupEventHandler);
		_itemTemplate.gameObject.SetActive(false);
		foreach (KeyValuePair<string, int> item in bundle.BundledItems)
		{
			BundleItemComponent itemComponent = Instantiate(_itemTemplate, _itemRoot);
			itemComponent.gameObject.SetActive(true);
			itemComponent.Init(item.Key, item.Value);
		}
	}
}
