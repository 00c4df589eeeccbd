/*
 * Wraps the in-app purchase Store singleton. Start subscribes to the store events, then
 * initialises either at once or after server data loads, so that a server product list can replace
 * the serialized one. After a successful init, FuseBoxx entries override product amounts and
 * offers. PurchaseProduct records a start time and a product identifier, and OnTransactionFinished
 * reads them to log analytics, grant currency, update the profile and show popups. Restore
 * callbacks grant or unlock content without the purchase analytics.
 */
using System;
using System.Collections.Generic;
using Elvevik;
using Elvevik.iAP;
using UnityEngine;

public class IAPManager : MonoBehaviour
{
    /// <summary>
    /// The first instance to run Awake becomes the singleton; later ones leave it untouched.
    /// </summary>
    private static IAPManager m_instance;

    /// <summary>
    /// Static, so it is shared by every instance. OnServerDataLoaded fills it and Initialise copies
    /// it into m_productsData.
    /// </summary>
    private static List<StoreProduct>	m_serverProductData;

    [SerializeField] private StoreProductsData m_productsData;
    public System.Action<Store.Transaction> TransactionFinished;
    /// <summary>
    /// Set by PurchaseProduct and read by OnTransactionFinished to time the transaction.
    /// </summary>
    private System.DateTime m_purchaseStartTime;
    /// <summary>
    /// Reset to false when a purchase starts and set true by any OnApplicationPause, so analytics
    /// can report whether the app paused mid-purchase.
    /// </summary>
    private bool m_gamePaused;
    /// <summary>
    /// Fallback for finding the product when a finished transaction carries none; it is cleared
    /// after that lookup.
    /// </summary>
    private string m_lastPurchasedShopID;
    /// <summary>
    /// Popup text used on the first successful purchase by a player who is not yet VIP.
    /// </summary>
    [SerializeField] private string	m_purchaseVIPTitle = string.Empty;
    [SerializeField] private string	m_purchaseVIPBody = string.Empty;
    [SerializeField] private string	m_purchaseVIPButton = string.Empty;
    /// <summary>
    /// Popup for every successful purchase; the body key is formatted with the product title and
    /// the localised currency name.
    /// </summary>
    [SerializeField] private string	m_purchaseTitle = string.Empty;
    [SerializeField] private string	m_purchaseBody = string.Empty;
    [SerializeField] private string	m_purchaseButton = string.Empty;
    [SerializeField] private string	m_goldTextID = "id_gold";
    [SerializeField] private string	m_cashTextID = "id_cash";
    /// <summary>
    /// -1 means the count has not yet been read from SecurePrefs.
    /// </summary>
    private int	m_numStoreViews = -1;

    public IAPManager()
    {
    }

    /// <summary>
    /// Null before any Awake runs and after the singleton is destroyed.
    /// </summary>
    public static IAPManager Instance
    {
        get
        {
            return m_instance;
        }
    }

    private Store Store
    {
        get
        {
            return MonoSingleton<Store>.Instance;
        }
    }

    /// <summary>
    /// Loaded lazily on first read. The setter writes to SecurePrefs and the cache together, so
    /// both stay in step.
    /// </summary>
    public int NumStoreViewsSincePurchase
    {
        get
        {
            if (this.m_numStoreViews == -1)
            {
                this.m_numStoreViews = SecurePrefs.GetInt("num_store_views", 0);
            }
            return this.m_numStoreViews;
        }
        set
        {
            SecurePrefs.SetInt("num_store_views", value);
            this.m_numStoreViews = value;
        }
    }

    /// <summary>
    /// False when no Store exists yet.
    /// </summary>
    public bool Initialised
    {
        get
        {
            return (this.Store != null ? this.Store.IsInitalised : false);
        }
    }

    /// <summary>
    /// After Initialise this may be the server-supplied list rather than the serialized one.
    /// </summary>
    public List<StoreProduct> Products
    {
        get
        {
            return this.m_productsData.Products;
        }
    }

    private void Awake()
    {
        if (m_instance == null)
        {
            m_instance = this;
        }
    }

