using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Analytics;

/////////////////////////////////////////////////////////////////////////////////////////

/// <summary>
/// Manager that handles purchasing in the game
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Handler that notifies that some purchase was successfully completed
    /// </summary>
    public delegate void OnAnyPurchaseSuccesHandler(Purchaser sender);

    /// <summary>
    /// Event that notifies that some purchase was successfully completed
    /// </summary>
    public event OnAnyPurchaseSuccesHandler OnAnyPurchaseSucces;

    public static Purchaser Instance
    {
        get
        {
            return instance;
        }
    }

    private static IStoreController m_StoreController = null; // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    private static Purchaser instance;

    private Dictionary<string, OnPurchaseResultHandler> productsCallbacks = new Dictionary<string, OnPurchaseResultHandler>();    // Registered callbacks

    /////////////////////////////////////////////////////////////////////////////////////

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Called when the 'script instance is being loaded'
    /// </summary>
    void Start()
    {
        if (m_StoreController == null)
        {
            InitializeUnityPurchasingModule();
        }
    }

    /// <summary>
    /// Inits the Unity Purchasing system
    /// </summary>
    protected void InitializeUnityPurchasingModule()
    {
        if (!IsUnityPurchaserInitialized() && IsUnityPurchaserPlatform())
        {
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            int firstPaidMap = 4;

            for (int i = firstPaidMap; i <= 7; i++)
            {
                string mapInAppID = GlobalConsts.GetMapInAppID(i);
                addProductToBuilder(builder, mapInAppID, ProductType.NonConsumable);
            }

            if (firstPaidMap > 3)
            {
                string mapInAppID = "map03";
                addProductToBuilder(builder, mapInAppID, ProductType.NonConsumable);
            }

            string mountainsExpansionInAppID = GlobalConsts.GetMountainsExpansionInAppID();
            addProductToBuilder(builder, mountainsExpansionInAppID, ProductType.NonConsumable);

            string allMapsPackInAppID = GlobalConsts.GetAllMapsPackInAppID();
            addProductToBuilder(builder, allMapsPackInAppID, ProductType.NonConsumable);

            // Kick off the remainder of the set-up with an asynchrounous call.
            UnityPurchasing.Initialize(this, builder);
        }
    }

    /// <summary>
    /// Adds a transaction item to the Unity Builder
    /// </summary>
    /// <param name="builder">builder</param>
    /// <param name="inAppID">transaction/product ID</param>
    /// <param name="productType">transaction/product Type</param>
    private static void addProductToBuilder(ConfigurationBuilder builder, string inAppID, ProductType productType)
    {
        if (builder != null && 
            !string.IsNullOrEmpty(inAppID) && 
            Enum.IsDefined(typeof(ProductType), productType))
        {
            builder.AddProduct(inAppID, productType);
        }
    }

    /// <summary>
    /// Determines whether Unity Purchaser is initialized
    /// </summary>
    /// <returns><c>true</c> if initialized; otherwise, <c>false</c></returns>
    protected bool IsUnityPurchaserInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// Determines whether this instance is Unity purchaser implemented on current platform
    /// </summary>
    /// <returns><c>true</c> if this instance is Unity purchaser implemented on current platform; otherwise, <c>false</c></returns>
    protected bool IsUnityPurchaserPlatform()
    {
        bool result = true;

        return result;
    }

    /// <summary>
    /// Buys a map
    /// </summary>
    /// <param name="mapNumber">mapNumber param gives an ID of map to purchase. All in-app IDs (product IDs) defined in the GlobalConsts.GetMapInAppID()</param>
    /// <param name="callback">called after purchase process is completed</param>
    public void BuyMap(int mapNumber, OnPurchaseResultHandler callback)
    {
        BuyProduct(GlobalConsts.GetMapInAppID(mapNumber), callback);
    }

    /// <summary>
    /// Buys the mountains expansion
    /// </summary>
    /// <param name="callback">called after purchase process is completed</param>
    public void BuyMountainsExpansion(OnPurchaseResultHandler callback)
    {
        BuyProduct(GlobalConsts.GetMountainsExpansionInAppID(), callback);
    }

    /// <summary>
    /// Buys the all maps pack
    /// </summary>
    /// <param name="callback">called after purchase process is completed</param>
    public void BuyAllMapsPack(OnPurchaseResultHandler callback)
    {
        BuyProduct(GlobalConsts.GetAllMapsPackInAppID(), callback, bundle:true);
    }

    /// <summary>
    /// Gets the price string of the product
    /// </summary>
    /// <returns>The price string of the product.</returns>
    /// <param name="inAppId">In app identifier.</param>
    public string GetPriceStringOfProduct(string inAppId)
    {
        string result = string.Empty;

        if (!string.IsNullOrEmpty(inAppId) && 
            IsUnityPurchaserInitialized())
        {
            Product product = m_StoreController.products.WithID(inAppId);

            if (product != null &&
                product.availableToPurchase)
            {
                result = product.metadata.localizedPriceString;
            }
        }

        return result;
    }

    /// <summary>
    /// Query to decide if price of Unlock All Maps Pack is lower than sum of prices of all maps
    /// </summary>
    /// <returns><c>true</c>, if map bundle profitable is business decision, <c>false</c> otherwise.</returns>
    public bool IsMapBundleProfitable()
    {
        bool result = false;

        string allMapsPackInAppID = GlobalConsts.GetAllMapsPackInAppID();
        decimal allMapsPackPrice = 0;
        decimal mapsPriceSum = 0;

        int percentage = HowManyPercentMapBundleIsCheaper();

        if (percentage > 0)
        {
            result = true;
        }

        return result;
    }

    /// <summary>
    /// How many percent of Unlock All Maps Pack is cheaper than sum of prices of all maps
    /// </summary>
    /// <returns>how many percent of Unlock All Maps Pack is cheaper than sum of prices of all maps</returns>
    public int HowManyPercentMapBundleIsCheaper()
    {
        int result = 0;

        string allMapsPackInAppID = GlobalConsts.GetAllMapsPackInAppID();
        decimal allMapsPackPrice = 0;
        decimal mapsPriceSum = 0;

        if (IsUnityPurchaserPlatform() && IsUnityPurchaserInitialized())
        {
            Product[] readyProducts = m_StoreController.products.all;

            // Retrieve prices
            Product allMapsPack = m_StoreController.products.WithID(allMapsPackInAppID);
            if (allMapsPack != null)
            {
                allMapsPackPrice = allMapsPack.metadata.localizedPrice;

                List<string> mapIDs = GlobalConsts.GetAllMapsInAppsIDs();

                for (int i = 0; i < mapIDs.Count; i++)
                {
                    Product map = m_StoreController.products.WithID(mapIDs[i]);
                    
                    if (map != null && !GlobalPrefs.IsProductBought(mapIDs[i]))
                    {
                        mapsPriceSum += map.metadata.localizedPrice;
                    }
                }

                if (mapsPriceSum <= 0)
                {
                    result = 0;
                }
                else
                {
                    result = (int)Math.Round((1m - allMapsPackPrice / mapsPriceSum) * 100m);
                }
            }
        }

        return result;
    }

    public bool IsProductBought(string inAppID)
    {
        return true;
    }

    /// <summary>
    /// Performs purchase on the given product's in app identifier and calls back if needed
    /// </summary>
    /// <param name="productId">Product in app id</param>
    /// <param name="callback">called after purchase process is complete</param>
    private void BuyProduct(string productId, OnPurchaseResultHandler callback, bool bundle = false)
    {
        // If purchasing system has been initialized
        if (IsUnityPurchaserInitialized())
        {
            // Retrieve product
            Product product = m_StoreController.products.WithID(productId);

            // If the product exists and is available for purchase
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // Register the cloass callback
                if (productsCallbacks.ContainsKey(productId))
                {
                    productsCallbacks[productId] = callback;
                }
                else
                {
                    productsCallbacks.Add(productId, callback);
                }
                // And purchase a product
                m_StoreController.InitiatePurchase(product);
            }
            // Otherwise ...
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");

                if (callback != null)
                {
                    callback(PurchaseResult.Failed, "Not purchasing product, either is not found or is not available for purchase.");
                }
            }
        }
        // Otherwise ...
        else
        {
            // ... report the product look-up failure situation if the system hadn't been initialized
            Debug.Log("BuyProductID FAIL. Not initialized.");

            if (callback != null)
            {
                callback(PurchaseResult.Failed, "Transaction system not initialized.");
            }
        }
    }

    /// <summary>
    /// Determines whether 'restore purchases'is available
    /// </summary>
    /// <returns><c>true</c>, if 'restore purchases' options is available, <c>false</c> otherwise.</returns>
    public bool IsRestoreOptionAvailable()
    {
        bool result = false;

        if (IsUnityPurchaserInitialized())
        {
            if (Application.platform == RuntimePlatform.OSXPlayer ||
                Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.tvOS)
            {
                result = true;
            }
            else
            {
                Debug.Log("RestorePurchases can not proceed. Not supported on this platform. Current = " + Application.platform);
            }
        }
        else
        {
            Debug.Log("RestorePurchases can not proceed. Not initialized.");
        }

        return result;
    }

    /// <summary>
    /// Restores previous purchase of non consumable item
    /// </summary>
    /// <param name="callback">called after restore process is complete</param>
    public void RestorePurchases(Action<bool> callback)
    {
        // If Purchasing system is initialized
        if (IsRestoreOptionAvailable())
        {
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

            // Begin the asynchronous process of restoring purchases.
            apple.RestoreTransactions((result) =>
            {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");

                if (callback != null)
                {
                    callback(result);
                }
            });
        }
        // Otherwise ...
        else
        {
            // ... call back immediately with failure result
            if (callback != null)
            {
                callback(false);
            }
        }
    }

    /////////////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Called when Unity IAP system is initialized successfully
    /// </summary>
    /// <param name="controller">Controller.</param>
    /// <param name="extensions">Extensions.</param>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;

        // Fetch the Apple store-specific subsystem.
        var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
        if (apple != null)
        {
            // Register a callback for purchase deferred items
            apple.RegisterPurchaseDeferredListener(product => OnDeferred(product));
        }
    }

    /// <summary>
    ///  Called when Unity IAP encounters an unrecoverable initialization error
    /// </summary>
    /// <param name="error">Error</param>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// This method is called every time that Unity IAP detects a purchase of one of the products contained in the product catalog
    /// </summary>
    /// <param name="args">Arguments</param>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Process all purchase here, so the default is ProcessComplete. Though the default value is changed to ProcessComplete, disable Auto Recover Non-Consumable in Project Settings -> IAP
        PurchaseProcessingResult result = PurchaseProcessingResult.Complete; 

        if (args != null && args.purchasedProduct != null)
        {
            OnPurchaseSucces(args.purchasedProduct); // Succes. Process receipt and unlock content
        }

        return result;
    }

    private void OnSteamDLCBought(string itemID)
    {
        if (OnAnyPurchaseSucces != null)
        {
            OnAnyPurchaseSucces(this);
        }

        Analytics.Transaction(itemID, 4, "USD");

        OnPurchaseResultHandler callback = null;

        if (productsCallbacks.ContainsKey(itemID))
        {
            callback = productsCallbacks[itemID];
            productsCallbacks.Remove(itemID);
        }

        if (callback != null)
        {
            // Success. Process receipt and unlock content
            callback(PurchaseResult.Succes, string.Empty);
        }
    }

    /// <summary>
    /// Called when some purchase has been approved/restored within Unity IAP and we need to proceed with unlocking process
    /// </summary>
    /// <param name="product">Product</param>
    protected void OnPurchaseSucces(Product product, bool logTransactionInAnalytics = true)
    {
        bool receiptValid = IsReceiptValid(product);
        OnPurchaseResultHandler callback = null;

        if (productsCallbacks.ContainsKey(product.definition.id))
        {
            callback = productsCallbacks[product.definition.id];
            productsCallbacks.Remove(product.definition.id);
        }

        if (receiptValid)
        {
            if (logTransactionInAnalytics)
            {
                // E-commerce analytics
                Analytics.Transaction(product.definition.id, product.metadata.localizedPrice, product.metadata.isoCurrencyCode, product.receipt, null, true);
            }

            bool productOk = false;
            bool allMapsPack = false;

            if (String.Equals(product.definition.id, GlobalConsts.GetAllMapsPackInAppID(), StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", product.definition.id));
                productOk = true;
                allMapsPack = true;
            }
            else if (String.Equals(product.definition.id, GlobalConsts.GetMountainsExpansionInAppID(), StringComparison.Ordinal))
            {
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", product.definition.id));
                productOk = true;
            }
            else
            {
                for (int i = 1; i <= 7; i++)
                {
                    if (String.Equals(product.definition.id, GlobalConsts.GetMapInAppID(i), StringComparison.Ordinal))
                    {
                        Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", product.definition.id));
                        productOk = true;
                    }
                }
            }

            if (!productOk)
            {
                Debug.LogError(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", product.definition.id));
            }
            else
            {
                GlobalPrefs.SetProductAsBought(product.definition.id);

                if (allMapsPack)
                {
                    List<string> IDs = GlobalConsts.GetAllMapsInAppsIDs();

                    for (int i = 0; i < IDs.Count; i++)
                    {
                        GlobalPrefs.SetProductAsBought(IDs[i]);
                    }
                }

                if (OnAnyPurchaseSucces != null)
                {
                    OnAnyPurchaseSucces(this);
                }

                if (callback != null)
                {
                    // Success. Process receipt and unlock content
                    callback(PurchaseResult.Succes, string.Empty);
                }
            }
        }
        else
        {
            if (callback != null)
            {
                callback(PurchaseResult.Failed, "Invalid receipt, not unlocking content");
            }
        }
    }

    /// <summary>
    /// Called when Unity IAP encounters a transaction error. You should write code in the onPurchaseFailed method to consider possible purchase failure reasons.
    /// </summary>
    /// <param name="product">Product.</param>
    /// <param name="failureReason">Purchase Failure Reason</param>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        if (product != null)
        {
            Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));

            // Check whether purchase was effective, in case server is not available
            if (failureReason == PurchaseFailureReason.DuplicateTransaction)
            {
                OnPurchaseSucces(product, false);
            }
            // Otherwise ...
            else
            {
                OnPurchaseResultHandler callback = null;

                if (productsCallbacks.ContainsKey(product.definition.id))
                {
                    callback = productsCallbacks[product.definition.id];
                    productsCallbacks.Remove(product.definition.id);
                }

                if (callback != null)
                {
                    // Failed. Do not process/unlock content
                    callback(PurchaseResult.Failed, "Purchase Failed. Reson: " + failureReason.ToString());
                }
            }
        }
    }

    /// <summary>
    /// Called when a purchase is completed and pending for approval, which is true in Ask to Buy.
    /// </summary>
    /// <param name="product">Product.</param>
    private void OnDeferred(Product product)
    {
        Debug.Log("Purchase deferred: " + product.definition.id);

        OnPurchaseResultHandler callback = null;

        if (productsCallbacks.ContainsKey(product.definition.id))
        {
            callback = productsCallbacks[product.definition.id];
            productsCallbacks.Remove(product.definition.id);
        }

        if (callback != null)
        {
            // Deferred.
            callback(PurchaseResult.Deferred, "The purchase is waiting for approval");
        }
    }

    /// <summary>
    /// Determines whether SDK has approved this product's receipt
    /// </summary>
    /// <returns><c>true</c> if this instance is receipt valid; otherwise, <c>false</c></returns>
    /// <param name="product">Product</param>
    private bool IsReceiptValid(Product product)
    {
        bool result = product.hasReceipt;

        return result;
    }
}
