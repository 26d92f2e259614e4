/*
 * Buys Google Play products through Prime31's billing plugin and feeds the results into the shared
 * InAppPurchaseManager flow. Init subscribes to the plugin's events before starting billing. An
 * inventory query records owned purchases not yet known as pending, and a successful purchase is
 * added and validated at once. Validation waits until player data is loaded. A finished
 * transaction is removed and consumed.
 */
using System.Collections.Generic;
using System.Linq;
using Prime31;

/// <summary>
/// In-app purchases through Google Play billing. A bought or still unconsumed purchase waits as a
/// pending transaction until the game's server has validated it; then it is consumed.
/// </summary>
public class InAppPurchaseManagerGoogle : InAppPurchaseManager
{
	private const string GooglePlayPublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
	private const int UserCancelledResponse = -1005;

	private readonly List<GooglePendingTransaction> _pendingTransactions = new List<GooglePendingTransaction>();
	private bool _billingSupported;

	public override bool IsBillingSupported
	{
		get { return _billingSupported; }
	}

	public override void Init()
	{
		base.Init();
		// Once player data loads, this retries the transactions that ProcessPendingTransactions
		// held back.
		Events.Instance.AddListener<PlayerDataLoadedEvent>(OnPlayerDataLoaded);
		GoogleIABManager.billingSupportedEvent += OnBillingSupported;
		GoogleIABManager.billingNotSupportedEvent += OnBillingNotSupported;
		GoogleIABManager.queryInventorySucceededEvent += OnQueryInventorySucceeded;
		GoogleIABManager.queryInventoryFailedEvent += OnQueryInventoryFailed;
		GoogleIABManager.purchaseSucceededEvent += OnStorePurchaseSucceeded;
		GoogleIABManager.purchaseFailedEvent += OnStorePurchaseFailed;
		GoogleIAB.init(GooglePlayPublicKey);
	}

	public override void PurchaseProduct(string productId, string context)
	{
		if (InitiatePurchase(productId, context))
		{
			GoogleIAB.purchaseProduct(productId);
		}
	}

	protected override void RequestProductData(List<string> productIds)
	{
		GoogleIAB.queryInventory(productIds.ToArray());
	}

	/// <summary>
	/// Held until the player's data is loaded, as a validation's grant is applied to it.
	/// </summary>
	protected override void ProcessPendingTransactions()
	{
		if (SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerData == null)
		{
			return;
		}

		// The loop runs over a copy, so it stays valid if FinishPendingTransaction removes an
		// entry while it runs.
		foreach (GooglePendingTransaction transaction in _pendingTransactions.ToList())
		{
			ValidatePendingTransaction(transaction);
		}
	}

	protected override void FinishPendingTransaction(PendingTransaction intent)
	{
		_pendingTransactions.Remove(intent as GooglePendingTransaction);
		// On Google Play, consuming the product lets it be bought again and keeps later inventory
		// queries from returning it as a purchase.
		GoogleIAB.consumeProduct(intent.ProductId);
	}

	private void OnPlayerDataLoaded(PlayerDataLoadedEvent evt)
	{
		ProcessPendingTransactions();
	}

	private void OnBillingSupported()
	{
		_billingSupported = true;
	}

	private void OnBillingNotSupported(string error)
	{
		_billingSupported = false;
	}

	private void OnQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		foreach (GooglePurchase purchase in purchases)
		{
			// Purchases already pending are matched by order id and not added again, so repeated
			// inventory queries do not duplicate them.
			if (!_pendingTransactions.Any(t => t.TransactionId == purchase.orderId))
			{
				_pendingTransactions.Add(new GooglePendingTransaction(purchase));
			}
		}
		OnProductDataReceived(skus.Select(sku => new IAPProduct(sku)).ToList());
	}

	private void OnQueryInventoryFailed(string error)
	{
		// On failure, null is passed in place of the product list.
		OnProductDataReceived(null);
	}

	private void OnStorePurchaseSucceeded(GooglePurchase purchase)
	{
		GooglePendingTransaction transaction = new GooglePendingTransaction(purchase);
		_pendingTransactions.Add(transaction);
		ValidatePendingTransaction(transaction);
	}

	private void OnStorePurchaseFailed(string error, int response)
	{
		// Only the cancel response counts as a cancellation; any other error code is reported as a
		// failure.
		if (response == UserCancelledResponse)
		{
			onPurchaseCancelled();
		}
		else
		{
			onPurchaseFailed();
		}
	}
}