    /// <summary>
    /// When ServerDataManager exists, initialisation waits for its OnLoaded event so that
    /// OnServerDataLoaded can supply products first.
    /// </summary>
    private void Start()
    {
        Store.InitSuccessful += new Action(OnInitSuccessful);
        Store.InitFailed += new Action(OnInitFailed);
        Store.TransactionFinished += new Action<Store.Transaction>(OnTransactionFinished);
        Store.RestoreTransactionsFinished += new Action(this.OnRestoreTransactionsFinished);
        Store.RestoreTransactionsFailed += new Action<string>(this.OnRestoreTransactionsFailed);
        Store.RestoreUnMangeTran += new Action<Store.Transaction>(OnRestoreUnMangeTran);
        if (ServerDataManager.Instance != null)
        {
            ServerDataManager.Instance.OnLoaded += OnServerDataLoaded;
        }
        else
        {
            Initialise();
        }
    }

    /// <summary>
    /// Clears the singleton only when this object holds it, so destroying a duplicate does not null
    /// the live instance.
    /// </summary>
    private void OnDestroy()
    {
        if (ServerDataManager.Instance != null)
        {
            ServerDataManager.Instance.OnLoaded -= OnServerDataLoaded;
        }
        if (m_instance == this)
        {
            m_instance = null;
        }
    }

    /// <summary>
    /// Does nothing once the store is initialised; it is reached from Start, OnServerDataLoaded and
    /// PurchaseProduct.
    /// </summary>
    public void Initialise()
    {
        if (!Store.IsInitalised)
        {
            Debug.Log("galdera : Initialised Store------------");
            Debug.Log("galdera : GoogleProductData. ---------------  " + GoogleProductData.GoogleIAPIds.Length);

            // Server data replaces the product list only when it is non-empty; otherwise the
            // serialized products are kept.
            if (m_serverProductData != null && m_serverProductData.Count > 0)
            {
                m_productsData.Products = m_serverProductData;
            }

            ApplySwrveUpdates();

            // Non-null identifiers are swapped for their GoogleProductData mapping before the list
            // goes to Store.Initialise; null identifiers pass through unchanged.
            var products = Store.ConvertToBaseProducts(m_productsData.Products);
            for (int i = 0; i < products.Count; i++)
            {
                if (products[i].ProductIdentifier != null)
                {
                    products[i].ProductIdentifier = GoogleProductData.GetValueFromKey(products[i].ProductIdentifier);
                }
            }

            Store.Initialise(products);
        }
    }

