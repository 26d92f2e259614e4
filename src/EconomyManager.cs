/*
 * Holds the store catalogue of bundles and inventory items, and answers price, ownership and tag
 * queries against the player's currency and inventory from PlayerPersistenceManager.
 * LoadEconomyData reads the catalogue from the server when online. It reads a Base64 BSON cache
 * when offline, when the server call fails, or when any item fails to parse. Each successful
 * server load rewrites that cache and raises EconomyDataLoadedEvent. Purchases check affordability
 * locally and are refused offline before calling VGTransactionManager, and consumption checks
 * stock locally. Successful server replies are then parsed back into the player's inventory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json;
using EvtaTix;
using EvtaTix.Constants;
using EvtaTix.LocalDataCache;
using EvtaTix.Transactions;
using EvtaTix.Utilities;
using Newtonsoft.Json.Bson;
public class EconomyManager : SingletonObject<EconomyManager>
{
    /// <summary>
    /// The whole catalogue: each local load replaces it outright, and each server load resets and
    /// refills it.
    /// </summary>
    private EconomyData _economyData;

    public EconomyManager()
    {
        // Created up front so queries made before any load have an object to read instead of null.
        _economyData = new EconomyData();
    }

    public void LoadEconomyData()
    {
        // Offline goes straight to the cache with no server attempt; online falls back to the
        // cache only on failure.
        if (GameManager.Instance.IsOffline)
        {
            LoadLocalData();
        }
        else
        {
            LoadRemoteData();
        }

    }

    private void LoadLocalData()
    {
        // A null result means nothing is cached. The catalogue is then left as it was, which after
        // a failed server parse is the empty, reset one.
        string cachedData =  FileStorage.TryGetCachedData(Constants.EconomyCachePath);
        if (cachedData == null)
        {
            DebugLog.LogError("Cannot load local economy data");
            Events.Instance.Raise(new TransactionErrorEvent(ErrorContext.Economy));
            return;
        }
        //after converting from string to bytes, we must convert back, otherwise we do not load correctly
        byte[] bsonBytes = Convert.FromBase64String(cachedData);
        MemoryStream mstr = new MemoryStream(bsonBytes);
        using (var reader = new BsonReader(mstr))
        {
            JsonSerializer serializer = new JsonSerializer();
            // The deserialized object replaces the current catalogue, and the loaded event is
            // raised only on this path, not when the cache is missing.
            _economyData = serializer.Deserialize<EconomyData>(reader);
            Events.Instance.Raise(new EconomyDataLoadedEvent());
        }
    }

    private void LoadRemoteData()
    {
        // An empty tag list is passed, and the reply is handled in OnVirtualGoodsListed.
        VGTransactionManager.ListVirtualGoods(new List<ItemTag>(),OnVirtualGoodsListed);
    }

    private void OnVirtualGoodsListed(TransactionResult result)
    {
        // A failed call falls back to the cache without touching the catalogue held in memory.
        if (!result.Success)
        {
            LoadLocalData();
            return;
        }

        GSEnumerable<ListVirtualGoodsResponse._VirtualGood> virtualGoods = (GSEnumerable<ListVirtualGoodsResponse._VirtualGood>) result.DataObject;
        // Reset clears the catalogue before repopulating it. If a good fails to parse, the
        // catalogue is cleared again and loaded from the cache instead, as for a failed call.
        _economyData.Reset();
        foreach (ListVirtualGoodsResponse._VirtualGood virtualGood in virtualGoods)
        {
            try
            {
                _economyData.AddItem(new StoreItem(virtualGood));
            }
            catch (Exception e)
            {
                DebugLog.LogError("Cannot parse virtual good " + virtualGood.ShortCode + ", exception: " + e);
                _economyData.Reset();
                LoadLocalData();
                return;
            }
        }

        // Sorted ascending before saving, so ids received as 3, 1, 2 are stored and returned by
        // GetProgressionIds as 1, 2, 3, and the cache holds the sorted list too.
        _economyData.ProgressionBundleIds.Sort();

        // The cache is written before the loaded event is raised, so it already matches the
        // catalogue in memory when listeners run.
        SaveEconomyDataToLocal();
        Events.Instance.Raise(new EconomyDataLoadedEvent());
    }

    private void SaveEconomyDataToLocal()
    {
        // Serialized as BSON and stored as Base64 text, the inverse of the decoding in
        // LoadLocalData.
        MemoryStream ms = new MemoryStream();
        using (var writer = new BsonWriter(ms))
        {
            JsonSerializer serializer = new JsonSerializer();
            serializer.Serialize(writer, _economyData);
        }
        string strBson = Convert.ToBase64String(ms.ToArray());
        FileStorage.SaveDataToCache(Constants.EconomyCachePath, strBson);
    }

    public bool BundleExists(string bundleId)
    {
        if (_economyData.GameBundles.ContainsKey(bundleId))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// An unknown id logs an error and returns null. CanAffordBundle and IsOneTimeBundleOwned treat
    /// that null as a no.
    /// </summary>
    public StoreItem GetBundleInfo(string bundleId)
    {
        if (!BundleExists(bundleId))
        {
            DebugLog.LogError("Could not find bundle with id: " + bundleId);
            return null;
        }

        return _economyData.GameBundles[bundleId];
    }

    public StoreItem FindIapBundleInfo(string productId)
    {
        // Only the argument is lowercased, and each bundle's product id is compared exactly. The
        // search is linear and returns the first match, or null.
        productId = productId.ToLower();
        foreach (StoreItem item in _economyData.GameBundles.Values)
        {
            if (item.GetProductId() == productId)
            {
                return item;
            }
        }
        return null;
    }
    public List<int> GetProgressionIds()
    {
        return _economyData.ProgressionBundleIds;
    }

    public bool IsOneTimeBundleOwned(string bundleId)
    {
        StoreItem bundle = GetBundleInfo(bundleId);
        if (bundle == null)
        {
            return false;
        }
        // A bundle without the ONE_TIME_BUNDLE tag is reported as not owned, with an error logged,
        // whatever the player holds.
        if (!bundle.Tags.Contains(ItemTag.ONE_TIME_BUNDLE))
        {
            DebugLog.LogError("Bundle is not a one time bundle" + bundleId);
            return false;
        }

        SortedDictionary<string, int> playerInventory = PlayerPersistenceManager.Instance.PlayerData.PlayerInventory;

        // Owned means the inventory holds at least one of the bundle's ItemId, so a missing key or
        // a count of 0 means not owned.
        if (!playerInventory.ContainsKey(bundle.ItemId) || playerInventory[bundle.ItemId] < 1 )
        {
            return false;
        }

        return true;
    }

    public List<StoreItem> GetBundles(ItemTag tag)
    {
        // Null signals an uninitialised catalogue, while an empty list means no bundle carries the
        // tag. Bundles whose Tags is null are skipped.
        if (_economyData == null || _economyData.GameBundles == null)
        {
            DebugLog.LogError("EconomyData is not initialized");
            return null;
        }

        List<StoreItem> result = new List<StoreItem>();
        foreach (StoreItem item in _economyData.GameBundles.Values)
        {
            if (item.Tags != null && item.Tags.Contains(tag))
            {
                result.Add(item);
            }
        }
        return result;
    }

    public bool CanAffordBundle(string bundleId)
    {
        return CanAffordBundle(GetBundleInfo(bundleId));
    }

    public bool CanAffordBundle(StoreItem bundle)
    {
        if (bundle == null)
        {
            return false;
        }
        // Currency packs are bought only through in-app purchase, so they never count as
        // affordable here.
        if (bundle.Type == ItemType.CURRENCY)
        {
            DebugLog.LogError("Currency Pack Bundle " + bundle.ItemId + " can only be purchased from IAP.");
            return false;
        }
        if (bundle.CurrencyCosts == null || bundle.CurrencyCosts.Count == 0)
        {
            DebugLog.LogError("Bundle " + bundle.ItemId + " has no currency cost defined.");
            return false;
        }

        SortedDictionary<string, int> playerCurrency = PlayerPersistenceManager.Instance.PlayerData.Currency;
        // Every listed currency must be held in at least the listed amount, and a currency missing
        // from the wallet fails at once. Example: costs {gems: 50, coins: 10} against a wallet
        // {gems: 60} fail on coins.
        foreach (KeyValuePair<string, int> currencyCost in bundle.CurrencyCosts)
        {
            int currencyAmount = 0;
            if (playerCurrency.TryGetValue(currencyCost.Key, out currencyAmount))
            {
                if (currencyAmount < currencyCost.Value)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        return true;
    }


    public void PurchaseVGBundle(string bundleId, Action onPurchaseSuccess = null, Action onPurchaseFail = null)
    {
        // Affordability is checked before connectivity, so an unaffordable bundle shows the
        // purchase error popup even when offline.
        if(!CanAffordBundle(bundleId))
        {
            DebugLog.LogError("Trying to apply a bundle we can't afford - this should be checked beforehand: " + bundleId);
            UIManager.Instance.OpenPopup<MessagePopupController>().Init(MessagePopupController.MessageType.Info, "UI_Purchase_Error", "Error");
            onPurchaseFail.SafeInvoke();
            return;
        }
        if (GameManager.Instance.IsOffline)
        {
            GameManager.Instance.OpenOnlineRequiredPopup();
            onPurchaseFail.SafeInvoke();
            AnalyticsManager.RecordOfflineEvent(
                bundleId: bundleId);
            return;
        }
        // Always buys one unit, paid with Constants.HardCurrencyId. Callbacks and analytics run
        // only once the server replies.
        VGTransactionManager.BuyVirtualGoods(bundleId, 1, Constants.HardCurrencyId, (TransactionResult result) => 
        {
            if (!result.Success)
            {
                Events.Instance.Raise(new TransactionErrorEvent(ErrorContext.Economy));
                onPurchaseFail.SafeInvoke();
                return;
            }
            
            // The server's inventory reply is parsed into player data before the success callback
            // runs.
            PlayerData.ParseInventoryReturn(result.DataString);
            onPurchaseSuccess.SafeInvoke();
            AnalyticsManager.RecordPurchaseBundle(bundleId);
        });
    }

    public bool ItemExists(string itemId)
    {
        // Every miss logs an error, so GetItem, GetItemTags, ItemHasTag and ConsumeItem all log
        // for unknown ids.
        if (!_economyData.InventoryItems.ContainsKey(itemId))
        {
            DebugLog.LogError("Could not find item in economy with id: " + itemId);
            return false;
        }

        return true;
    }

    public StoreItem GetItem(string itemId)
    {
        if (!ItemExists(itemId))
        {
            return null;
        }
        return _economyData.InventoryItems[itemId];
    }

    public List<ItemTag> GetItemTags(string itemId)
    {
        if (!ItemExists(itemId))
        {
            return null;
        }
        return _economyData.InventoryItems[itemId].Tags;
    }

    /// <summary>
    /// Collects the catalogue keys of matching items, and returns an empty list when none match.
    /// </summary>
    public List<string> GetItemsWithTag(ItemTag tag)
    {
        List<string> result = new List<string>();

        foreach(KeyValuePair<string, StoreItem> item in _economyData.InventoryItems)
        {
            if (item.Value.Tags.Contains(tag))
            {
                result.Add(item.Key);
            }
        }
        return result;
    }

    public bool ItemHasTag(string itemId, ItemTag tag)
    {
        if (!ItemExists(itemId))
        {
            return false;
        }
        return _economyData.InventoryItems[itemId].Tags.Contains(tag);
    }

    public bool CanAffordItem(string itemId)
    {
        StoreItem item = GetItem(itemId);
        return CanAffordItem(item);
    }

    public bool CanAffordItem(StoreItem item)
    {
        if (item == null)
        {
            return false;
        }
        // ItemHasTag looks the item up again by its ItemId, so the item must be in the catalogue
        // and tagged BUYABLE_ITEM. Currency items are refused, as they are for bundles.
        if (item.Type == ItemType.CURRENCY || !ItemHasTag(item.ItemId, ItemTag.BUYABLE_ITEM))
        {
            DebugLog.LogError("Wrong type for purchasable item " + item.ItemId);
            return false;
        }
        if (item.CurrencyCosts == null || item.CurrencyCosts.Count == 0)
        {
            DebugLog.LogError("Item " + item.ItemId + " has no currency cost defined.");
            return false;
        }

        SortedDictionary<string, int> playerCurrency = PlayerPersistenceManager.Instance.PlayerData.Currency;
        // Same rule as for bundles: each cost currency must be present with at least the listed
        // amount.
        foreach (KeyValuePair<string, int> currencyCost in item.CurrencyCosts)
        {
            int currencyAmount = 0;
            if (playerCurrency.TryGetValue(currencyCost.Key, out currencyAmount))
            {
                if (currencyAmount < currencyCost.Value)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        return true;
    }

    public void ConsumeItem(string itemId, int quantity, Action onConsumptionSuccess = null, Action onConsumptionFail = null)
    {
        if (!ItemExists(itemId))
        {
            Events.Instance.Raise(new TransactionErrorEvent(ErrorContext.Economy));
            onConsumptionFail.SafeInvoke();
            return;
        }

        SortedDictionary<string, int> playerInventory = PlayerPersistenceManager.Instance.PlayerData.PlayerInventory;

        // A key absent from the inventory counts as none held. A quantity of 0 passes whenever the
        // key exists and then sends no server calls.
        if (!playerInventory.ContainsKey(itemId) || playerInventory[itemId] < quantity)
        {
            DebugLog.LogError("Trying to consume item that we don't have enough in inventory - this should be checked beforehand: " + itemId);
            onConsumptionFail.SafeInvoke();
            return;
        }

        // The local count is lowered and success reported before the server is contacted. A later
        // server failure raises TransactionErrorEvent but leaves this count as lowered.
        playerInventory[itemId] -= quantity;
        Events.Instance.Raise(new PlayerInventoryUpdatedEvent());
        onConsumptionSuccess.SafeInvoke();

        // One consume request per unit: a quantity of 3 sends three requests of 1, and each
        // successful reply re-parses the inventory.
        for (int i = 0; i < quantity; i++)
        {
            VGTransactionManager.ConsumeVirtualGoods(itemId, 1, (TransactionResult result) =>
            {
                if (!result.Success)
                {
                    Events.Instance.Raise(new TransactionErrorEvent(ErrorContext.Economy));
                    return;
                }
                
                PlayerData.ParseInventoryReturn(result.DataString);
            });
        }

        // Recorded as soon as the requests are sent, without waiting for any reply.
        AnalyticsManager.RecordConsumeItem(itemId, quantity);
    }

    public void PurchaseItem(string itemId, int quantity,  Action onPurchaseSuccess = null, Action onPurchaseFail = null)
    {
        if (!CanAffordItem(itemId))
        {
            DebugLog.LogError("Trying to purchase item we can't afford - this should be checked beforehand: " + itemId);
            UIManager.Instance.OpenPopup<MessagePopupController>().Init(MessagePopupController.MessageType.Info, "UI_Purchase_Error", "Error");
            onPurchaseFail.SafeInvoke();
            return;
        }
        if (GameManager.Instance.IsOffline)
        {
            GameManager.Instance.OpenOnlineRequiredPopup();
            onPurchaseFail.SafeInvoke();
            AnalyticsManager.RecordOfflineEvent(itemId:itemId);
            return;
        }

        // Buys all quantity units in a single request, paid with Constants.HardCurrencyId.
        VGTransactionManager.BuyVirtualGoods(itemId, quantity, Constants.HardCurrencyId, (TransactionResult result) => 
        {
            if (!result.Success)
            {
                Events.Instance.Raise(new TransactionErrorEvent(ErrorContext.Economy));
                onPurchaseFail.SafeInvoke();
                return;
            }
            PlayerData.ParseInventoryReturn(result.DataString);
            onPurchaseSuccess.SafeInvoke();
            AnalyticsManager.RecordPurchaseItem(itemId, quantity);
        });
    }

}
