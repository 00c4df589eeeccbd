using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Elvevik.iAP;

// StoreNew : IFrontendScreen
//
// Frontend store screen allowing the player to deposit their money into the game
//
public class StoreNew : MonoBehaviour, IFrontendScreen, IJourneyDropCrumb
{
    // Describes an atlas and its associated name
    [System.Serializable]
    public class IconAtlasMapping
    {
        public string AtlasName;
        public UIAtlas Atlas;
    }

    // Holds a list of IconAtlasMappings used to look up an atlas given its name
    [SerializeField] private List<IconAtlasMapping> m_atlasMappings;

    // Cash/Gold tab controller
    [SerializeField] private TabController m_tabController;

    // StoreProductButton prefab instatiated for each pack of boom cash or gold in the catalogue
    [SerializeField] private StoreProductButton m_storeButtonPrefab;

    // GUI crumb associated with this screen
    [SerializeField] private JourneyBreadcrumb m_screenCrumb;

    // Shown product button container
    [SerializeField] private UIGrid m_shownProductsContainer;

    // Hidden product button container
    [SerializeField] private GameObject m_hiddenProductsContainer;

    // Store panel for scrolling
    [SerializeField] private UIDraggablePanel m_dragPanel;

    // Forces the loading of pack data even if there is no connection to the server
    [SerializeField] private bool m_debugMode;

    // Spinner to show when initialising store
    [SerializeField] private GameObject m_spinner;

    // Error label
    [SerializeField] private UILabel m_errorLabel;

    // Store container copy
    [SerializeField] private UIPanel m_scrollContainerPanel;

    // Btn center for free gold
    [SerializeField] private UICenterOnChild m_btnContainerCenterToggle;

    [SerializeField]
    private string m_goldOfferText = "id_offer_gold";
    [SerializeField]
    private string m_cashOfferText = "id_offer_cash";
    // The distance between each button in the list for cash/gold tabs
    [SerializeField]
    private float m_cashAndGoldCellWidth = 300;

    // The distance between each button in the list for the free gold tab
    [SerializeField]
    private float m_freeGoldCellWidth = 320;

    // Parameters for launching the screen
    public class StoreSetupParams : IScreenSetupParams
    {
        // Navigate to a specific tab when opening store
        public StoreTab GotoTab { get; set; }
    }

    // Different types of player resource that can be deposited
    public enum StoreTab
    {
        BuyGold,

        BuyCash,

        FreeGold
    }

    // States used to update screen
    public enum StoreState
    {
        None,
        Ready,
        NoNetwork,
        Initialising,
        Initialised,
        Error
    }

    // Grouping of product buttons via a view type. Used to filter buttons into a pre-populated list
    private Dictionary<StoreTab,List<StoreProductButton>> m_storeBtns = new Dictionary<StoreTab, List<StoreProductButton>>();

    // The current store tab
    private StoreTab m_currentTab;
    
    // Store singleton
    private Store m_store;

    // Prefab instances to manipulate.
    // Only allow one each initially.
    private StoreProductButton[] m_freeGoldBtns;
    private StoreProductButton[] m_vipBtns;
    private StoreProductButton[] m_unlimitedSuppliesBtns;

    // The current state of the screen
    private StoreState m_state;
    private StoreState m_lastState;

    private void Start()
    {
        m_storeBtns.Add(StoreTab.BuyCash, new List<StoreProductButton>());
        m_storeBtns.Add(StoreTab.BuyGold, new List<StoreProductButton>());
        m_storeBtns.Add(StoreTab.FreeGold, new List<StoreProductButton>());
    }

