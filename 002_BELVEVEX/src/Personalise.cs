/*
 * Drives a personalisation screen where the player previews and buys camo patterns and paint
 * swatches for the current garage tank. EnableScreen reads the saved customisation, spawns one
 * button per camo and per swatch, and opens the camo tab. After that, taps or panel centering
 * change the selected index, which UpdateTank writes into the tank's CamoCompositor before
 * rebuilding it. UpdateBuyBox asks the shop whether the selected item needs a purchase box or
 * equip controls, and a purchase popup reports back through OnPurchaseFinished. The selected and
 * equipped indices, the per-swatch colour orders and the two purchase flags are state shared by
 * all these handlers.
 */
using System.Collections.Generic;
using UnityEngine;

public class Personalise : MonoBehaviour, IFrontendScreen
{
	[SerializeField] private GameObject m_camoStateRoot;
	[SerializeField] private GameObject m_swatchesStateRoot;
	[SerializeField] private GameObject m_purchaseBoxesRoot;
	[SerializeField] private CamoButton m_camoButtonPrefab;
	[SerializeField] private SwatchButton m_swatchButtonPrefab;
	[SerializeField] private UIGrid m_camoButtonGrid;
	[SerializeField] private UIGrid m_swatchButtonGrid;
	[SerializeField] private UIDraggablePanel m_camoDragPanel;
	[SerializeField] private UIDraggablePanel m_swatchDragPanel;
	[SerializeField] private UISprite m_selectorSprite;
	[SerializeField] private PurchaseBoxController m_buyBoxController;
	[SerializeField] private UICenterOnChild m_camoCenterChild;
	[SerializeField] private UICenterOnChild m_swatchCenterChild;
	[SerializeField] private UISlicedSprite m_camoBtnImage;
	[SerializeField] private UISlicedSprite m_swatchBtnImage;
	[SerializeField] private GameObject m_equipButtonRoot;
	[SerializeField] private GameObject m_equippedRoot;
	[SerializeField] private GameObject m_equipBackgroundRoot;
	[SerializeField] private GameObject m_equipBonusBoxRoot;
	[SerializeField] private UILabelLocalised[] m_equipBonusLabels;

	/// <summary>
	/// Sprite names swapped between the two tab buttons so the active tab shows the "on" bar.
	/// </summary>
	const string m_cButtonOnImgName = "yellow_bar";
	const string m_cButtonOffImgName = "green_bar";

	enum PersonaliseScreenState
	{
		Default,
		CamoSelection,
		PaintSelection
	}

	/// <summary>
	/// Starts at the enum default, Default, so the first ChangeState(CamoSelection) in EnableScreen
	/// counts as a change and builds the camo tab.
	/// </summary>
	PersonaliseScreenState m_screenState;
	PlayerTank m_playerTank;
	GameObject m_tankInstance;

	/// <summary>
	/// Selected indices are the live preview. Equipped indices are what GoBack restores and what
	/// UpdateBuyBox compares against to show the equipped marker.
	/// </summary>
	int m_selectedCamo = 0;
	int m_selectedSwatch = 0;

	int m_equippedCamo = 0;
	int m_equippedSwatch = 0;

	/// <summary>
	/// One colour order index per swatch, parallel to the swatch list. Values cycle from 0 to 5 in
	/// ChangeSwatch and feed both CamoDef.ColorOrderIndex and the swatch button colours.
	/// </summary>
	int[] m_swatchOrders;

	List<CamoButton> m_camoButtons = new List<CamoButton>();
	List<SwatchButton> m_swatchButtons = new List<SwatchButton>();

	/// <summary>
	/// Set just before a purchase popup opens, so OnPurchaseFinished knows whether a camo or a
	/// swatch was bought. Both flags are cleared when it finishes.
	/// </summary>
	bool m_purchasingCamo = false;
	bool m_purchasingSwatch = false;
	/// <summary>
	/// Set on entering the paint tab so the next ChangeSwatch call does not cycle the colour order
	/// of the swatch that is already selected.
	/// </summary>
	bool m_justChangedState = false;

	public CamoCompositor Compositor
	{
		get
		{
			// Looked up with GetComponentInChildren on every access, so it returns null until a
			// tank instance exists and always follows whichever instance is current.
			if (m_tankInstance != null)
			{
				CamoCompositor camoCompositor = m_tankInstance.GetComponentInChildren<CamoCompositor>();
				return camoCompositor;
			}
			return null;
		}
	}

