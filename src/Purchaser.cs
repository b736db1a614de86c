/*
 * Connects Unity IAP and the game backend for real-money purchases, and supplies Steam price
 * strings for display. After a successful backend login it fetches Steam prices. The store's
 * IStoreListener callbacks store the controller, queue bought products and report failures. Bought
 * products are held as pending and validated with the backend one at a time from Update, either
 * every 10 seconds or on the frame after a purchase arrives. A product is confirmed to the store
 * only after the backend accepts it. Steam prices arrive in cents and are turned into decimal
 * strings keyed by purchase name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BrivoBex;
using NORDERIO;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using I2.Loc;


public class Purchaser : MonoSingleton<Purchaser>, IStoreListener {
    private static IStoreController m_StoreController; // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    /// <summary>
    /// Products the store has delivered that the backend has not yet accepted. They are served
    /// first in, first out, and a product that fails validation is put back at the end.
    /// </summary>
    private Queue<Product> PendingConfirmations = new Queue<Product>();

    /// <summary>
    /// True while a backend validation call is in flight, so at most one product is sent at a time.
    /// </summary>
    private bool isConfirming;

    /// <summary>
    /// Raised with false from OnPurchaseFailed. Raised with true only after the backend has
    /// accepted the receipt and the store purchase has been confirmed.
    /// </summary>
    public static event Action<bool, Product> OnPurchaseCompleted;
    public static event Action OnInitializedDone; 
    public static Action OnSteamPricesUpdated;

    public string SteamCurrency { get; private set; } = "USD";
    public string SteamCurrencyFormat { get; private set; } = "$";
    public string SteamPrice { get; private set; } = "5.00";

    /// <summary>
    /// Display prices keyed by purchase name, already converted from cents, for example "gem_pack1"
    /// to "2.00".
    /// </summary>
    public Dictionary<string, string> SteamPrices = new Dictionary<string, string>();

    public override bool DontDestroy() {
        return false;
    }

    public override void OnAwake() {
        // Paired with the removal in OnDestroy, so a destroyed instance is not left subscribed to
        // Backend.OnLogin.
        Backend.OnLogin += OnLogin;
    }

    void OnDestroy() {
        Backend.OnLogin -= OnLogin;
    }

    void OnLogin(bool success) {
        // A failed login does nothing; a later successful one tries again.
        if (!success) {
            return;
        }

        // The store controller is static and is set only by OnInitialized. Once the store has
        // initialized, later logins skip the price fetch.
        if (m_StoreController == null) {
            InitializePurchasing();
        }
    }

    /// <summary>
    /// True when any of the item's price entries has the currency "iap"; an item with no price
    /// entries gives false.
    /// </summary>
    bool IsInapp(SharedPurchasableItem inappDef) {
        foreach (var price in inappDef.prices) {
            if (price.currency == "iap") {
                return true;
            }
        }

        return false;
    }

    public void InitializePurchasing() {
        // The Count check stops a second fetch from adding the same keys again, which
        // Dictionary.Add would reject with an exception.
        if (SteamPrices.Count == 0) GetSteamPrices();
    }

    /// <summary>
    /// Both values come from OnInitialized, so this stays false until the store has reported
    /// successful initialization.
    /// </summary>
    public bool IsInitialized() {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyProductID(string productId) {
        Debug.Log("Trying to purchase " + productId);
        if (IsInitialized()) {
            Product product = m_StoreController.products.WithID(productId);

            // A product that is missing from the store's catalog or not currently purchasable is
            // only logged. No OnPurchaseCompleted event is raised for it.
            if (product != null && product.availableToPurchase) {
                Debug.Log($"Purchasing product asychronously: '{product.definition.id}'");
                m_StoreController.InitiatePurchase(product);
            }
            else {
                Debug.LogError("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else {
            Debug.LogError("BuyProductID FAIL. Not initialized.");
        }
    }

    /// <summary>
    /// Supported only on iPhone and macOS players; any other platform just logs an error.
    /// </summary>
    public void RestorePurchases() {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized()) {
            Debug.LogError("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer) {
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                Debug.Log("RestorePurchases continuing: " + result +
                          ". If no further messages, no purchases available to restore.");
            });
        }
        else {
            Debug.LogError("RestorePurchases FAIL. Not supported on this platform. Current = " +
                           Application.platform);
        }
    }


    // IStoreListener
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        // Store callback on success. Storing the controller here is what makes IsInitialized,
        // BuyProductID and GetPrice usable.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;

        if (OnInitializedDone != null) {
            OnInitializedDone();
        }
    }


    public void OnInitializeFailed(InitializationFailureReason error) {
        Debug.LogError("OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// Returning Pending keeps the store transaction open until ConfirmPendingPurchase is called.
    /// That happens only after the backend accepts the receipt in HandleConfirmations.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
        Debug.Log(string.Format("ProcessPurchase: '{0}'", e.purchasedProduct.definition.id));
        PendingConfirmations.Enqueue(e.purchasedProduct);
        Debug.Log("returning pending purchase, handle next frame");
        // Makes the next Update run HandleConfirmations instead of waiting for the 10-second
        // timer.
        handleConfirmationsNextFrame = true;
        return PurchaseProcessingResult.Pending;
    }

    /// <summary>
    /// Called once per product after backend validation succeeds. It is not reached for products
    /// whose validation fails, so those stay pending at the store.
    /// </summary>
    public void ConfirmPendingPurchase(Product product) {
        m_StoreController.ConfirmPendingPurchase(product);
    }

    /// <summary>
    /// Store failures skip the backend entirely and are reported as OnPurchaseCompleted(false,
    /// product).
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
        Debug.LogError(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
                                     product.definition.storeSpecificId, failureReason));
        if (OnPurchaseCompleted != null) {
            OnPurchaseCompleted(false, product);
        }
    }

    /// <summary>
    /// Returns "-" for unknown names, so callers get a placeholder instead of a
    /// KeyNotFoundException.
    /// </summary>
    public string GetSteamPrice(string purchaseName) {
        if (!SteamPrices.ContainsKey(purchaseName)) {
            return "-";
        }

        return SteamPrices[purchaseName];
    }

    public bool HasSteamPrice(string purchaseName) {
        return SteamPrices.ContainsKey(purchaseName);
    }

    /// <summary>
    /// Fetches a single price into SteamCurrency, SteamCurrencyFormat and SteamPrice. Without an
    /// initialized Steam client it uses a euro fallback of 500 cents, shown as "5.00". A failed
    /// backend request leaves the earlier values, which start as USD, "$" and "5.00".
    /// </summary>
    public void GetSteamPrice() {
        if (!SteamHandler.Instance.Initialized) {
            SteamCurrency = "EUR";
            SteamCurrencyFormat = getFormatFromCurrency(SteamCurrency);
            SteamPrice = convertPrice("500");

            return;
        }

        Backend.Instance.GetSteamIAPPrice(request => {
            if (request.IsSuccess) {
                Debug.Log(request.Response);
                var prices = request.Response.ParseJson<SteamIAPPriceData>();

                SteamCurrency = prices.currency;
                SteamCurrencyFormat = getFormatFromCurrency(SteamCurrency);
                SteamPrice = convertPrice(prices.amount);
            }
        });
    }

    void testConversions() {
    }

    /// <summary>
    /// Fills SteamPrices from a fixed fallback table in cents when Steam is not initialized, and
    /// otherwise from the backend list. OnSteamPricesUpdated is raised on both success paths but
    /// not when the request fails. In that case the dictionary stays empty and a later
    /// InitializePurchasing call fetches again.
    /// </summary>
    public void GetSteamPrices() {
        if (!SteamHandler.Instance.Initialized) {
            SteamCurrency = "EUR";
            SteamCurrencyFormat = getFormatFromCurrency(SteamCurrency);

            // Fallback amounts are in cents and go through convertPrice, for example "2000"
            // becomes "20.00".
            SteamPrices.Add("gem_pack1", convertPrice("200"));
            SteamPrices.Add("gem_pack2", convertPrice("500"));
            SteamPrices.Add("gem_pack3", convertPrice("800"));
            SteamPrices.Add("gem_pack4", convertPrice("2000"));
            SteamPrices.Add("dust_pack1", convertPrice("600"));
            SteamPrices.Add("dust_pack2", convertPrice("5000"));
            SteamPrices.Add("special_offer1", convertPrice("400"));
            SteamPrices.Add("special_discount", convertPrice("200"));
            SteamPrices.Add("value_offer", convertPrice("1000"));
            SteamPrices.Add("value_discount", convertPrice("500"));
            SteamPrices.Add("mega_offer", convertPrice("5000"));
            SteamPrices.Add("mega_discount", convertPrice("2500"));
            SteamPrices.Add("rare_offer", convertPrice("100"));
            SteamPrices.Add("epic_offer", convertPrice("200"));
            SteamPrices.Add("super_offer", convertPrice("300"));

            OnSteamPricesUpdated?.Invoke();
            return;
        }

        Backend.Instance.GetSteamPurchasePrices(request => {
            if (request.IsSuccess) {
                var prices = request.Response.ParseJson<List<SteamPurchasePrice>>();

                for (int i = 0; i < prices.Count; i++) {
                    var price = prices[i];
                    // Only the first entry sets the currency and its symbol, and the currencies of
                    // later entries are ignored. An empty list leaves both unchanged but still
                    // raises the event.
                    if (i == 0) {
                        SteamCurrency = price.currency;
                        SteamCurrencyFormat = getFormatFromCurrency(SteamCurrency);
                    }

                    // Add throws if a purchase name repeats in the response or is already in the
                    // dictionary.
                    SteamPrices.Add(price.purchaseName, convertPrice(price.priceInCents.ToString()));
                }

                OnSteamPricesUpdated?.Invoke();
            }
        });
    }


    /// <summary>
    /// Turns a cents string into a decimal string by inserting a point before the last two
    /// characters. For example "5" becomes "0.05", "50" becomes "0.50", "2500" becomes "25.00", and
    /// an empty string stays empty. The characters are not checked to be digits.
    /// </summary>
    string convertPrice(string price) {
        if (price.Length == 0) {
            return "";
        }
        else if (price.Length == 1) {
            return "0.0" + price;
        }
        else if (price.Length == 2) {
            return "0." + price;
        }
        else {
            return price.Insert(price.Length - 2, ".");
        }
    }

    /// <summary>
    /// Maps USD, EUR and GBP to their symbols. Any other code is logged and returned as is, so a
    /// price then shows as, for example, "SEK12.00".
    /// </summary>
    string getFormatFromCurrency(string currency) {
        if (currency == "USD") {
            return "$";
        }
        else if (currency == "EUR") {
            return "€";
        }
        else if (currency == "GBP") {
            return "£";
        }

        Debug.LogError("Unknown currency: " + currency);
        return currency;
    }

    /// <summary>
    /// Joins the current currency symbol with the stored price, for example "€" and "2.00" give
    /// "€2.00". An unknown product gives the symbol followed by "-".
    /// </summary>
    public string GetLocalPrice(string productId) {
        var currencyFormat = SteamCurrencyFormat;
        string value = "0.01";
        if (HasSteamPrice(productId)) {
            value = GetSteamPrice(productId);;
        }
        else {
            Debug.LogError("Steam couldn't find price for item: " + productId);
            value = "-";
        }

        return currencyFormat + value;
    }

    /// <summary>
    /// Reads the store's localized price, not the Steam table. Returns 0 both before initialization
    /// and for an unknown id.
    /// </summary>
    public decimal GetPrice(string productId) {
        if (IsInitialized()) {
            Product product = m_StoreController.products.WithID(productId);
            if (product != null) {
                return product.metadata.localizedPrice;
            }
            else {
                Debug.LogError("can't find: " + productId);
                return 0;
            }
        }

        else
            return 0;
    }

    /// <summary>
    /// Seconds since the last confirmation pass; reset to 0 after every pass.
    /// </summary>
    float handleConfimationsTimer;
    bool handleConfirmationsNextFrame;

    void Update() {
        // During maintenance the timer does not advance and the queue is not processed, so pending
        // products wait until maintenance ends.
        if (Backend.Instance.isMaintenance) {
            return;
        }

        handleConfimationsTimer += Time.deltaTime;
        // For example, a failed validation is re-queued and, if no new purchase arrives, is
        // retried on the pass about 10 seconds later.
        if (handleConfimationsTimer >= 10 || handleConfirmationsNextFrame) {
            HandleConfirmations();
            handleConfimationsTimer = 0;
            handleConfirmationsNextFrame = false;
        }
    }

    /// <summary>
    /// Sends the oldest pending product and its receipt to the backend. Only one call runs at a
    /// time; while one is in flight the queue is left untouched and the pass ends.
    /// </summary>
    void HandleConfirmations() {
        if (PendingConfirmations.Count == 0) {
            return;
        }

        if (isConfirming) {
            Debug.LogError("already confirming IAP");
            return;
        }

        var product = PendingConfirmations.Dequeue();

        Debug.Log($"Purchase is valid '{product.definition.id}'. Purchases left to process: " + PendingConfirmations.Count);

        Debug.Log("Confirm purchase @ backend: " + product.definition.id);
        isConfirming = true;
        Backend.Instance.PurchaseRealmoney(product.definition.id, product.receipt, req => {
            // Cleared before the result is checked, so the next pass can proceed whatever the
            // outcome.
            isConfirming = false;
            if (req.IsSuccess) {
                // confirm our purchase, we're done
                Debug.Log($"Backend ok for '{product.definition.id}'. Confirm purchase!");
                Instance.ConfirmPendingPurchase(product);
                if (OnPurchaseCompleted != null) {
                    OnPurchaseCompleted.Invoke(true, product);
                }
            }
            else {
                // The product goes back to the end of the queue. It is not confirmed at the store
                // and no failure event is raised, so a later pass tries it again.
                Debug.LogError("Backend validation failed!");
                // try again later..
                PendingConfirmations.Enqueue(product);
            }
        });
    }
}