    private void Update()
    {
        if (m_IsNetwork)
        {
            // Initialised, Initialising and Error are kept while the network is up, so a working
            // or failed store is not reset to Ready every frame. Only None or NoNetwork move on to
            // Ready once a connection is seen.
            if (m_state != StoreState.Initialised && m_state != StoreState.Initialising && m_state != StoreState.Error)
            {
                m_state = StoreState.Ready;
            }
        }
        else
        {
            // Losing the network always wins over any other state, including Initialised.
            m_state = StoreState.NoNetwork;
        }
        // Each state's side effects run once, on the frame the state changes. Frames where the
        // state holds steady fall through to the polling timer instead.
        if (m_state != m_lastState)
        {
            if (m_state == StoreState.Ready)
            {
                m_errorLabel.gameObject.SetActive(false);

                // Create the product buttons to populate the screen.
                // Testing lets us do this without a network connection.
                if (m_debugMode)
                {
                    OnInitSuccessful();
                }
                else if (!IAPManager.Instance.Initialised)
                {
                    // Start store initialisation
                    m_spinner.SetActive(true);
                    IAPManager.Instance.Initialise();
                    // This assignment is made before the change is recorded below, so Initialising
                    // becomes the remembered state and Ready is not handled again on the next
                    // frame.
                    m_state = StoreState.Initialising;
                }
                else
                {
                    OnInitSuccessful();
                }
            }

            if (m_state == StoreState.Initialised)
            {
                m_spinner.SetActive(false);
                m_errorLabel.gameObject.SetActive(false);
            }
            if (m_state == StoreState.NoNetwork)
            {
                // Cash and gold pack buttons are destroyed here, so they are rebuilt from the
                // catalogue when the store comes back.
                ClearProductButtons();
                m_spinner.SetActive(false);
                m_errorLabel.text = Localiser.Instance.GetString("id_no_store_connection");
                m_errorLabel.gameObject.SetActive(true);
            }
            if (m_state == StoreState.Error)
            {
                ClearProductButtons();
                m_spinner.SetActive(false);
                m_errorLabel.text = m_store.LastError;
                m_errorLabel.gameObject.SetActive(true);
            }

            m_lastState = m_state;
        }
        else
        {
            // Polls every 3 seconds instead of every frame.
            m_timer -= Time.deltaTime;
            if (m_timer < 0)
            {
                m_timer = 3;
                if (m_state == StoreState.NoNetwork || m_state == StoreState.Error)
                {
                    // The connection is only re-checked while offline or in error. Going through
                    // the property also refreshes m_IsNetwork, which the next Update reads to
                    // leave NoNetwork.
                    m_IsNetwork = IsNetwork;
                }
                else if (m_state == StoreState.Initialising)
                {
                    Debug.Log("morgan m_isDataInitialised   --------------------------------  " + m_store.IsDataInitalised);
                    // If the store data has not arrived by a poll, the state drops back to Ready,
                    // and the Ready branch then asks IAPManager to initialise again if it is still
                    // not initialised.
                    if (!m_store.IsDataInitalised)
                    {
                        m_state = StoreState.Ready;
                    }
                }
            }
        }
    }

    private bool m_IsNetwork = false;
    /// <summary>
    /// This getter has a side effect: it overwrites m_IsNetwork. Debug mode always counts as
    /// connected.
    /// </summary>
    private bool IsNetwork
    {
        get
        {
            if (CheckInterNet.CheckForInternetConnection() || m_debugMode)
                m_IsNetwork = true;
            else
                m_IsNetwork = false;
            return m_IsNetwork;
        }
    }

    // IFrontendScreen Interface

