/*
 * Runs the tank upgrade screen: it shows one upgrade item at a time per tab, lets the player pick
 * a level, buy it with gold or cash, hurry its delivery and equip it, and keeps the stat sliders
 * and action buttons in step with the saved upgrade data. Tab changes arrive through
 * OnUpgradeSelected, level clicks through OnUpgradeLevelClicked, and nearly every path ends in
 * SetCurrentUpgradeLevel, which moves the selection and refreshes the sliders. Purchases are
 * handed to popups, whose callbacks (OnPurchaseFinished, OnPopupDelivered) write the bought and
 * equipped levels back through PersistentGameData and then reselect the next level. Level buttons
 * are indexed by upgrade level plus one, so button 0 stands for level -1, the old default with no
 * upgrade. EnableScreen must run before the per-frame Update, because it loads the tank's upgrades
 * and sets the current selection that the rest of the code reads.
 */
using System.Collections.Generic;
using UnityEngine;

public class UpgradesNew : MonoBehaviour, IFrontendScreen, IJourneyDropCrumb
{
    /// <summary>
    /// Highest level index of an upgrade item: Levels[c_maxLevel] is read as the strongest level,
    /// and a bought level at or above it counts as maxed out.
    /// </summary>
    private const int c_maxLevel = 4;

    [SerializeField]
    private List<UpgradeLevelButton> m_upgradeLevelButtons;

    [SerializeField]
    private UpgradeSlider m_statSliderOne;

    [SerializeField]
    private UpgradeSlider m_statSliderTwo;

    [SerializeField]
    private UpgradeSlider m_statSliderThree;

    [SerializeField]
    private UpgradeSlider m_statSliderFour;

    [SerializeField]
    private List<UpgradeComponent> m_upgradeImageRoots;

    [SerializeField]
    private UpgradeActionController m_upgradeActionController;

    [SerializeField]
    private TabController m_upgradeTabController;

    [SerializeField]
    private string[] m_upgradeDescriptions;

    [SerializeField]
    private UILabelLocalised m_upgradeDescriptionLabel;

    [SerializeField]
    private JourneyBreadcrumb m_screenCrumb;
	
	/// <summary>
	/// Its integer value doubles as the index into the tank's upgrade Items, the image roots and
	/// the descriptions.
	/// </summary>
	private UpgradeTab m_currentUpgradeTab;
	
    /// <summary>
    /// Last percentages reported to the journey system; GetPercentageDiffAiming and
    /// GetPercentageDiffReload compare against them and then overwrite them.
    /// </summary>
    private int m_currentAimingPercentage = 100;
    private int m_currentReloadPercentage = 100;
	/// <summary>
	/// Holds "3" after a cash purchase and "1" after a gold purchase; OnPurchaseFinished uses it to
	/// choose which balance to report and passes it to the analytics event.
	/// </summary>
	string cashorcoin = string.Empty;
	/// <summary>
	/// Label text of the last selected tab, sent as the action field of the Upgrade_Tank analytics
	/// event.
	/// </summary>
	string tabBtnName = string.Empty;
    #region IJourneyBreadcrumb

    JourneyBreadcrumb IJourneyDropCrumb.Breadcrumb
    {
        get { return m_screenCrumb; }
    }

    #endregion

    /// <summary>
    /// The selected level button; SetCurrentUpgradeLevel, UpdateUpgradeInfo and
    /// RefreshDescriptionLabel all dereference it, so it must be set before they run.
    /// </summary>
    private UpgradeLevelButton m_currentSelectedLevel;
    private Upgrade m_selectedTankUpgrades;
    /// <summary>
    /// Item index and level captured when a popup opens, so the purchase callbacks still act on the
    /// right item if the player changes tab meanwhile.
    /// </summary>
    private int m_purchasingUpgradeIndex;
    private int m_purchasingUpgradeLevel;
    /// <summary>
    /// Set when an upgrade is bought or delivered and cleared by the first HasJustBoughtUpgrade
    /// call.
    /// </summary>
    private bool m_hasJustBoughtUpgrade;
	/// <summary>
	/// Price in the chosen currency of the pending purchase, reported by OnPurchaseFinished.
	/// </summary>
	int costValue;
    /// <summary>
    /// Depends on UpgradeTab being declared in the same order as the tank's upgrade Items.
    /// </summary>
    int CurrentUpgradeItemIndex
    {
        get { return (int)m_currentUpgradeTab; }
    }

    /// <summary>
    /// Reads m_selectedTankUpgrades, which is only assigned in EnableScreen.
    /// </summary>
    private UpgradeItem CurrentUpgradeItem
    {
        get { return m_selectedTankUpgrades.Items[CurrentUpgradeItemIndex]; }
    }
	
    /// <summary>
    /// Button callback; the button argument is not used.
    /// </summary>
    private void BuyWithGold(GameObject button)
    {
		Debug.Log("BuyWithGold - Tank Upgrade");
        PurchaseSelectedLevel(Shop.PurchaseMethod.Gold);
    }
    private void BuyWithCash(GameObject button)
    {
		Debug.Log("BuyWithCash - Tank Upgrade");
        PurchaseSelectedLevel(Shop.PurchaseMethod.Cash);
    }
	
    /// <summary>
    /// Resets all level buttons, selects the starting level of the current tab, marks the equipped
    /// button and refreshes the stat sliders. Example: bought level 1 gives start index 3, the
    /// button for level 2, the next level on sale.
    /// </summary>
    public void SetupUpgradeLevelButtons()
    {
        if(m_upgradeLevelButtons != null)
        {
            for(int index = 0; index < m_upgradeLevelButtons.Count; ++index)
            {
                m_upgradeLevelButtons[index].Reset();
            }
        }
        

        //Set current level to the highest bought level (or 'unlocked' if there is no upgrades).
        bool allUnlocked;
        // Already a button index, not an upgrade level.
        int startingLevel = GetUpgradeLevelForCurrentUpgrade(out allUnlocked);

        //Set the current button as selected.
        m_currentSelectedLevel = m_upgradeLevelButtons[startingLevel];
        m_currentSelectedLevel.Select();

        //Set the Currently Equipped level
        int equippedLevel = PersistentGameData.Instance.GetUpgradeLevelForTank(PersistentGameData.Instance.CurrentTankID, CurrentUpgradeItemIndex);
        equippedLevel++; //Need a nonnegative index (-1 = old default).
        if(m_upgradeLevelButtons != null)
        {
            for(int index = 0; index < m_upgradeLevelButtons.Count; ++index)
            {
                // equippedLevel is a button index here, so exactly one button, the one holding the
                // equipped level, ends up flagged.
                m_upgradeLevelButtons[index].IsEquipped = m_upgradeLevelButtons[index] == m_upgradeLevelButtons[equippedLevel];
            }
        }

        //Update current stats to the right level, with or without animation.
        bool forceStatChange = allUnlocked;
        SetCurrentUpgradeLevel(m_currentSelectedLevel, true, forceStatChange ? StatChangeMode.Value : StatChangeMode.All);
        RefreshUpgradeLevelButtons();
        Utilities.RefreshPanels(gameObject);
    }

