/*
 * Runs the arms dealer shop screen. It builds a scrolling grid of tank buttons for the selected
 * tier and keeps the persistent selected tank, the 3D dealer view, the stat bars, the info box and
 * the purchase box matched to the highlighted button. EnableScreen resets the sale data, rebuilds
 * the buttons through RefreshButtons and preselects a tank; SelectTank and ChangeTank both go
 * through TankChanged and UpdateCost. Button presses are only recorded and are applied in the next
 * Update. A purchase runs through PurchaseTank, then OnPurchaseFinished, the upsell popup and
 * OnUpsellPopupFinished, and ExitScreen equips the latest delivered purchase. Awake and OnDestroy
 * pair their event subscriptions, and EnableScreen and DisableScreen pair the toolbar back
 * handler.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A frontend screen component that also exposes a journey breadcrumb. Much of its state, such as
/// the selection, the tier, the sale data and the purchase state, is shared by the handlers below
/// through instance fields.
/// </summary>
public class ArmsDealer : MonoBehaviour, IFrontendScreen, IJourneyDropCrumb {
    /// <summary>
    /// Set the first time a purchase finishes in the WaitingForDelivery state, so that branch sends
    /// its analytics event once. No shown code resets it, so later delivery-wait purchases on the
    /// same instance skip the event.
    /// </summary>
    private bool bfirstime = default(bool);

    public ArmsDealer()
    {
    }

    /// <summary>
    /// Explicit interface member that returns the serialized screen breadcrumb.
    /// </summary>
    JourneyBreadcrumb IJourneyDropCrumb.Breadcrumb
    {
        get
        {
            return this.m_screenCrumb;
        }
    }

    /// <summary>
    /// Read from the ladder manager on every access. The tier tab loop in EnableScreen uses it to
    /// decide which tabs are disabled and which are shown as available.
    /// </summary>
    private int MaxAvailableTier
    {
        get
        {
            return PersistentGameObject.Instance.LadderManager.MaxAvailableTier;
        }
    }

    /// <summary>
    /// Subscribes the centering and delivery handlers once for the component's lifetime; OnDestroy
    /// removes each one again. It then highlights the first tier tab, if there is one, and snaps
    /// the stats box to hidden without animating.
    /// </summary>
    private void Awake()
    {
        // Delegate.Combine has the same effect as +=. Delegates built from the same target and
        // method compare equal, so the Delegate.Remove calls in OnDestroy can detach these freshly
        // built instances.
        this.m_centerOnChild.onStarted = (System.Action)System.Delegate.Combine(this.m_centerOnChild.onStarted, new System.Action(this.OnCenteringStarted));
        UICenterOnChild centerOnChild = this.m_centerOnChild;
        centerOnChild.onFinished = (SpringPanel.OnFinished)System.Delegate.Combine(centerOnChild.onFinished, new SpringPanel.OnFinished(this.OnCenteringFinished));
        this.m_purchaseBoxController.ShopItemDelivered += new System.Action<string>(this.OnShopItemForcedDelivered);
        // Shop.ItemHasBeenDelivered is reached through the type name, so it is a static event. It
        // holds a reference to this component until OnDestroy removes the handler.
        Shop.ItemHasBeenDelivered += new System.Action<string>(this.OnShopItemDelivered);
        if(this.m_tierTabs.Count > 0) {
            this.EnableTab(this.m_tierTabs[0]);
        }
        // With instant set to true the stats animation is frozen at normalized time 0, so the box
        // starts hidden instead of playing a hide animation.
        this.ShowStatsBox(false, true);
    }

    /// <summary>
    /// Mirrors every subscription made in Awake. Without it the static Shop event would keep
    /// calling OnShopItemDelivered on a destroyed component.
    /// </summary>
    private void OnDestroy()
    {
        this.m_centerOnChild.onStarted = (System.Action)System.Delegate.Remove(this.m_centerOnChild.onStarted, new System.Action(this.OnCenteringStarted));
        UICenterOnChild centerOnChild = this.m_centerOnChild;
        centerOnChild.onFinished = (SpringPanel.OnFinished)System.Delegate.Remove(centerOnChild.onFinished, new SpringPanel.OnFinished(this.OnCenteringFinished));
        this.m_purchaseBoxController.ShopItemDelivered -= new System.Action<string>(this.OnShopItemForcedDelivered);
        Shop.ItemHasBeenDelivered -= new System.Action<string>(this.OnShopItemDelivered);
    }

    /// <summary>
    /// Applies two deferred requests once per frame. A grid reposition requested by SelectTank or
    /// RemoveTankOption is run here, and a button recorded by OnTankButtonPressed becomes the
    /// selection through ChangeTank.
    /// </summary>
    private void Update()
    {
        // The flag is cleared right after use, so each request triggers a single UIGrid
        // reposition.
        if(this.m_shouldRepositionGrid) {
            this.m_buttonGrid.repositionNow = true;
            this.m_shouldRepositionGrid = false;
        }
        if(this.m_nextSelectedButton != null && this.m_nextSelectedButton != this.m_selectedButton) {
            this.ChangeTank();
        }
    }

    /// <summary>
    /// Called when the screen is shown, before EnterScreen. The order matters: the sale data is set
    /// before RefreshButtons reads it for the button prices, and the buttons exist before the
    /// preselection loop and SelectTank index into m_buttons.
    /// </summary>
    public void EnableScreen(IScreenSetupParams setupParams)
    {
        if(AnalyticsManager.Instance != null) {
            AnalyticsManager.Instance.LogEvent<UM_EntersArmsDealer>(new UM_EntersArmsDealer());
        }
        base.gameObject.SetActive(true);
        // Sale data and the list of purchased tanks start fresh on every entry. Because of that,
        // ExitScreen only considers tanks bought during the current visit.
        this.m_saleTankID = string.Empty;
        this.m_salePercentage = 0f;
        this.m_purchasedTanks = new System.Collections.Generic.List<PlayerTank>();
        // The dealer view is searched for in the scene on every entry and enabled at once.
        // ExitScreen disables it again.
        this.m_dealerView = Object.FindObjectOfType(typeof(ArmsDealerView)) as ArmsDealerView;
        this.m_dealerView.enabled = true;
        if(ToolBar.Instance != null) {
            ToolBar.Instance.ToolbarTankDisplayState = ToolBar.ToolbarTankState.ArmsDealer;
            // Added here and removed in DisableScreen. Each enable must be matched by a disable,
            // or the handler would be added twice.
            ToolBar.Instance.OnBackPressed += new ToolBar.BackPressed(this.OnToolbarBackPressed);
        }
        if(CameraSwitch.Instance != null) {
            CameraSwitch.Instance.SwitchCamera(CameraSwitch.CameraScene.Runway);
        }
        AudioManager.StopMenuMusic();
        AudioManager.UpdateSound("FE_Music", "Mix", 1f, null);
        AudioManager.SetSoundVolume("AMB/Ambiance", 0.5f);
        string selectedTankID = PersistentGameData.Instance.SelectedArmsDealerTankID;
        if(selectedTankID == null) {
            selectedTankID = WTFJourneyManager.GetTankAwaitingDelivery();
        }
        // This is a direct cast, so a setup object of another type throws InvalidCastException. A
        // null setupParams casts to null and leaves the sale fields at their reset values.
        ArmsDealerSetupParams armsDealerSetupParams = (ArmsDealerSetupParams)setupParams;
        if(armsDealerSetupParams != null) {
            if(!this.m_stillShowingUpsellPopup) {
                selectedTankID = armsDealerSetupParams.SaleTank;
            }
            this.m_saleTankID = armsDealerSetupParams.SaleTank;
            this.m_salePercentage = armsDealerSetupParams.PercentageSale;
        }
        // Hides the info box instantly on entry, so it never animates out while the screen is
        // opening.
        this.m_infoBox.Showing = false;
        this.SetAnimationState(this.m_infoBox.Ani, this.m_infoBox.Showing, true);
        // m_tierTabs is indexed here, and in SelectTank, by the tier number itself. Its list order
        // must therefore match each tab's Tier value.
        if(PersistentGameData.Instance != null && TankManager.Instance != null) {
            this.m_selectedTier = PersistentGameData.Instance.ClampedUnlockedTier;
            this.EnableTab(this.m_tierTabs[this.m_selectedTier]);
            // The panel is reset both before and after the grid lays out the rebuilt buttons, so
            // the scroll position matches the new content.
            this.m_draggablePanel.ResetPosition();
            this.RefreshButtons();
            this.m_buttonGrid.Reposition();
            this.m_draggablePanel.ResetPosition();
            // Preselects a tank. The first button that is neither owned nor waiting for delivery
            // is the default. An affordable tank replaces the pick when its gold price beats the
            // pick's gold price, or, while no gold pick exists, when its cash price beats the
            // pick's cash price. Example: A cash-affordable at 500, B gold-affordable at 20, C
            // cash-affordable at 900. A is picked, then B as a gold pick, and C can no longer
            // replace it, so index 1 is chosen.
            int selectedIndex = -1;
            bool chosenForGold = false;
            ShopItem shopItem = null;
            Shop shop = PersistentGameObject.Instance.Shop;
            for(int i = 0; i < this.m_buttons.Count; i++) {
                ShopItem item = shop.GetItem(this.m_buttons[i].RelatedTank.ShopId);
                if(!item.IsPurchased && !PersistentGameData.Instance.IsWaitingForDelivery(item.ItemID)) {
                    if(selectedIndex < 0) {
                        selectedIndex = i;
                    }
                    bool affordableWithGold = item.GoldAmount > 0 && shop.CanPurchase(item, Shop.PurchaseMethod.Gold);
                    bool affordableWithCash = item.CashAmount > 0 && shop.CanPurchase(item, Shop.PurchaseMethod.Cash);
                    // Once chosenForGold is true the cash branch is closed. After that only a
                    // gold-affordable item with a higher gold price can take over the pick.
                    if((affordableWithGold && (shopItem == null || item.GoldAmount > shopItem.GoldAmount)) || (!chosenForGold && affordableWithCash && (shopItem == null || item.CashAmount > shopItem.CashAmount))) {
                        chosenForGold = affordableWithGold;
                        shopItem = item;
                        selectedIndex = i;
                    }
                }
            }
            // The upper bound is Count, not Count - 1, so index Count could reach SelectTank; in
            // practice selectedIndex is always below Count when buttons exist, and -1 (nothing for
            // sale) becomes 0.
            this.m_selectedTankIndex = Mathf.Clamp(selectedIndex, 0, this.m_buttons.Count);
            // SelectTank applies the pick at once, without waiting for Update. It also records the
            // index as the tab's LastSelectedIndex.
            this.SelectTank(this.m_selectedTankIndex);
            // Snaps the scroll panel straight to the selected button instead of scrolling to it.
            Utilities.JumpTo(this.m_draggablePanel, this.m_buttonGrid, this.m_selectedButton.transform);
            this.m_noTanksLabel.Enabled = false;
        } else {
            this.m_noTanksLabel.Enabled = true;
        }
        bool inArmsDealerJourney = false;
        // During the arms dealer journey, a tank the player has already bought drops the delivery
        // breadcrumb. This is held back while an upsell popup is still pending.
        if(WTFJourneyManager.Instance != null && WTFJourneyManager.Instance.ActiveJourneyBeforeOrOn(this.m_armsDealerJourney)) {
            inArmsDealerJourney = true;
            if(WTFJourneyManager.Instance.HasPlayerBoughtTank() > 0 && !this.m_stillShowingUpsellPopup) {
                this.JourneyProcessDeliver();
            }
        }
        // An upsell popup that OnUpsellPopupFinished reported as YetToDecide is reopened here, and
        // its pending flag is cleared.
        if(this.m_stillShowingUpsellPopup) {
            this.ShowUpsellPopup();
            this.m_stillShowingUpsellPopup = false;
        }
        // Disabled uses the list position and Available uses the tab's Tier. Example with
        // MaxAvailableTier 2: a Tier 3 tab is disabled and shown unavailable, while a Tier 1 tab
        // outside the journey is enabled and available. During the journey every tab except index
        // 0 is disabled.
        for(int j = 0; j < this.m_tierTabs.Count; j++) {
            this.m_tierTabs[j].Disabled = ((j > 0 && inArmsDealerJourney) || this.m_tierTabs[j].Tier > this.MaxAvailableTier);
            this.m_tierTabs[j].Available = (this.m_tierTabs[j].Tier <= this.MaxAvailableTier);
        }
        // TogglePremiumCamo flips the view's camo. Toggling only when the button is off turns the
        // premium camo on for each visit while keeping the button and the view in step.
        if(!this.m_camoToggleButton.On) {
            this.m_camoToggleButton.On = true;
            this.m_dealerView.TogglePremiumCamo();
        }
    }

    /// <summary>
    /// Requests content for the "armsdealer_ad" placement when the screen is entered.
    /// </summary>
    public void EnterScreen()
    {
        PlacementManager.ContentRequest("armsdealer_ad");
    }

    /// <summary>
    /// Hides the info box instantly and the stats box with its animation, closes any open upsell
    /// popup, and equips a tank bought during this visit.
    /// </summary>
    public void ExitScreen()
    {
        this.m_infoBox.Showing = false;
        this.SetAnimationState(this.m_infoBox.Ani, this.m_infoBox.Showing, true);
        this.m_statsShowing = false;
        this.ShowStatsBox(this.m_statsShowing, false);
        this.m_dealerView.ShowStatsView(this.m_statsShowing);
        this.m_dealerView.enabled = false;
        // The popup reference is dropped after closing. m_stillShowingUpsellPopup is left as it
        // is, so a pending YetToDecide result still reopens the popup on the next EnableScreen.
        if(this.m_upsellPopup != null) {
            this.m_upsellPopup.Close();
            this.m_upsellPopup = null;
        }
        // Walks backwards so the most recent purchase wins, skipping tanks still waiting for
        // delivery. Example: bought A, then B, with B still in delivery, so A becomes the current
        // tank.
        for(int i = this.m_purchasedTanks.Count - 1; i >= 0; i--) {
            PlayerTank playerTank = this.m_purchasedTanks[i];
            if(playerTank != null && !PersistentGameData.Instance.IsWaitingForDelivery(playerTank.ID)) {
                PersistentGameData.Instance.SetCurrentTank(playerTank);
                break;
            }
        }
    }

    /// <summary>
    /// Restores the toolbar to its equipped-tank display and removes the back handler added in
    /// EnableScreen before deactivating the object.
    /// </summary>
    public void DisableScreen()
    {
        if(ToolBar.Instance != null) {
            ToolBar.Instance.ToolbarTankDisplayState = ToolBar.ToolbarTankState.Equipped;
            ToolBar.Instance.OnBackPressed -= new ToolBar.BackPressed(this.OnToolbarBackPressed);
        }
        base.gameObject.SetActive(false);
    }

    public void PlayEnterAnimation()
    {
    }

    public void PlayExitAnimation()
    {
    }

    /// <summary>
    /// Returns true when there is no sale tank, or when the sale tank is already purchased.
    /// Otherwise it opens a stay/exit confirmation whose reject button calls
    /// FrontendManager.GoBack, and returns false. It also returns false when the popup could not be
    /// created.
    /// </summary>
    private bool OnToolbarBackPressed()
    {
        if(this.m_saleTankID != null && this.m_saleTankID != string.Empty && !PersistentGameObject.Instance.Shop.IsPurchased(this.m_saleTankID)) {
            TwoButtonPopup twoButtonPopup = PopupManager.Instance.CreatePopUpMessage("TwoButtonPopup") as TwoButtonPopup;
            if(twoButtonPopup != null) {
                twoButtonPopup.TitleID = "id_shop_special_offer";
                twoButtonPopup.AcceptButton = "id_personalise_stay";
                twoButtonPopup.RejectButton = "id_personalise_exit";
                twoButtonPopup.BodyID = "id_tank_deal_exit_confirm";
                twoButtonPopup.PopupDisplayMode = TwoButtonPopup.DisplayMode.NoImage;
                // Binds GoBack on the FrontendManager instance that exists when the popup is
                // created.
                twoButtonPopup.OnReject = new System.Action(FrontendManager.Instance.GoBack);
                return false;
            }
            return false;
        } else {
            return true;
        }
    }

    /// <summary>
    /// Destroys and rebuilds the buttons for m_selectedTier. It keeps the old selection by
    /// position, not by tank. A tank gets a button only if it is purchasable, belongs to the
    /// selected tier, and, during the arms dealer journey, is tier 0.
    /// </summary>
    private void RefreshButtons()
    {
        int selectedIndex = 0;
        if(this.m_buttons != null && this.m_selectedButton != null) {
            // IndexOf returns -1 when the selected button is not in the list; the clamp further
            // down raises that to 0.
            selectedIndex = this.m_buttons.IndexOf(this.m_selectedButton);
        }
        if(this.m_buttons != null) {
            this.DestroyOldButtons();
        }
        if(PersistentGameObject.Instance != null) {
            Shop shop = PersistentGameObject.Instance.Shop;
            this.m_buttons = new System.Collections.Generic.List<ArmsDealerButton>();
            if(TankManager.Instance != null) {
                bool onlyFirstTier = false;
                // Sorts a copy, so the order of TankManager.Tanks itself is left unchanged.
                System.Collections.Generic.List<PlayerTank> tanks = new System.Collections.Generic.List<PlayerTank>(TankManager.Instance.Tanks);
                tanks.Sort(new System.Comparison<PlayerTank>(TankManager.TankSortComparison));
                bool ignoreDeliveries = false;
                // Inside the arms dealer journey only tier 0 tanks are listed, and delivery timers
                // are ignored, so a tank in delivery still shows as Available.
                if(WTFJourneyManager.Instance != null && WTFJourneyManager.Instance.ActiveJourneyBeforeOrOn(this.m_armsDealerJourney)) {
                    onlyFirstTier = true;
                    ignoreDeliveries = true;
                }
                for(int i = 0; i < tanks.Count; i++) {
                    if(shop.IsPurchasable(tanks[i].ShopId)) {
                        if(!onlyFirstTier || tanks[i].Tier == 0) {
                            if(tanks[i].Tier == this.m_selectedTier) {
                                ArmsDealerButton armsDealerButton = Object.Instantiate(this.m_armsDealerButtonPrefab) as ArmsDealerButton;
                                // Only the sale tank receives the configured sale percentage;
                                // every other button is set up with 1.
                                float percSale = 1f;
                                if(this.m_saleTankID == tanks[i].ShopId) {
                                    percSale = this.m_salePercentage;
                                }
                                ArmsDealerButton.ButtonState bstate = ArmsDealerButton.ButtonState.Avaliable;
                                if(shop.IsPurchased(tanks[i].ShopId)) {
                                    bstate = ArmsDealerButton.ButtonState.Owned;
                                } else {
                                    // A tank that is not owned shows the Delivery state only while
                                    // it has delivery time left, and never during the journey.
                                    if(PersistentGameData.Instance.GetTimeLeftInSecondsForDelivery(tanks[i].ShopId) > 0 && !ignoreDeliveries) {
                                        bstate = ArmsDealerButton.ButtonState.Delivery;
                                    }
                                }
                                armsDealerButton.Setup(tanks[i], bstate, false, percSale);
                                Transform buttonTransform = armsDealerButton.transform;
                                // Setting transform.parent keeps the world transform and changes
                                // localScale. The prefab's local scale is saved first and restored
                                // after reparenting.
                                Vector3 localScale = buttonTransform.localScale;
                                buttonTransform.parent = this.m_buttonParent;
                                buttonTransform.localPosition = Vector3.zero;
                                buttonTransform.localScale = localScale;
                                // UIButtonMessage calls OnTankButtonPressed on this object by its
                                // name, so that private method must keep its name.
                                // UIDragPanelContents makes a drag that starts on a button scroll
                                // the shared panel.
                                UIButtonMessage buttonMessage = armsDealerButton.GetComponent<UIButtonMessage>();
                                buttonMessage.target = base.gameObject;
                                buttonMessage.functionName = "OnTankButtonPressed";
                                UIDragPanelContents dragContents = armsDealerButton.GetComponent<UIDragPanelContents>();
                                dragContents.draggablePanel = this.m_draggablePanel;
                                this.m_buttons.Add(armsDealerButton);
                            }
                        }
                    }
                }
                bool hasButtons = this.m_buttons.Count > 0;
                // Fits the remembered position into the new list. Example: the old selection was
                // index 5 and the new tier has 3 buttons, so index 2 is selected.
                selectedIndex = Mathf.Clamp(selectedIndex, 0, this.m_buttons.Count - 1);
                if(selectedIndex >= this.m_buttons.Count) {
                    selectedIndex = this.m_buttons.Count - 1;
                }
                this.m_selectedButton = this.m_buttons[selectedIndex];
                // The no-tanks label, stats box, selection sprite and purchase box are switched
                // according to whether the tier has any buttons.
                this.m_noTanksLabel.Enabled = !hasButtons;
                this.m_statsBox.SetActive(hasButtons);
                this.m_selectionSprite.SetActive(hasButtons);
                this.m_purchaseBoxController.Enabled = hasButtons;
                this.m_buttonGrid.Reposition();
            }
        }
        // Refreshes the scroll panel after the rebuild.
        UIPanel panel = this.m_draggablePanel.GetComponent<UIPanel>();
        if(panel != null) {
            panel.Refresh();
        }
    }

    /// <summary>
    /// Linear search by shop id. It returns 0 for a null or empty id, or when no button matches, so
    /// an unknown id maps to the first button.
    /// </summary>
    private int GetSelectedButtonIndex(string selectedTankID)
    {
        if(!string.IsNullOrEmpty(selectedTankID)) {
            for(int i = 0; i < this.m_buttons.Count; i++) {
                if(this.m_buttons[i].RelatedTank.ShopId == selectedTankID) {
                    return i;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Each button is detached from its parent before Object.Destroy. Destroy only takes effect at
    /// the end of the frame, and detaching first keeps the old buttons out of the grid's Reposition
    /// in the same frame. The list itself is not cleared; RefreshButtons replaces it.
    /// </summary>
    private void DestroyOldButtons()
    {
        for(int i = 0; i < this.m_buttons.Count; i++) {
            this.m_buttons[i].gameObject.transform.parent = null;
            Object.Destroy(this.m_buttons[i].gameObject);
        }
    }

    /// <summary>
    /// Records "cash" for the analytics code in OnPurchaseFinished before the purchase starts.
    /// </summary>
    private void OnPurchaseWithCash(GameObject button)
    {
        this.cashorcoin = "cash";
        this.PurchaseTank(Shop.PurchaseMethod.Cash);
    }

    /// <summary>
    /// Records "gold" for the analytics code in OnPurchaseFinished before the purchase starts.
    /// </summary>
    private void OnPurchaseWithGold(GameObject button)
    {
        this.cashorcoin = "gold";
        this.PurchaseTank(Shop.PurchaseMethod.Gold);
    }

    /// <summary>
    /// Opens the beginner deal popup unless one is already queued, so repeated clicks don't stack
    /// popups.
    /// </summary>
    private void OnFreeDealClicked(GameObject button)
    {
        if(!PopupManager.Instance.IsPopupAlreadyQueued("BeginnerDealPopup")) {
            PopupManager.Instance.CreatePopUpMessage("BeginnerDealPopup");
        }
    }

    /// <summary>
    /// Starts a purchase of the persistent selected arms dealer tank through a PurchasePopup. The
    /// state switches to PurchasingTank, which blocks new selections until the purchase fails or
    /// the upsell popup finishes.
    /// </summary>
    private void PurchaseTank(Shop.PurchaseMethod purchaseMethod)
    {
        if(PopupManager.Instance != null && PersistentGameData.Instance != null && PersistentGameObject.Instance != null && TankManager.Instance != null) {
            // Overwrites any pending click with the current selection. ChangeTank then only
            // scrolls to and refreshes the highlighted tank, so the purchase applies to the tank
            // that is on show.
            this.m_nextSelectedButton = this.m_selectedButton;
            this.ChangeTank();
            this.m_dealerState = ArmsDealer.DealerState.PurchasingTank;
            this.m_purchasingTank = PersistentGameData.Instance.SelectedArmsDealerTank;
            Shop shop = PersistentGameObject.Instance.Shop;
            ShopItem item = shop.GetItem(this.m_purchasingTank.ShopId);
            PurchasePopup purchasePopup = (PurchasePopup)PopupManager.Instance.CreatePopUpMessage("PurchasePopup");
            purchasePopup.PurchaseMethod = purchaseMethod;
            purchasePopup.ItemID = this.m_purchasingTank.ShopId;
            // The discount is 0 unless this tank is the sale tank. Note that RefreshButtons passes
            // 1 for tanks that are not on sale.
            float salePercentage = 0f;
            if(item.ItemID == this.m_saleTankID) {
                salePercentage = this.m_salePercentage;
            }
            purchasePopup.SalePercentage = salePercentage;
            AnalyticsCarrier.PurchaseTankEvent.TankName = this.m_purchasingTank.MetaData.TankName;
            this.SetupPurchasePopupText(purchasePopup, item, purchaseMethod, salePercentage);
            purchasePopup.OnPurchaseFinished += new System.Action<Shop.PurchaseState>(this.OnPurchaseFinished);
            // Delivery from the popup goes to the same handler as the static Shop event, which
            // rebuilds the buttons and the cost.
            purchasePopup.OnDeliverFinished += new System.Action<string>(this.OnShopItemDelivered);
        }
    }

    /// <summary>
    /// Price = floor(amount × (1 − sale)). Example: 250 gold at 0.2 gives 200, and 999 cash at 0.25
    /// gives floor(749.25) = 749. Any method other than Gold shows the cash symbol, and a method
    /// other than Gold or Cash leaves the price at 0.
    /// </summary>
    private void SetupPurchasePopupText(PurchasePopup purchasePopup, ShopItem shopItem, Shop.PurchaseMethod purchaseMethod, float salePercentage)
    {
        string currencySymbol = (purchaseMethod != Shop.PurchaseMethod.Gold) ? Localiser.Instance.GetString("id_cash_symbol") : Localiser.Instance.GetString("id_gold_symbol");
        int price = 0;
        switch(purchaseMethod) {
            case Shop.PurchaseMethod.Gold: {
                    price = Mathf.FloorToInt((float)shopItem.GoldAmount * (1f - salePercentage));
                    break;
                }
            case Shop.PurchaseMethod.Cash: {
                    price = Mathf.FloorToInt((float)shopItem.CashAmount * (1f - salePercentage));
                    break;
                }
        }
        // A tank above the unlocked tier gets a title asking to confirm the higher tier, with the
        // tank description as the first format argument. Otherwise the description becomes the
        // title and the body takes only the symbol and the price.
        if(this.m_purchasingTank.Tier > PersistentGameData.Instance.CurrentUnlockedTier) {
            purchasePopup.TitleID = "id_arms_dealer_purchase_higher_title";
            string bodyFormat = Localiser.Instance.GetString("id_arms_dealer_purchase_higher_body");
            purchasePopup.BodyID = string.Format(bodyFormat, this.m_purchasingTank.Description, currencySymbol, price);
        } else {
            purchasePopup.TitleID = this.m_purchasingTank.Description;
            string bodyFormat = Localiser.Instance.GetString("id_arms_dealer_purchase_body");
            purchasePopup.BodyID = string.Format(bodyFormat, currencySymbol, price);
        }
    }

    /// <summary>
    /// On Successful or WaitingForDelivery the buttons and cost are rebuilt, the tier ownership
    /// count is raised, the upsell popup is opened and an analytics event is sent. In both cases
    /// the state stays PurchasingTank until the upsell finishes. Any other result returns to
    /// ViewingTanks.
    /// </summary>
    private void OnPurchaseFinished(Shop.PurchaseState result)
    {
        if(result == Shop.PurchaseState.Successful) {
            this.RefreshButtons();
            this.UpdateCost();
            this.UpdateTankPurchaseAchievement(this.m_purchasingTank);
            this.ShowUpsellPopup();
            int amount = 0;
            int balance = 0;
            if(PersistentGameData.Instance != null) {
                // cashorcoin is replaced here by a short code string that is sent with the event.
                // A later finish with no new OnPurchaseWith call matches neither branch, and
                // amount and balance stay 0.
                if(this.cashorcoin.Equals("cash")) {
                    this.cashorcoin = "3";
                    // The amount comes from the public static currrencyvalue or goldvalue, and the
                    // balance from the player's current totals.
                    amount = ArmsDealer.currrencyvalue;
                    balance = PersistentGameData.Instance.Cash;
                    Debug.Log("CASH:" + ArmsDealer.currrencyvalue);
                } else if(this.cashorcoin.Equals("gold")) {
                    this.cashorcoin = "1";
                    amount = ArmsDealer.goldvalue;
                    balance = PersistentGameData.Instance.Gold;
                    Debug.Log("GOLD:" + ArmsDealer.currrencyvalue);
                }
                string tankName = this.m_purchasingTank.MetaData.TankName;
                string tankClass = string.Empty;
                // The class comes from the currently equipped tank, not from m_purchasingTank. It
                // stays empty when no tank is equipped.
                if(PersistentGameData.Instance.CurrentTank != null) {
                    tankClass = PersistentGameData.Instance.CurrentTank.Class.ToString();
                }
                Debug.Log("val:" + amount);
                Debug.Log("AmountFinal:" + balance);
                Debug.Log("tankclass:" + tankClass);
                if(Debug.isDebugBuild) {
                    Debug.Log("################################################################################## Event Triggered ##################");
                }
                // The payload has eleven semicolon-separated fields: the tank name, the class,
                // then nine empty fields.
                RalletecMobileAnalyticsManager.getInstance().SendEvent("Arms_Dealer", string.Concat(new string[] {tankName, ";", tankClass, ";", string.Empty, ";", string.Empty, ";", string.Empty, ";", string.Empty, ";", string.Empty, ";", string.Empty, ";", string.Empty, ";", string.Empty, ";", string.Empty}), this.cashorcoin, amount.ToString(), balance.ToString());
            }
        } else {
            if(result == Shop.PurchaseState.WaitingForDelivery) {
                this.RefreshButtons();
                this.m_purchaseBoxController.Refresh();
                this.UpdateTankPurchaseAchievement(this.m_purchasingTank);
                if(JourneyManager.Instance != null) {
                    JourneyManager.Instance.UpdateItems();
                }
                this.ShowUpsellPopup();
                // Only the first delivery-wait purchase on this instance sends the analytics
                // event.
                if(!this.bfirstime) {
                    this.bfirstime = true;
                    int amount = 0;
                    int balance = 0;
                    if(PersistentGameData.Instance != null) {
                        if(this.cashorcoin.Equals("cash")) {
                            this.cashorcoin = "3";
                            amount = ArmsDealer.currrencyvalue;
                            balance = PersistentGameData.Instance.Cash;
                            Debug.Log("CASH:" + ArmsDealer.currrencyvalue);
                        } else if(this.cashorcoin.Equals("gold")) {
                            this.cashorcoin = "1";
                            amount = ArmsDealer.goldvalue;
                            balance = PersistentGameData.Instance.Gold;
                            Debug.Log("GOLD:" + ArmsDealer.currrencyvalue);
                        }
                        string tankName = this.m_purchasingTank.MetaData.TankName;
                        string tankClass = string.Empty;
                        if(PersistentGameData.Instance.CurrentTank != null) {
                            tankClass = PersistentGameData.Instance.CurrentTank.Class.ToString();
                        }
                        Debug.Log("val:" + amount);
                        Debug.Log("AmountFinal:" + balance);
                        Debug.Log("tankclass:" + tankClass);
                        if(Debug.isDebugBuild) {
                            Debug.Log("################################################################################## Event Triggered ##################");
                        }
                        RalletecMobileAnalyticsManager.getInstance().SendEvent("Arms_Dealer", string.Concat(new string[] {tankName, ";", tankClass, ";", string.Empty, ";", string.Empty, ";", string.Empty, ";", string.Empty, ";", string.Empty, ";", string.Empty, ";", string.Empty, ";", string.Empty, ";", string.Empty}), this.cashorcoin, amount.ToString(), balance.ToString());
                    }
                }
            } else {
                // A failed or cancelled purchase goes back to ViewingTanks, so tank buttons select
                // again.
                this.m_dealerState = ArmsDealer.DealerState.ViewingTanks;
            }
        }
    }

    /// <summary>
    /// Opens the upsell popup for m_purchasingTank and stores it so ExitScreen can close it. Camera
    /// rotation is turned off until OnUpsellPopupFinished turns it back on. A forced delivery from
    /// the popup is handled like one from the purchase box.
    /// </summary>
    private void ShowUpsellPopup()
    {
        this.m_upsellPopup = (ArmsDealerUpsellPopup)PopupManager.Instance.CreatePopUpMessage("ArmsDealerUpsellPopup");
        this.m_upsellPopup.DealerView = this.m_dealerView;
        this.m_upsellPopup.BoughtTank = this.m_purchasingTank;
        this.m_upsellPopup.DeliveryForced += new System.Action<string>(this.OnShopItemForcedDelivered);
        this.m_upsellPopup.Finished += new System.Action<ArmsDealerUpsellPopup.UpsellResult>(this.OnUpsellPopupFinished);
        this.m_dealerView.EnableCameraRotation = false;
    }

    /// <summary>
    /// BoughtPremium or ChoseDefault ends the purchase. It matches the camo to the choice, drops
    /// the delivery crumb if the tank is no longer waiting for delivery, and records the tank for
    /// ExitScreen. YetToDecide marks the popup for reopening on the next EnableScreen, and any
    /// other result only re-enables the view.
    /// </summary>
    private void OnUpsellPopupFinished(ArmsDealerUpsellPopup.UpsellResult result)
    {
        this.m_dealerView.EnableCameraRotation = true;
        this.m_dealerState = ArmsDealer.DealerState.ViewingTanks;
        if(result == ArmsDealerUpsellPopup.UpsellResult.BoughtPremium || result == ArmsDealerUpsellPopup.UpsellResult.ChoseDefault) {
            bool boughtPremium = result == ArmsDealerUpsellPopup.UpsellResult.BoughtPremium;
            // TogglePremiumCamo flips the view's camo, so it is only called when the button
            // differs from the result, keeping the two in step.
            if(boughtPremium != this.m_camoToggleButton.On) {
                this.m_camoToggleButton.On = boughtPremium;
                this.m_dealerView.TogglePremiumCamo();
            }
            if(!PersistentGameData.Instance.IsWaitingForDelivery(this.m_purchasingTank.ShopId)) {
                this.JourneyProcessDeliver();
            }
            this.m_purchasedTanks.Add(this.m_purchasingTank);
        } else {
            if(result == ArmsDealerUpsellPopup.UpsellResult.YetToDecide) {
                this.m_stillShowingUpsellPopup = true;
            }
        }
    }

    /// <summary>
    /// Raises the owned count at the tank's tier index, then notifies listeners. It is called for
    /// both successful and delivery-wait purchases.
    /// </summary>
    private void UpdateTankPurchaseAchievement(PlayerTank boughtTank)
    {
        PersistentGameData.Instance.TierTanksOwned[boughtTank.Tier]++;
        PersistentGameData.Instance.NotifyPropertyChanged();
    }

    /// <summary>
    /// Removes a button and moves the selection onto a neighbour.
    /// </summary>
    private void RemoveTankOption(ArmsDealerButton tankOptionButton)
    {
        this.RemoveTankOption(tankOptionButton, true);
    }

    /// <summary>
    /// The new selection keeps the removed button's index unless it was the last one, in which case
    /// it moves back by one. Example with 4 buttons: removing index 3 selects 2, and removing 1
    /// selects the button that shifts into 1. A null button leaves the index at 0.
    /// JourneyProcessDeliver always runs at the end.
    /// </summary>
    private void RemoveTankOption(ArmsDealerButton tankOptionButton, bool repositionSelection)
    {
        int index = 0;
        if(tankOptionButton != null) {
            index = this.m_buttons.IndexOf(tankOptionButton);
            // This is the last-button case; the lower bound keeps a single-button list at index 0.
            if(index >= this.m_buttons.Count - 1) {
                index--;
                if(index < 0) {
                    index = 0;
                }
            }
            tankOptionButton.transform.parent = null;
            this.m_buttons.Remove(tankOptionButton);
            Object.Destroy(tankOptionButton.gameObject);
        }
        // With repositionSelection set to false the remaining buttons keep their current selection
        // and view.
        if(this.m_buttons.Count > 0) {
            if(repositionSelection) {
                this.m_statsBox.SetActive(true);
                this.m_selectedButton = this.m_buttons[index];
                this.TankChanged(this.m_selectedButton.RelatedTank);
                this.m_purchaseBoxController.Enabled = true;
                this.UpdateCost();
                Utilities.Reset(this.m_draggablePanel, this.m_buttonGrid, this.m_selectedButton.transform);
                this.m_noTanksLabel.Enabled = false;
                this.m_shouldRepositionGrid = true;
            }
        } else {
            this.m_statsBox.SetActive(false);
            this.m_purchaseBoxController.Enabled = false;
            this.m_noTanksLabel.Enabled = true;
            this.m_selectionSprite.SetActive(false);
        }
        this.JourneyProcessDeliver();
    }

    /// <summary>
    /// Ignores the id; it rebuilds the buttons and cost, then tries to drop the delivery crumb.
    /// </summary>
    private void OnShopItemForcedDelivered(string shopID)
    {
        this.RefreshButtons();
        this.UpdateCost();
        this.JourneyProcessDeliver();
    }

    /// <summary>
    /// Ignores the id and removes whichever button is selected.
    /// </summary>
    private void RemoveSelectedTankOption(string shopID)
    {
        this.RemoveTankOption(this.m_selectedButton);
    }

    /// <summary>
    /// While viewing, a press is only recorded and applied in the next Update. During a purchase
    /// the pressed button is ignored, and ChangeTank at most scrolls back to the current selection.
    /// </summary>
    private void OnTankButtonPressed(GameObject button)
    {
        if(this.m_dealerState == ArmsDealer.DealerState.ViewingTanks) {
            ArmsDealerButton tankButton = button.GetComponent<ArmsDealerButton>();
            this.m_nextSelectedButton = tankButton;
        } else {
            this.ChangeTank();
        }
    }

    /// <summary>
    /// Applies a pending button only when it differs from the selection. It always scrolls to the
    /// selection and refreshes the journey items and the panels.
    /// </summary>
    private void ChangeTank()
    {
        if(this.m_selectedButton != this.m_nextSelectedButton && this.m_nextSelectedButton != null) {
            this.m_selectedButton = this.m_nextSelectedButton;
            this.TankChanged(this.m_nextSelectedButton.RelatedTank);
            this.UpdateCost();
        }
        Utilities.ScrollTo(this.m_draggablePanel, this.m_buttonGrid, this.m_selectedButton.transform);
        if(JourneyManager.Instance != null) {
            JourneyManager.Instance.UpdateItems();
        }
        Utilities.RefreshPanels(base.gameObject);
    }

    /// <summary>
    /// Flips the maximum potential view. The stat bars then show, or clear, the gap between each
    /// stat and its absolute maximum.
    /// </summary>
    private void OnMaximumPotentialPressed(GameObject button)
    {
        this.m_showMaximumPotential = !this.m_showMaximumPotential;
        this.m_maximumPotentialButton.On = this.m_showMaximumPotential;
        this.RefreshStatBars(this.m_selectedButton.RelatedTank);
    }

    /// <summary>
    /// Finds the tab that owns the pressed object and ignores presses on the current tier or on a
    /// disabled tab. After the rebuild the selection returns to that tab's LastSelectedIndex, which
    /// SelectTank recorded earlier.
    /// </summary>
    private void OnTierTabPressed(GameObject button)
    {
        ArmsDealer.TankTierTab tankTierTab = null;
        foreach(ArmsDealer.TankTierTab current in this.m_tierTabs) {
            if(current.Button == button) {
                tankTierTab = current;
                break;
            }
        }
        if(tankTierTab != null && tankTierTab.Tier != this.m_selectedTier && !tankTierTab.Disabled) {
            this.EnableTab(tankTierTab);
            this.m_selectedTier = tankTierTab.Tier;
            this.RefreshButtons();
            if(this.m_buttons.Count > 0) {
                this.SelectTank(tankTierTab.LastSelectedIndex);
                this.TankChanged(this.m_buttons[tankTierTab.LastSelectedIndex].RelatedTank);
                Utilities.ScrollTo(this.m_draggablePanel, this.m_buttonGrid, this.m_buttons[tankTierTab.LastSelectedIndex].transform);
            }
        }
    }

    /// <summary>
    /// Shows the stats box and the view's stats mode only if they are hidden.
    /// </summary>
    private void OnStatsOnButtonPressed(GameObject button)
    {
        if(!this.m_statsShowing) {
            this.m_statsShowing = true;
            this.ShowStatsBox(this.m_statsShowing, false);
            this.m_dealerView.ShowStatsView(this.m_statsShowing);
        }
    }

    /// <summary>
    /// Closes one layer per press: the info box first, then the stats view.
    /// </summary>
    private void OnCancelAreaPressed(GameObject button)
    {
        if(this.m_infoBox.Showing) {
            this.m_infoBox.Showing = false;
            this.SetAnimationState(this.m_infoBox.Ani, this.m_infoBox.Showing, false);
        } else {
            if(this.m_statsShowing) {
                this.m_statsShowing = false;
                this.ShowStatsBox(this.m_statsShowing, false);
                this.m_dealerView.ShowStatsView(this.m_statsShowing);
            }
        }
    }

    /// <summary>
    /// The info box only opens or closes while the stats view is showing, so OnCancelAreaPressed
    /// can close it before the stats.
    /// </summary>
    private void OnInfoButtonPressed(GameObject button)
    {
        if(this.m_statsShowing) {
            this.m_infoBox.Showing = !this.m_infoBox.Showing;
            this.SetAnimationState(this.m_infoBox.Ani, this.m_infoBox.Showing, false);
        }
    }

    /// <summary>
    /// Flips the button and the view's camo together.
    /// </summary>
    private void OnToggleCamoButtonPressed(GameObject button)
    {
        this.m_camoToggleButton.On = !this.m_camoToggleButton.On;
        this.m_dealerView.TogglePremiumCamo();
    }

    /// <summary>
    /// Turns on only the tab that is the same object as currentTab. A null tab turns all of them
    /// off.
    /// </summary>
    private void EnableTab(ArmsDealer.TankTierTab currentTab)
    {
        foreach(ArmsDealer.TankTierTab current in this.m_tierTabs) {
            current.On = (current == currentTab);
        }
    }

    /// <summary>
    /// Only in Bounce mode does the start of centering count as a press on the centered child.
    /// </summary>
    private void OnCenteringStarted()
    {
        if(this.m_centerOnChild.centeredObject != null && ArmsDealerView.Mode == TankMode.Bounce) {
            this.OnTankButtonPressed(this.m_centerOnChild.centeredObject);
        }
    }

    /// <summary>
    /// Compares TankMode values by their order, so it depends on where LookAtPlayer sits in that
    /// enum. A centered object without an ArmsDealerButton records null, and Update then does
    /// nothing.
    /// </summary>
    private void OnCenteringFinished()
    {
        if(this.m_centerOnChild.centeredObject != null && ArmsDealerView.Mode <= TankMode.LookAtPlayer) {
            this.OnTankButtonPressed(this.m_centerOnChild.centeredObject);
        }
    }

    /// <summary>
    /// Selects a button at once and clears any pending press. It stores the index as the current
    /// tab's LastSelectedIndex, then updates the view, cost and bars. A grid reposition is
    /// requested even when there are no buttons.
    /// </summary>
    private void SelectTank(int buttonIndex)
    {
        if(this.m_buttons.Count > 0) {
            this.m_selectedButton = this.m_buttons[buttonIndex];
            this.m_nextSelectedButton = null;
            this.m_tierTabs[this.m_selectedTier].LastSelectedIndex = buttonIndex;
            this.TankChanged(this.m_selectedButton.RelatedTank);
            this.UpdateCost();
            this.RefreshStatBars(this.m_selectedButton.RelatedTank);
        }
        this.m_shouldRepositionGrid = true;
    }

    /// <summary>
    /// Stores the tank as the persistent arms dealer selection, then updates the 3D view, stat bars
    /// and info box, and refreshes every button's text.
    /// </summary>
    private void TankChanged(PlayerTank newTank)
    {
        if(PersistentGameData.Instance != null) {
            PersistentGameData.Instance.SetCurrentArmsDealerTank(newTank);
            // The view index is looked up again from the stored shop id through
            // GetSelectedButtonIndex.
            this.m_dealerView.ChangeTank(this.GetSelectedButtonIndex(PersistentGameData.Instance.SelectedArmsDealerTankID), this.m_selectedTier);
            this.RefreshStatBars(newTank);
            this.RefreshInfoBox(newTank);
        }
        if(this.m_buttons != null) {
            for(int i = 0; i < this.m_buttons.Count; i++) {
                this.m_buttons[i].RefreshText();
            }
        }
    }

    private void ShowStatsBox(bool show)
    {
        this.ShowStatsBox(show, false);
    }

    /// <summary>
    /// Animates the stats box in or out, or snaps it when instant is true.
    /// </summary>
    private void ShowStatsBox(bool show, bool instant)
    {
        this.SetAnimationState(this.m_statsBoxAnimation, show, instant);
    }

    /// <summary>
    /// With instant set, each state is frozen at its start or end. Otherwise states play forward to
    /// show and backward to hide. A state at time 0 being hidden is moved to 1 first, so the
    /// reversed playback starts from the end.
    /// </summary>
    private void SetAnimationState(Animation animation, bool end, bool instant)
    {
        // Enumerating an Animation yields one AnimationState per clip.
        foreach(AnimationState animationState in animation) {
            if(instant) {
                animationState.speed = 0f;
                animationState.normalizedTime = (end ? 1f : 0f);
            } else {
                if(!end && animationState.normalizedTime == 0f) {
                    animationState.normalizedTime = 1f;
                }
                animationState.speed = ((!end) ? -1f : 1f);
            }
        }
        animation.Play();
    }

    /// <summary>
    /// Sets up the purchase box for the persistent selected tank. Tanks at or below the unlocked
    /// tier cost gold and higher tiers cost cash. Example with unlocked tier 1: tiers 0 and 1 are
    /// sold for gold, tier 2 for cash.
    /// </summary>
    private void UpdateCost()
    {
        PlayerTank selectedArmsDealerTank = PersistentGameData.Instance.SelectedArmsDealerTank;
        if(selectedArmsDealerTank != null && PersistentGameObject.Instance != null && TankManager.Instance != null) {
            Shop shop = PersistentGameObject.Instance.Shop;
            ShopItem item = shop.GetItem(selectedArmsDealerTank.ShopId);
            // tankForID is only used inside the item != null branch below, where it has been
            // looked up.
            PlayerTank tankForID = (item != null) ? TankManager.Instance.GetTankForID(item.ItemID) : null;
            if(item != null) {
                bool costsGold = tankForID.Tier <= PersistentGameData.Instance.CurrentUnlockedTier;
                float percSale = 0f;
                // During the arms dealer journey, while any tank still needs delivering, the box
                // is disabled for every tank that isn't itself awaiting delivery.
                if(WTFJourneyManager.IsArmsDealerJourney) {
                    bool awaitingDelivery = PersistentGameData.Instance.IsWaitingForDelivery(item.ItemID);
                    if(!awaitingDelivery && WTFJourneyManager.Instance.DoesAnyTankNeedDelivering() > 0) {
                        this.m_purchaseBoxController.Enabled = false;
                        return;
                    }
                    this.m_purchaseBoxController.Enabled = true;
                }
                this.m_purchaseBoxController.PurchaseMethod = (costsGold ? PurchaseBoxController.AllowedPurchaseMethod.Gold : PurchaseBoxController.AllowedPurchaseMethod.Cash);
                if(item.ItemID == this.m_saleTankID) {
                    percSale = this.m_salePercentage;
                }
                AnalyticsCarrier.InstantTankDelivery.TankName = PersistentGameData.Instance.SelectedArmsDealerTank.MetaData.TankName;
                this.m_purchaseBoxController.Setup(item, percSale);
            }
        }
    }

    /// <summary>
    /// Redraws every stat bar for the tank, with the current maximum potential setting.
    /// </summary>
    private void RefreshStatBars(PlayerTank selectedTank)
    {
        for(int i = 0; i < this.m_armsDealerStats.Count; i++) {
            this.m_armsDealerStats[i].Refresh(selectedTank, this.m_showMaximumPotential);
        }
    }

    /// <summary>
    /// Builds the localisation keys from the lowercased class name. A class named Light would give
    /// "id_class_light", "id_class_light_desc" and the sprite "tank classes_light".
    /// </summary>
    private void RefreshInfoBox(PlayerTank selectedTank)
    {
        string className = selectedTank.Class.ToString().ToLower();
        string classNameID = "id_class_" + className;
        this.m_infoBox.Title1.text = Localiser.Instance.GetString(classNameID);
        this.m_infoBox.Desc1.text = Localiser.Instance.GetString(classNameID + "_desc");
        this.m_infoBox.Title2.text = selectedTank.MetaData.TankName;
        this.m_infoBox.Desc2.text = Localiser.Instance.GetString("id_tank_" + selectedTank.MetaData.TankCodeName.ToLower() + "_desc");
        this.m_classIcon.spriteName = "tank classes_" + className;
        this.m_infoButtonClassName.TextID = classNameID;
    }

    /// <summary>
    /// Ignores the id; it rebuilds the buttons and the purchase box.
    /// </summary>
    private void OnShopItemDelivered(string itemID)
    {
        this.RefreshButtons();
        this.UpdateCost();
    }

    /// <summary>
    /// Drops the delivery breadcrumb only when the serialized arms dealer journey is the active one
    /// and a crumb is assigned. It returns whether it did so.
    /// </summary>
    private bool JourneyProcessDeliver()
    {
        if(JourneyManager.Instance != null && JourneyManager.Instance.ActiveJourney == this.m_armsDealerJourney && this.m_tankDeliveryCrumb != null) {
            this.m_tankDeliveryCrumb.Drop(JourneyManager.Instance.ActiveJourney);
            JourneyManager.Instance.UpdateItems();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Found in the scene by EnableScreen rather than assigned in the inspector.
    /// </summary>
    private ArmsDealerView m_dealerView = null;

    /// <summary>
    /// Instantiated once per tank button by RefreshButtons.
    /// </summary>
    [SerializeField]
    private ArmsDealerButton m_armsDealerButtonPrefab = null;

    /// <summary>
    /// Parent the new buttons are attached to, at local position zero.
    /// </summary>
    [SerializeField]
    private Transform m_buttonParent = null;

    [SerializeField]
    private UIGrid m_buttonGrid = null;

    [SerializeField]
    private UIDraggablePanel m_draggablePanel = null;

    /// <summary>
    /// Shown only when the current tier has no buttons.
    /// </summary>
    [SerializeField]
    private UILabelLocalised m_noTanksLabel = null;

    /// <summary>
    /// Enabled by RefreshButtons and RemoveTankOption, and also by UpdateCost during the journey.
    /// </summary>
    [SerializeField]
    private PurchaseBoxController m_purchaseBoxController = null;

    [SerializeField]
    private GameObject m_statsBox = null;

    [SerializeField]
    private Animation m_statsBoxAnimation = null;

    /// <summary>
    /// One bar per upgrade tag, all refreshed together for the selected tank.
    /// </summary>
    [SerializeField]
    private List<ArmsDealer.ArmsDealerStatBar> m_armsDealerStats = null;

    /// <summary>
    /// Index must equal each tab's Tier, since m_selectedTier indexes this list.
    /// </summary>
    [SerializeField]
    private List<ArmsDealer.TankTierTab> m_tierTabs = null;

    /// <summary>
    /// Its On state is kept in step with the view's premium camo.
    /// </summary>
    [SerializeField]
    private ArmsDealer.ToggleButton m_camoToggleButton = null;

    [SerializeField]
    private ArmsDealer.ToggleButton m_maximumPotentialButton = null;

    /// <summary>
    /// Its start and finish callbacks turn a centered button into a press.
    /// </summary>
    [SerializeField]
    private UICenterOnChild m_centerOnChild = null;

    [SerializeField]
    private GameObject m_selectionSprite = null;

    /// <summary>
    /// Its Showing flag records the direction the info box was last animated.
    /// </summary>
    [SerializeField]
    private ArmsDealer.InfoBox m_infoBox = null;

    [SerializeField]
    private UILabelLocalised m_infoButtonClassName = null;

    [SerializeField]
    private UISprite m_classIcon = null;

    /// <summary>
    /// Rebuilt by RefreshButtons and stays null until the first rebuild. Its order is the sorted
    /// tank order.
    /// </summary>
    private List<ArmsDealerButton> m_buttons = null;

    /// <summary>
    /// The highlighted button; TankChanged keeps the persistent selected tank matched to it.
    /// </summary>
    private ArmsDealerButton m_selectedButton = null;

    /// <summary>
    /// Set by SelectTank and RemoveTankOption, and consumed once in Update.
    /// </summary>
    private bool m_shouldRepositionGrid = false;

    /// <summary>
    /// Shop id of the discounted tank, taken from the setup params; it is reset on every
    /// EnableScreen.
    /// </summary>
    private string m_saleTankID = string.Empty;

    private float m_salePercentage = 0f;

    /// <summary>
    /// Index chosen by the preselection in EnableScreen.
    /// </summary>
    private int m_selectedTankIndex = 0;

    private bool m_showMaximumPotential = false;

    private int m_selectedTier = 0;

    private bool m_statsShowing = false;

    /// <summary>
    /// The open upsell popup; ExitScreen closes it.
    /// </summary>
    private ArmsDealerUpsellPopup m_upsellPopup = null;

    /// <summary>
    /// Set on a YetToDecide result; EnableScreen reopens the popup and clears it.
    /// </summary>
    private bool m_stillShowingUpsellPopup = false;

    /// <summary>
    /// Set by PurchaseTank and read by the popup text, the upsell popup and the achievement count.
    /// </summary>
    private PlayerTank m_purchasingTank = null;

    /// <summary>
    /// Pending press that Update applies; SelectTank clears it.
    /// </summary>
    private ArmsDealerButton m_nextSelectedButton = null;

    /// <summary>
    /// PurchasingTank from PurchaseTank until the purchase fails or the upsell popup finishes; it
    /// blocks new selections.
    /// </summary>
    private ArmsDealer.DealerState m_dealerState = ArmsDealer.DealerState.ViewingTanks;

    /// <summary>
    /// Tanks bought this visit, in purchase order, for ExitScreen.
    /// </summary>
    private List<PlayerTank> m_purchasedTanks = null;

    [SerializeField]
    private Journey m_armsDealerJourney = null;

    /// <summary>
    /// Dropped by JourneyProcessDeliver while the arms dealer journey is active.
    /// </summary>
    [SerializeField]
    private JourneyBreadcrumb m_tankDeliveryCrumb = null;

    [SerializeField]
    private JourneyBreadcrumb m_screenCrumb = null;

    /// <summary>
    /// Holds "cash" or "gold" from the purchase buttons; OnPurchaseFinished replaces it with a code
    /// string.
    /// </summary>
    private string cashorcoin = string.Empty;

    /// <summary>
    /// Public static, so it is shared by all instances; it is read as the cash analytics amount.
    /// </summary>
    public static int currrencyvalue = 0;

    /// <summary>
    /// Public static gold amount, read for gold analytics.
    /// </summary>
    public static int goldvalue = 0;

    /// <summary>
    /// Binds one upgrade tag to a slider. Refresh sets the base value, the tier maximum, and, with
    /// potential shown, the absolute maximum minus the base. Example: base 40 and absolute maximum
    /// 70 give ChangeValue 30.
    /// </summary>
    [System.Serializable]
    public class ArmsDealerStatBar
    {
        public ArmsDealerStatBar()
        {
        }

        [SerializeField]
        private UpgradeSlider m_statSlider = null;

        [SerializeField]
        private string m_upgradeTag = string.Empty;

        public void Refresh(PlayerTank selectedTank, bool showMaximumPotential)
        {
            int valueForDefaultProperty = selectedTank.GetValueForDefaultProperty(m_upgradeTag);
            m_statSlider.StatValue = valueForDefaultProperty;
            m_statSlider.MaxValue = TankManager.Instance.GetMaximumPossibleStatValueInTier(selectedTank, m_upgradeTag);
            if(showMaximumPotential) {
                m_statSlider.ChangeValue = TankManager.Instance.GetMaximumPossibleStatValue(selectedTank, m_upgradeTag) - m_statSlider.StatValue;
            } else {
                m_statSlider.ChangeValue = 0;
            }
        }
    }

    /// <summary>
    /// Shows one of two roots for on and off, and optionally one of two for available and
    /// unavailable. Disabled affects only input and sound, not the visuals.
    /// </summary>
    [System.Serializable]
    public class ToggleButton
    {
        [SerializeField]
        public GameObject Button = null;

        [SerializeField]
        public GameObject OnRoot = null;

        [SerializeField]
        public GameObject OffRoot = null;

        /// <summary>
        /// Public fields are serialized by Unity without the attribute. They are only used through
        /// the Available setter.
        /// </summary>
        public GameObject AvailableRoot = null;

        public GameObject UnavailableRoot = null;

        private bool m_disabled = false;

        /// <summary>
        /// Reads from OnRoot alone; the setter always sets OffRoot to the opposite.
        /// </summary>
        public bool On
        {
            get
            {
                return this.OnRoot.activeSelf;
            }
            set
            {
                this.OnRoot.SetActive(value);
                this.OffRoot.SetActive(!value);
            }
        }

        /// <summary>
        /// Disabling turns off the button's audio triggers and its collider, so it neither plays
        /// sounds nor receives touches.
        /// </summary>
        public bool Disabled
        {
            get
            {
                return this.m_disabled;
            }
            set
            {
                this.m_disabled = value;
                AudioNGUITrigger[] components = this.Button.GetComponents<AudioNGUITrigger>();
                foreach(AudioNGUITrigger audioNGUITrigger in components) {
                    audioNGUITrigger.enabled = !this.m_disabled;
                }
                Collider collider = this.Button.collider;
                if(collider != null) {
                    collider.enabled = !this.m_disabled;
                }
            }
        }

        /// <summary>
        /// Write-only. EnableScreen calls it on every tier tab.
        /// </summary>
        public bool Available
        {
            set
            {
                this.AvailableRoot.SetActive(value);
                this.UnavailableRoot.SetActive(!value);
            }
        }
    }

    /// <summary>
    /// Tier is compared with m_selectedTier and MaxAvailableTier. LastSelectedIndex, written by
    /// SelectTank and hidden from the inspector, restores the selection when the tab is picked
    /// again.
    /// </summary>
    [System.Serializable]
    public class TankTierTab : ArmsDealer.ToggleButton
    {
        [SerializeField]
        public int Tier = 0;

        [HideInInspector]
        public int LastSelectedIndex = 0;
    }

    /// <summary>
    /// Labels for the class and tank descriptions, plus the animation that slides the box.
    /// </summary>
    [System.Serializable]
    public class InfoBox
    {
        [SerializeField]
        public GameObject BoxRoot = null;

        [SerializeField]
        public UILabel Title1 = null;

        [SerializeField]
        public UILabel Desc1 = null;

        [SerializeField]
        public UILabel Title2 = null;

        [SerializeField]
        public UILabel Desc2 = null;

        [SerializeField]
        public Animation Ani = null;

        /// <summary>
        /// Set manually before each call to SetAnimationState, because the animation state is not
        /// read back.
        /// </summary>
        public bool Showing = false;
    }

    /// <summary>
    /// Guards selection changes in OnTankButtonPressed.
    /// </summary>
    private enum DealerState
    {
        ViewingTanks,
        PurchasingTank
    }
}