	private PlayerTank Tank { get { return m_playerTank; } set { m_playerTank = value; } }

	void Awake()
	{
		
		// GarageView.OnTankChanged is static, so OnDestroy must remove this handler or the event
		// would keep calling into a destroyed screen.
		GarageView.OnTankChanged += HandleGarageViewOnTankChanged;
		m_camoCenterChild.onFinished += OnCenteringFinished;
		m_swatchCenterChild.onFinished += OnCenteringFinished;
		m_buyBoxController.ShopItemDelivered += OnItemDelivered;

	}

	void Start()
	{
		if (m_playerTank != null)
		{
			// Builds its own garage instance only when a tank was already assigned. Otherwise
			// UpdateTank does nothing until HandleGarageViewOnTankChanged supplies one.
			m_tankInstance = m_playerTank.CreateGaragePrefab();
		}
		UpdateTank();
	}

	private void OnDestroy()
	{
		m_buyBoxController.ShopItemDelivered -= OnItemDelivered;
		GarageView.OnTankChanged -= HandleGarageViewOnTankChanged;
		m_camoCenterChild.onFinished -= OnCenteringFinished;
		m_swatchCenterChild.onFinished -= OnCenteringFinished;
	}

    void HandleGarageViewOnTankChanged(PlayerTank tank, GameObject tankInstance)
    {
		// Must run before the fields are replaced: Compositor reads m_tankInstance, so running it
		// later would release the new tank's textures instead of the old one's.
		ReleaseTextures();

        this.m_playerTank = tank;
        this.m_tankInstance = tankInstance;

        if (Compositor != null && tank != null)
        {
            Compositor.CamoDef = PersistentGameData.Instance.GetCamoCustomization(tank.ID);
            // Syncs the selection with the saved customisation so the screen opens on what the
            // tank already wears.
            m_selectedCamo = Compositor.CamoDef.CamoIndex;
            m_selectedSwatch = Compositor.CamoDef.SwatchIndex;
        }
    }

	private void OnCenteringFinished()
	{
		// Treats the panel snapping onto a button as a selection, and does nothing in Default
		// state. Cycling is turned off for swatches, so landing on the swatch that is already
		// selected never changes its colour order.
		switch (m_screenState)
		{
			case PersonaliseScreenState.CamoSelection:
				OnCamo(m_camoCenterChild.centeredObject);
				break;
			case PersonaliseScreenState.PaintSelection:
				ChangeSwatch(m_swatchCenterChild.centeredObject, false);
				break;
		}
	}

	void ReleaseTextures()
	{
		if (Compositor != null)
		{
			Compositor.ReleaseTextures(-1);
		}
	}

	public void EnableScreen(IScreenSetupParams parameters)
	{
		this.gameObject.SetActive(true);
		m_purchaseBoxesRoot.SetActive(false);

		// Tank must already be set here, because its ID and swatch list are read without a null
		// check.
		CamoDefinition camoDef = PersistentGameData.Instance.GetCamoCustomization(Tank.ID);
		m_equippedCamo = camoDef.CamoIndex;
		m_equippedSwatch = camoDef.SwatchIndex;

		// Only the equipped swatch keeps its saved colour order and every other swatch starts at
		// order 0. Orders picked on earlier visits are therefore not kept for unequipped swatches.
		m_swatchOrders = new int[m_playerTank.CamoList.SwatchList.Swatches.Count];
		for(int i = 0; i < m_swatchOrders.Length; ++i)
		{
			m_swatchOrders[i] = 0;
		}
		m_swatchOrders[m_equippedSwatch] = camoDef.ColorOrderIndex;

		// Buttons are built after m_swatchOrders is filled because UpdateSwatchButtons reads one
		// order per swatch. Both lists must be non-empty and contain the selected indices, or the
		// Reset calls below index out of range.
		UpdateCamoButtons();
		UpdateSwatchButtons();

		Utilities.Reset(m_camoDragPanel, m_camoButtonGrid, m_camoButtons[m_selectedCamo].transform);
		Utilities.Reset(m_swatchDragPanel, m_swatchButtonGrid, m_swatchButtons[m_selectedSwatch].transform);
		ChangeState(PersonaliseScreenState.CamoSelection);
	}

