using System;

/// <summary>
/// A store row for a single item bought with real money (issue H: store).
/// </summary>
public class StoreItemComponent : ComponentController
{
	public void Init(StoreItem item, string context, StorePopupEventHandler popupEventHandler)
	{
		throw new NotImplementedException();
	}
}