    public void EnableScreen(IScreenSetupParams setupParams)
    {
        gameObject.SetActive(true);

        if (AnalyticsManager.Instance != null)
        {
            AnalyticsManager.Instance.LogEvent(new UM_EntersStore()
            {
                SessionTime = SessionTimer.Instance.GetTotalSessionTime()
            });
        }

        // Setting the state to None (which differs from any remembered state other than None)
        // makes Update treat the screen as freshly opened and start initialisation again after an
        // error or an unfinished init.
        if (m_state == StoreState.Error || !IAPManager.Instance.Initialised)
        {
            m_state = StoreState.None;
        }
        
        m_tabController.OnTabToggled += OnTabToggled;
        TapjoyPlugin.getFullScreenAdSucceeded += OnGetTapjoyFullscreenAdSuccess;
        TapjoyPlugin.getFullScreenAdFailed += OnGetTapjoyFullscreenAdFailed;

        m_store = Store.Instance;

        // The free gold tab always holds two buttons. After the loop the count is stepped down, so
        // index 1 becomes the ad video button and index 0 becomes the offers button.
        int numFreeGold = 2; // + adColony
        // Buttons are created only on the first enable. Later enables reuse them, so the lists
        // never get duplicates.
        if (m_freeGoldBtns == null)
        {
            m_freeGoldBtns = new StoreProductButton[numFreeGold];
            for (int i = 0; i < m_freeGoldBtns.Length; ++i)
            {
                m_freeGoldBtns[i] = Instantiate(m_storeButtonPrefab) as StoreProductButton;
                StoreProductButton button = m_freeGoldBtns[i];
                button.Product = null;
                // The button sends its press to this object via a named message, so
                // OnProductPressed must keep this exact name.
                button.ButtonMsg.target = gameObject;
                button.ButtonMsg.functionName = "OnProductPressed";
                button.DragContents.draggablePanel = m_dragPanel;

                // Transfer to hidden list.
                button.transform.parent = m_hiddenProductsContainer.transform;
                // Re-parenting can leave a changed scale, so the scale is reset to one after every
                // move.
                button.transform.localScale = Vector3.one;

                m_storeBtns[StoreTab.FreeGold].Add(button);
            }
            --numFreeGold;

            m_freeGoldBtns[numFreeGold--].View = StoreProductButton.ProductView.AdColonyVedio;
            m_freeGoldBtns[numFreeGold].View = StoreProductButton.ProductView.TapjoyOffers;
        }

        // Two VIP buttons are made because a transform has only one parent, and each of the cash
        // and gold tabs needs its own copy. They are skipped entirely for a player who is already
        // VIP.
        if (m_vipBtns == null && !PersistentGameData.Instance.IsVIP)
        {
            m_vipBtns = new StoreProductButton[2];
            for (int i = 0; i < m_vipBtns.Length; ++i)
            {
                m_vipBtns[i] = Instantiate(m_storeButtonPrefab) as StoreProductButton;
                StoreProductButton button = m_vipBtns[i];
                button.Product = null;
                button.ButtonMsg.target = gameObject;
                button.ButtonMsg.functionName = "OnProductPressed";
                button.DragContents.draggablePanel = m_dragPanel;

                // Transfer to hidden list.
                button.transform.parent = m_hiddenProductsContainer.transform;
                button.transform.localScale = Vector3.one;

                button.View = StoreProductButton.ProductView.VIP;
            }

            m_storeBtns[StoreTab.BuyCash].Add(m_vipBtns[0]);
            m_storeBtns[StoreTab.BuyGold].Add(m_vipBtns[1]);
        }

        m_dragPanel.ResetPosition();

        // These store events are not hooked in debug mode, where OnInitSuccessful is called
        // straight from Update.
        if (m_store != null && !m_debugMode)
        {
            m_store.InitSuccessful += OnInitSuccessful;
            m_store.InitFailed += OnInitFailed;
            m_store.TransactionFinished += OnTransactionFinished;
            m_store.RestoreTransactionsFinished += OnRestoreTrasation;
        }
        var args = setupParams as StoreSetupParams;
        if (args != null)
        {
            m_currentTab = args.GotoTab;

            // Change tab on enabling.
            m_tabController.ChangeTab((int)m_currentTab);
        }

        // If the store is still initialising, the list is filtered later by OnInitSuccessful.
        if (m_state == StoreState.Initialised)
        {
            FilterList(m_currentTab);
        }
    }

    public void DisableScreen()
    {
        gameObject.SetActive(false);
        m_tabController.OnTabToggled -= OnTabToggled;

        if (m_store != null && !m_debugMode)
        {
            m_store.InitSuccessful -= OnInitSuccessful;
            m_store.InitFailed -= OnInitFailed;
            m_store.TransactionFinished -= OnTransactionFinished;
            m_store.RestoreTransactionsFinished -= OnRestoreTrasation;
            TapjoyPlugin.getFullScreenAdSucceeded -= OnGetTapjoyFullscreenAdSuccess;
            TapjoyPlugin.getFullScreenAdFailed -= OnGetTapjoyFullscreenAdFailed;
        }
    }