	public void EnterScreen()
	{
	}

	public void ExitScreen()
	{
		// Buttons are rebuilt on each EnableScreen, so they are torn down on exit to avoid
		// duplicates in the grids.
		DestroyCamoButtons();
		DestroySwatchButtons();
		PlayerProfile.Instance.FlagForSave();
	}

	public void DisableScreen()
	{
		ReleaseTextures();
		ChangeState(PersonaliseScreenState.Default);
		this.gameObject.SetActive(false);
	}

	public void PlayEnterAnimation() { }
	public void PlayExitAnimation() { }

	public bool GoBack()
	{
		// Drops any unequipped preview by restoring the equipped indices and rebuilding the tank.
		m_selectedCamo = m_equippedCamo;
		m_selectedSwatch = m_equippedSwatch;
		UpdateTank();
		return false;
	}

	void ChangeState (PersonaliseScreenState screenState)
	{
		// A request for the current state skips the setup below but still refreshes the panels.
		if (screenState != m_screenState)
		{
			m_screenState = screenState;

			switch (screenState)
			{
				// Default shares the camo tab's layout. UpdateBuyBox matches no case in Default,
				// so its shop item stays null and the purchase box stays hidden.
				case PersonaliseScreenState.Default:
				case PersonaliseScreenState.CamoSelection:
					{
						m_camoBtnImage.spriteName = m_cButtonOnImgName;
						m_swatchBtnImage.spriteName = m_cButtonOffImgName;

						m_camoStateRoot.SetActive(true);
						Utilities.RefreshPanels(m_camoStateRoot);
						m_swatchesStateRoot.SetActive(false);

						m_selectorSprite.enabled = true;

						UpdateBuyBox();
						break;
					}
				case PersonaliseScreenState.PaintSelection:
					{
						m_camoBtnImage.spriteName = m_cButtonOffImgName;
						m_swatchBtnImage.spriteName = m_cButtonOnImgName;
						// The next ChangeSwatch call, whether it comes from a tap or from
						// centering, only selects and does not cycle; ChangeSwatch clears the flag
						// afterwards.
						m_justChangedState = true;

						m_camoStateRoot.SetActive(false);
						m_swatchesStateRoot.SetActive(true);

						m_selectorSprite.enabled = true;

						UpdateBuyBox();
						break;
					}
			}
		}
		Utilities.RefreshPanels(gameObject);
	}

	// UI EVENT RECEIVERS

	void OnCamoPressed(GameObject camoButton)
	{
		ChangeState(PersonaliseScreenState.CamoSelection);
	}

	void OnSwatchesPressed(GameObject swatchesButton)
	{
		ChangeState(PersonaliseScreenState.PaintSelection);
	}

	void OnCamo(GameObject button)
	{
        Debug.Log("OnCamo2");
		for (int i = 0; i < m_camoButtons.Count; ++i)
		{
			// A tap on the camo that is already selected is ignored, so nothing is rebuilt when
			// nothing changed.
			if (button == m_camoButtons[i].gameObject && i != m_selectedCamo)
			{
				m_camoButtons[m_selectedCamo].Deselect();
				m_selectedCamo = i;
				m_camoButtons[m_selectedCamo].Select();

				Utilities.ScrollTo(m_camoDragPanel, m_camoButtonGrid, m_camoButtons[m_selectedCamo].transform);

				// Both the buy box and the tank rebuild read m_selectedCamo, so the index must be
				// updated before they run.
				UpdateBuyBox();
				UpdateTank();
				Utilities.RefreshPanels(gameObject);
				break;
			}
		}
	}

	void OnSwatch(GameObject button)
	{
		ChangeSwatch(button, true);
	}

