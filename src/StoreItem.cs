/*
 * Wraps a GameSparks virtual good as a store entry. The entry holds the good's id, parsed tags and
 * type, platform product ids, bundled item quantities and currency costs. Reward and cost queries
 * are answered from those maps. The parameterless constructor starts with empty collections, so
 * the lookup methods also work on an item built by hand.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using GameSparks.Api.Responses;
using EvtaTix.Constants;
using EvtaTix.Utilities;
using Debug = UnityEngine.Debug;
using Object = System.Object;

public class StoreItem
{
	public StoreItem()
	{
		Tags = new List<ItemTag>();
		BundledItems = new Dictionary<string, int>();
		CurrencyCosts = new Dictionary<string, int>();
	}

	public StoreItem(ListVirtualGoodsResponse._VirtualGood good)
	{
		Tags = new List<ItemTag>();
		BundledItems = new Dictionary<string, int>();
		CurrencyCosts = new Dictionary<string, int>();

		ItemId = good.ShortCode;

		if (good.Tags != null)
		{
			// Tags arrive as one comma-separated string, and each piece must name an ItemTag. A
			// piece that fails to parse is logged and skipped, and the item is still built.
			foreach (string tag in good.Tags.Split(new[] { ',' }))
			{
				try
				{
					ItemTag resultTag = (ItemTag) Enum.Parse(typeof (ItemTag), tag);
					Tags.Add(resultTag);
				}
				catch
				{
					DebugLog.LogError("Cannot parse tag " + tag + ", skipping...");
				}
			}
		}

		// Unlike tags, a type string that fails to parse is not caught, so Enum.Parse throws out
		// of the constructor. A missing MaxQuantity becomes 0.
		this.Type = (ItemType) Enum.Parse(typeof (ItemType), good.Type);
		this.MaxQuantity = good.MaxQuantity ?? 0;

		GooglePlayProductId = good.GooglePlayProductId;
		AppStoreProductId = good.IosAppStoreProductId;

		if (good.BundledGoods != null)
		{
			foreach (ListVirtualGoodsResponse._VirtualGood._BundledGood bundledGood in good.BundledGoods)
			{
				// Bundled goods with no quantity are left out. A repeated short code would make
				// Add throw.
				if (bundledGood.Qty.HasValue)
				{
					BundledItems.Add(bundledGood.ShortCode, bundledGood.Qty.Value);
				}
			}
		}

		if (good.CurrencyCosts != null)
		{
			foreach (var costCurrency in good.CurrencyCosts.BaseData.Keys)
			{
				// Only currencies for which GetInt yields a value get a cost entry.
				int? costQty = good.CurrencyCosts.GetInt(costCurrency);
				if (costQty.HasValue)
				{
					CurrencyCosts.Add(costCurrency, costQty.Value);
				}
			}
		}
	}

	public string ItemId
	{
		get;
		set;
	}

	public List<ItemTag> Tags
	{
		get;
		set;
	}

	public ItemType Type
	{
		get;
		set;
	}

	public long MaxQuantity
	{
		get;
		set;
	}

	public Dictionary<string, int> BundledItems
	{
		get;
		set;
	}

	public Dictionary<string, int> CurrencyCosts
	{
		get;
		set;
	}

	public string GooglePlayProductId
	{
		get;
		set;
	}

	public string AppStoreProductId
	{
		get;
		set;
	}

	public bool IsSubscriptionProduct
	{
		get
		{
			// Any id that contains "SUB" anywhere counts, and the match is case-sensitive.
			return ItemId.Contains("SUB");
		}
	}

	public string GetProductId()
	{
		string productId = string.Empty;
		// Only the Google Play id is used. A null id gives an empty string, and the result is
		// lower-cased.
		productId = GooglePlayProductId ?? string.Empty;
		return productId.ToLower();
	}

	public int GetBundleRewardAmount(string rewardItemId, bool logError = true)
	{
		// A missing key returns 0, with a log line unless logError is false. Callers therefore
		// cannot tell an absent item from a zero quantity.
		if (!BundledItems.ContainsKey(rewardItemId))
		{
			if (logError)
			{
				DebugLog.LogError("Cannot find reward item " + rewardItemId + " in bundle " + ItemId);
			}
			return 0;
		}

		return BundledItems[rewardItemId];
	}

	public int GetBundleCurrencyCost(string currency, bool logError = true)
	{
		if (!CurrencyCosts.ContainsKey(currency))
		{
			if (logError)
			{
				DebugLog.LogError("Cannot find cost for currency " + currency + " in bundle " + ItemId);
			}
			
			return 0;
		}

		return CurrencyCosts[currency];
	}

	public int GetBundleHardCurrencyReward(bool logErrors = true)
	{
		int rewardAmount = 0;
		
		// Consumables report the quantity of the hard-currency reward token in their bundle.
		// Currency items report their hard-currency cost entry. Every other type gives 0.
		if (Type == ItemType.CONSUMABLE)
		{
			rewardAmount = GetBundleRewardAmount(Constants.HardCurrencyRewardTokenId, logErrors);
		}
		else if (Type == ItemType.CURRENCY)
		{
			rewardAmount = GetBundleCurrencyCost(Constants.HardCurrencyId, logErrors);
		}
		
		return rewardAmount;
	}
}
