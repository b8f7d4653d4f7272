/*
 * Drives the in-app store screen over Google Play billing: it starts billing, queries product
 * details, lists routine products and routes finished purchases to routine, coin or subscription
 * handling. OnInit attaches routine-list and IAB plugin handlers and then calls GoogleIAB.init;
 * the billing-supported callback sets _canPurchase and queries inventory, which fills _products.
 * Routines are delivered as soon as the purchase succeeds, while other products are consumed first
 * and delivered on the consume callback. SendEvent is the common sink, raising routinePurchased or
 * coinsPurchased, extending subscriptions otherwise, and reporting analytics for purchases started
 * through PurchaseProduct.
 */
using UnityEngine;
using System.Collections.Generic;
using dranevel.UI;
using UnityEngine.UI;
using ICSharpCode.SharpZipLib;
using dranevel.Localization;
using System;

public class Store : UIListView
{
    /// <summary>
    /// Passed to GoogleIAB.init in OnInit.
    /// </summary>
    private const string LICENSE_KEY = "YOUR_GOOGLE_PLAY_LICENSE_KEY"; // put your Android license string here

    /// <summary>
    /// Product id prefixes decide handling in SendEvent and PurchaseSuccessful; ids matching
    /// neither the routine nor the coin prefix are treated as subscriptions.
    /// </summary>
    private const string ROUTINE_ID_PREFIX = "routines.";
    private const string COINS_ID_PREFIX = "coins.";
    private const string SUBSCRIPTION_ID_PREFIX = "subscriptions.";

    /// <summary>
    /// Positions of the three lengths in _basicSubscriptionIds; the array must hold at least three
    /// entries in this order for UpdateSubscription and GetSubscription.
    /// </summary>
    private const int THREE_MONTH_INDEX = 0;
    private const int SIX_MONTH_INDEX = 1;
    private const int YEAR_INDEX = 2;

    /// <summary>
    /// Months added to a subscription for each length, the year counting as 12.
    /// </summary>
    private const int THREE_MONTHS = 3;
    private const int SIX_MONTHS = 6;
    private const int YEAR = 12;

    public RoutinePurchasable _routinePurchasablePrefab;
    public Text BuyCoinsHeader;
    public Text BuyRoutinesHeader;
    public Text _expireText;
    public Text _subscribeText;
    public Text _subscribeSubText;
    public UIButton _restoreTransactionsButton;
    /// <summary>
    /// Basic subscription ids, added to every inventory query.
    /// </summary>
    public string[] _basicSubscriptionIds;
    public CoinPurchasable[] _coinPurchasables;
    
    [LocalizationKey("BuyCoinsheader")]
    private string BUY_COINS_HEADER = "BUY COINS FOR GAMES";

    [LocalizationKey("BuyRoutinesHeader")]
    private string ROUTINES_HEADER = "BUY WORKOUT PLANS";

    [LocalizationKey("Restore")]
    private string RESTORE = "RESTORE TRANSACTIONS";

    [LocalizationKey("RestoreLoadingHeader")]
    private string RESOTRE_LOAD_HEADER = "Restoring Transactions";

    [LocalizationKey("RestoreErrorHeader")]
    private string RESTORE_ERROR_HEADER = "Oops!";

    [LocalizationKey("RestoreErrorBody")]
    private string RESTORE_ERROR_BODY = "An error occured while trying to restore your transactions.";

    [LocalizationKey("Coins")]
    private string COINS_TEXT = "Coins";

    [LocalizationKey("BuyString")]
    private string BUY_STRING = "BUY FOR";

    [LocalizationKey("SubscribeString")]
    private string SUBSCRIBE_STRING = "SUBSCRIBE";

    [LocalizationKey("ExpireText")]
    private string EXPIRE_TEXT = "Your subscription expires:";

    [LocalizationKey("SubscribeText")]
    private string SUBSCRIBE_TEXT = "SUBSCRIBE TO ATARIFIT";

    [LocalizationKey("RenewText")]
    private string RENEW_TEXT = "RENEW SUBSCRIPTION";

    [LocalizationKey("SubscribeSubText")]
    private string SUBSCRIBE_SUB_TEXT = "Subscribing unlocks all basic workout plans.";

    [LocalizationKey("SubscribeBody")]
    private string SUBSCRIBE_BODY = "Subscribing unlocks all basic workout plans. If you want to purchase an individual workout plan use the \"Buy\" button.";