	void ChangeSwatch(GameObject button, bool canCycleSwatches)
	{
		// Unlike OnCamo, a tap on the selected swatch still refreshes the buy box, the tank and
		// the button, so a change to its colour order shows at once.
		for(int i = 0; i < m_swatchButtons.Count; ++i)
		{
			if (button == m_swatchButtons[i].gameObject)
			{
				if(m_selectedSwatch != i)
				{	
					m_swatchButtons[m_selectedSwatch].Deselect();
					m_selectedSwatch = i;
					m_swatchButtons[m_selectedSwatch].Select();

					Utilities.ScrollTo(m_swatchDragPanel, m_swatchButtonGrid, m_swatchButtons[m_selectedSwatch].transform);
				}
				else if(!m_justChangedState && canCycleSwatches)
				{
					// Tapping the selected swatch again steps its colour order and wraps after 5:
					// order 5 becomes 6, then 6 % 6 gives 0.
					m_swatchOrders[m_selectedSwatch]++;
					m_swatchOrders[m_selectedSwatch] %= 6;
				}

				UpdateBuyBox();
				UpdateTank();

				// At this point i equals m_selectedSwatch, so the button is recoloured with its
				// own swatch and its updated order.
				SwatchButton but = button.GetComponent<SwatchButton>();
				CamoDefinition camoDef = PersistentGameData.Instance.GetCamoCustomization (m_playerTank.ID);
				but.SetSwatchColours(Tank.CamoList.SwatchList[i], camoDef, m_swatchOrders[m_selectedSwatch]);

				Utilities.RefreshPanels(gameObject);
				break;
			}
		}
		// Cleared even when no button matched, so the protection from cycling covers only one call
		// after entering the paint tab.
		m_justChangedState = false;
	}

	void UpdateTank()
	{
		// Writes the preview selection into the compositor's CamoDef and rebuilds the tank model.
		// Nothing happens without both a tank and its compositor.
		if (Tank != null && Compositor != null)
		{
			Compositor.CamoDef.CamoIndex = m_selectedCamo;
			Compositor.CamoDef.SwatchIndex = m_selectedSwatch;
			Compositor.CamoDef.ColorOrderIndex = m_swatchOrders[m_selectedSwatch];
			Compositor.CamoList = Tank.CamoList;
			Compositor.Build(m_tankInstance);
		}
	}

	void UpdateCamoButtons()
	{
		if (Tank != null && Tank.CamoList != null)
		{
			for (int i = 0; i < Tank.CamoList.Camos.Count; ++i)
			{
				// One button is made per camo in list order, so a button's position in
				// m_camoButtons is its camo index.
				CamoButton camoButton = (CamoButton)Instantiate(m_camoButtonPrefab);

				string description = Tank.CamoList.Camos[i].CamoNameId;
				if (!string.IsNullOrEmpty (description))
				{
					// A missing name id falls back to a 1-based label; for example, index 0 shows
					// "Camo 1".
					camoButton.Setup(Localiser.Instance.GetString(description));
				} else {
					camoButton.Setup("Camo " + (i+1));
				}

				string iconSpriteName = Tank.CamoList.Camos[i].CamoIconSpriteName;
				if(!string.IsNullOrEmpty(iconSpriteName))
				{
					// With no icon name, the prefab's own sprite stays in place.
					camoButton.SetCamoIcon(iconSpriteName);
				}

				// Setting parent keeps the world transform, so the prefab's local scale and
				// position are saved first and written back afterwards. Zeroing y puts every
				// button on the grid's row.
				Transform myTransform = camoButton.transform;
				Vector3 scale = myTransform.localScale;
				Vector3 position = myTransform.localPosition;
				position.y = 0.0f;
				myTransform.parent = m_camoButtonGrid.transform;
				myTransform.localScale = scale;
				myTransform.localPosition = position;

				UIDragPanelContents dragPanelContents = camoButton.GetComponent<UIDragPanelContents>();
				if (dragPanelContents != null)
				{
					dragPanelContents.draggablePanel = m_camoDragPanel;
				}

				UIButtonMessage buttonMessage = camoButton.GetComponent<UIButtonMessage>();
				if (buttonMessage != null)
				{
					buttonMessage.target = gameObject;
					// Clicks reach OnCamo by method name, so renaming OnCamo would break the
					// buttons without any compile error.
					buttonMessage.functionName = "OnCamo";
				}

				m_camoButtons.Add (camoButton);
			}

			// The list indexer throws if the tank has no camos or the saved index is past the end
			// of the list.
			m_camoButtons[m_selectedCamo].Select();
		}

		// Asks the grid to lay out its new children, even when none were added.
		m_camoButtonGrid.repositionNow = true;
	}

