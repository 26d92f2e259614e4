/*
 * Abstract base for store purchases; Create always returns the Google subclass, and GameManager
 * owns the instance behind Instance. Init wires failure analytics and listens for economy data and
 * reconnects, and both of these request product data for the IAP bundles. The subclass passes the
 * results to OnProductDataReceived, which caches products by lower-cased id and then processes
 * pending transactions. A purchase must pass InitiatePurchase; ValidatePendingTransaction later
 * sends it to the server, finishes the store transaction and raises success or failure.
 */
using System;
using System.Collections.Generic;
using EvtaTix.Auth;
using EvtaTix.Economy;
using EvtaTix.Multiplayer;
using EvtaTix.Transactions;
using EvtaTix.Utilities;
using UnityEngine;

public abstract class InAppPurchaseManager
{
	protected InAppPurchaseManager()
	{
	}

	public static InAppPurchaseManager Instance
	{
		get
		{
			return SingletonGameObject<GameManager>.Instance.InAppPurchaseManager;
		}
	}

	public abstract bool IsBillingSupported { get; }

	public abstract void PurchaseProduct(string productId, string context);

	protected abstract void RequestProductData(List<string> productIds);

	protected abstract void ProcessPendingTransactions();

	protected abstract void FinishPendingTransaction(PendingTransaction intent);

	public event EventHandler OnPurchaseSuccess;

	public event EventHandler OnPurchaseCancelled;

	public event EventHandler OnPurchaseFailed;

	public static InAppPurchaseManager Create()
	{
		return new InAppPurchaseManagerGoogle();
	}

	public virtual void Init()
	{
		// Cancel and failure both log a failure only while an attempt is recorded, then clear it,
		// so each attempt is logged at most once.
		this.OnPurchaseCancelled += delegate(object sender, EventArgs eventArgs)
		{
			if (!string.IsNullOrEmpty(this._productId))
			{
				AnalyticsManager.RecordPurchaseIapFail(this._productId, this._context);
				this._productId = string.Empty;
				this._context = string.Empty;
			}
		};
		this.OnPurchaseFailed += delegate(object sender, EventArgs eventArgs)
		{
			if (!string.IsNullOrEmpty(this._productId))
			{
				AnalyticsManager.RecordPurchaseIapFail(this._productId, this._context);
				this._productId = string.Empty;
				this._context = string.Empty;
			}
		};
		Events.Instance.AddListener<EconomyDataLoadedEvent>(new Events.EventDelegate<EconomyDataLoadedEvent>(this.OnEconomyDataLoaded), false);
		Events.Instance.AddListener<StartupCompleteEvent>(new Events.EventDelegate<StartupCompleteEvent>(this.OnStartupComplete), false);
		Events.Instance.AddListener<NetworkStatusChangedEvent>(new Events.EventDelegate<NetworkStatusChangedEvent>(this.OnNetworkStatusChanged), false);
	}

	public StoreProduct GetStoreProduct(string productId)
	{
		// Lookups lower-case the id to match RegisterStoreProduct, so "Gem_Pack" finds "gem_pack";
		// a null id throws here.
		productId = productId.ToLower();
		if (!this._productsById.ContainsKey(productId))
		{
			return null;
		}
		return this._productsById[productId];
	}

	protected void OnProductDataReceived(List<Prime31.IAPProduct> products)
	{
		// A null list logs an error and skips pending-transaction processing; null entries are
		// skipped one by one.
		if (products == null)
		{
			DebugLog.LogError("IAP Failed to retrieve products from store");
			return;
		}
		for (int i = 0; i < products.Count; i++)
		{
			Prime31.IAPProduct prod = products[i];
			if (prod != null)
			{
				this.RegisterStoreProduct(new StoreProduct(prod));
			}
		}
		this.ProcessPendingTransactions();
	}

	protected virtual bool InitiatePurchase(string productId, string context)
	{
		if (!this.IsBillingSupported)
		{
			// Raised directly, relying on the handlers that Init attached; _productId is set only
			// after both checks pass.
			this.OnPurchaseFailed(this, EventArgs.Empty);
			return false;
		}
		if (!this.IsValidProductId(productId))
		{
			DebugLog.LogError("Invalid product id: " + productId);
			this.OnPurchaseFailed(this, EventArgs.Empty);
			return false;
		}
		this._productId = productId;
		this._context = context;
		AnalyticsManager.RecordPurchaseIapStart(productId, this._context);
		return true;
	}