    [LocalizationKey("SubscribeCatBody")]
    private string SUBSCRIBE_CAT_BODY = "Subscribing unlocks all basic workout plans. If you want to purchase an individual workout please visit the Shop.";

    [LocalizationKey("BuyHeader")]
    private string BUY_HEADER = "BUY WORKOUT PLAN";

    [LocalizationKey("BuyBody")]
    private string BUY_BODY = "If you continue you will purchase this workout plan. Once you've purchased an individual plan it will be unlocked forever.";

    [LocalizationKey("WarningHeader")]
    private string WARNING_HEADER = "WARNING!";

    [LocalizationKey("WarningBody")]
    private string WARNING_BODY = "Subscriptions are tied to your user account. If you purchase one as a guest and delete the app, your subscription may be lost.";

    [LocalizationKey("Continue")]
    private string CONTINUE = "CONTINUE";

    [LocalizationKey("NoPurchaseHeader")]
    private string NO_PURCHASE_HEADER = "Sorry!";

    [LocalizationKey("NoPurchaseBody")]
    private string NO_PURCHASE_BODY = "You cannot make purchases at this moment.";

    [LocalizationKey("NoProductsHeader")]
    private string NO_PRODUCTS_HEADER = "Sorry!";

    [LocalizationKey("NoProductsBody")]
    private string NO_PRODUCTS_BODY = "LanlevexFit could not connect with the app store.";

    /// <summary>
    /// Static events, so listeners are shared across every Store instance.
    /// </summary>
    public static event System.Action loadPurchasables;
    public static event System.Action<string> routinePurchased;
    public static event System.Action<string> coinsPurchased;
    public static event PreviewDelegate previewRoutine;
    public static Store Instance = null;

    /// <summary>
    /// True only from PurchaseProduct until the end of the next SendEvent, so purchases
    /// re-delivered from the inventory query are not reported to analytics.
    /// </summary>
    private bool _realPurchase;
    /// <summary>
    /// Set by the billing supported or not supported callbacks; false until the first of them
    /// arrives.
    /// </summary>
    private bool _canPurchase;
    /// <summary>
    /// Product last previewed; BuyPreviewedPurchasable buys it and then clears it.
    /// </summary>
    private string _currentProductId;
    private string _currentTransactionId;
    /// <summary>
    /// SKU info for the product being processed, set on preview, purchase success and inventory
    /// restore, and read by SendEvent for price and currency.
    /// </summary>
    private GoogleSkuInfo _currentProduct;
    /// <summary>
    /// Product id to SKU info, filled by InventoryQuerySuccess.
    /// </summary>
    private Dictionary<string, GoogleSkuInfo> _products;

    protected override void OnInit (bool inCurrentViewController)
    {
        base.OnInit (inCurrentViewController);

        // Only the first Store to initialize sets Instance; later ones keep the existing
        // reference.
        if (Instance == null)
        {
            Instance = this;
        }

        // Created before billing starts so InventoryQuerySuccess has a dictionary to fill.
        _products = new Dictionary<string, GoogleSkuInfo> ();

        #region Events
        RoutineManager.routinesLoaded += SetupRoutinePurchasableList;
        RoutineManager.subscribeToRoutine += SubscribeToRoutine;
        RoutineManager.purchaseCompleted += PurchaseCompleted;
        Purchasable.previewPurchasable += PreviewingPurchasable;
        RoutinePurchasable.previewRoutine += PurchaseWorkoutPlan;
        RoutinePurchasable.subscribe += Subscribe;

        #endregion
        _restoreTransactionsButton.gameObject.SetActive(false);

        #region IAB Events
        GoogleIABManager.billingSupportedEvent += BillingSupported;
        GoogleIABManager.billingNotSupportedEvent += BillingNotSupported;
        GoogleIABManager.queryInventorySucceededEvent += InventoryQuerySuccess;
        GoogleIABManager.queryInventoryFailedEvent += QueryFailure;
        GoogleIABManager.purchaseFailedEvent += PurchaseFailed;
        GoogleIABManager.purchaseSucceededEvent += PurchaseSuccessful;
        GoogleIABManager.consumePurchaseSucceededEvent += ConsumeSuccessful;
        GoogleIABManager.consumePurchaseFailedEvent += ConsumeFailed;
        #endregion

        // Handlers are attached before init so the billing callbacks that follow it have
        // listeners.
        GoogleIAB.init (LICENSE_KEY);
    }