    public void EnterScreen()
    {
        m_IsNetwork = IsNetwork;
        PlacementManager.ContentRequest("store_ad");
        ToolBar.Instance.DealBar.State = BeginnerDealBar.BarState.Extended;
		WatefallRewardModel.Instance.RegisterActions ();
        NativeXManager.Instance.OnNativXAddCoin += AddNativeCoin;
        Debug.Log("NNNNNNNNNNNN   " + NativeXManager.Instance.OnNativXAddCoin);
    }

    public void ExitScreen()
    {
        NativeXManager.Instance.OnNativXAddCoin -= AddNativeCoin;
        Debug.Log("NNNNNNNNNNNN   " + NativeXManager.Instance.OnNativXAddCoin);
        // When men exit the store, they have two fewer times to by an offer, via the deal bar,
        // unless the flag is set to one away from actually displaying an offer, and then they buy from the store...
        if (PlacementManager.Instance != null && IAPManager.Instance != null)
        {
            // The count of store visits without a purchase wraps back to zero once it reaches the
            // placement threshold. For example, with a threshold of 3 the counts go 1, 2, then
            // back to 0.
            IAPManager.Instance.NumStoreViewsSincePurchase++;
            if(IAPManager.Instance.NumStoreViewsSincePurchase >= PlacementManager.Instance.Rules.m_storeViewsThreshold)
            {
                IAPManager.Instance.NumStoreViewsSincePurchase = 0;
            }
        }
        ToolBar.Instance.DealBar.State = BeginnerDealBar.BarState.Simple;
    }

    public void PlayEnterAnimation()
    {
    }

    public void PlayExitAnimation()
    {
    }

    public JourneyBreadcrumb Breadcrumb { get { return m_screenCrumb; } }

    // Private

