// Stand-in for Prime31's Google Play billing plug-in (Prime31 GoogleIAB, GoogleIABManager events,
// GooglePurchase, GoogleSkuInfo, IAPProduct): billing is supported; the product list is the catalogue's
// in-app products (their Play listing in stubs/GameSparks/Data/server.json); every purchase answers
// unpaid (purchaseFailedEvent, cancelled) unless a test has called SetNextPurchasePaidForTest. The game's
// server accepts (VerifyPurchase) only a purchase made paid that way in this process; unconsumed purchases
// are kept in memory for each persistentDataPath.
using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks.StandIn;
using Newtonsoft.Json;
using UnityEngine;

namespace Prime31
{
    public enum GooglePurchaseState { Purchased, Canceled, Refunded }

    public class GoogleSkuInfo
    {
        public string title { get; set; }
        public string price { get; set; }
        public string type { get; set; }
        public string description { get; set; }
        public string productId { get; set; }
        public string priceCurrencyCode { get; set; }
        public long priceAmountMicros { get; set; }
    }

    public class GooglePurchase
    {
        public string packageName { get; set; }
        public string orderId { get; set; }
        public string productId { get; set; }
        public string developerPayload { get; set; }
        public string type { get; set; }
        public long purchaseTime { get; set; }
        public GooglePurchaseState purchaseState { get; set; }
        public string purchaseToken { get; set; }
        public string signature { get; set; }
        public string originalJson { get; set; }
    }

    public class IAPProduct
    {
        public IAPProduct(GoogleSkuInfo info)
        {
            productId = info.productId;
            title = info.title;
            price = info.price;
            description = info.description;
            currencyCode = info.priceCurrencyCode;
            priceDecimal = info.priceAmountMicros / 1000000m;
        }

        public string productId { get; private set; }
        public string title { get; private set; }
        public string price { get; private set; }
        public string description { get; private set; }
        public string currencyCode { get; private set; }
        public decimal priceDecimal { get; private set; }
    }

    public static class GoogleIABManager
    {
        static GoogleIABManager()
        {
            Engine.RunReset += () =>
            {
                billingSupportedEvent = null;
                billingNotSupportedEvent = null;
                queryInventorySucceededEvent = null;
                queryInventoryFailedEvent = null;
                purchaseSucceededEvent = null;
                purchaseFailedEvent = null;
                consumePurchaseSucceededEvent = null;
                consumePurchaseFailedEvent = null;
            };
        }

        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<GooglePurchase> purchaseSucceededEvent;
        public static event Action<string, int> purchaseFailedEvent;
        public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;

        internal static void BillingSupported() { billingSupportedEvent?.Invoke(); }
        internal static void InventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { queryInventorySucceededEvent?.Invoke(purchases, skus); }
        internal static void PurchaseSucceeded(GooglePurchase purchase) { purchaseSucceededEvent?.Invoke(purchase); }
        internal static void PurchaseFailed(string error, int response) { purchaseFailedEvent?.Invoke(error, response); }
        internal static void ConsumeSucceeded(GooglePurchase purchase) { consumePurchaseSucceededEvent?.Invoke(purchase); }
        internal static void ConsumeFailed(string error) { consumePurchaseFailedEvent?.Invoke(error); }
    }

    public static class GoogleIAB
    {
        private const int UserCancelled = -1005;
        private const int ItemUnavailable = 4;

        private static bool _nextPurchasePaid;
        private static readonly List<GooglePurchase> _issued = new List<GooglePurchase>();
        private static List<GooglePurchase> _owned;
        private static string _ownedPath;

        // A new run of the app starts unpaid, whatever an earlier test asked for.
        static GoogleIAB() { Engine.RunReset += () => _nextPurchasePaid = false; }

        /// <summary>
        /// Only one list is kept, not one per path: when persistentDataPath changes, it is replaced
        /// by an empty list, so going back to an earlier path finds none of that path's purchases,
        /// whereas Google Play keeps unconsumed purchases on the account.
        /// </summary>
        private static List<GooglePurchase> Owned
        {
            get
            {
                if (_owned == null || _ownedPath != Application.persistentDataPath)
                {
                    _ownedPath = Application.persistentDataPath;
                    _owned = new List<GooglePurchase>();
                }
                return _owned;
            }
        }