    /// <summary>
    /// Detaches every handler attached in OnInit, since static events would otherwise keep calling
    /// into this object.
    /// </summary>
    protected override void CleanUp ()
    {
        base.CleanUp ();

        #region Events
        RoutineManager.routinesLoaded -= SetupRoutinePurchasableList;
        RoutineManager.subscribeToRoutine -= SubscribeToRoutine;
        RoutineManager.purchaseCompleted -= PurchaseCompleted;
        Purchasable.previewPurchasable -= PreviewingPurchasable;
        RoutinePurchasable.previewRoutine -= PurchaseWorkoutPlan;
        RoutinePurchasable.subscribe -= Subscribe;
        #endregion

        #region IAB Events
        GoogleIABManager.billingSupportedEvent -= BillingSupported;
        GoogleIABManager.billingNotSupportedEvent -= BillingNotSupported;
        GoogleIABManager.queryInventorySucceededEvent -= InventoryQuerySuccess;
        GoogleIABManager.queryInventoryFailedEvent -= QueryFailure;
        GoogleIABManager.purchaseFailedEvent -= PurchaseFailed;
        GoogleIABManager.purchaseSucceededEvent -= PurchaseSuccessful;
        GoogleIABManager.consumePurchaseSucceededEvent -= ConsumeSuccessful;
        GoogleIABManager.consumePurchaseFailedEvent -= ConsumeFailed;
        #endregion
    }

    protected override void Activation ()
    {
        base.Activation ();

        // Listeners are asked to load purchasables each time the store becomes active.
        if (loadPurchasables != null) {
            loadPurchasables ();
        }

        // Shows the nearest expiration and switches the call-to-action to renew when it is today
        // or later; otherwise the expiration line is hidden.
        DateTime? date = LanlevexFitUser.CurrentUser.ClosestSubscriptionExpiration();
        if (date != null)
        {
            if (date.HasValue && date.Value >= DateTime.Now.Date)
            {
                if (!_expireText.gameObject.activeSelf)
                {
                    _expireText.gameObject.SetActive(true);
                }

                _expireText.text = EXPIRE_TEXT + " " + date.Value.ToShortDateString();
                _subscribeText.text = RENEW_TEXT;
            }
            else
            {
                // Subscribe text is reset only when the line was visible, so an already hidden
                // line leaves the text unchanged.
                if (_expireText.gameObject.activeSelf)
                {
                    _subscribeText.text = SUBSCRIBE_TEXT;
                    _expireText.gameObject.SetActive(false);
                }
            }
        }
        else if (_expireText.gameObject.activeSelf)
        {
            _subscribeText.text = SUBSCRIBE_TEXT;
            _expireText.gameObject.SetActive(false);
        }

        // Both alerts can appear on one activation; _products stays empty until an inventory query
        // succeeds, e.g. when billing is not supported.
        if (!_canPurchase)
        {
            AlertView.Present(NO_PURCHASE_HEADER, NO_PURCHASE_BODY);
        }

        if (_products.Count == 0)
        {
            AlertView.Present(NO_PRODUCTS_HEADER, NO_PRODUCTS_BODY);
        }
    }

    protected override void Deactivation ()
    {
        base.Deactivation ();

        // Clears the list items added by SetupRoutinePurchasableList.
        ClearElements ();
    }

    public void RestorePurchases()
    {
        LoadAlert.Instance.StartLoad (RESOTRE_LOAD_HEADER);
    }

    /// <summary>
    /// Guests see an extra account warning before the subscription options; signed-in users reach
    /// them after one confirmation.
    /// </summary>
    public void Subscribe()
    {
        if (LanlevexFitUser.CurrentUser.Guest)
        {
            AlertView.Present(SUBSCRIBE_STRING,  SUBSCRIBE_BODY, SubscriptionWarning, null, true, CONTINUE);
        }
        else
        {
            AlertView.Present(SUBSCRIBE_STRING,  SUBSCRIBE_BODY, GetSubscription, null, true, CONTINUE);
        }
    }

    public void ClearSubscriptions()
    {
        LanlevexFitUser.CurrentUser.ClearSubscriptions();
    }