    /// <summary>
    /// Opens a purchase popup for the selected level and records which item, level, price and
    /// currency the later callbacks should use. Nothing happens when PersistentGameObject is
    /// missing.
    /// </summary>
    private void PurchaseSelectedLevel(Shop.PurchaseMethod purchaseMethod)
    {
        //NOTE: This flow is very similar to the DLC one, there may be some opportunity for re-use here.
        if(PersistentGameObject.Instance != null)
        {
            // The selected button's level indexes Levels directly, so the selection must not be
            // the level -1 button when buying.
            int newLevel = m_currentSelectedLevel.UpgradeLevel;
            UpgradeLevel level = CurrentUpgradeItem.Levels[newLevel];
            string shopIID = level.ShopId;
            // Analytics levels are one-based, hence the + 1.
            AnalyticsCarrier.PurchaseUpgrade.UpgradeLevel = m_currentSelectedLevel.UpgradeLevel + 1;
            AnalyticsCarrier.PurchaseUpgrade.UpgradeType = GetUpgradeTypeName(CurrentUpgradeItemIndex);
            Shop shop = PersistentGameObject.Instance.Shop;
            ShopItem shopItem = shop.GetItem(shopIID);

            if(PopupManager.Instance != null && PersistentGameData.Instance != null && PersistentGameObject.Instance != null)
            {
                PurchasePopup newPopup = (PurchasePopup)PopupManager.Instance.CreatePopUpMessage("PurchasePopup");
                newPopup.PurchaseMethod = purchaseMethod;
                newPopup.ItemID = level.ShopId;

                SetupPurchasePopupText(newPopup, shopItem, purchaseMethod);
                // OnPurchaseFinished is added with +=, while the deliver callback is assigned,
                // replacing any earlier one on that popup.
                newPopup.OnPurchaseFinished += OnPurchaseFinished;
                newPopup.OnDeliverFinished = OnPopupDelivered;
                newPopup.OnReject += OnPurchaseReject;

                // Stored only when a popup was actually created; OnPurchaseFinished relies on
                // these values.
                m_purchasingUpgradeIndex = CurrentUpgradeItemIndex;
                m_purchasingUpgradeLevel = m_currentSelectedLevel.UpgradeLevel;
            }
            if(PersistentGameData.Instance != null)
            {
				// Saved for OnPurchaseFinished, which reports it after the purchase completes.
				costValue = (purchaseMethod == Shop.PurchaseMethod.Gold) ? shopItem.GoldAmount : shopItem.CashAmount;
                if (purchaseMethod == Shop.PurchaseMethod.Cash)
                {
                    cashorcoin = "3";
                }
                else if (purchaseMethod == Shop.PurchaseMethod.Gold)
                {
                    cashorcoin = "1";
                }
                
            }
        }
    }

    /// <summary>
    /// Logs a declined confirmation when the player rejects the purchase popup; no game data
    /// changes.
    /// </summary>
    private void OnPurchaseReject()
    {
        if(AnalyticsManager.Instance != null)
        {
            MONE_Confirmation_UpgradeTank confirmation = new MONE_Confirmation_UpgradeTank();
            confirmation.Response = "No";
            AnalyticsManager.Instance.LogEvent(confirmation);
        }

    }
    /// <summary>
    /// Fills the popup title ID and a body built from the localised format, with the currency
    /// symbol as argument 0 and the cost in that currency as argument 1.
    /// </summary>
    private void SetupPurchasePopupText(PurchasePopup purchasePopup, ShopItem shopItem, Shop.PurchaseMethod purchaseMethod)
    {
        string currencySymbol = purchaseMethod == Shop.PurchaseMethod.Gold ? Localiser.Instance.GetString("id_gold_symbol") : Localiser.Instance.GetString("id_cash_symbol");
        int cost = purchaseMethod == Shop.PurchaseMethod.Gold ? shopItem.GoldAmount : shopItem.CashAmount;
        purchasePopup.TitleID = "id_shop_upgrade_purchase_title";

        string format = Localiser.Instance.GetString("id_shop_upgrade_purchase_body");
        purchasePopup.BodyID = string.Format(format, currencySymbol, cost);
    }

    /// <summary>
    /// Handles the purchase popup's result. On success it saves the level as bought and equipped
    /// and, if the same tab is still shown, reselects and refreshes. On success or pending delivery
    /// it updates the maxed-out counters and logs the confirmation, then refreshes the buttons and
    /// sends the Upgrade_Tank event.
    /// </summary>
    private void OnPurchaseFinished(Shop.PurchaseState result)
    {

        // Copied from the field captured when the popup opened, not from the current selection.
        int attemptedUpgradeLevel = m_purchasingUpgradeLevel;

        //Need to set the bought level - doesn't get done properly in DeliverPopup flow.
        //Reusing it for local purchases too.
        if(result == Shop.PurchaseState.Successful)
        {
            m_hasJustBoughtUpgrade = true;
            // Both the bought and the equipped level are written, so a successful purchase is
            // equipped at once.
            PersistentGameData.Instance.SetBoughtUpgradeLevelForTank(PersistentGameData.Instance.CurrentTankID, m_purchasingUpgradeIndex, attemptedUpgradeLevel);
            PersistentGameData.Instance.SetUpgradeLevelForTank(PersistentGameData.Instance.CurrentTankID, m_purchasingUpgradeIndex, attemptedUpgradeLevel);
            WTFJourneyManager.Instance.UpdateItems();

            // we need to update the safety (bought) upgrade levels if purchase successful; AND upgrades needs to be reloaded.
            if(CurrentUpgradeItemIndex == m_purchasingUpgradeIndex)
            {
                UpgradeItem selectedItem = m_selectedTankUpgrades.Items[m_purchasingUpgradeIndex];
                UpgradeLevel selectedLevel = selectedItem.Levels[attemptedUpgradeLevel];
                selectedLevel.HasBeenUsed = true;
                // Must run after the item is marked used, so the selected button loses its 'new'
                // state before the selection moves on.
                SelectNextLevel();

                LogEquipAnalytics(true);

                if(m_upgradeLevelButtons != null)
                {
                    for(int index = 0; index < m_upgradeLevelButtons.Count; ++index)
                    {
                        // attemptedUpgradeLevel + 1 converts the bought level into its button
                        // index.
                        m_upgradeLevelButtons[index].IsEquipped = m_upgradeLevelButtons[index] == m_upgradeLevelButtons[attemptedUpgradeLevel + 1];
                    }
                }
            }
        }

        if(result == Shop.PurchaseState.Successful || result == Shop.PurchaseState.WaitingForDelivery)
        {
            // A purchase of the top level raises the maxed-item counter, and may raise the
            // tank-wide counters below.
            if(attemptedUpgradeLevel >= c_maxLevel)
            {
                PersistentGameData.Instance.TotalMaxedOutUpgradePurchased++;

                PlayerTank playerTank = TankManager.Instance.GetTankForID(PersistentGameData.Instance.CurrentTankID);
                int index = 0;
                // Scans the other upgrade items and stops at the first whose bought level is below
                // the maximum; the current tab's item is skipped because it was just maxed.
                for(; index < playerTank.Upgrades.Items.Count; ++index)
                {
                    if(CurrentUpgradeItemIndex == index)
                        continue;

                    if(PersistentGameData.Instance.GetBoughtUpgradeLevelForTank(playerTank.ShopId, index) < c_maxLevel)
                        break;
                }

                // Reaching the end of the loop means every other item is already maxed, so the
                // whole tank is now fully upgraded.
                if(index >= playerTank.Upgrades.Items.Count)
                {
                    PersistentGameData.Instance.TotalMaxedOutTankUpgradePurchased++;

                    // The camo-and-swatch counter is only raised when the tank is also fully
                    // upgraded.
                    if(playerTank.HaveAllCamosBeenPurchased() && playerTank.HaveAllSwatchesBeenPurchased())
                    {
                        PersistentGameData.Instance.TotalMaxedOutTankUpgradeCamoSwatchPurchased++;
                    }
                }
            }

            if(AnalyticsManager.Instance != null)
            {
                MONE_Confirmation_UpgradeTank confirmation = new MONE_Confirmation_UpgradeTank();
                confirmation.Response = "Yes";
                AnalyticsManager.Instance.LogEvent(confirmation);
            }
        }

        // Refreshes unlocked and owned flags for any result, including failure or rejection.
        RefreshUpgradeLevelButtons();
		
		if(result == Shop.PurchaseState.Successful || result == Shop.PurchaseState.WaitingForDelivery)
		{
			if(PersistentGameData.Instance!= null)
			{
				// Reports the balance left in the currency used; it stays 0 if cashorcoin was
				// never set.
				int amountFinal = 0;
				if(cashorcoin.Equals("3"))
				{
					amountFinal = PersistentGameData.Instance.Cash;
				}
				else if(cashorcoin.Equals("1"))
				{
					amountFinal = PersistentGameData.Instance.Gold;
				}
				
				UnityEngine.Debug.Log(" COST VALUE is : "+costValue);
				UnityEngine.Debug.Log("Coin value  =  " + PersistentGameData.Instance.Cash + " AND   Gold Value = " +PersistentGameData.Instance.Gold);
				UnityEngine.Debug.Log("AmountFinal value  =  " +amountFinal);


				string action = tabBtnName; 
				// One-based level of the attempted purchase.
				string levelChair = (m_purchasingUpgradeLevel + 1).ToString();
				string tankBattle = string.Empty;
				if (PersistentGameData.Instance != null && PersistentGameData.Instance.CurrentTank != null)
				{
					tankBattle = PersistentGameData.Instance.CurrentTank.MetaData.name;
				}
				if (UnityEngine.Debug.isDebugBuild)
				{
					string addlogStr = string.Format("<Upgrade Tank  > parameter0 : {0}, parameter1 : {1}, parameter2 : {2}, ", action, levelChair, tankBattle);	
					UnityEngine.Debug.Log("################################################################################## Event Triggered ##################");
					UnityEngine.Debug.Log(addlogStr);
				}
				// The second argument joins action, level and tank name with seven empty fields
				// after them, all separated by semicolons.
				RalletecMobileAnalyticsManager.getInstance().SendEvent("Upgrade_Tank", (action + ";" + levelChair + ";" + tankBattle + ";" + string.Empty+";"+ string.Empty+";"+ string.Empty+";"+ string.Empty+";"+ string.Empty+";"+ string.Empty+";"+ string.Empty+";"+ string.Empty),cashorcoin,costValue.ToString(),amountFinal.ToString());
			}
		}
		
    }

