// Stand-in for prime31 Google Play In-App Billing (GoogleIAB, GoogleIABManager): purchases are unpaid unless a test pays one
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GoogleIAB
{
    private static bool _payNext;
    /// <summary>
    /// Owned purchases live only in memory for this run, whereas Play keeps unconsumed purchases
    /// across restarts.
    /// </summary>
    private static readonly Dictionary<string, GooglePurchase> _owned = new Dictionary<string, GooglePurchase>();

    // For tests only: the next purchase is paid.
    public static void PayNextPurchase() { _payNext = true; }

    public static void init(string publicKey)
    {
        // The public key is ignored, and billing is always reported supported:
        // billingNotSupportedEvent and queryInventoryFailedEvent are never raised by this stub.
        Engine.Post(GoogleIABManager.BillingSupported);
    }

    // The products listed are the SKUs asked for; prices are not known here.
    public static void queryInventory(string[] skus)
    {
        var products = new List<GoogleSkuInfo>();
        foreach (var sku in skus)
            products.Add(new GoogleSkuInfo { productId = sku, title = sku, price = string.Empty, priceCurrencyCode = "USD" });
        var owned = new List<GooglePurchase>(_owned.Values);
        Engine.Post(() => GoogleIABManager.InventoryQueried(owned, products));
    }

    public static void purchaseProduct(string sku)
    {
        GooglePurchase purchase = null;
        if (_payNext)
        {
            _payNext = false;
            purchase = new GooglePurchase { productId = sku, purchaseState = GooglePurchase.GooglePurchaseState.Purchased };
            _owned[sku] = purchase;
        }
        Engine.Post(() => GoogleIABManager.Purchased(purchase));
    }

    public static void consumeProduct(string sku)
    {
        GooglePurchase purchase;
        if (_owned.TryGetValue(sku, out purchase))
            _owned.Remove(sku);
        Engine.Post(() => GoogleIABManager.Consumed(purchase));
    }
}

public static class GoogleIABManager
{
    public static event Action billingSupportedEvent;
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string, int> purchaseFailedEvent;
    public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;

    internal static void BillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }

    internal static void InventoryQueried(List<GooglePurchase> owned, List<GoogleSkuInfo> products)
    {
        if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(owned, products);
    }

    // Play's response codes: 1 = user cancelled (not paid), 8 = item not owned.
    internal static void Purchased(GooglePurchase purchase)
    {
        if (purchase != null) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase); }
        else if (purchaseFailedEvent != null) purchaseFailedEvent("The purchase was not paid.", 1);
    }

    internal static void Consumed(GooglePurchase purchase)
    {
        if (purchase != null) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(purchase); }
        else if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent("Item not owned (response: 8)");
    }
}

public class GoogleSkuInfo
{
    public string productId, title, price, priceCurrencyCode;
    public long priceAmountMicros;
}

public class GooglePurchase
{
    public enum GooglePurchaseState { Purchased }
    public string productId;
    public GooglePurchaseState purchaseState;
}