    // Callback on successful iAP init
    private void OnInitSuccessful()
    {
        // In debug mode this runs without a store connection, yet it still reads m_store.Products
        // here.
        IAPManager.Instance.OnStoreDataConfig(m_store.Products);
        var productList = m_debugMode ? IAPManager.Instance.Products : m_store.ConvertToDerivedProducts<StoreProduct>(m_store.Products);
        foreach (var storeProduct in productList)
        {
            var product = storeProduct;
            // Only the "Cash" and "Gold" categories get a pack button. Other categories are
            // ignored, apart from the one unlimited supplies case below.
            bool isCashView = product.Category == "Cash";
            bool isGoldView = product.Category == "Gold";
            if (isCashView || isGoldView)
            {
                StoreProductButton button = Instantiate(m_storeButtonPrefab) as StoreProductButton;
                button.Product = product;
                button.View = isCashView ? StoreProductButton.ProductView.Cash : StoreProductButton.ProductView.Gold;

                StoreProductButton.CurrencyProductView currencyView = isCashView ? button.CashView : button.GoldView;
                currencyView.PackTitle.text = m_debugMode ? product.ProductIdentifier : product.Title;
                currencyView.Price.text = m_debugMode ? product.FakePrice : product.FormattedPrice;
            
                string title = currencyView.PackTitle.text;
                // Removes the game name that the platform store adds to product titles.
                title = title.Replace("(Boom! Tanks)", string.Empty);
                currencyView.PackTitle.text = title;
                if (m_debugMode)
                {
                    // In debug mode the price shown is text only, so it is parsed into Price,
                    // which leaves Price unchanged if the text does not parse.
                    float.TryParse(product.FakePrice, out product.Price);
                }

                // Transfer to hidden list.
                button.transform.parent = m_hiddenProductsContainer.transform;

                currencyView.OfferRoot.SetActive(product.HasOffer);
                currencyView.PromoRoot.SetActive(!string.IsNullOrEmpty(product.PromoID));
                // This is run even when PromoID is empty, but in that case the promo root is
                // hidden.
                currencyView.PromoLabel.text = Localiser.Instance.GetString(product.PromoID);
                button.ColorID = product.ColorID;

                // Each product names its icon atlas, and that name must match an entry in
                // m_atlasMappings.
                IconAtlasMapping iconAtlasMapping = m_atlasMappings.FirstOrDefault(a => a.AtlasName == product.AtlasName);
                currencyView.PackSprite.atlas = iconAtlasMapping.Atlas;
                currencyView.PackSprite.spriteName = product.SpriteName;
                currencyView.PackSprite.MakePixelPerfect();
            
                // Handle any offer amounts
                if (isCashView)
                {
                    currencyView.OfferAmount.text = Localiser.Instance.GetString(m_cashOfferText, string.Format("{0}%", product.OfferAmount));
                
                    currencyView.AmountGiven.text = string.Format("{0:n0}", product.AmountGiven);
                    m_storeBtns[StoreTab.BuyCash].Add(button);
                }
                else if (isGoldView)
                {
                    currencyView.OfferAmount.text = Localiser.Instance.GetString(m_goldOfferText, string.Format("{0}%",product.OfferAmount));
                    currencyView.AmountGiven.text = string.Format("{0:n0}", product.AmountGiven);
                    m_storeBtns[StoreTab.BuyGold].Add(button);
                }
                button.ButtonMsg.target = gameObject;
                button.ButtonMsg.functionName = "OnProductPressed";
                button.DragContents.draggablePanel = m_dragPanel;
            }
            else if (m_unlimitedSuppliesBtns == null && product.Category == "UnlimitedSupplies" && !SuppliesSystem.Instance.HasUnlimitedSupplies())
            {
                m_unlimitedSuppliesBtns = new StoreProductButton[2];
                for (int i = 0; i < m_unlimitedSuppliesBtns.Length; ++i)
                {
                    m_unlimitedSuppliesBtns[i] = Instantiate(m_storeButtonPrefab) as StoreProductButton;
                    m_unlimitedSuppliesBtns[i].Product = product;
                    m_unlimitedSuppliesBtns[i].View = StoreProductButton.ProductView.UnlimitedSupplies;

                    StoreProductButton.UnlimitedSuppliesView unlimitedSuppliesView = m_unlimitedSuppliesBtns[i].UnlimitedSupplies;
                    unlimitedSuppliesView.Price.text = m_debugMode ? product.FakePrice : product.FormattedPrice;
                    if (m_debugMode)
                    {
                        float.TryParse(product.FakePrice, out product.Price);
                    }

                    // Transfer to hidden list.
                    m_unlimitedSuppliesBtns[i].transform.parent = m_hiddenProductsContainer.transform;

                    m_unlimitedSuppliesBtns[i].ButtonMsg.target = gameObject;
                    m_unlimitedSuppliesBtns[i].ButtonMsg.functionName = "OnProductPressed";
                    m_unlimitedSuppliesBtns[i].DragContents.draggablePanel = m_dragPanel;
                }
                m_storeBtns[StoreTab.BuyCash].Add(m_unlimitedSuppliesBtns[0]);
                m_storeBtns[StoreTab.BuyGold].Add(m_unlimitedSuppliesBtns[1]);
            }
        }

        // Set the container drag surface to the appropriate size and filter the relevant products into the
        // shownProducts container
        FilterList(m_currentTab);
        // The state is set only after the buttons exist, so tab switches and transaction
        // callbacks, which check for Initialised, never filter a half-built list.
        m_state = StoreState.Initialised;
    }

    // Callback on failed iAP init
    private void OnInitFailed()
    {
        m_state = StoreState.Error;
    }

    // Callback when transaction completed
    private void OnTransactionFinished(Store.Transaction trans)
    {
        // Only a successful purchase refreshes the list, so that VIP or unlimited supplies buttons
        // drop out once they are owned.
        if (trans.Result == Store.TransactionResult.Successful && m_state == StoreState.Initialised)
        {
            FilterList(m_currentTab);
        }
    }

    // Callback when restore transactions finished
    private void OnRestoreTrasation()
    {
        if (m_state == StoreState.Initialised)
        {
            FilterList(m_currentTab);
        }
    }