    /// <summary>
    /// Forces a value refresh on the current button, then moves the selection one level up and
    /// shows its stat change. Example: current level 2 of a 5-level item gives button index 4, the
    /// button for level 3. On the last level the index is level + 1, the same button, so the second
    /// call does nothing.
    /// </summary>
    private void SelectNextLevel()
    {
        UpgradeItem item = m_selectedTankUpgrades.Items[CurrentUpgradeItemIndex];
        bool tabComplete = m_currentSelectedLevel.UpgradeLevel >= item.Levels.Count - 1;

        SetCurrentUpgradeLevel(m_currentSelectedLevel, true, StatChangeMode.Value);
        int nextIndex = tabComplete ? m_currentSelectedLevel.UpgradeLevel + 1 : m_currentSelectedLevel.UpgradeLevel + 2;
        SetCurrentUpgradeLevel(m_upgradeLevelButtons[nextIndex], false, StatChangeMode.Change);
    }

    /// <summary>
    /// Subscribes to the shop delivery event and tab toggles; OnDestroy removes both.
    /// </summary>
    private void Awake()
    {
        Shop.ItemHasBeenDelivered += OnItemDelivered;
        m_upgradeTabController.OnTabToggled += OnUpgradeSelected;
    }

    /// <summary>
    /// Refreshes the purchase, delivery and fit buttons every frame while the screen is active.
    /// </summary>
    private void Update()
    {
        UpdateUpgradeInfo();
    }

    /// <summary>
    /// Removing the handlers keeps the static Shop event from calling into this destroyed
    /// component.
    /// </summary>
    private void OnDestroy()
    {        
        m_upgradeTabController.OnTabToggled -= OnUpgradeSelected;
        Shop.ItemHasBeenDelivered -= OnItemDelivered;
    }

    #region IFrontendScreen Implementation
	
	/// <summary>
	/// Declaration order sets each tab's index and must match the order of the tank's upgrade Items
	/// and the names in GetUpgradeTypeName.
	/// </summary>
	public enum UpgradeTab
	{
		MainGun =0,
		Ammo,
		Armour,
		Tech,
		Optics,
		Crew,
	}

    // used for menu navigation
    public void EnableScreen(IScreenSetupParams setupParams)
    {
        // Prepares the screen for the current tank: logs entry, loads its upgrades, clears old
        // selection and images, sets up the level buttons and picks the opening tab and level.
        if (AnalyticsManager.Instance != null)
        {
            AnalyticsManager.Instance.LogEvent (new UM_EntersUpgrades ());
        }

        gameObject.SetActive(true);

        PlayerTank currentTank = PersistentGameData.Instance.CurrentTank;
        // Must come before SetupUpgradeLevelButtons, which reads CurrentUpgradeItem from these
        // upgrades.
        m_selectedTankUpgrades = currentTank.Upgrades;

        // Clears the highlight left from a previous visit before a new selection is made.
        if(m_currentSelectedLevel != null)
        {
            m_currentSelectedLevel.Deselect();
        }

        // disbale all tank images in upgrade screen
        for(int index = 0; index < m_upgradeImageRoots.Count; ++index)
        {
            m_upgradeImageRoots[index].Enabled = false;
        }

        SetupUpgradeLevelButtons();
        RefreshDescriptionLabel();

        // customized setup params - setup default tab
        UpgradesSetupParams upgradeSetupParams = setupParams as UpgradesSetupParams;
        // With setup params the given page opens and UpgradeLevel is used directly as a button
        // index.
        if(upgradeSetupParams != null)
        {
            m_upgradeTabController.ChangeTab((int)upgradeSetupParams.Page);

            m_currentSelectedLevel.Deselect();
            m_currentSelectedLevel = m_upgradeLevelButtons[upgradeSetupParams.UpgradeLevel];
            m_currentSelectedLevel.Select();
        }
        // reset upgrade page to cheapest buyable upgrade
        else
        {
            // Without setup params the tab opens on the cheapest upgrade the player can afford
            // now.
            m_upgradeTabController.ChangeTab(GetCheapestUpgradeTabIndex());
        }
        
        if(ToolBar.Instance != null)
        {
            ToolBar.Instance.ToolbarTankDisplayState = ToolBar.ToolbarTankState.Upgrades;
        }

        // Baselines for the journey percentage checks, so later calls report only changes made
        // after entering the screen.
        m_currentAimingPercentage = GetPercentageDiff(currentTank, UpgradeMapping.UpgradeVariable.GreenMinWidth, currentTank.AimSweetSpotStartingSize);
        m_currentReloadPercentage = GetPercentageDiff(currentTank, UpgradeMapping.UpgradeVariable.ReloadSpeed, currentTank.ReloadRate);
    }
	Camera m_mainCamera = null;