    /// <summary>
    /// Appends the three coin ids and every basic subscription id to the caller's list in place,
    /// then queries inventory only when billing is supported.
    /// </summary>
    public void RequestData(List<string> ids)
    {
        ids.Add ("coins.stack");
        ids.Add ("coins.purse");
        ids.Add ("coins.chest");

        for (int i = 0; i < _basicSubscriptionIds.Length; i++)
        {
            ids.Add (_basicSubscriptionIds [i]);
        }

        if (_canPurchase)
        {
            GoogleIAB.queryInventory(ids.ToArray());
        }
    }

    /// <summary>
    /// Buys the id captured by PreviewingPurchasable; an empty id is passed through to
    /// PurchaseProduct unchanged.
    /// </summary>
    public void BuyPreviewedPurchasable()
    {
        PurchaseProduct (_currentProductId);
        _currentProductId = string.Empty;
    }

    /// <summary>
    /// Maps a basic subscription id to its month count (index 0 to 3, 1 to 6, 2 to 12) and extends
    /// the user's subscription; any other id returns without touching the UI.
    /// </summary>
    public void UpdateSubscription(string id)
    {
        if (id == _basicSubscriptionIds [THREE_MONTH_INDEX])
        {
            LanlevexFitUser.CurrentUser.UpdateSubscription (id, THREE_MONTHS);
        }
        else if (id == _basicSubscriptionIds [SIX_MONTH_INDEX])
        {
            LanlevexFitUser.CurrentUser.UpdateSubscription (id, SIX_MONTHS);
        }
        else if (id == _basicSubscriptionIds [YEAR_INDEX])
        {
            LanlevexFitUser.CurrentUser.UpdateSubscription (id, YEAR);
        }
        else
        {
            return;
        }

        if (!_expireText.gameObject.activeSelf)
        {
            _expireText.gameObject.SetActive(true);
        }

        // Reads the nearest expiration across all the user's subscriptions, which need not be the
        // one just extended.
        DateTime? date = LanlevexFitUser.CurrentUser.ClosestSubscriptionExpiration();
        if (date == null)
        {
            return;
        }

        _expireText.text = EXPIRE_TEXT + " " + date.Value.ToShortDateString();
        _subscribeText.text = RENEW_TEXT;

        // Every list item is cast to RoutinePurchasable and told to hide its subscribe option.
        for (int i = 0; i < _listItems.Count; i++)
        {
            (_listItems[i] as RoutinePurchasable).HideSubscription ();
        }
    }

    /// <summary>
    /// Returns the store's formatted price text, or an empty string when the id was not in the
    /// inventory result.
    /// </summary>
    public string GetPriceString(string id)
    {
        GoogleSkuInfo info = GetProduct (id);
        if (info != null)
        {
            return info.price;
        }

        return string.Empty;
    }

    /// <summary>
    /// Refuses with an alert when billing is unavailable; otherwise marks the purchase as
    /// user-started so SendEvent reports analytics for it.
    /// </summary>
    public void PurchaseProduct(string id)
    {
        if (!_canPurchase)
        {
            AlertView.Present("Sorry!", "You cannot make purchases at this time");
            return;
        }

        StopApplicationPauseActions ();
        _realPurchase = true;

        if (_canPurchase)
        {
            GoogleIAB.purchaseProduct(id);
        }
    }

    /// <summary>
    /// Returns null for ids absent from the inventory result.
    /// </summary>
    GoogleSkuInfo GetProduct(string id)
    {
        if (_products.ContainsKey (id))
        {
            return _products[id];
        }
        
        return null;
    }

    void SetupCoinPurchasables()
    {
        for (int i = 0; i < _coinPurchasables.Length; i++)
        {
            GoogleSkuInfo info = GetProduct(_coinPurchasables[i]._productId);
            if (info != null)
            {
                _coinPurchasables[i].SetInfo(COINS_TEXT, info);
            }
        }
    }

    /// <summary>
    /// Google reports prices in micros, so 4990000 becomes 4.99.
    /// </summary>
    float GetPrice(long price)
    {
        return price / 1000000f;
    }