	protected void onPurchaseSuccess()
	{
		if (this.OnPurchaseSuccess != null)
		{
			this.OnPurchaseSuccess(this, EventArgs.Empty);
		}
	}

	protected void onPurchaseCancelled()
	{
		if (this.OnPurchaseCancelled != null)
		{
			this.OnPurchaseCancelled(this, EventArgs.Empty);
		}
	}

	protected void onPurchaseFailed()
	{
		if (this.OnPurchaseFailed != null)
		{
			this.OnPurchaseFailed(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Does nothing unless the player is online-authenticated. On a server answer the store
	/// transaction is finished whether or not validation succeeded; success also fetches mail and
	/// logs completion with the current context.
	/// </summary>
	protected void ValidatePendingTransaction(PendingTransaction intent)
	{
		if (!SingletonGameObject<GameManager>.Instance.AuthManager.IsOnlineAuthenticated)
		{
			return;
		}
		VGTransactionManager.ValidatePendingTransaction(intent, delegate(TransactionResult result)
		{
			this.FinishPendingTransaction(intent);
			this.OnValidatePendingTransaction(result);
			if (result.Success)
			{
				SingletonGameObject<GameManager>.Instance.MailManager.FetchMail();
				this.TrackPurchaseSuccess(intent);
			}
		});
	}

	protected void RegisterStoreProduct(StoreProduct product)
	{
		if (this._productsById == null)
		{
			this._productsById = new Dictionary<string, StoreProduct>();
		}
		// Keys are lower-cased, so ids that differ only in case share one entry and the later
		// product wins.
		this._productsById[product.productId.ToLower()] = product;
	}

	protected bool IsValidProductId(string productId)
	{
		if (productId == null)
		{
			return false;
		}
		StoreItem storeItem = SingletonObject<EconomyManager>.Instance.FindIapBundleInfo(productId);
		// Valid only when the economy has a bundle for the id that is tagged IAP.
		return storeItem != null && storeItem.Tags.Contains(ItemTag.IAP);
	}

	private void RequestVendorProductData()
	{
		List<string> productIds = new List<string>();
		List<StoreItem> bundles = SingletonObject<EconomyManager>.Instance.GetBundles(ItemTag.IAP);
		foreach (StoreItem storeItem in bundles)
		{
			productIds.Add(storeItem.GetProductId());
		}
		// Only counts are compared: 6 bundles and 6 cached products skip the request even if the
		// ids differ.
		if (this._productsById != null && this._productsById.Count == productIds.Count)
		{
			return;
		}
		this.RequestProductData(productIds);
	}

	private void OnEconomyDataLoaded(EconomyDataLoadedEvent evt)
	{
		// Loads that happen while offline rely on OnNetworkStatusChanged to request the data once
		// back online.
		if (SingletonGameObject<GameManager>.Instance.IsOffline)
		{
			return;
		}
		this.RequestVendorProductData();
	}

	private void OnStartupComplete(StartupCompleteEvent evt)
	{
	}

	private void OnNetworkStatusChanged(NetworkStatusChangedEvent evt)
	{
		if (!evt.IsOffline)
		{
			this.RequestVendorProductData();
		}
	}

	private void OnValidatePendingTransaction(TransactionResult result)
	{
		if (!result.Success)
		{
			this.onPurchaseFailed();
			return;
		}
		PlayerData.ParseInventoryReturn(result.DataString);
		this.onPurchaseSuccess();
	}

	private void TrackPurchaseSuccess(PendingTransaction transaction)
	{
		AnalyticsManager.RecordPurchaseIapComplete(transaction.ProductId, this._context, transaction.TransactionId);
		// Clearing here stops a later cancel or failure from logging against this completed
		// purchase.
		this._productId = string.Empty;
		this._context = string.Empty;
	}

	private string _productId = string.Empty;

	private string _context = string.Empty;

	private Dictionary<string, StoreProduct> _productsById = new Dictionary<string, StoreProduct>();
}