    /// <summary>
    /// Turns off the main camera while the screen is shown and keeps it so ExitScreen can turn it
    /// back on; also requests the "upgrade_ad" placement content.
    /// </summary>
    public void EnterScreen()
    {
        if(Camera.main != null)
        {
            m_mainCamera = Camera.main;
            m_mainCamera.enabled = false;
        }

        PlacementManager.ContentRequest("upgrade_ad");
    }
   
    public void ExitScreen()
    {
        if(m_mainCamera != null)
        {
            m_mainCamera.enabled = true;
        }
    }

    public void DisableScreen()
    {        
        if(ToolBar.Instance != null)
        {
            ToolBar.Instance.ToolbarTankDisplayState = ToolBar.ToolbarTankState.Equipped;
        }

        gameObject.SetActive(false);
    }

    public void PlayEnterAnimation()
    {
    }

    public void PlayExitAnimation()
    {
    }
	

	/// <summary>
	/// Handles a tab switch: records the tab label, swaps the visible image root, selects the tab's
	/// starting level and updates equipped, unlocked and description states.
	/// </summary>
	private void OnUpgradeSelected(TabButton selectedTab)
	{
		if(selectedTab.m_TabLable != null)
		{
			Debug.Log("TabButton     " +selectedTab.m_TabLable.text);
			tabBtnName = selectedTab.m_TabLable.text;
		}
        // A direct cast, so a tab button of any other type throws InvalidCastException.
        UpgradeTabButton tabButton = (UpgradeTabButton)selectedTab;

        if(PersistentGameData.Instance != null)
        {
            // disable old tank images
            m_upgradeImageRoots[CurrentUpgradeItemIndex].Enabled = false;

            // select new upgrade button
            m_currentUpgradeTab = tabButton.ScreenTab;

            //enable new upgrade selected button
            m_upgradeImageRoots[CurrentUpgradeItemIndex].Enabled = true;

            //Set the cloud shown to current level, without any animation as we've only just loaded the scene.
            bool allUnlocked;
            // Returns a button index: the next level on sale, or the equipped level once every
            // level is bought.
            int newCurrentLevel = GetUpgradeLevelForCurrentUpgrade(out allUnlocked);
            m_upgradeImageRoots[CurrentUpgradeItemIndex].SetLevel(m_upgradeLevelButtons[newCurrentLevel].UpgradeLevel);

            bool forceStatChange = allUnlocked;
            SetCurrentUpgradeLevel(m_upgradeLevelButtons[newCurrentLevel], true, forceStatChange ? StatChangeMode.Value : StatChangeMode.All);

            //Set the Currently Equipped level
            int equippedLevel = PersistentGameData.Instance.GetUpgradeLevelForTank(PersistentGameData.Instance.CurrentTankID, CurrentUpgradeItemIndex);
            // The equipped level becomes its button index, as in SetupUpgradeLevelButtons.
            equippedLevel++; //Need a nonnegative index (-1 = old default).
            if(m_upgradeLevelButtons != null)
            {
                for(int index = 0; index < m_upgradeLevelButtons.Count; ++index)
                {
                    m_upgradeLevelButtons[index].IsEquipped = m_upgradeLevelButtons[index] == m_upgradeLevelButtons[equippedLevel];
                }
            }

            RefreshUpgradeLevelButtons();
            RefreshDescriptionLabel();
        }
    }

    /// <summary>
    /// A single click on an unlocked level previews it, showing only the stat change; nothing is
    /// bought or equipped.
    /// </summary>
    private void OnUpgradeLevelClicked(GameObject button)
    {
        UpgradeLevelButton upgradeLevelButton = button.GetComponent<UpgradeLevelButton>();
        if(upgradeLevelButton != null && upgradeLevelButton.IsUnlocked)
        {
            SetCurrentUpgradeLevel(upgradeLevelButton, false, StatChangeMode.Change);
            RefreshDescriptionLabel();
        }
    }

    /// <summary>
    /// A double click equips the selected level, but only if the clicked button is owned.
    /// </summary>
    private void OnUpgradeLevelDoubleClicked(GameObject button)
    {
        UpgradeLevelButton upgradeLevelButton = button.GetComponent<UpgradeLevelButton>();
        if(upgradeLevelButton != null && upgradeLevelButton.IsOwned)
        {
            EquipSelectedLevel();
        }
    }

    #endregion

    /// <summary>
    /// All refreshes totals and shows the change, Value refreshes totals and clears the change,
    /// Change updates only the change shown.
    /// </summary>
    private enum StatChangeMode
    {
        All, Value, Change
    }
    /// <summary>
    /// Moves the selection to the given button and refreshes the sliders in the given mode. It does
    /// nothing when the button is already selected unless forceStatChange is set. Before moving,
    /// the previously selected level is marked used, clearing its 'new' flag.
    /// </summary>
    private void SetCurrentUpgradeLevel(UpgradeLevelButton upgradeLevelBtn, bool forceStatChange, StatChangeMode mode)
    {
        bool levelButtonPressed = m_currentSelectedLevel != upgradeLevelBtn;
        if(levelButtonPressed || forceStatChange)
        {
            //Set the item no longer to 'new' (iOS maybe Android). Don't need to set the item to bought as should already be done.
            if(m_currentSelectedLevel.UpgradeLevel >= 0) //Not the old default (-1)
            {
                // Reads the level being left, since m_currentSelectedLevel is only replaced at the
                // end of this method.
                UpgradeLevel level = CurrentUpgradeItem.Levels[m_currentSelectedLevel.UpgradeLevel];
                if(level.HasBeenUsed == false)
                {
                    level.HasBeenUsed = true;
                    RefreshUpgradeLevelButtons(); //Update the 'new' star status
                }
            }

            UpgradeItem currentUpgrade = CurrentUpgradeItem;
            if(currentUpgrade != null)
            {
                switch(mode)
                {
                case StatChangeMode.All:
                    UpdateStatValues();
                    ResetChangeValues();
                    UpdateChangeValues(upgradeLevelBtn);
                    break;
                case StatChangeMode.Value:
                    UpdateStatValues();
                    ResetChangeValues();
                    break;
                case StatChangeMode.Change:
                    UpdateChangeValues(upgradeLevelBtn);
                    break;
                }
            }

            // Highlight moves only for a real change; a forced refresh on the same button keeps it
            // selected.
            if(levelButtonPressed)
            {
                m_currentSelectedLevel.Deselect();
                upgradeLevelBtn.Select();
            }
            m_currentSelectedLevel = upgradeLevelBtn;
            // The tab's image shows the newly selected level.
            m_upgradeImageRoots[CurrentUpgradeItemIndex].SetLevel(m_currentSelectedLevel.UpgradeLevel);
        }
    }