    // Callback when a StoreProductButton is pressed
    private void OnProductPressed(GameObject button)
    {
        Debug.Log("OnProductPressed - OnProductPressed");
        // The connection is checked on every press, because the polled state can be up to 3
        // seconds out of date.
        if (!CheckInterNet.CheckForInternetConnection())
        {
            SimplePopup popup = PopupManager.Instance.CreatePopUpMessage("Simple") as SimplePopup;
            popup.AcceptButton = "Ok";
            popup.Title = "id_error";
            popup.Body = "id_network_not_available";
            return;
        }
        
        StoreProductButton btn = button.GetComponent<StoreProductButton>();
        // Only these views go through an in-app purchase. The others open ads, offers or a popup.
        if (btn.View == StoreProductButton.ProductView.Cash || btn.View == StoreProductButton.ProductView.Gold || btn.View == StoreProductButton.ProductView.UnlimitedSupplies)
        {
            if (m_debugMode)
            {
                // In debug mode, just set the transaction has finished
                Store.Transaction trans = new Store.Transaction()
                {
                    PurchasedProduct = btn.Product,
                    Quantity = 1
                };

                // In debug mode no real purchase is made. The finished transaction is passed to
                // both the manager and this screen, just as a real store would do.
                IAPManager.Instance.OnTransactionFinished(trans);
                OnTransactionFinished(trans);
            }
            else
            {
                // Buy product from store
                IAPManager.Instance.PurchaseProduct(btn.Product, 1);
            }
        }
        else if (btn.View == StoreProductButton.ProductView.TapjoyOffers)
        {
            Debug.Log("TapjoyOffersTapjoyOffersTapjoyOffersTapjoyOffers");
            NativeXManager.Instance.OnShowAd();
        }
        else if (btn.View == StoreProductButton.ProductView.TapjoyWebsite)
        {
            // Visit Tapjoy website.
            Application.OpenURL("http://www.tapjoy.com");
        }
        else if (btn.View == StoreProductButton.ProductView.TapjoyVideo)
        {
            // Play Tapjoy video.
            TapjoyPlugin.GetFullScreenAd();
            FrontendManager.Instance.ShowProcessing("ID_PROCESSING");
        }
        else if (btn.View == StoreProductButton.ProductView.VIP)
        {
            // Create VIP purchase pop-up
            PopupManager.Instance.CreatePopUpMessage("VIPPopup");
        }
        else if (btn.View == StoreProductButton.ProductView.AdColonyVedio)
        {
         	Debug.Log("MORGAN : ----------CALL ADCOLONY---------------");
			WatefallRewardModel.Instance.ManageAdShowCounters ();
            WatefallRewardModel.Instance.ShowWatefallRewardModel();
        }
    }

    private void AddNativeCoin(int amount)
    {
        Debug.Log("CAll NATIVE X");
       	PersistentGameData.Instance.AddGold(amount);
        if (ToolBar.Instance != null)
        {
            ToolBar.Instance.UpdateCashAndGoldLabels();
        }
    }

    
    private void AddGold(int amount)
    {
        PersistentGameData.Instance.AddGold(amount);
        if( ToolBar.Instance != null )
        {
            ToolBar.Instance.UpdateCashAndGoldLabels();
        }
        if (Debug.isDebugBuild)
        {
            Debug.Log("################################################################################## Event Triggered ##################");
        }
        
        RalletecMobileAnalyticsManager.getInstance().SendEvent("Free Gold", "Watched Video;" + string.Empty + ";" + string.Empty + ";" + string.Empty + ";" + string.Empty + ";" + string.Empty + ";" + string.Empty + ";" + string.Empty + ";" + string.Empty + ";" + string.Empty + ";" + string.Empty, "1", amount.ToString(), PersistentGameData.Instance.Gold.ToString());
    }

    // Callback when Ad is viewed
    private void OnStoreAdViewed()
    {
        PersistentGameObject.Instance.AdRewardData.Reward(AdvertRewardData.RewardType.Gold);
        // Unhooks itself, so each registration gives only one reward.
        FuseAPI.AdWillClose -= OnStoreAdViewed;
    }