        private static void Record(string call) { Debug.Log("[Prime31] " + call); }

        /// <summary>For a test only: the next purchase is paid (it answers purchaseSucceededEvent).</summary>
        public static void SetNextPurchasePaidForTest() { _nextPurchasePaid = true; }

        /// <summary>
        /// publicKey is ignored here; on a device the plug-in uses it to check purchase signatures
        /// and can raise billingNotSupportedEvent, which this stub never raises.
        /// </summary>
        public static void init(string publicKey)
        {
            Record("init");
            new AsyncOperation(GoogleIABManager.BillingSupported);
        }

        public static void queryInventory(string[] skus)
        {
            Record("queryInventory " + string.Join(",", skus));
            new AsyncOperation(() =>
            {
                List<GoogleSkuInfo> infos = skus.Select(Listing).Where(x => x != null).ToList();
                List<GooglePurchase> owned = Owned.Where(p => skus.Contains(p.productId, StringComparer.OrdinalIgnoreCase)).ToList();
                GoogleIABManager.InventorySucceeded(owned, infos);
            });
        }

        public static void purchaseProduct(string sku, string developerPayload = "")
        {
            Record("purchaseProduct " + sku);
            bool paid = _nextPurchasePaid;
            _nextPurchasePaid = false;
            new AsyncOperation(() =>
            {
                if (Listing(sku) == null) { GoogleIABManager.PurchaseFailed("Item unavailable: " + sku, ItemUnavailable); return; }
                if (!paid) { GoogleIABManager.PurchaseFailed("Purchase cancelled: no payment is made on this machine", UserCancelled); return; }
                GooglePurchase purchase = Paid(sku, developerPayload);
                Owned.Add(purchase);
                _issued.Add(purchase);
                GoogleIABManager.PurchaseSucceeded(purchase);
            });
        }

        public static void consumeProduct(string sku)
        {
            Record("consumeProduct " + sku);
            new AsyncOperation(() =>
            {
                GooglePurchase purchase = Owned.FirstOrDefault(p => string.Equals(p.productId, sku, StringComparison.OrdinalIgnoreCase));
                if (purchase == null) { GoogleIABManager.ConsumeFailed("Item not owned: " + sku); return; }
                Owned.Remove(purchase);
                GoogleIABManager.ConsumeSucceeded(purchase);
            });
        }

        /// <summary>The store's listing of a product: an in-app product of the catalogue, or null.</summary>
        private static GoogleSkuInfo Listing(string sku)
        {
            VirtualGoodData good = GameSparksServer.Data.virtualGoods.FirstOrDefault(g => g.playStore != null && string.Equals(g.googlePlayProductId, sku, StringComparison.OrdinalIgnoreCase));
            if (good == null) return null;
            return new GoogleSkuInfo
            {
                title = good.playStore.title, price = good.playStore.price, type = "inapp", description = good.playStore.description,
                productId = good.googlePlayProductId, priceCurrencyCode = good.playStore.currencyCode, priceAmountMicros = good.playStore.priceAmountMicros
            };
        }

        private static GooglePurchase Paid(string sku, string developerPayload)
        {
            long time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            var purchase = new GooglePurchase
            {
                packageName = Application.identifier,
                orderId = "GPA.3300-" + Guid.NewGuid().ToString("N").Substring(0, 16),
                productId = Listing(sku).productId,
                developerPayload = developerPayload,
                type = "inapp",
                purchaseTime = time,
                purchaseState = GooglePurchaseState.Purchased,
                purchaseToken = Guid.NewGuid().ToString("N")
            };
            purchase.originalJson = JsonConvert.SerializeObject(new
            {
                purchase.orderId, purchase.packageName, purchase.productId, purchase.purchaseTime, purchaseState = 0, purchase.developerPayload, purchase.purchaseToken
            });
            // The signature is a random value, not a signature of originalJson made with the app's
            // Play key, so only VerifyPurchase, by matching it against _issued, accepts it.
            purchase.signature = Guid.NewGuid().ToString("N");
            return purchase;
        }

        /// <summary>The paid purchase this process issued with that receipt and signature, else null.</summary>
        internal static GooglePurchase VerifyPurchase(string originalJson, string signature)
        {
            return _issued.FirstOrDefault(p => p.originalJson == originalJson && p.signature == signature);
        }
    }
}