    /// <summary>
    /// Slider maximums come from the best tank of the current tier, and current values from the
    /// equipped levels of all items.
    /// </summary>
    private void UpdateStatValues()
    {
        //Set the static values (base + current, max possible).
        m_statSliderOne.MaxValue = GetMaximumPossibleStatValue("UIBAR1");
        m_statSliderTwo.MaxValue = GetMaximumPossibleStatValue("UIBAR2");
        m_statSliderThree.MaxValue = GetMaximumPossibleStatValue("UIBAR3");
        m_statSliderFour.MaxValue = GetMaximumPossibleStatValue("UIBAR4");
        m_statSliderOne.StatValue = GetTotalStatValue("UIBAR1");
        m_statSliderTwo.StatValue = GetTotalStatValue("UIBAR2");
        m_statSliderThree.StatValue = GetTotalStatValue("UIBAR3");
        m_statSliderFour.StatValue = GetTotalStatValue("UIBAR4");
    }

    /// <summary>
    /// Each slider's change is the stat at the given level for the current item minus the stat with
    /// the equipped level.
    /// </summary>
    private void UpdateChangeValues(UpgradeLevelButton upgradeLevelBtn)
    {
        //Update the purchased value (+?) using the difference in the level.
        int currentUpgradeLevel = upgradeLevelBtn.UpgradeLevel;
        int statOneNewValue = GetTotalStatValueDifference("UIBAR1", currentUpgradeLevel);
        int statTwoNewValue = GetTotalStatValueDifference("UIBAR2", currentUpgradeLevel);
        int statThreeNewValue = GetTotalStatValueDifference("UIBAR3", currentUpgradeLevel);
        int statFourNewValue = GetTotalStatValueDifference("UIBAR4", currentUpgradeLevel);
        m_statSliderOne.ChangeValue = statOneNewValue;
        m_statSliderTwo.ChangeValue = statTwoNewValue;
        m_statSliderThree.ChangeValue = statThreeNewValue;
        m_statSliderFour.ChangeValue = statFourNewValue;
    }

    private void ResetChangeValues()
    {
        m_statSliderOne.ResetChangeValues();
        m_statSliderTwo.ResetChangeValues();
        m_statSliderThree.ResetChangeValues();
        m_statSliderFour.ResetChangeValues();
    }

    /// <summary>
    /// Passes the current item, tab index and selected level to the action controller, which picks
    /// between purchase, delivery and fit controls.
    /// </summary>
    private void UpdateUpgradeInfo()
    {
        UpgradeItem currentUpgrade = CurrentUpgradeItem;
        int newlevel = m_currentSelectedLevel.UpgradeLevel;
        m_upgradeActionController.Update(currentUpgrade, CurrentUpgradeItemIndex, newlevel);
    }

    private int GetBaseValue(string propertyID)
    {
        return m_selectedTankUpgrades.GetDefaultPropertyForID(propertyID).Value;
    }
    /// <summary>
    /// Returns the tank's default value for the property plus the property at each item's equipped
    /// level. Items still at level -1 add nothing, and levels without the property add nothing.
    /// </summary>
    private int GetTotalStatValue(string propertyID)
    {
        int baseValue = GetBaseValue(propertyID);
        int statValue = 0;

        if(PersistentGameData.Instance != null)
        {
            for(int itemIndex = 0; itemIndex < m_selectedTankUpgrades.Items.Count; ++itemIndex)
            {
                int level = PersistentGameData.Instance.GetUpgradeLevelForTank(PersistentGameData.Instance.CurrentTankID, itemIndex);
                if(level >= 0) // Account for old default (-1)
                {
                    Property property = m_selectedTankUpgrades.Items[itemIndex].Levels[level].GetPropertyForID(propertyID);
                    if(property != null)
                        statValue += property.Value;
                }
            }
        }

        return baseValue + statValue;
    }

    /// <summary>
    /// Returns the highest value the stat can reach on any tank of the current tier: the default
    /// plus the positive max-level contribution of each item. Starts at 0, so the result is never
    /// negative.
    /// </summary>
    private int GetMaximumPossibleStatValue(string propertyID)
    {
        int currentTier = PersistentGameData.Instance.CurrentTank.Tier;
        int maxStatValue = 0;

        for(int tankIdx = 0; tankIdx < TankManager.Instance.Tanks.Length; ++tankIdx)
        {
            PlayerTank tank = TankManager.Instance.Tanks[tankIdx];

            //Skip any tanks in other tiers.
            if(tank.Tier != currentTier)
                continue;

            int statValue = 0;

            //Start with the default value for the stat, defaults always exist so if null there's somehow a mismatch between tanks.
            Property defaultProperty = tank.Upgrades.GetDefaultPropertyForID(propertyID);
            if(defaultProperty != null)
                statValue = defaultProperty.Value;

            for(int itemIndex = 0; itemIndex < tank.Upgrades.Items.Count; ++itemIndex)
            {
                //Only need to check the highest level as we assume it's the most powerful version of the stat value (it should be?).
                Property property = tank.Upgrades.Items[itemIndex].Levels[c_maxLevel].GetPropertyForID(propertyID);
                // Negative contributions are left out, so the maximum only counts gains.
                if(property != null && property.Value > 0)
                {
                    statValue += property.Value;
                }
            }

            if(statValue > maxStatValue)
            {
                //Set it as the new max value.
                maxStatValue = statValue;
            }
        }

        return maxStatValue;
    }

    /// <summary>
    /// Returns how far the stat would move if the current item were at newLevel while other items
    /// stay at their equipped levels. Example: base 10, current item equipped giving 3, newLevel
    /// giving 5 gives 15 - 13 = 2. With newLevel -1 the item adds nothing, so the result is minus
    /// its equipped contribution.
    /// </summary>
    private int GetTotalStatValueDifference(string propertyID, int newLevel)
    {
        int baseValue = GetBaseValue(propertyID);
        int statValue = 0;

        if(PersistentGameData.Instance != null)
        {
            for(int itemIndex = 0; itemIndex < m_selectedTankUpgrades.Items.Count; ++itemIndex)
            {
                //Use the specified level if it's the same upgrade item as we're changing.
                if(itemIndex == CurrentUpgradeItemIndex)
                {
                    if(newLevel >= 0) //Account for old default (-1)
                    {
                        Property property = m_selectedTankUpgrades.Items[itemIndex].Levels[newLevel].GetPropertyForID(propertyID);
                        if(property != null)
                            statValue += property.Value;
                    }
                }
                else
                {
                    int level = PersistentGameData.Instance.GetUpgradeLevelForTank(PersistentGameData.Instance.CurrentTankID, itemIndex);
                    if(level >= 0) // Account for old default (-1)
                    {
                        Property property = m_selectedTankUpgrades.Items[itemIndex].Levels[level].GetPropertyForID(propertyID);
                        if(property != null)
                            statValue += property.Value;
                    }
                }
            }
        }

        //Need the base value too because using the custom comparison value could be weird if the old default (-1) is used.
        int customCurrentValue = baseValue + statValue;
        return customCurrentValue - GetTotalStatValue(propertyID);
    }