    /// <summary>
    /// Routes a bought product by id prefix and reports analytics only for user-started purchases
    /// with known SKU info; the user-started flag is cleared on every call.
    /// </summary>
    void SendEvent(string id)
    {
        string category = string.Empty;
        // Price is 0 when no SKU info is known.
        float price = _currentProduct != null ? GetPrice (_currentProduct.priceAmountMicros) : 0f;
        if (id.StartsWith (ROUTINE_ID_PREFIX))
        {
            category = "Routines";

            if (_realPurchase && _currentProduct != null)
            {
                Fiksu.UploadPurchase (Fiksu.FiksuPurchaseEvent.EVENT1, price, _currentProduct.priceCurrencyCode);
            }
           
            if (routinePurchased != null)
            {
                routinePurchased (id);
            }
        }
        else if (id.StartsWith (COINS_ID_PREFIX))
        {
            category = "Coins";

            if (coinsPurchased != null)
            {
                coinsPurchased (id);
            }
            if (_realPurchase && _currentProduct != null)
            {
                Fiksu.UploadPurchase (Fiksu.FiksuPurchaseEvent.EVENT2, price, _currentProduct.priceCurrencyCode);
            }
        }
        else
        {
            UpdateSubscription (id);
        }

       
        
        if (_realPurchase && _currentProduct != null)
        {
            GoogleAnalytics.Client.SendItemHit (_currentTransactionId, _currentProduct.title, _currentProduct.productId, price, 1, category, _currentProduct.priceCurrencyCode);
        }

        _realPurchase = false;
    }

    void GetSubscription()
    {

        // Opens the options alert for the "subscriptions.basic" family with the prices of the
        // three basic ids in 3, 6, 12 month order; a missing price shows as empty text.
        RoutinePurchasableAlert.Instance.Open (SUBSCRIPTION_ID_PREFIX + "basic", GetPriceString (_basicSubscriptionIds [0]), GetPriceString (_basicSubscriptionIds [1]), GetPriceString (_basicSubscriptionIds [2]));
    }

    void SubscriptionWarning()
    {
        AlertView.Present(WARNING_HEADER, WARNING_BODY, GetSubscription, null, true, CONTINUE);
    }

    /// <summary>
    /// Makes the same two calls as AllowApplicationPauseAction.
    /// </summary>
    void StopApplicationPauseActions()
    {        
        HealthManager.ContinueReportingSteps ();
        RandomizeBackground.SkipLoading = false;
    }

    void AllowApplicationPauseAction()
    {
        HealthManager.ContinueReportingSteps ();
        RandomizeBackground.SkipLoading = false;
    }

    #region Billing

    /// <summary>
    /// Billing availability arrives asynchronously, and the inventory query starts only from here.
    /// </summary>
    void BillingSupported()
    {
        _canPurchase = true;
        RequestData (FitnessDatabase.Instance.GetProductIds ());
    }

    void BillingNotSupported(string error) 
    {
        _canPurchase = false;
    }

    /// <summary>
    /// Stores every returned SKU, then re-delivers each owned routine through SendEvent so its
    /// unlock is restored; owned non-routine purchases are not handled here. Dictionary.Add throws
    /// on a product id that is already present, e.g. if inventory is queried twice.
    /// </summary>
    void InventoryQuerySuccess(List<GooglePurchase> purchases, List<GoogleSkuInfo> skuInfo) 
    {
        int index = 0;
        for (index = 0; index < skuInfo.Count; index++)
        {
            _products.Add (skuInfo[index].productId, skuInfo[index]);
        }
        
        for (index = 0; index < purchases.Count; index++) 
        {
            if (purchases [index].purchaseState == GooglePurchase.GooglePurchaseState.Purchased) {
                string id = purchases[index].productId;
                if (id.StartsWith(ROUTINE_ID_PREFIX))
                {
                    _currentProduct = GetProduct(purchases[index].productId);
                    SendEvent(purchases [index].productId);
                }
            }
        }

        // Coin buttons get their SKU info once inventory is known.
        SetupCoinPurchasables ();
    }

    void QueryFailure(string error)
    {

    }

    /// <summary>
    /// A new transaction id is made per user-started purchase and shared by the transaction hit
    /// here and the item hit in SendEvent. Routines are delivered now; coins and subscriptions are
    /// consumed first and delivered in ConsumeSuccessful.
    /// </summary>
    void PurchaseSuccessful(GooglePurchase purchase) 
    {
        _currentProduct = GetProduct (purchase.productId);
        if (_realPurchase)
        {
            _currentTransactionId = System.Guid.NewGuid().ToString();
            if (_currentProduct != null)
            {
                GoogleAnalytics.Client.SendTransactionHit (_currentTransactionId, "Google", _currentProduct.priceCurrencyCode, GetPrice (_currentProduct.priceAmountMicros), 0, 0);
            }
        }

        if (purchase.productId.StartsWith(ROUTINE_ID_PREFIX))
        {
            SendEvent (purchase.productId);
        }
        else
        {
            GoogleIAB.consumeProduct(purchase.productId);
        }

        AllowApplicationPauseAction ();
    }