    private void OnGetTapjoyFullscreenAdSuccess()
    {
        Cheats.Log("OnGetTapjoyFullscreenAdSuccess");
        FrontendManager.Instance.HideProcessing();
        TapjoyPlugin.ShowFullScreenAd();
    }

    private void OnGetTapjoyFullscreenAdFailed()
    {
        FrontendManager.Instance.HideProcessing();
        Cheats.Log("OnGetTapjoyFullscreenAdFailed");
    }

    private void OnTabToggled(TabButton tab)
    {
        StoreTabButton storeTab = tab as StoreTabButton;
        // A tab press before the store is initialised is ignored, and so is a press on the tab
        // that is already shown.
        if (storeTab != null && storeTab.ScreenTab != m_currentTab && m_state == StoreState.Initialised)
        {
            m_currentTab = storeTab.ScreenTab;
            FilterList(storeTab.ScreenTab);
        }
    }

    //sort the buttons
    private int StoreButtonSortByPrice(StoreProductButton btn1, StoreProductButton btn2)
    {
        // Sort order: VIP first, then unlimited supplies, then packs with the smallest amount
        // given first. For example, packs of 500, 100 and 2000 show as VIP, supplies, 100, 500,
        // 2000.
        if (btn1.View == StoreProductButton.ProductView.VIP)
        {
            return -1;
        }
        if (btn2.View == StoreProductButton.ProductView.VIP)
        {
            return 1;
        }
        if (btn1.View == StoreProductButton.ProductView.UnlimitedSupplies)
        {
            return -1;
        }
        if (btn2.View == StoreProductButton.ProductView.UnlimitedSupplies)
        {
            return 1;
        }

        if (btn1.Product.AmountGiven < btn2.Product.AmountGiven) {
            return -1;
        }
        if (btn1.Product.AmountGiven > btn2.Product.AmountGiven) {
            return 1;
        }
        return 0;
    }

    // Shows/hides elements based on the selected tab.
    private void FilterList(StoreTab tabType)
    {
        // Owned upgrade buttons are destroyed here rather than hidden, so they are gone for the
        // rest of the session.
        if (PersistentGameData.Instance.IsVIP && m_vipBtns != null)
        {
            RemoveProductButton(m_vipBtns[0]);
            RemoveProductButton(m_vipBtns[1]);
        }
        if (SuppliesSystem.Instance.HasUnlimitedSupplies() && m_unlimitedSuppliesBtns != null)
        {
            RemoveProductButton(m_unlimitedSuppliesBtns[0]);
            RemoveProductButton(m_unlimitedSuppliesBtns[1]);
        }

        foreach (KeyValuePair<StoreTab, List<StoreProductButton>> btns in m_storeBtns)
        {
            if (btns.Key == tabType)
            {
                // The free gold buttons keep the order they were created in, since they have no
                // product to compare.
                if (btns.Key != StoreTab.FreeGold)
                {
                    btns.Value.Sort(StoreButtonSortByPrice);
                }

                for (int i = 0; i < btns.Value.Count; i++)
                {
                    btns.Value[i].gameObject.name = "Product";
                    btns.Value[i].transform.parent = m_shownProductsContainer.transform;
                    btns.Value[i].transform.localScale = Vector3.one;
                }
            }
            else
            {
                foreach (StoreProductButton button in btns.Value)
                {
                    // Transfer to hidden list.
                    button.transform.parent = m_hiddenProductsContainer.transform;
                    button.transform.localScale = Vector3.one;
                }
            }
        }
        m_btnContainerCenterToggle.enabled = false;
        // Free gold cells are wider (320 against 300 by default).
        m_shownProductsContainer.cellWidth = tabType == StoreTab.FreeGold ? m_freeGoldCellWidth : m_cashAndGoldCellWidth;
        // The grid's own sort is turned off so that it keeps the order produced by
        // StoreButtonSortByPrice.
        m_shownProductsContainer.sorted = false;
        m_shownProductsContainer.Reposition();
        List<StoreProductButton> btnList = m_storeBtns[tabType];

        Utilities.RefreshPanels(gameObject);

        if (tabType == StoreTab.FreeGold)
        {
            m_dragPanel.ResetPosition();

            Vector3 pos = m_scrollContainerPanel.transform.localPosition;
            // This centres the free gold row on the panel. For example, with a cell width of 320
            // and 2 buttons, x becomes -320 × 0.5 × 1 = -160.
            pos.x = -m_shownProductsContainer.cellWidth * 0.5f * (m_storeBtns[tabType].Count - 1);
            m_scrollContainerPanel.transform.localPosition = pos;

            Vector4 clipRange = m_scrollContainerPanel.clipRange;
            // The clip range is moved by the opposite amount so that the visible window stays over
            // the same content after the panel shifts.
            clipRange.x = -pos.x;
            m_scrollContainerPanel.clipRange = clipRange;
        }
        else
        {
            // The panel is pushed far out and then clamped, which snaps it to one end of the list
            // before the scroll animation.
            m_dragPanel.MoveAbsolute(new Vector3(1000000, 0, 0));
            m_dragPanel.RestrictWithinBounds(true);
            Vector3 oldPos = m_dragPanel.transform.localPosition;

            // The last button in the list is used as the reference, so a paid tab must contain at
            // least one button here or the index fails.
            Utilities.Reset(m_dragPanel, m_shownProductsContainer, btnList[btnList.Count - 1].transform);
            m_dragPanel.RestrictWithinBounds(true);

            Vector3 newPos = oldPos;
            newPos.y = btnList[btnList.Count - 1].transform.position.y;
            newPos.x = -newPos.x;

            Utilities.ScrollTo(m_dragPanel, m_shownProductsContainer, newPos, 2.0f);
        }
    }  