    /// <summary>
    /// Recomputes each button's unlocked, owned and golden flags from the bought level and shop
    /// state. Button 0 is always owned because level -1 has no shop entry, and index 5 is marked
    /// golden.
    /// </summary>
    public void RefreshUpgradeLevelButtons()
    {
        if(m_upgradeLevelButtons != null)
        {
            for(int index = 0; index < m_upgradeLevelButtons.Count; ++index)
            {
                m_upgradeLevelButtons[index].IsUnlocked = IsUnlockedUpgradeLevel(m_upgradeLevelButtons[index]);
                m_upgradeLevelButtons[index].IsOwned = index == 0 ? true : IsOwnedLevel(m_upgradeLevelButtons[index]);
                m_upgradeLevelButtons[index].IsGolden = index == 5 ? true : false;
            }
        }
    }

    /// <summary>
    /// Level -1, or a missing shop object, shows the tab's generic description; any other level
    /// shows its shop item's description, falling back to the generic one when no shop item is
    /// found.
    /// </summary>
    private void RefreshDescriptionLabel()
    {
        bool firstLevelSelected = m_currentSelectedLevel.UpgradeLevel < 0;
        if(firstLevelSelected || PersistentGameObject.Instance == null)
        {
            m_upgradeDescriptionLabel.TextID = m_upgradeDescriptions[CurrentUpgradeItemIndex];
        }
        else
        {
            Shop shop = PersistentGameObject.Instance.Shop;
            ShopItem shopItem = shop.GetItem(CurrentUpgradeItem.Levels[m_currentSelectedLevel.UpgradeLevel].ShopId);
            if(shopItem != null)
            {
                m_upgradeDescriptionLabel.TextID = shopItem.DescriptionID;
            }
            else
            {
                m_upgradeDescriptionLabel.TextID = m_upgradeDescriptions[CurrentUpgradeItemIndex];
            }
        }
    }

    // determine highest level upgrade level (subtraction due to bought / equipped difference)
    private int GetUpgradeLevelForCurrentUpgrade()
    {
        bool allUnlocked;
        return GetUpgradeLevelForCurrentUpgrade(out allUnlocked);
    }
    /// <summary>
    /// Returns a button index, not an upgrade level. Example: bought 1 gives 1 + 1 + 1 = 3; bought
    /// at the maximum with equipped 3 gives 3 + 1 = 4. Without PersistentGameData the result is 0,
    /// the level -1 button.
    /// </summary>
    private int GetUpgradeLevelForCurrentUpgrade(out bool allUnlocked)
    {
        allUnlocked = false;
        int boughtLevel = -1;
        if(PersistentGameData.Instance != null)
        {
            //Switch to showing the upgrade level associated with the bought item (shops/delivery/bought current/low level).
            int boughtUpgradeLevel = PersistentGameData.Instance.GetBoughtUpgradeLevelForTank(PersistentGameData.Instance.CurrentTankID, CurrentUpgradeItemIndex);
            int equippedUpgradeLevel = PersistentGameData.Instance.GetUpgradeLevelForTank(PersistentGameData.Instance.CurrentTankID, CurrentUpgradeItemIndex);

            allUnlocked = boughtUpgradeLevel >= c_maxLevel;
            boughtLevel = allUnlocked ? equippedUpgradeLevel /*Use the equipped level*/ : boughtUpgradeLevel + 1 /*Next available level*/;
        }

        return boughtLevel + 1;
    }

    /// <summary>
    /// A level is unlocked up to one above the bought level; with bought 1 the levels -1 to 2 are
    /// unlocked. Without the persistent singletons every level counts as unlocked.
    /// </summary>
    private bool IsUnlockedUpgradeLevel(UpgradeLevelButton upgradeLevelButton)
    {
        bool unlocked = true;
        if(PersistentGameObject.Instance != null && PersistentGameData.Instance != null)
        {
            //Update for the fact there is an old default most edit backend will ignore that (-1).
            string tankId = PersistentGameData.Instance.CurrentTankID;
            unlocked = (upgradeLevelButton.UpgradeLevel <= (PersistentGameData.Instance.GetBoughtUpgradeLevelForTank(tankId, CurrentUpgradeItemIndex) + 1));
        }
        return unlocked;
    }

    /// <summary>
    /// A level counts as owned if its shop item is not purchasable or has already been purchased;
    /// it defaults to owned without the singletons. It indexes Levels by the button's level, so it
    /// is not called for button 0.
    /// </summary>
    private bool IsOwnedLevel(UpgradeLevelButton upgradeLevelButton)
    {
        bool owned = true;
        if(PersistentGameObject.Instance != null && PersistentGameData.Instance != null)
        {
            Shop shop = PersistentGameObject.Instance.Shop;

            UpgradeLevel level = CurrentUpgradeItem.Levels[upgradeLevelButton.UpgradeLevel];
            string shopItemId = level.ShopId;
            bool isPurchaseable = shop.IsPurchasable(shopItemId);
            bool isPurchased = shop.IsPurchased(shopItemId);

            //Consider the level owned if it shouldn't be bought (null or not purchasable), or if it should and has been.
            owned = !isPurchaseable || (isPurchaseable && isPurchased);
        }
        return owned;
    }

    /// <summary>
    /// A level is new when owned but not yet used.
    /// </summary>
    private bool IsLevelNew(UpgradeLevelButton upgradeLevelButton)
    {
        UpgradeLevel level = CurrentUpgradeItem.Levels[upgradeLevelButton.UpgradeLevel];
        return !level.HasBeenUsed && upgradeLevelButton.IsOwned;
    }

    #region Button Callbacks

    private void EquipUpgrade(GameObject button)
    {
        if(PersistentGameData.Instance != null)
        {
            EquipSelectedLevel();
        }
    }

    /// <summary>
    /// Opens a delivery popup for the next level above the bought one, whose delivery is pending,
    /// and stores the item index for OnPopupDelivered.
    /// </summary>
    private void DeliverUpgrade(GameObject button)
    {
        if(PersistentGameData.Instance != null && PersistentGameObject.Instance != null)
        {
            Shop shop = PersistentGameObject.Instance.Shop;
            //Switch to showing the upgrade level associated with the bought item (shops/delivery/not equipped).
            int boughtUpgradeLevel = PersistentGameData.Instance.GetBoughtUpgradeLevelForTank(PersistentGameData.Instance.CurrentTankID, CurrentUpgradeItemIndex);
            int upgradeLevelToDeliver = boughtUpgradeLevel + 1;

            // Analytics level is one-based, so the level index gets another + 1.
            AnalyticsCarrier.InstantUpgradeDelivery.UpgradeLevel = upgradeLevelToDeliver + 1;
            AnalyticsCarrier.InstantUpgradeDelivery.UpgradeType = GetUpgradeTypeName(CurrentUpgradeItemIndex);

            string shopIID = CurrentUpgradeItem.Levels[upgradeLevelToDeliver].ShopId;
            ShopItem shopItem = shop.GetItem(shopIID);
            m_purchasingUpgradeIndex = CurrentUpgradeItemIndex; // store current index for delivery popup (which is set immediately)
            DeliverPopup deliverPopup = (DeliverPopup)PopupManager.Instance.CreatePopUpMessage("DeliverPopup");
            deliverPopup.Item = shopItem;
            deliverPopup.OnDeliverFinished = OnPopupDelivered;
        }
    }