    /// <summary>
    /// Get iAP data from FuseBox
    /// </summary>
    public void OnStoreDataConfig(List<Store.Product> m_storePData)
    {
        // Overrides apply only when FuseBoxx returns game data, and PricingInit is set only in
        // that case.
        var replacements = FuseBoxxManager.Instance.getAllGameData;

        if (replacements != null)
        {
            Debug.Log("Galdera FuseBoxConfigration 00000000000000000  : ");
            FuseBoxxManager.Instance.PricingInit = true;
            foreach (StoreProduct item in m_storePData)
            {
                // Each product's entry holds '|'-separated key=value pairs. For example,
                // "AmountGiven=500|OfferOn=true" sets AmountGiven to 500 and HasOffer to true.
                // Unrecognised keys are ignored.
                String key = GoogleProductData.GetFuseBoxxKey(item.ProductIdentifier);
                string value = string.Empty;
                if (replacements.TryGetValue(key, out value))
                {
                    String[] products = value.Split('|');
                    for (int j = 0; j < products.Length; j++)
                    {
                        String[] keyValue = products[j].Split('=');
                        switch (keyValue[0])
                        {
                            case "AmountGiven":
                                // The value is checked before int.Parse; when the check fails, the
                                // existing amount is kept.
                                if (StringISNumber(keyValue[1]))
                                {
                                    item.AmountGiven = int.Parse(keyValue[1]);
                                }
                                break;
                            case "OfferAmount":
                                if (StringISNumber(keyValue[1]))
                                {
                                    item.OfferAmount = int.Parse(keyValue[1]);
                                }
                                break;
                            case "PromotionText":
                                item.PromoID = keyValue[1];
                                break;
                            case "OfferOn":
                                // bool.Parse accepts only true or false, case-insensitively; any
                                // other value throws, and HasOffer becomes false.
                                try
                                {
                                    item.HasOffer = bool.Parse(keyValue[1]);
                                }
                                catch (Exception)
                                {
                                    item.HasOffer = false;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }
    }

    bool StringISNumber(string s)
    {
        bool i = false;
        for (int n = 0; n < s.Length; n++)
        {
            i = Char.IsDigit(s, n);
        }
        return i;
    }

    private void ApplySwrveUpdates()
    {
        var products = m_productsData.Products.ToArray();
    }

    /// <summary>
    /// FuseBoxx is initialised before its data is read to adjust the store's products.
    /// </summary>
    private void OnInitSuccessful()
    {
        FuseBoxxManager.Instance.initialize();
        OnStoreDataConfig(Store.Products);
    }

    private void OnInitFailed()
    {
    }

    /// <summary>
    /// Tries the store/products data first and falls back to store_products/rules. If both are
    /// null, the previous server list stays. Initialise runs in every case.
    /// </summary>
    private void OnServerDataLoaded()
    {
        byte[] data = ServerDataManager.Instance.GetData("store", "products");
        if (data == null)
        {
            data = ServerDataManager.Instance.GetData("store_products", "rules");
        }

        if (data != null)
        {

            StoreProductImporter importer = new StoreProductImporter();
            m_serverProductData = importer.Import(data);
        }
        Initialise();
    }

    public bool PurchaseProduct(string productIentifier, int quantity)
    {
        // Matches identifiers case-insensitively under the current culture. With no match the
        // product is null, and the overload returns false after logging a warning.
        StoreProduct product = m_productsData.Products.Find(p => p.ProductIdentifier.Equals(productIentifier, StringComparison.CurrentCultureIgnoreCase));
        return PurchaseProduct(product, quantity);
    }

    public bool PurchaseProduct(StoreProduct product, int quantity)
    {
        // The Google sign-in check comes first; when it fails, a popup is shown and the store is
        // never called.
        if (RGGoogleStore.Inistance.SignGoogleAccount == false)
        {
            SimplePopup o1 = (SimplePopup)PopupManager.Instance.CreatePopUpMessage("Simple");
            o1.AcceptButton = "Ok";
            o1.BodyText = "Please sign in with your Google Account in your device For InApp Purchase....";
            o1.Title = "Warning!";
            return false;
        }

        // Initialised is checked again afterwards, so the purchase proceeds only if the store
        // reports ready right after this call.
        if (!Initialised)
        {
            Initialise();
        }
        if (product != null && Initialised)
        {
            if (FrontendManager.Instance != null)
            {
                FrontendManager.Instance.ShowProcessing("ID_PROCESSING");
            }
            // Timing and pause state are reset before the store call so they describe this
            // purchase only.
            this.m_purchaseStartTime = System.DateTime.Now;
            this.m_gamePaused = false;
            Store.PurchaseProduct(product, quantity);
            this.m_lastPurchasedShopID = product.ProductIdentifier;
            return true;
        }
        else
        {
            if (!Initialised)
            {
                Debug.LogWarning("PurchaseProduct : Store not initialised");
            }
            else
            {
                Debug.LogWarning("PurchaseProduct : Unknown product");
            }
        }
        return false;
    }

    /// <summary>
    /// Shows the processing indicator; the restore finished and failed handlers hide it again.
    /// </summary>
    public void RestoreCompletedTransactions()
    {
        Debug.Log("GaldeRa  : CCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCC");
        if (FrontendManager.Instance != null)
        {
            FrontendManager.Instance.ShowProcessing("ID_PROCESSING");
        }
        Store.RestoreCompletedTransactions();
    }

    /// <summary>
    /// Every pause or resume marks the purchase as paused. On resume without a signed-in Google
    /// account, sign-in initialisation is retried.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        this.m_gamePaused = true;
        Debug.Log("pause---------------------------" + pause);

        if ((!pause) && (RGGoogleStore.Inistance.SignGoogleAccount == false))
        {
            RGGoogleStore.Inistance.initialize();
        }
    }

    public void OnTransactionFinished(Store.Transaction trans)
    {
        // Measured from the last PurchaseProduct call. Threshold is true at one second or less, so
        // a 0.8 s transaction logs true and a 1.5 s one logs false.
        TimeSpan transactionTime = System.DateTime.Now - this.m_purchaseStartTime;
        // The same SubID goes on both analytics events so they can be matched.
        string subID = Guid.NewGuid().ToString();
		AnalyticsManager.Instance.LogEvent(new APP_Event()
		{
			SubID = subID,
			Time = (float)transactionTime.TotalSeconds,
			Threshold = (transactionTime.TotalSeconds > 1) ? false : true,
			Paused = this.m_gamePaused,
			IsHospitable = DeviceChecker.JailBroken,
			EntersSH = DeviceChecker.EntersSH,
			SessionTime = MonoSingleton<SessionTimer>.Instance.GetTotalSessionTime()
		});	
        
        //last purchased product
		if( m_lastPurchasedShopID != null ||
			trans.PurchasedProduct != null )
        {
            StoreProduct product = null;
            
            // Prefers the product on the transaction. The fallback lookup compares identifiers
            // exactly and case-sensitively, unlike PurchaseProduct.
            if (trans.PurchasedProduct != null)
            {
                product = trans.PurchasedProduct as StoreProduct;
            }
            else
            {
                product = m_productsData.Products.Find(p => p.ProductIdentifier == m_lastPurchasedShopID);
            }

            if (product != null && AnalyticsManager.Instance != null)
            {
                AnalyticsManager.Instance.LogEvent(new MONE_Purchase_iAP()
                {
                    SubID = subID,
                    PackageID = product.ProductIdentifier,
                    CurrencyBought = product.Type.ToString(),
                    CashBeforePurchase = PersistentGameData.Instance.Cash,
                    GoldBeforePurchase = PersistentGameData.Instance.Gold,
                    RealCurrencyUsed = product.CurrencyCode,
                    RealMoneyPaid = product.Price,
                    Result = trans.Result == Store.TransactionResult.Fail ? Store.LastError : trans.Result.ToString()
                });
            }
            // Cleared so a later transaction cannot reuse this identifier.
            this.m_lastPurchasedShopID = null;
		}
        
        #region purchased
        if (trans.Result == Store.TransactionResult.Successful)
        {
            // A first-time buyer gets the VIP popup and becomes VIP; the regular purchase popup is
            // created as well, further down.
            if (!PersistentGameData.Instance.IsVIP)
            {
                SimplePopup popup = (SimplePopup)PopupManager.Instance.CreatePopUpMessage("Simple");
                popup.AcceptButton = this.m_purchaseVIPButton;
                popup.Body = this.m_purchaseVIPBody;
                popup.Title = this.m_purchaseVIPTitle;

                PersistentGameData.Instance.BecomeVIP();
            }

            // The grant is AmountGiven times Quantity, so 500 gold with quantity 2 adds 1000.
            // UnlimitedSupplies grants no currency, so goldOrCash stays empty in the popup.
            StoreProduct shopProduct = trans.PurchasedProduct as StoreProduct;

            string goldOrCash = string.Empty;
            switch (shopProduct.Type)
            {
                case StoreProduct.ProductType.Cash:
                    {
                        PersistentGameData.Instance.AddCash(shopProduct.AmountGiven * trans.Quantity, false);
                        goldOrCash = Localiser.Instance.GetString(this.m_cashTextID);
                        break;
                    }
                case StoreProduct.ProductType.Gold:
                    {
                        PersistentGameData.Instance.AddGold(shopProduct.AmountGiven * trans.Quantity, 0);
                        goldOrCash = Localiser.Instance.GetString(this.m_goldTextID);
                        break;
                    }
                case StoreProduct.ProductType.UnlimitedSupplies:
                    {
                        SuppliesSystem.Instance.UnlockUnlimitedSupplies();
                        break;
                    }
            }

            // After the grant, the free-tank redemption runs, the toolbar labels refresh and the
            // profile's IAP counters update.
            PersistentGameData.Instance.RedeemFreeTank();

            ToolBar.Instance.UpdateCashAndGoldLabels();

            PlayerProfile.Instance.TotalInAppPurchases++;
            PlayerProfile.Instance.BattlesSinceLastIAP = 0;
            PlayerProfile.Instance.TimeOfLastInAppPurchase = System.DateTime.Now;

            SimplePopup popup1 = (SimplePopup)PopupManager.Instance.CreatePopUpMessage("Simple");
            popup1.AcceptButton = this.m_purchaseButton;
            popup1.BodyText = Localiser.Instance.GetString(this.m_purchaseBody, new object[]
			{
				trans.PurchasedProduct.Title,
				goldOrCash
			});
            popup1.Title = this.m_purchaseTitle;

            // Energy is refilled, and the store-view counter reset is also written to SecurePrefs.
            SuppliesSystem.Instance.ReplenishEnergy();
            this.NumStoreViewsSincePurchase = 0;

            #region swarmpayment
            // Third-party reporting runs inside a try block that swallows exceptions, so a failure
            // here cannot interrupt the rest of the handler. The currency code is set only for
            // cash or gold; other types send an empty code with zero amounts.
            try
            {
                string id = shopProduct.ProductIdentifier;
                String sCurrency = "";
                int iRealCurrencyAmount = 0;
                int iCurrencyBalance = 0;
                if (shopProduct.Type == StoreProduct.ProductType.Cash)
                {
                    sCurrency = "3";
                    iRealCurrencyAmount = shopProduct.AmountGiven;
                    iCurrencyBalance = PersistentGameData.Instance.Cash;
                }
                else if (shopProduct.Type == StoreProduct.ProductType.Gold)
                {
                    sCurrency = "1";
                    iRealCurrencyAmount = shopProduct.AmountGiven;
                    iCurrencyBalance = PersistentGameData.Instance.Gold;
                }
                if (Debug.isDebugBuild)
                {
                    Debug.Log("################################################################################## Event Triggered ##################");
                }

                RalletecMobileAnalyticsManager.getInstance().SendEvent("Store", id + ";;;;;;;;;;", sCurrency, iRealCurrencyAmount.ToString(), iCurrencyBalance.ToString());
            }
            catch (Exception)
            {

            }
            #endregion

        }
        #endregion
        else if (trans.Result == Store.TransactionResult.Fail)
        {
            // Only a Fail result gets the cancelled popup; other unsuccessful results show
            // nothing.
            SimplePopup popup2 = (SimplePopup)PopupManager.Instance.CreatePopUpMessage("Simple");
            popup2.AcceptButton = "id_ok";
            popup2.Body = "id_purchase_cancelled";
            popup2.Title = "id_error";
        }

        // The processing indicator is hidden whatever the result.
        if (FrontendManager.Instance != null)
        {
            FrontendManager.Instance.HideProcessing();
        }

        if (this.TransactionFinished != null)
        {
        }
    }
    /// <summary>
    /// Grants cash or gold like a successful purchase and updates the same counters, but skips
    /// analytics, popups, VIP status and energy. Other product types grant nothing here.
    /// </summary>
    void OnRestoreUnMangeTran(Store.Transaction t)
    {
        StoreProduct shopProduct = t.PurchasedProduct as StoreProduct;

        string goldOrCash = string.Empty;
        switch (shopProduct.Type)
        {
            case StoreProduct.ProductType.Cash:
                {
                    PersistentGameData.Instance.AddCash(shopProduct.AmountGiven * t.Quantity, false);
                    goldOrCash = Localiser.Instance.GetString(this.m_cashTextID);
                    break;
                }
            case StoreProduct.ProductType.Gold:
                {
                    PersistentGameData.Instance.AddGold(shopProduct.AmountGiven * t.Quantity, 0);
                    goldOrCash = Localiser.Instance.GetString(this.m_goldTextID);
                    break;
                }
            default:
                break;
        }

        PersistentGameData.Instance.RedeemFreeTank();

        ToolBar.Instance.UpdateCashAndGoldLabels();

        PlayerProfile.Instance.TotalInAppPurchases++;
        PlayerProfile.Instance.BattlesSinceLastIAP = 0;
        PlayerProfile.Instance.TimeOfLastInAppPurchase = System.DateTime.Now;

        NumStoreViewsSincePurchase = 0;
    }

    /// <summary>
    /// Unlocks unlimited supplies on every successful restore, whatever transactions were restored.
    /// </summary>
    private void OnRestoreTransactionsFinished()
    {
        SuppliesSystem.Instance.UnlockUnlimitedSupplies();
        SimplePopup popup2 = (SimplePopup)PopupManager.Instance.CreatePopUpMessage("Simple");
            popup2.AcceptButton = "Ok";
            popup2.BodyText = "Restore Successful";
            popup2.Title = "RESTORE!";
        FrontendManager.Instance.HideProcessing();
    }

    /// <summary>
    /// Shows the store's error text directly as the popup body.
    /// </summary>
    private void OnRestoreTransactionsFailed(string error)
    {
        SimplePopup popup2 = (SimplePopup)PopupManager.Instance.CreatePopUpMessage("Simple");
            popup2.AcceptButton = "Ok";
            popup2.BodyText = error;
            popup2.Title = "RESTORE!";
        FrontendManager.Instance.HideProcessing();
    }
    
}