    void PurchaseFailed(string error, int response) 
    {
        AllowApplicationPauseAction ();
        AlertView.Present("Sorry!", error);
    }

    /// <summary>
    /// _currentProduct still holds the SKU set in PurchaseSuccessful, so SendEvent reports that
    /// product.
    /// </summary>
    void ConsumeSuccessful(GooglePurchase purchase)
    {
        SendEvent (purchase.productId);
    }

    void ConsumeFailed(string error)
    {
        AlertView.Present("Sorry!", error);
    }

    #endregion

    /// <summary>
    /// Records the previewed product so BuyPreviewedPurchasable and PreviewRoutine can act on it.
    /// </summary>
    void PreviewingPurchasable(Purchasable purchasable)
    {
        _currentProductId = purchasable._productId;
        _currentProduct = GetProduct (_currentProductId);
    }

    /// <summary>
    /// The confirmation leads to PreviewRoutine, which uses the product captured by the last
    /// preview.
    /// </summary>
    void PurchaseWorkoutPlan(string uid, string price)
    {
        AlertView.Present (BUY_HEADER,
           BUY_BODY, PreviewRoutine, null, true, CONTINUE);
    }

    void Subscribe(string uid)
    {
        Subscribe ();
    }

    /// <summary>
    /// Forwards the previewed id and its price; _currentProduct must have been set by a preview
    /// with known SKU info.
    /// </summary>
    void PreviewRoutine()
    {
        if (previewRoutine != null) {
            previewRoutine(_currentProductId, _currentProduct.price);
        }
    }

    /// <summary>
    /// Like Subscribe, but guests get the body that points to the Shop.
    /// </summary>
    void SubscribeToRoutine(string uid)
    {
        if (LanlevexFitUser.CurrentUser.Guest)
        {
            AlertView.Present(SUBSCRIBE_STRING,  SUBSCRIBE_CAT_BODY, SubscriptionWarning, null, true, CONTINUE);
        }
        else
        {
            AlertView.Present(SUBSCRIBE_STRING,  SUBSCRIBE_BODY, GetSubscription, null, true, CONTINUE);
        }
      
    }

    /// <summary>
    /// Null or empty input shows the empty placeholder; otherwise one prefab instance per routine
    /// is added and initialized with its SKU info, which is null if inventory lacked it. Item i is
    /// read right after AddElement, so _listItems must be empty beforehand.
    /// </summary>
    void SetupRoutinePurchasableList(List<RoutineProductData> routines)
    {
        int i = 0;
        if (routines == null)
        {
            ActivateEmptyItem ();
            return;
        }
        
        if (routines.Count == 0)
        {
            ActivateEmptyItem();
        }
        else
        {
            for (i = 0; i < routines.Count; i++)
            {
                RoutinePurchasable routinePurchasable = (RoutinePurchasable)Instantiate(_routinePurchasablePrefab, Vector3.zero, Quaternion.identity);
                AddElement(routinePurchasable);
                (_listItems[i] as RoutinePurchasable).Initialize(routines[i], GetProduct(routines[i].ProductId));
            }
        }
    }

    /// <summary>
    /// Removes the first entry with the given product id from _listItems only, then stops.
    /// </summary>
    void PurchaseCompleted(string productId)
    {
        for (int i = 0; i < _listItems.Count; i++)
        {
            if ((_listItems [i] as RoutinePurchasable)._productId == productId)
            {
                _listItems.RemoveAt (i);
                return;
            }
        }
    }

    #region Laguage
    /// <summary>
    /// Reapplies the localized strings, rebuilds coin labels and sets the shared buy and subscribe
    /// strings on RoutineProductData.
    /// </summary>
    void LanguageChanged()
    {
        BuyCoinsHeader.text = BUY_COINS_HEADER;
        BuyRoutinesHeader.text = ROUTINES_HEADER;
        _restoreTransactionsButton.Text = RESTORE;
        _subscribeText.text = SUBSCRIBE_TEXT;
        _subscribeSubText.text = SUBSCRIBE_SUB_TEXT;
        SetupCoinPurchasables();

        RoutineProductData.BuyString = BUY_STRING;
        RoutineProductData.SubscribeString = SUBSCRIBE_STRING;
    }

    #endregion
}