	void UpdateSwatchButtons()
	{
		if (Tank != null && Tank.CamoList != null && Tank.CamoList.SwatchList != null && PersistentGameData.Instance != null)
		{
			for (int i = 0; i < Tank.CamoList.SwatchList.Swatches.Count; ++i)
			{
				SwatchButton swatchButton = (SwatchButton)Instantiate(m_swatchButtonPrefab);
				swatchButton.Setup("Swatch " + (i+1));

				// Each swatch button is coloured from the saved customisation and its own entry in
				// m_swatchOrders.
				CamoDefinition camoDef = PersistentGameData.Instance.GetCamoCustomization (m_playerTank.ID);
				swatchButton.SetSwatchColours(Tank.CamoList.SwatchList[i], camoDef, m_swatchOrders[i]);

				Transform myTransform = swatchButton.transform;
				Vector3 scale = myTransform.localScale;
				Vector3 position = myTransform.localPosition;
				position.y = 0.0f;
				myTransform.parent = m_swatchButtonGrid.transform;
				myTransform.localScale = scale;
				myTransform.localPosition = position;

				UIDragPanelContents dragPanelContents = swatchButton.GetComponent<UIDragPanelContents>();
				if(dragPanelContents != null)
				{
					dragPanelContents.draggablePanel = m_swatchDragPanel;
				}

				UIButtonMessage buttonMessage = swatchButton.GetComponent<UIButtonMessage>();
				if (buttonMessage != null)
				{
					buttonMessage.target = gameObject;
					buttonMessage.functionName = "OnSwatch";
				}

				m_swatchButtons.Add(swatchButton);
			}

			m_swatchButtons[m_selectedSwatch].Select();
		}

		m_swatchButtonGrid.repositionNow = true;
	}

	void DestroyCamoButtons()
	{
		for (int i = 0; i < m_camoButtons.Count; ++i)
		{
			// Detaching first takes the button out of the grid at once, because Destroy only takes
			// effect at the end of the frame.
			m_camoButtons[i].transform.parent = null;
			Destroy(m_camoButtons[i].gameObject);
		}
		m_camoButtons.Clear();
	}

	void DestroySwatchButtons()
	{
		for (int i = 0; i < m_swatchButtons.Count; ++i)
		{
			m_swatchButtons[i].transform.parent = null;
			Destroy(m_swatchButtons[i].gameObject);
		}
		m_swatchButtons.Clear();
	}

	void UpdateBuyBox()
	{
        Debug.Log("UpdateBuyBox");
		if(Tank != null && Tank.CamoList != null && (PersistentGameObject.Instance != null))
		{
			Shop shop = PersistentGameObject.Instance.Shop;

			bool isEquipped = false;
			ShopItem shopItem = null;
			// Picks the shop item and the equipped check for the active tab's selection. Camo
			// bonus labels show that camo's bonus, while swatches show 0.
			switch(m_screenState)
			{
				case PersonaliseScreenState.CamoSelection:
				{
					shopItem = shop.GetItem(Tank.CamoList.Camos[m_selectedCamo].ShopId);
					isEquipped = m_selectedCamo == m_equippedCamo;

					for(int i = 0; i < m_equipBonusLabels.Length; ++i)
					{
						m_equipBonusLabels[i].Format(Tank.CamoList.Camos[m_selectedCamo].CamoBonus);
					}

					break;
				}
				case PersonaliseScreenState.PaintSelection:
				{
					shopItem = shop.GetItem(Tank.CamoList.SwatchList[m_selectedSwatch].ShopId);
					isEquipped = m_selectedSwatch == m_equippedSwatch;

					for(int i = 0; i < m_equipBonusLabels.Length; ++i)
					{
						m_equipBonusLabels[i].Format(0);
					}

					break;
				}
			}

			// Items with no shop entry, or with neither a cash nor a gold price, count as owned.
			// For example, a camo priced 0 cash and 0 gold gives showPurchase false and purchased
			// true, so the equip controls appear.
			bool showPurchase = shopItem != null && (shopItem.CashAmount > 0 || shopItem.GoldAmount > 0);
			bool purchased = showPurchase ? shopItem.IsPurchased : true;

			m_purchaseBoxesRoot.SetActive(showPurchase && !purchased);
			// An unowned item with a price shows only the purchase box, set up with that item, and
			// hides every equip control.
			if(showPurchase && !purchased)
			{
				m_buyBoxController.Setup(shopItem);

				m_equipButtonRoot.SetActive(false);
				m_equippedRoot.SetActive(false);
				m_equipBonusBoxRoot.SetActive(false);
				m_equipBackgroundRoot.SetActive(false);
			}
			else if(purchased)
			{
				// Owned items show either the equip button or the equipped marker, depending on
				// whether the selection matches the equipped index.
				m_equipButtonRoot.SetActive(!isEquipped);
				m_equippedRoot.SetActive(isEquipped);
				m_equipBonusBoxRoot.SetActive(true);
				m_equipBackgroundRoot.SetActive(true);
			}
		}
	}