    /// <summary>
    /// Names follow the UpgradeTab order; unknown indices give an empty string.
    /// </summary>
    private string GetUpgradeTypeName(int index)
    {
        switch(index)
        {
        case 0:
            return "Main Gun";
        case 1:
            return "Ammo";
        case 2:
            return "Armor";
        case 3:
            return "Tech";
        case 4:
            return "Optics";
        case 5:
            return "Crew";
        default:
            return string.Empty;
        }
    }

    /// <summary>
    /// instant is true after a purchase and false after a manual equip; the level is reported
    /// one-based.
    /// </summary>
    private void LogEquipAnalytics(bool instant)
    {
        GAME_UpgradeEquipped eqAnal = new GAME_UpgradeEquipped();
        eqAnal.PlayerLevel = PersistentGameData.Instance.PlayerLevel;
        eqAnal.UpgradeType = GetUpgradeTypeName(CurrentUpgradeItemIndex);
        eqAnal.UpgradeLevel = (m_currentSelectedLevel.UpgradeLevel + 1).ToString();
        eqAnal.UsedInstantDelivery = instant;		
        eqAnal.TankUpgraded = PersistentGameData.Instance.CurrentTank.MetaData.TankName;

        if (AnalyticsManager.Instance != null)
        {
            AnalyticsManager.Instance.LogEvent(eqAnal);
        }
    }

    /// <summary>
    /// Saves the selected level as equipped, forces a value refresh, moves the equipped flag to the
    /// selected button and clears the level's 'new' flag, then logs the equip.
    /// </summary>
    private void EquipSelectedLevel()
    {
        //Set the data (persistent, UI).
        PersistentGameData.Instance.SetUpgradeLevelForTank(PersistentGameData.Instance.CurrentTankID, CurrentUpgradeItemIndex, m_currentSelectedLevel.UpgradeLevel);
        SetCurrentUpgradeLevel(m_currentSelectedLevel, true, StatChangeMode.Value); //Force a stat recalculation (equip attempt of current might not have been changed).

        //Set the Currently Equipped level
        if(m_upgradeLevelButtons != null)
        {
            for(int index = 0; index < m_upgradeLevelButtons.Count; ++index)
            {
                m_upgradeLevelButtons[index].IsEquipped = m_upgradeLevelButtons[index] == m_currentSelectedLevel;
            }
        }

        //Set the item no longer to 'new' (iOS maybe Android). Don't need to set the item to bought as should already be done.
        if(m_currentSelectedLevel.UpgradeLevel >= 0) //Not the old default (-1)
        {
            UpgradeLevel level = CurrentUpgradeItem.Levels[m_currentSelectedLevel.UpgradeLevel];
            level.HasBeenUsed = true;
            RefreshUpgradeLevelButtons(); //Update the 'new' star status
        }

        LogEquipAnalytics(false);
    }

    #endregion

    /// <summary>
    /// Picks the tab whose next unbought level can be afforded and is cheapest, scanning items in
    /// order and defaulting to MainGun when none qualifies. An item replaces the current pick only
    /// if each of its prices is zero or lower than the saved price in that currency. Example: next
    /// levels costing 500 cash and 300 cash pick the second. Once a cash-only item is picked the
    /// saved gold price is 0, so a later item with a gold price cannot replace it.
    /// </summary>
    private int GetCheapestUpgradeTabIndex()
    {
        UpgradeTab cheapestUpgradeTab = UpgradeTab.MainGun;
        int cheapestCashPrice = int.MaxValue;
        int cheapestGoldPrice = int.MaxValue;

        if(PersistentGameData.Instance != null && PersistentGameObject.Instance != null)
        {
            Shop shop = PersistentGameObject.Instance.Shop;

            for(int index = 0; index < m_selectedTankUpgrades.Items.Count; ++index)
            {
                int boughtUpgradeLevel = PersistentGameData.Instance.GetBoughtUpgradeLevelForTank(PersistentGameData.Instance.CurrentTankID, index);
                // Items already bought to the maximum have no next level and are skipped.
                if(boughtUpgradeLevel + 1 <= c_maxLevel)
                {
                    UpgradeLevel nextUpgradeLevel = m_selectedTankUpgrades.Items[index].Levels[boughtUpgradeLevel + 1];

                    ShopItem upgradeItem = shop.GetItem(nextUpgradeLevel.ShopId);
                    if(((upgradeItem.CashAmount > 0 && shop.CanPurchase(upgradeItem, Shop.PurchaseMethod.Cash))
                        || (upgradeItem.GoldAmount > 0 && shop.CanPurchase(upgradeItem, Shop.PurchaseMethod.Gold))))
                    {
                        if((upgradeItem.CashAmount == 0 || upgradeItem.CashAmount < cheapestCashPrice)
                            && (upgradeItem.GoldAmount == 0 || upgradeItem.GoldAmount < cheapestGoldPrice))
                        {
                            //Is equal or cheaper than the current cheapest item, and can afford it.
                            cheapestCashPrice = upgradeItem.CashAmount;
                            cheapestGoldPrice = upgradeItem.GoldAmount;
                            cheapestUpgradeTab = (UpgradeTab)index;
                        }
                    }
                }
            }
        }

        return (int)cheapestUpgradeTab;
    }

    // called on popup's OnDeliveryFinished
    private void OnPopupDelivered(string itemID)
    {
        //Set the bought level so we can immediately equip and refreshed upgrade rows are shown correctly.
        int oldLevel = PersistentGameData.Instance.GetBoughtUpgradeLevelForTank(PersistentGameData.Instance.CurrentTankID, m_purchasingUpgradeIndex);
        int newLevel = oldLevel + 1;
        PersistentGameData.Instance.SetBoughtUpgradeLevelForTank(PersistentGameData.Instance.CurrentTankID, m_purchasingUpgradeIndex, newLevel);

        EquipSelectedLevel();
        SelectNextLevel();

        PersistentGameData.Instance.TotalUpgradeHurriedDeliveries++;
    }

    /// <summary>
    /// Handles the shop's delivery event, but only while the screen is active; it flags the
    /// purchase for the journey system and refreshes the level buttons.
    /// </summary>
    private void OnItemDelivered(string itemID)
    {
        if(gameObject.activeSelf)
        {
            m_hasJustBoughtUpgrade = true;
            WTFJourneyManager.Instance.UpdateItems();

            RefreshUpgradeLevelButtons();
        }
    }

    #region IJourneyDropCrumb

    /// <summary>
    /// Read-and-clear: returns 1 once after a purchase or delivery, then 0 until the next one.
    /// </summary>
    public int HasJustBoughtUpgrade(JourneyItem item)
    {
        bool justBought = m_hasJustBoughtUpgrade;
        m_hasJustBoughtUpgrade = false;
        return justBought ? 1 : 0;
    }
    /// <summary>
    /// Returns the aiming percentage only when it fell since the last call, otherwise 100, and
    /// always saves the new value. Example: baseline 100, now 80 returns 80; an unchanged second
    /// call returns 100.
    /// </summary>
    public int GetPercentageDiffAiming(JourneyItem item)
    {
        PlayerTank tank = PersistentGameData.Instance.CurrentTank;

        int result = 100;
        int currentPercentage = GetPercentageDiff(tank, UpgradeMapping.UpgradeVariable.GreenMinWidth, tank.AimSweetSpotStartingSize);
        if(currentPercentage < m_currentAimingPercentage)
            result = currentPercentage;

        m_currentAimingPercentage = currentPercentage;

        return result;
    }