    // Remove only from active button list.
    private void RemoveProductButton(StoreProductButton btn)
    {
        // Search each list and remove the btn
        foreach (KeyValuePair<StoreTab, List<StoreProductButton>> btns in m_storeBtns)
        {
            // Each button object is in at most one list, so the search stops at the first match
            // and destroys the button only once.
            if (btns.Value.Remove(btn))
            {
                Destroy(btn.gameObject);
                return;
            }
        }
    }

    // Destroy and remove only non-prefabricated objects.
    private void ClearProductButtons()
    {
        // Build a temp list of whats being removed.
        List<StoreProductButton> removeBtns = new List<StoreProductButton>();

        // Only catalogue-built cash and gold packs are destroyed. VIP, unlimited supplies and free
        // gold buttons are kept and only hidden, because they are not built again on
        // re-initialisation.
        foreach (var storeBtn in m_storeBtns[StoreTab.BuyCash])
        {
            // Remove only those added dynamically.
            if (storeBtn.View == StoreProductButton.ProductView.Cash)
            {
                removeBtns.Add(storeBtn);
            }
            else
            {
                // Reset parent.
                storeBtn.transform.parent = m_hiddenProductsContainer.transform;
            }
        }
        foreach (var storeBtn in m_storeBtns[StoreTab.BuyGold])
        {
            // Remove only those added dynamically.
            if (storeBtn.View == StoreProductButton.ProductView.Gold)
            {
                removeBtns.Add(storeBtn);
            }
            else
            {
                // Reset parent.
                storeBtn.transform.parent = m_hiddenProductsContainer.transform;
            }
        }
        foreach (var storeBtn in m_storeBtns[StoreTab.FreeGold])
        {
            {
                // Reset parent.
                storeBtn.transform.parent = m_hiddenProductsContainer.transform;
            }
        }

        foreach (var removeBtn in removeBtns)
        {
            // Remove.
            m_storeBtns[removeBtn.View == StoreProductButton.ProductView.Cash ? StoreTab.BuyCash : StoreTab.BuyGold].Remove(removeBtn);

            // Destroy.
            Destroy(removeBtn.gameObject);
        }
    }
    
    /// <summary>
    /// The seconds left until the next poll in Update, which resets it to 3 each time.
    /// </summary>
    private float m_timer = 3;
} 