	private void OnPurchaseWithCash(GameObject button)
	{
		if(Tank != null) 
		{
			// Purchase taps in Default state do nothing.
			switch(m_screenState)
			{
				case PersonaliseScreenState.CamoSelection:
					PurchaseSelectedCamo(Shop.PurchaseMethod.Cash);
					break;
				case PersonaliseScreenState.PaintSelection:
					PurchaseSelectedSwatch(Shop.PurchaseMethod.Cash);
					break;
			}
		}
	}

	private void OnPurchaseWithGold(GameObject button)
	{
		if(Tank != null) 
		{
			switch(m_screenState)
			{
				case PersonaliseScreenState.CamoSelection:
					PurchaseSelectedCamo(Shop.PurchaseMethod.Gold);
					break;
				case PersonaliseScreenState.PaintSelection:
					PurchaseSelectedSwatch(Shop.PurchaseMethod.Gold);
					break;
			}
		}
	}

	private void OnEquipItem(GameObject button)
	{
		// Equipping only records the index in this screen and refreshes the buy box.
		switch(m_screenState)
		{
			case PersonaliseScreenState.CamoSelection:
				EquipSelectedCamo();
				break;
			case PersonaliseScreenState.PaintSelection:
				EquipSelectedSwatch();
				break;
		}
	}

	void PurchaseSelectedCamo(Shop.PurchaseMethod purchaseMethod)
	{
		if (Tank.CamoList != null && PersistentGameObject.Instance != null)
		{
			// This flag tells OnPurchaseFinished which kind of item the popup is buying.
			m_purchasingCamo = true;
			string selectedCamoShopID = Tank.CamoList.Camos[m_selectedCamo].ShopId;
			PurchaseCamoOrSwatch(purchaseMethod, selectedCamoShopID);
		}
	}

	void PurchaseSelectedSwatch(Shop.PurchaseMethod purchaseMethod)
	{
		if(Tank.CamoList != null && PersistentGameObject.Instance != null)
		{
			m_purchasingSwatch = true;
			string selectedSwatchShopID = Tank.CamoList.SwatchList[m_selectedSwatch].ShopId;
			PurchaseCamoOrSwatch(purchaseMethod, selectedSwatchShopID);
		}
	}

	private void PurchaseCamoOrSwatch(Shop.PurchaseMethod purchaseMethod, string selectedCamoShopID)
	{
		if(PopupManager.Instance != null && PersistentGameData.Instance != null && PersistentGameObject.Instance != null)
		{
			// The popup carries the purchase method and the shop id. This screen learns the
			// outcome only through OnPurchaseFinished.
			PurchasePopup purchasePopup = PopupManager.Instance.CreatePopUpMessage("PurchasePopup") as PurchasePopup;
			purchasePopup.PurchaseMethod = purchaseMethod;
			purchasePopup.ItemID = selectedCamoShopID;

			SetupPurchasePopupText(purchasePopup, purchaseMethod);

			purchasePopup.OnPurchaseFinished += OnPurchaseFinished;
		}
	}