    /// <summary>
    /// Same read-and-update rule as GetPercentageDiffAiming, applied to the reload rate.
    /// </summary>
    public int GetPercentageDiffReload(JourneyItem item)
    {
        PlayerTank tank = PersistentGameData.Instance.CurrentTank;

        int result = 100;
        int currentPercentage = GetPercentageDiff(tank, UpgradeMapping.UpgradeVariable.ReloadSpeed, tank.ReloadRate);
        if(currentPercentage < m_currentReloadPercentage)
            result = currentPercentage;

        m_currentReloadPercentage = currentPercentage;

        return result;

    }
    #endregion

    /// <summary>
    /// Expresses the upgraded value as a rounded percentage of the original. Example: original 2.0
    /// modified to 1.5 gives 75. An original of 0 makes the float division yield infinity or NaN.
    /// </summary>
    private int GetPercentageDiff(PlayerTank tank, UpgradeMapping.UpgradeVariable variable, float originalValue)
    {
        float modifiedValue = tank.UpgradeMapping.GetModifiedValueFloat(tank.Upgrades, variable, originalValue, tank.GetBoughtUpgradeLevels());
        float ratio = modifiedValue / originalValue;
        int roundedPercentage = Mathf.RoundToInt(ratio * (100));

        return roundedPercentage;

    }

    #region Serialziation handling

    /// <summary>
    /// Serialized helper that shows the purchase, delivery or fit controls for the selected level,
    /// plus the equip or equipped button and the prompt arrows.
    /// </summary>
    [System.Serializable]
    private class UpgradeActionController
    {
        [SerializeField]
        private GameObject m_purchaseRoot;

        [SerializeField]
        private GameObject m_deliverRoot;

        [SerializeField]
        private GameObject m_fitRoot;

        [SerializeField]
        private GameObject m_cashRoot;

        [SerializeField]
        private GameObject m_goldRoot;

        [SerializeField]
        private GameObject m_equipButtonRoot;

        [SerializeField]
        private GameObject m_equippedButtonRoot;

        // cost, hot price display
        [SerializeField]
        private UILabel m_cashLabel;

        [SerializeField]
        private UILabel m_goldLabel;

        // deliver popup and deliver action display
        [SerializeField]
        private UILabel m_deliverTimeLabel;

        [SerializeField]
        private UILabel m_deliverCostLabel;

        // animation state (prompt purchase / deliver now)
        [SerializeField]
        private UISprite m_topArrow;

        [SerializeField]
        private UISprite m_bottomArrow;

        [SerializeField]
        private UISprite m_largeArrow;

        /// <summary>
        /// Level -1 (unlimited mode) shows only the fit controls. Otherwise the level is owned if
        /// not purchasable, or purchased with no delivery pending. A pending delivery shows the
        /// delivery controls, an unowned level the price controls, an owned one fit. The equipped
        /// button shows when the level matches the saved equipped level.
        /// </summary>
        public void Update(UpgradeItem item, int currentUpgradeIndex, int level)
        {
            Shop shop = PersistentGameObject.Instance.Shop;
            bool unlimitedUpgradeMode = level < 0;

            // Default arrow state; each branch below overrides it.
            m_topArrow.enabled = true;
            m_bottomArrow.enabled = false;
            m_largeArrow.enabled = false;

            if (!unlimitedUpgradeMode)
            {
                string shopItemID = item.Levels[level].ShopId;
                ShopItem shopItem = shop.GetItem(shopItemID);

                bool isPurchaseable = shop.IsPurchasable(shopItemID);
                bool isWaitingForDelivery = PersistentGameData.Instance.IsWaitingForDelivery(shopItem.ItemID);

                // check if should be treated as an equippable item (base item or purchased & not waiting for delivery)
                bool isOwned = !isPurchaseable || (isPurchaseable && shopItem.IsPurchased && !isWaitingForDelivery);

                // IF - owned, not waiting for delivery display fit option
                // IF - not owned, not waiting for delivery, display purchase with price options
                // IF - waiting for delivery, display deliver with time, cost options
                Utilities.NGUISetActive(m_purchaseRoot, !isOwned && !isWaitingForDelivery);
                Utilities.NGUISetActive(m_deliverRoot, isWaitingForDelivery);
                Utilities.NGUISetActive(m_fitRoot, isOwned && !isWaitingForDelivery);

                if (!isOwned && !isWaitingForDelivery)
                {
                    m_cashLabel.text = shopItem.CashAmount.ToString();                    
                    m_goldLabel.text = shopItem.GoldAmount.ToString();

                    Utilities.NGUISetActive(m_cashRoot, shopItem.CashAmount > 0);
                    Utilities.NGUISetActive(m_goldRoot, shopItem.GoldAmount > 0);

                    // Top arrow for cash-only prices, large arrow when both currencies have a
                    // price.
                    m_topArrow.enabled = shopItem.CashAmount > 0 && shopItem.GoldAmount == 0;
                    m_bottomArrow.enabled = false;
                    m_largeArrow.enabled = shopItem.CashAmount > 0 && shopItem.GoldAmount > 0;
                }
                else if (isWaitingForDelivery)
                {
                    UpdateDeliveryTime(shopItem);

                    m_topArrow.enabled = false;
                    m_bottomArrow.enabled = true;
                    m_largeArrow.enabled = false;
				}
				}
				else
				{
					Utilities.NGUISetActive(m_purchaseRoot, false);
					Utilities.NGUISetActive(m_deliverRoot, false);
					Utilities.NGUISetActive(m_fitRoot, true);
            }

            int equippedLevel = PersistentGameData.Instance.GetUpgradeLevelForTank(PersistentGameData.Instance.CurrentTankID, currentUpgradeIndex);            

            bool isEquipped = level == equippedLevel;
            Utilities.NGUISetActive(m_equipButtonRoot, !isEquipped);
            Utilities.NGUISetActive(m_equippedButtonRoot, isEquipped);
        }

        /// <summary>
        /// Shows the remaining delivery time and the gold cost of hurrying it.
        /// </summary>
        void UpdateDeliveryTime(ShopItem item)
        {
            int deliveryTimeInSeconds = PersistentGameData.Instance.GetTimeLeftInSecondsForDelivery(item.ItemID);
            m_deliverTimeLabel.text = GetDeliveryTime(deliveryTimeInSeconds);
            m_deliverCostLabel.text = PersistentGameData.Instance.GetGoldCostForDelivery(item.ItemID).ToString();
        }

        /// <summary>
        /// Splits seconds into zero-padded hours, minutes and seconds. Example: 3725 gives 1 hour,
        /// leaving 125, which gives 2 minutes and 5 seconds, shown as "01:02:05".
        /// </summary>
        string GetDeliveryTime(int deliveryTimeInSeconds)
        {
            int deliveryTime = deliveryTimeInSeconds;
            int hours = deliveryTime / 3600;
            int remainder = hours * 3600;

            deliveryTime -= remainder;
            int minutes = deliveryTime / 60;
            remainder = minutes * 60;

            deliveryTime -= remainder;

            return string.Format("{0}:{1}:{2}", hours.ToString("D2"), minutes.ToString("D2"), deliveryTime.ToString("D2"));
        }
    }

    #endregion
}
