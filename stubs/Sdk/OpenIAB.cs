// Stand-in for the OpenIAB Unity plugin: a store that answers but does not charge; only a test can make it pay once.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace OnePF
{
    public enum SearchStrategy { INSTALLER_THEN_BEST_FIT }

    public class Options
    {
        public int checkInventoryTimeoutMs;
        public int discoveryTimeoutMs;
        public bool checkInventory;
        public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
        public SearchStrategy storeSearchStrategy;
    }

    public class Purchase
    {
        /// <summary>
        /// Holds only the SKU. The plugin's Purchase also carries the order id, token, signature
        /// and other receipt fields.
        /// </summary>
        internal Purchase(string sku) { Sku = sku; }

        public string Sku { get; private set; }

        public override string ToString() { return "SKU:" + Sku; }
    }

    public class Inventory
    {
        private readonly Dictionary<string, Purchase> purchases;

        internal Inventory(IEnumerable<Purchase> owned) { purchases = owned.ToDictionary(p => p.Sku); }

        public bool HasPurchase(string sku) { return purchases.ContainsKey(sku); }

        public Purchase GetPurchase(string sku)
        {
            Purchase purchase;
            purchases.TryGetValue(sku, out purchase);
            return purchase;
        }

        public override string ToString() { return "{purchases: [" + string.Join(", ", purchases.Values) + "]}"; }
    }

    public static class OpenIAB_Android { public const string STORE_GOOGLE = "com.google.play"; }

    public static class OpenIAB_iOS { public const string STORE = "appstore"; }

    public static class OpenIAB
    {
        /// <summary>
        /// Owned purchases live only in memory, so they are gone on the next run, unlike a store's
        /// records.
        /// </summary>
        private static readonly List<Purchase> owned = new List<Purchase>();
        private static bool billingSupported;
        private static bool payNextPurchase;

        /// <summary>For tests only: the next purchase is paid (then succeeds with its SKU and stays owned until consumed).</summary>
        public static void PayNextPurchase() { payNextPurchase = true; }

        public static void mapSku(string sku, string storeName, string storeSku)
        {
            // Only logs. No mapping is kept, so later calls use the SKU exactly as passed.
            Debug.Log(string.Format("[OpenIAB] map {0} -> {1}:{2}", sku, storeName, storeSku));
        }

        public static void init(Options options)
        {
            string key;
            // Only a non-empty Google Play key counts. Other store keys, the timeouts,
            // checkInventory and the search strategy are ignored.
            bool supported = options != null && options.storeKeys != null
                && options.storeKeys.TryGetValue(OpenIAB_Android.STORE_GOOGLE, out key) && !string.IsNullOrEmpty(key);
            Host.Later(() =>
            {
                billingSupported = supported;
                if (supported)
                {
                    OpenIABEventManager.BillingSupported();
                }
                else
                {
                    OpenIABEventManager.BillingNotSupported("no public key for " + OpenIAB_Android.STORE_GOOGLE);
                }
            });
        }

        public static void queryInventory(string[] skus)
        {
            Host.Later(() =>
            {
                if (billingSupported)
                {
                    // The inventory holds owned purchases only and no SKU details such as prices.
                    OpenIABEventManager.QueryInventorySucceeded(new Inventory(owned.Where(p => skus.Contains(p.Sku))));
                }
                else
                {
                    OpenIABEventManager.QueryInventoryFailed("billing is not initialized");
                }
            });
        }

        public static void purchaseProduct(string sku)
        {
            Debug.Log("[OpenIAB] purchase " + sku);
            bool paid = payNextPurchase;
            payNextPurchase = false;
            Host.Later(() =>
            {
                if (!billingSupported)
                {
                    OpenIABEventManager.PurchaseFailed("billing is not initialized");
                }
                else if (!paid)
                {
                    OpenIABEventManager.PurchaseFailed("purchase not paid: " + sku);
                }
                else
                {
                    Purchase purchase = new Purchase(sku);
                    owned.Add(purchase);
                    OpenIABEventManager.PurchaseSucceeded(purchase);
                }
            });
        }

        public static void consumeProduct(Purchase purchase)
        {
            Host.Later(() =>
            {
                if (purchase != null && owned.Remove(purchase))
                {
                    OpenIABEventManager.ConsumePurchaseSucceeded(purchase);
                }
                else
                {
                    OpenIABEventManager.ConsumePurchaseFailed("item not owned: " + purchase);
                }
            });
        }
    }
}

public class OpenIABEventManager : MonoBehaviour
{
    public static event Action billingSupportedEvent;
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<OnePF.Inventory> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<OnePF.Purchase> purchaseSucceededEvent;
    public static event Action<int, string> purchaseFailedEvent;
    public static event Action<OnePF.Purchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;

    internal static void BillingSupported()
    {
        foreach (Action h in Listeners.Alive(billingSupportedEvent)) h();
    }

    internal static void BillingNotSupported(string error) { Listeners.Fire(billingNotSupportedEvent, error); }
    internal static void QueryInventorySucceeded(OnePF.Inventory inventory) { Listeners.Fire(queryInventorySucceededEvent, inventory); }
    internal static void QueryInventoryFailed(string error) { Listeners.Fire(queryInventoryFailedEvent, error); }
    internal static void PurchaseSucceeded(OnePF.Purchase purchase) { Listeners.Fire(purchaseSucceededEvent, purchase); }

    internal static void PurchaseFailed(string error)
    {
        // The response code is always 0 here, whereas the plugin passes the store's error code.
        foreach (Action<int, string> h in Listeners.Alive(purchaseFailedEvent)) h(0, error);
    }

    internal static void ConsumePurchaseSucceeded(OnePF.Purchase purchase) { Listeners.Fire(consumePurchaseSucceededEvent, purchase); }
    internal static void ConsumePurchaseFailed(string error) { Listeners.Fire(consumePurchaseFailedEvent, error); }
}