	void SetupPurchasePopupText (PurchasePopup purchasePopup, Shop.PurchaseMethod purchaseMethod)
	{
		//Cost string
		string currencyString = (purchaseMethod == Shop.PurchaseMethod.Gold) ? Localiser.Instance.GetString("id_gold") : Localiser.Instance.GetString("id_cash");
		// The price comes from the buy box's current shop item, which UpdateBuyBox set up for the
		// selected item when it showed the purchase box.
		int priceAmount = (purchaseMethod == Shop.PurchaseMethod.Gold) ? m_buyBoxController.CurrentShopItem.GoldAmount : m_buyBoxController.CurrentShopItem.CashAmount;

		switch (m_screenState)
		{
		case PersonaliseScreenState.CamoSelection:
			purchasePopup.TitleID = "id_personalise_purchase_camo_title";
			string stringBodyCamo = Localiser.Instance.GetString ("id_personalise_purchase_camo_body");
			// The localised body is formatted with the price as argument 0 and the currency name
			// as argument 1.
			purchasePopup.BodyID = string.Format (stringBodyCamo, priceAmount, currencyString);
			break;
		case PersonaliseScreenState.PaintSelection:
			purchasePopup.TitleID = "id_personalise_purchase_swatch_title";
			string stringBodySwatch = Localiser.Instance.GetString ("id_personalise_purchase_swatch_body");
			purchasePopup.BodyID = string.Format (stringBodySwatch, priceAmount, currencyString);
			break;
		}
	}

	void OnPurchaseFinished (Shop.PurchaseState result)
	{
		// A purchase still waiting for delivery is treated as a success here, and OnItemDelivered
		// later refreshes the buy box.
		if(result == Shop.PurchaseState.Successful || result == Shop.PurchaseState.WaitingForDelivery)
		{
			if(m_purchasingCamo)
			{
				// Looks for another camo that can be bought and is not yet owned, skipping the one
				// just bought. The loop only reaches the end when none is left: with three camos,
				// index 1 just bought and camos 0 and 2 owned, i reaches 3 and the counter below
				// goes up.
				int i = 0;
				for(;i < Tank.CamoList.Camos.Count; ++i)
				{
					string cShopID = Tank.CamoList.Camos[i].ShopId;
					if(i != m_selectedCamo && PersistentGameObject.Instance.Shop.IsPurchasable(cShopID) && !PersistentGameObject.Instance.Shop.IsPurchased(cShopID))
					{
						break;
					}
				}

				if(i >= Tank.CamoList.Camos.Count)
				{
					PersistentGameData.Instance.TotalMaxedOutTankCamoPurchased++;
					// The combined counter also needs every upgrade and every swatch of this tank
					// to be bought.
					if(Tank.HaveAllUpgradesBeenPurchased () && Tank.HaveAllSwatchesBeenPurchased ())
					{
						PersistentGameData.Instance.TotalMaxedOutTankUpgradeCamoSwatchPurchased += 1;
					}
				}

				// A bought camo is equipped at once.
				EquipSelectedCamo();
			}
			else if(m_purchasingSwatch)
			{
				// The same completion check for swatches; here the combined counter also needs
				// every upgrade and every camo to be bought.
				int i = 0;
				for(; i < Tank.CamoList.SwatchList.Swatches.Count; ++i)
				{
					string sShopID = Tank.CamoList.SwatchList.Swatches[i].ShopId;
					if(i != m_selectedSwatch && PersistentGameObject.Instance.Shop.IsPurchasable(sShopID) && !PersistentGameObject.Instance.Shop.IsPurchased(sShopID))
					{
						break;
					}
				}

				if(i >= Tank.CamoList.SwatchList.Swatches.Count)
				{
					PersistentGameData.Instance.TotalMaxedOutSwatchPurchased++;
					if(Tank.HaveAllUpgradesBeenPurchased () && Tank.HaveAllCamosBeenPurchased ())
					{
						PersistentGameData.Instance.TotalMaxedOutTankUpgradeCamoSwatchPurchased += 1;
					}
				}

				EquipSelectedSwatch();
			}
		}

		// Both flags are cleared whatever the result, so a failed purchase leaves no pending flag
		// behind.
		m_purchasingCamo = false;
		m_purchasingSwatch = false;
	}

	void EquipSelectedCamo()
	{
		m_equippedCamo = m_selectedCamo;
		UpdateBuyBox();
	}

	void EquipSelectedSwatch()
	{
		m_equippedSwatch = m_selectedSwatch;
		UpdateBuyBox();
	}

	private void OnItemDelivered(string shopItem)
	{
		// Refreshes the buy box when the shop delivers an item, so a pending purchase switches to
		// the equip controls.
		UpdateBuyBox();
	}
}
