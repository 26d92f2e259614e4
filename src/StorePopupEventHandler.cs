/// <summary>
/// What the store popup tells the popup that opened it when the player leaves the store.
/// </summary>
public interface StorePopupEventHandler
{
	void StorePopupPurchaseSucceeded();

	void StorePopupPurchaseCanceled();
}
