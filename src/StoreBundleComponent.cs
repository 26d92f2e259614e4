using System;

/// <summary>
/// A store row for a bundle of items bought with real money (issue H: store).
/// </summary>
public class StoreBundleComponent : ComponentController
{
	public void Init(StoreItem bundle, string context, StorePopupEventHandler popupEventHandler)
	{
		throw new NotImplementedException();
	}
}
