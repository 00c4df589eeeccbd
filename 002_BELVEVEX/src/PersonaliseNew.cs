/*
 * Drives a tank customisation screen where the player previews, buys and equips camouflage
 * patterns and paint swatches on the tank model shown in the garage. EnableScreen reads the tank's
 * saved customisation, builds a scrolling row of camo buttons and a row of swatch buttons filtered
 * by the active category tab, and every change of selection is pushed into the tank's
 * CamoCompositor by UpdateTank, which rebuilds the model's textures. Taps, scroll centering and
 * the shuffle button all funnel into ChangeCamo and ChangeSwatch. Buy boxes switch between a
 * purchase offer and equip buttons, while purchases go through a popup whose result equips the
 * item. On exit any unequipped preview is reverted before the buttons are destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PersonaliseNew : MonoBehaviour, IFrontendScreen
{
	private const string m_cButtonOnImgName = "yellow_bar";
	private const string m_cButtonOffImgName = "green_bar";

	[SerializeField] private CamoButtonNew m_camoButtonPrefab;
	[SerializeField] private SwatchButtonNew m_swatchButtonPrefab;
	[SerializeField] private UIGrid m_camoButtonGrid;
	[SerializeField] private UIGrid m_swatchButtonGrid;
	[SerializeField] private UIDraggablePanel m_camoDragPanel;
	[SerializeField] private UIDraggablePanel m_swatchDragPanel;
	[SerializeField] private UICenterOnChild m_camoCenterChild;
	[SerializeField] private UICenterOnChild m_swatchCenterChild;
	[SerializeField] private TabController m_tabController;
	[SerializeField] private PersonaliseBuyBox m_camoBuyBox;
	[SerializeField] private PersonaliseBuyBox m_swatchBuyBox;
	[SerializeField] private UILabel m_camoBonusLabel;
	[SerializeField] private TapSwatchPrompt m_swatchTapPrompt;
	/// <summary>
	/// Horizontal drag momentum above which Update deselects the highlighted button while the row
	/// is still moving.
	/// </summary>
	[SerializeField] private float m_fadeOutDragThreshold = 0.001f;

	private List<CamoButtonNew> m_camoButtons = new List<CamoButtonNew>();
	private List<SwatchButtonNew> m_swatchButtons = new List<SwatchButtonNew>();
	private CameraController m_cameraController;
	private CameraLookAtScript m_originalProvider;
	private PlayerTank m_playerTank;
	private GameObject m_tankInstance;
	/// <summary>
	/// Index into the tank's full camo list. It matches the camo button's position because one
	/// button is made per camo.
	/// </summary>
	private int m_selectedCamo;
	/// <summary>
	/// Position of the selected button within the current category's swatch buttons, not an index
	/// into the full swatch list.
	/// </summary>
	private int m_selectedSwatchButton;
	/// <summary>
	/// Index into the tank's full swatch list. It is read back from the selected button's
	/// SwatchIndex.
	/// </summary>
	private int m_selectedSwatchIndex;
	private int m_equippedCamo;
	private int m_equippedSwatch;
	/// <summary>
	/// Colour order per swatch, indexed by full swatch list index, with values 0 to 5. Only the
	/// equipped swatch starts from its saved value; all others start at 0 on each EnableScreen.
	/// </summary>
	private int[] m_swatchOrders;
	private int m_swatchOrderOnEnter;
	/// <summary>
	/// Tells SetupPurchasePopupText and OnPurchaseFinished which kind of item the open purchase
	/// popup is for. Both flags are cleared when the purchase finishes or the popup is rejected.
	/// </summary>
	private bool m_purchasingCamo;
	private bool m_purchasingSwatch;
	/// <summary>
	/// While true, OnSwatchCategoryChanged skips UpdateTank. EnableScreen and ShuffleSwatch set it
	/// around their tab changes so the tank is rebuilt once, later, instead of on the tab switch.
	/// </summary>
	private bool m_shouldUpdateTank;
	private SwatchItem.SwatchCategory m_currentSwatchCategory;
	private bool m_isShufflingCamos;
	private bool m_isShufflingSwatches;
	private bool m_swatchHasChanged;
	private float m_verticalOffset = 0.8f;
	/// <summary>
	/// Set to "cash" or "gold" by the camo purchase handlers; OnPurchaseFinished uses it to choose
	/// which balance and price to report.
	/// </summary>
	private string purchasewith = string.Empty;
	private string purchaseProductName = string.Empty;
	/// <summary>
	/// Looks the compositor up again on every access, so it follows whichever tank instance is
	/// current. It returns null while there is no instance.
	/// </summary>
	public CamoCompositor Compositor
	{
		get
		{
			if (m_tankInstance != null)
			{
				CamoCompositor compositor = m_tankInstance.GetComponentInChildren<CamoCompositor>();
				return compositor;
			}
			else
				return null;
		}
	}

	private PlayerTank Tank
	{
		get { return m_playerTank; }
		set { m_playerTank = value; }
	}

	/// <summary>
	/// True from a shuffle press until both the camo and the swatch scroll callbacks have cleared
	/// their flags.
	/// </summary>
	private bool IsShuffling
	{
		get { return m_isShufflingCamos || m_isShufflingSwatches; }
	}

	void Awake()
	{
		// Subscribed here and removed in OnDestroy, so the screen follows tank changes even while
		// it is inactive.
		GarageView.OnTankChanged += HandleGarageViewOnTankChanged;
		m_camoCenterChild.onFinished += OnCamoCenteringFinished;
		m_swatchCenterChild.onFinished += OnSwatchCenteringFinished;
		m_tabController.OnTabToggled += OnSwatchCategoryChanged;
	}

	void Start()
	{
		if(m_playerTank != null)
		{
			m_tankInstance = m_playerTank.CreateGaragePrefab();
		}

		// The handler is added before Init because Init subscribes the buy box's delegate value as
		// it stands at that moment. Calling Init first would subscribe nothing.
		m_camoBuyBox.OnItemDelivered += OnItemDelivered;
		m_swatchBuyBox.OnItemDelivered += OnItemDelivered;
		m_camoBuyBox.Init();
		m_swatchBuyBox.Init();
		UpdateTank();
	}

	void Update()
	{
		if(m_originalProvider != null)
		{
			// Reapplied every frame so the camera's look-at target stays raised by
			// m_verticalOffset for as long as this screen holds the provider.
			m_originalProvider.DesiredOffset = new Vector3(0, m_verticalOffset, 0);
		}

		// Dragging fades the highlight off the current button. OnCamoCenteringFinished reselects
		// whichever button the row settles on.
		if(Mathf.Abs(m_camoDragPanel.currentMomentum.x) > m_fadeOutDragThreshold)
		{
			m_camoButtons[m_selectedCamo].Deselect();
		}

		if(Mathf.Abs(m_swatchDragPanel.currentMomentum.x) > m_fadeOutDragThreshold)
		{
			m_swatchButtons[m_selectedSwatchButton].Deselect();
			m_swatchTapPrompt.FadeOff();
		}
	}

	void OnDestroy()
	{
		// Destroy runs before the handlers are removed so that it unsubscribes the same delegate
		// value Init added. Removing first would leave the controller subscription in place.
		m_camoBuyBox.Destroy();
		m_swatchBuyBox.Destroy();
		m_camoBuyBox.OnItemDelivered -= OnItemDelivered;
		m_swatchBuyBox.OnItemDelivered -= OnItemDelivered;
		GarageView.OnTankChanged -= HandleGarageViewOnTankChanged;
		m_camoCenterChild.onFinished -= OnCamoCenteringFinished;
		m_swatchCenterChild.onFinished -= OnSwatchCenteringFinished;
		m_tabController.OnTabToggled -= OnSwatchCategoryChanged;
	}

	void HandleGarageViewOnTankChanged(PlayerTank tank, GameObject tankInstance)
	{
		// Must run before m_tankInstance is replaced, because Compositor finds the compositor
		// through the current instance and would otherwise release the new tank's textures.
		ReleaseTextures();
		m_playerTank = tank;
		m_tankInstance = tankInstance;
		if(Compositor != null && tank != null)
		{
			// Loads the new tank's saved customisation into its compositor and syncs the selection
			// to it.
			Compositor.CamoDef = PersistentGameData.Instance.GetCamoCustomization(tank.ID);
			m_selectedCamo = Compositor.CamoDef.CamoIndex;
			m_selectedSwatchIndex = Compositor.CamoDef.SwatchIndex;
		}
	}

	private void OnCamoCenteredPress()
	{
		m_isShufflingCamos = false;
		CheckShuffleFinished();
	}

	private void OnSwatchCenteredPress()
	{
		m_isShufflingSwatches = false;
		if(m_swatchHasChanged)
		{
			m_swatchTapPrompt.FadeOn();
		}
		CheckShuffleFinished();
	}

	private void CheckShuffleFinished()
	{
		if(!IsShuffling)
		{
			UpdateTank();
		}
	}

	private void OnCamoCenteringFinished()
	{
		ChangeCamo(m_camoCenterChild.centeredObject, true, true);
	}

	private void OnSwatchCenteringFinished()
	{
		if(m_swatchHasChanged)
		{
			m_swatchTapPrompt.FadeOn();
		}
		ChangeSwatch(m_swatchCenterChild.centeredObject, false, true, true);
	}

	private void ReleaseTextures()
	{
		if(Compositor != null)
		{
			Compositor.ReleaseTextures(-1);
		}
	}

    public void EnableScreen(IScreenSetupParams parameters)
	{
		if(AnalyticsManager.Instance != null)
		{
			AnalyticsManager.Instance.LogEvent(new UM_EntersPersonalise());
		}
		m_shouldUpdateTank = true;
		// Compositor output stays uncompressed while this screen is open. DisableScreen switches
		// compression back on.
		CamoCompositor.CompressOutput = false;

		gameObject.SetActive(true);
		m_cameraController = Camera.main.GetComponent<CameraController>();
		if(m_cameraController != null)
		{
			// The cast yields null when the camera's current provider is not a CameraLookAtScript.
			// In that case Update leaves the camera offset alone.
			m_originalProvider = m_cameraController.CurrentFrameProvider as CameraLookAtScript;
		}

		CamoDefinition camoDefinition = PersistentGameData.Instance.GetCamoCustomization(Tank.ID);
		m_equippedCamo = camoDefinition.CamoIndex;
		m_equippedSwatch = camoDefinition.SwatchIndex;
		// A fresh array sized to the tank's full swatch list. For example, with 12 swatches the
		// saved order lands at the equipped index and the other 11 entries are 0.
		m_swatchOrders = new int[m_playerTank.CamoList.SwatchList.Swatches.Count];
		for (int i = 0; i < m_swatchOrders.Length; ++i)
		{
			m_swatchOrders[i] = 0;
		}
		m_swatchOrders[m_equippedSwatch] = camoDefinition.ColorOrderIndex;
		m_swatchOrderOnEnter = camoDefinition.ColorOrderIndex;
		m_selectedCamo = m_equippedCamo;
		UpdateCamoButtons();

		m_currentSwatchCategory = m_playerTank.CamoList.SwatchList[m_equippedSwatch].Category;
		// The tab is switched to the category of the equipped swatch, so the first swatch row
		// shown contains it.
		m_tabController.ChangeTab((int)m_currentSwatchCategory);
		m_selectedSwatchIndex = m_equippedSwatch;
		// Finds the button showing the equipped swatch among the buttons in m_swatchButtons. When
		// no button matches, GetButtonForSwatchIndex returns 0.
		m_selectedSwatchButton = GetButtonForSwatchIndex(m_selectedSwatchIndex);

		UpdateSwatchBuyBox();

		UpdateBonusText();

		// Both rows are snapped to the selected buttons without animation, before any scroll
		// callback can run.
		Utilities.Reset(m_camoDragPanel, m_camoButtonGrid, m_camoButtons[m_selectedCamo].transform);
		Utilities.Reset(m_swatchDragPanel, m_swatchButtonGrid, m_swatchButtons[m_selectedSwatchButton].transform);

		ToolBar.Instance.OnBackPressed += OnToolbarBackPressed;

		m_shouldUpdateTank = false;

		m_swatchTapPrompt.FadeOn();
	}

    public void EnterScreen()
    {
    }

	public void ExitScreen()
	{
		// Previewed but unequipped choices are undone here, so the tank leaves this screen wearing
		// what is equipped.
		if(m_selectedCamo != m_equippedCamo || m_selectedSwatchIndex != m_equippedSwatch)
		{
			m_selectedCamo = m_equippedCamo;
			m_selectedSwatchIndex = m_equippedSwatch;
			UpdateTank();
		}
		
		DestroyCamoButtons();
		DestroySwatchButtons();

		// Reports only when the equipped swatch's colour order differs from its value on entry.
		if(m_swatchOrders[m_equippedSwatch] != m_swatchOrderOnEnter && AnalyticsManager.Instance != null)
		{
			AnalyticsManager.Instance.LogEvent(new GAME_SwitchColourOrder()
			                                   {
				PlayerLevel = PersistentGameData.Instance.PlayerLevel,
				EquippedPaintJobName = GetSwatchName(m_equippedSwatch),
				EquippedCamoName = GetCamoName(m_equippedCamo),
				TankEquipped = PersistentGameData.Instance.CurrentTank.MetaData.TankName
			});
		}
		PlayerProfile.Instance.FlagForSave();
    }

    public void DisableScreen()
    {
        ToolBar.Instance.OnBackPressed -= OnToolbarBackPressed;
        ReleaseTextures();
        CamoCompositor.CompressOutput = true;

        gameObject.SetActive(false);
    }

	public void PlayEnterAnimation()
	{
	}

	public void PlayExitAnimation()
	{
	}

	/// <summary>
	/// Called by name through the UIButtonMessage that UpdateCamoButtons attaches to each camo
	/// button. The tank is not rebuilt here; the rebuild happens once ScrollTo calls back into
	/// OnCamoCenteredPress.
	/// </summary>
	private void OnCamo(GameObject button)
	{
		Debug.Log ("OnCamo1");
		ChangeCamo(button, false, false);
	}

	/// <summary>
	/// Finds the tapped button's index. It acts if that index is new or if forceFadeIn asks to
	/// reselect the same button, for example after a drag deselected it. The old button is
	/// deselected only when the index actually changes, and the tank is rebuilt directly only when
	/// shouldUpdateTank is set.
	/// </summary>
	private void ChangeCamo(GameObject button, bool forceFadeIn, bool shouldUpdateTank)
	{
		for (int i = 0; i < m_camoButtons.Count; ++i)
		{
			if(button == m_camoButtons[i].gameObject)
			{
				if(i != m_selectedCamo || forceFadeIn)
				{
					bool hasChanged = m_selectedCamo != i;
					if(hasChanged)
					{
						m_camoButtons[m_selectedCamo].Deselect();
					}
					m_selectedCamo = i;
					m_camoButtons[m_selectedCamo].Select();
					// When the scroll reaches the button, OnCamoCenteredPress clears the camo
					// shuffle flag and rebuilds the tank unless a swatch shuffle is still running.
					Utilities.ScrollTo(m_camoDragPanel, m_camoButtonGrid, m_camoButtons[m_selectedCamo].transform, OnCamoCenteredPress);
					UpdateCamoBuyBox();
					UpdateBonusText();
					
					if(hasChanged && shouldUpdateTank)
					{
						UpdateTank();
					}
                    ChallengeTankView.Instance.RefreshLocalTank();
					Utilities.RefreshPanels(gameObject);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Called by name through UIButtonMessage. canCycleSwatches is true here, so tapping the
	/// already selected swatch steps its colour order instead of doing nothing.
	/// </summary>
	private void OnSwatch(GameObject button)
	{
		m_swatchTapPrompt.FadeOff();
		ChangeSwatch(button, true, false, false);
	}

	/// <summary>
	/// A tap on a new button selects it and scrolls it to the centre. A repeat tap with cycling
	/// allowed advances that swatch's colour order. Either way, the buy box and the tapped button's
	/// colours are refreshed afterwards. m_swatchHasChanged is kept for the centering callbacks,
	/// which use it to bring back the tap prompt.
	/// </summary>
	private void ChangeSwatch(GameObject button, bool canCycleSwatches, bool forceFadeIn, bool shouldUpdateTank)
	{
		for (int i = 0; i < m_swatchButtons.Count; ++i)
		{
			if(button == m_swatchButtons[i].gameObject)
			{
				m_swatchHasChanged = m_selectedSwatchButton != i;
				if(m_swatchHasChanged || forceFadeIn)
				{
					if(m_swatchHasChanged)
					{
						m_swatchButtons[m_selectedSwatchButton].Deselect();
					}
					m_selectedSwatchButton = i;
					m_swatchButtons[m_selectedSwatchButton].Select();
					m_selectedSwatchIndex = m_swatchButtons[m_selectedSwatchButton].SwatchIndex;
					Utilities.ScrollTo(m_swatchDragPanel, m_swatchButtonGrid, m_swatchButtons[m_selectedSwatchButton].transform, OnSwatchCenteredPress);
					if(m_swatchHasChanged && shouldUpdateTank)
					{
						UpdateTank();
					}
				}
				else if(canCycleSwatches)
				{
					// Colour order wraps within 0 to 5; for example, an order of 5 becomes 6 and
					// then 6 % 6 = 0.
					m_swatchOrders[m_selectedSwatchIndex]++;
					m_swatchOrders[m_selectedSwatchIndex] %= 6;
					m_swatchTapPrompt.FadeOff();
					UpdateTank();
				}

				UpdateSwatchBuyBox();

				SwatchButtonNew swatchButtonNew = button.GetComponent<SwatchButtonNew>();
				CamoDefinition camoDefinition = PersistentGameData.Instance.GetCamoCustomization(m_playerTank.ID);
				// The button's colours are redrawn with its swatch's current colour order, so a
				// cycled order shows on the button straight away.
				swatchButtonNew.SetSwatchColours(camoDefinition,  m_swatchOrders[m_selectedSwatchIndex]);
                ChallengeTankView.Instance.RefreshLocalTank();
				Utilities.RefreshPanels(gameObject);
				break;
			}
		}
	}

	/// <summary>
	/// Copies the current selection into the compositor's camo definition and rebuilds the tank
	/// model. It does nothing while either the tank or its compositor is missing. It reads
	/// m_swatchOrders, which EnableScreen allocates.
	/// </summary>
	private void UpdateTank()
	{
		if(Tank != null && Compositor != null)
		{
			Compositor.CamoDef.CamoIndex         = m_selectedCamo;
			Compositor.CamoDef.SwatchIndex       = m_selectedSwatchIndex;
			Compositor.CamoDef.ColorOrderIndex   = m_swatchOrders[m_selectedSwatchIndex];
			Compositor.CamoList     			 = Tank.CamoList;
			Compositor.Build(m_tankInstance);
		}
	}

	/// <summary>
	/// Creates one button per camo on the tank. A button's name comes from its shop item, or falls
	/// back to a 1-based label such as "Camo 3" for index 2. It then highlights the selected camo
	/// and refreshes the camo buy box.
	/// </summary>
	private void UpdateCamoButtons()
	{
		if(Tank != null && Tank.CamoList != null && PersistentGameObject.Instance != null)
		{
			Shop shop = PersistentGameObject.Instance.Shop;
			for (int i = 0; i < Tank.CamoList.Camos.Count; ++i)
			{
				CamoButtonNew camoButtonNew = (CamoButtonNew)Instantiate(m_camoButtonPrefab);
				ShopItem shopItem = shop.GetItem(Tank.CamoList.Camos[i].ShopId);
				if(shopItem != null)
				{
					camoButtonNew.Setup(Localiser.Instance.GetString(shopItem.NameID), (i == m_selectedCamo));
					camoButtonNew.SetCamoIcon(shopItem.IconID);
				}
				else
				{
					camoButtonNew.Setup("Camo " + (i + 1), (i == m_selectedCamo));
				}

				Transform camoButtonTransform = camoButtonNew.transform;
				Vector3 temp = camoButtonTransform.localScale;
				Vector3 localPosition = camoButtonTransform.localPosition;
				localPosition.y = 0;
				// Reparenting through transform.parent keeps the world transform, so the prefab's
				// local scale is saved beforehand and restored afterwards. The local y position is
				// forced to 0 so the button sits on the grid's row.
				camoButtonTransform.parent = m_camoButtonGrid.transform;
				camoButtonTransform.localScale = temp;
				camoButtonTransform.localPosition = localPosition;
				UIDragPanelContents panelContents = camoButtonNew.GetComponent<UIDragPanelContents>();
				if(panelContents != null)
				{
					panelContents.draggablePanel = m_camoDragPanel;
				}
				UIButtonMessage buttonMessage = camoButtonNew.GetComponent<UIButtonMessage>();
				if(buttonMessage != null)
				{
					buttonMessage.target = gameObject;
					// Clicks are routed by method name, so renaming OnCamo breaks every camo
					// button.
					buttonMessage.functionName = "OnCamo";
				}
				m_camoButtons.Add(camoButtonNew);
			}
			m_camoButtons[m_selectedCamo].Select();
		}
		m_camoButtonGrid.repositionNow = true;
		UpdateCamoBuyBox();
	}

	/// <summary>
	/// Creates buttons only for swatches in m_currentSwatchCategory. Each button keeps its full
	/// list index i, so button positions and swatch indices differ. For example, if the category
	/// holds swatches 2, 5 and 7, the buttons sit at positions 0, 1 and 2. After building, the
	/// button at m_selectedSwatchButton is selected and m_selectedSwatchIndex is taken from it.
	/// </summary>
	private void UpdateSwatchButtons()
	{
		if(Tank != null && Tank.CamoList != null && Tank.CamoList.SwatchList != null && PersistentGameData.Instance != null && PersistentGameObject.Instance != null)
		{
			Shop shop = PersistentGameObject.Instance.Shop;
			for (int i = 0; i < Tank.CamoList.SwatchList.Swatches.Count; ++i)
			{
				if(Tank.CamoList.SwatchList.Swatches[i].Category == m_currentSwatchCategory)
				{
					SwatchButtonNew swatchButtonNew = (SwatchButtonNew)Instantiate(m_swatchButtonPrefab);
					ShopItem shopItem = shop.GetItem(Tank.CamoList.SwatchList.Swatches[i].ShopId);
					if(shopItem != null)
					{
						swatchButtonNew.Setup(Localiser.Instance.GetString(shopItem.NameID), Tank.CamoList.SwatchList[i], i, (i == m_selectedSwatchIndex));
					}
					else
					{
						swatchButtonNew.Setup("Swatch " + (i + 1), Tank.CamoList.SwatchList[i], i, (i == m_selectedSwatchIndex));
					}

					CamoDefinition camoDefinition = PersistentGameData.Instance.GetCamoCustomization(m_playerTank.ID);
					// The button is coloured with the stored colour order of its own swatch, index
					// i in the full list.
					swatchButtonNew.SetSwatchColours(camoDefinition,  m_swatchOrders[i]);

					Transform swatchButtonTransform = swatchButtonNew.transform;
					Vector3 temp = swatchButtonTransform.localScale;
					Vector3 localPosition = swatchButtonTransform.localPosition;
					localPosition.y = 0;
					swatchButtonTransform.parent = m_swatchButtonGrid.transform;
					swatchButtonTransform.localScale = temp;
					swatchButtonTransform.localPosition = localPosition;
					UIDragPanelContents panelContents = swatchButtonNew.GetComponent<UIDragPanelContents>();
					if(panelContents != null)
					{
						panelContents.draggablePanel = m_swatchDragPanel;
					}
					UIButtonMessage buttonMessage = swatchButtonNew.GetComponent<UIButtonMessage>();
					if(buttonMessage != null)
					{
						buttonMessage.target = gameObject;
						buttonMessage.functionName = "OnSwatch";
					}
					m_swatchButtons.Add(swatchButtonNew);
				}
			}
			m_swatchButtons[m_selectedSwatchButton].Select();
		}
		m_swatchButtonGrid.repositionNow = true;
		// The selected swatch index is re-derived from the button position, so changing category
		// moves the selection to a swatch within that category.
		m_selectedSwatchIndex = m_swatchButtons[m_selectedSwatchButton].SwatchIndex;
		UpdateSwatchBuyBox();
	}

	private void UpdateBonusText()
	{
		if(Tank != null && Tank.CamoList != null)
		{
			m_camoBonusLabel.text = Tank.CamoList.Camos[m_selectedCamo].CamoBonus.ToString();
		}
	}

	/// <summary>
	/// Rebuilds the swatch row for the chosen category and selects its first button. The tank is
	/// rebuilt unless m_shouldUpdateTank is set. Nothing happens when the tab is not a
	/// SwatchCategoryTabButton.
	/// </summary>
	private void OnSwatchCategoryChanged(TabButton tab)
	{
		SwatchCategoryTabButton categoryTab = (SwatchCategoryTabButton)tab;
		if(categoryTab != null)
		{
			m_currentSwatchCategory = categoryTab.Category;
			m_selectedSwatchButton = 0;
			DestroySwatchButtons();
			UpdateSwatchButtons();
			if(!IsShuffling)
			{
				m_swatchTapPrompt.FadeOn();
			}
			// Indexes m_swatchButtons[0]; this assumes the category produced at least one button.
			Utilities.Reset(m_swatchDragPanel, m_swatchButtonGrid, m_swatchButtons[m_selectedSwatchButton].transform);
			m_selectedSwatchIndex = m_swatchButtons[m_selectedSwatchButton].SwatchIndex;
			if(!m_shouldUpdateTank)
			{
				UpdateTank();
			}
		}
	}

	private void DestroyCamoButtons()
	{
		for (int i = 0; i < m_camoButtons.Count; ++i)
		{
			// The button is detached from the grid first, so the grid no longer holds it as a
			// child before the deferred Destroy takes effect.
			m_camoButtons[i].transform.parent = null;
			Destroy(m_camoButtons[i].gameObject);
		}
		m_camoButtons.Clear();
	}

	private void DestroySwatchButtons()
	{
		for (int i = 0; i < m_swatchButtons.Count; ++i)
		{
			m_swatchButtons[i].transform.parent = null;
			Destroy(m_swatchButtons[i].gameObject);
		}
		m_swatchButtons.Clear();
	}

	private void UpdateCamoBuyBox()
	{
		if(Tank != null && Tank.CamoList != null && PersistentGameObject.Instance != null)
		{
			Shop shop = PersistentGameObject.Instance.Shop;
			ShopItem shopItem = shop.GetItem(Tank.CamoList.Camos[m_selectedCamo].ShopId);
			// Passing the equipped flag lets the buy box show "equipped" rather than "equip" for
			// an owned item.
			m_camoBuyBox.Refresh(shopItem, m_selectedCamo == m_equippedCamo);
		}
	}

	private void UpdateSwatchBuyBox()
	{
		if(Tank != null && Tank.CamoList != null && PersistentGameObject.Instance != null)
		{
			Shop shop = PersistentGameObject.Instance.Shop;
			ShopItem shopItem = shop.GetItem(Tank.CamoList.SwatchList[m_selectedSwatchIndex].ShopId);
			m_swatchBuyBox.Refresh(shopItem, m_selectedSwatchIndex == m_equippedSwatch);
		}
	}

	private void PurchaseCamoWithCash(GameObject button)
	{
        purchasewith = "cash";
		Debug.Log ("PurchaseCamoWithCash");
		PurchaseSelectedCamo(Shop.PurchaseMethod.Cash);
	}

	private void PurchaseCamoWithGold(GameObject button)
	{
        purchasewith = "gold";
		Debug.Log ("PurchaseCamoWithGold");
		PurchaseSelectedCamo(Shop.PurchaseMethod.Gold);
	}

	private void PurchaseSwatchWithCash(GameObject button)
	{
		PurchaseSelectedSwatch(Shop.PurchaseMethod.Cash);
	}

	private void PurchaseSwatchWithGold(GameObject button)
	{
		PurchaseSelectedSwatch(Shop.PurchaseMethod.Gold);
	}

	/// <summary>
	/// Sets m_purchasingCamo before the popup is built, because SetupPurchasePopupText chooses its
	/// title and body from that flag.
	/// </summary>
	private void PurchaseSelectedCamo(Shop.PurchaseMethod purchaseMethod)
	{
		if(Tank.CamoList != null && PersistentGameObject.Instance != null)
		{
			Debug.Log ("PurchaseSelectedCamo");
			AnalyticsCarrier.PurchaseCamo.CamoName = GetCamoName(m_selectedCamo);
            purchaseProductName = GetCamoName(m_selectedCamo);
			m_purchasingCamo = true;
			string shopItemId = Tank.CamoList.Camos[m_selectedCamo].ShopId;
			PurchaseCamoOrSwatch(purchaseMethod, shopItemId);
		}
	}
	
	private void PurchaseSelectedSwatch(Shop.PurchaseMethod purchaseMethod)
	{
		if (Tank.CamoList != null && PersistentGameObject.Instance != null)
		{
			Debug.Log ("PurchaseSelectedSwatch");
			AnalyticsCarrier.PurchasePaintJob.PaintJobName = GetSwatchName(m_selectedSwatchIndex);
            purchaseProductName = GetSwatchName(m_selectedSwatchIndex);
			m_purchasingSwatch = true;
			string shopItemId = Tank.CamoList.SwatchList[m_selectedSwatchIndex].ShopId;
			PurchaseCamoOrSwatch(purchaseMethod, shopItemId);
		}
	}

	/// <summary>
	/// Opens a purchase popup for the item. The result arrives in OnPurchaseFinished. A rejection
	/// clears both purchase flags, so a later popup does not inherit them.
	/// </summary>
	private void PurchaseCamoOrSwatch(Shop.PurchaseMethod purchaseMethod, string selectedShopItemID)
	{
		if(PopupManager.Instance != null && PersistentGameData.Instance != null && PersistentGameObject.Instance != null)
		{
			Shop shop = PersistentGameObject.Instance.Shop;

			PurchasePopup purchasePopup = (PurchasePopup)PopupManager.Instance.CreatePopUpMessage("PurchasePopup");
			purchasePopup.PurchaseMethod = purchaseMethod;
			purchasePopup.ItemID = selectedShopItemID;
			SetupPurchasePopupText(purchasePopup, shop.GetItem(selectedShopItemID), purchaseMethod);
			purchasePopup.OnPurchaseFinished += OnPurchaseFinished;
			purchasePopup.OnReject += ()=>
                                      {
                m_purchasingCamo = false;
                m_purchasingSwatch = false;
            };
		}
	}

	/// <summary>
	/// The body text is built by formatting the localised template with the currency symbol as
	/// argument 0 and the price as argument 1. The title is left as a localisation id. If neither
	/// purchase flag is set, the popup text is left untouched.
	/// </summary>
	private void SetupPurchasePopupText(PurchasePopup purchasePopup, ShopItem shopItem, Shop.PurchaseMethod purchaseMethod)
	{
		string currencyName;
		int amount;
		if(purchaseMethod == Shop.PurchaseMethod.Gold)
		{
			currencyName = Localiser.Instance.GetString("id_gold_symbol");
			amount = shopItem.GoldAmount;
		}
		else
		{
			currencyName = Localiser.Instance.GetString("id_cash_symbol");
			amount = shopItem.CashAmount;
		}
		
		if(m_purchasingCamo)
		{
			purchasePopup.TitleID = "id_personalise_purchase_camo_title"; 
			string potentialTranslation = Localiser.Instance.GetString("id_personalise_purchase_camo_body");
			purchasePopup.BodyID = string.Format(potentialTranslation, currencyName, amount);
		}
		else if(m_purchasingSwatch)
		{
			purchasePopup.TitleID = "id_personalise_purchase_swatch_title";
			string potentialTranslation = Localiser.Instance.GetString("id_personalise_purchase_swatch_body");
			purchasePopup.BodyID = string.Format(potentialTranslation, currencyName, amount);
		}
	}

	private void OnPurchaseFinished(Shop.PurchaseState result)
	{
		// A purchase still waiting for delivery is handled like a successful one, so the item is
		// equipped straight away. OnItemDelivered later refreshes the buy boxes.
		if(result == Shop.PurchaseState.Successful || result == Shop.PurchaseState.WaitingForDelivery)
		{

            Debug.Log("OnPurchaseFinished - PersonalizeNew()");

            if (result == Shop.PurchaseState.Successful && PersistentGameData.Instance.CurrentTank != null)
            {
                string TankName = PersistentGameData.Instance.CurrentTank.MetaData.TankName;
                string CamoName = purchaseProductName;
                string cashorgold = string.Empty;
                int buyamount = 0;
                int Amount = 0;

                if (purchasewith.Equals("cash"))
                {
                    cashorgold = "3";
                    buyamount = ArmsDealer.currrencyvalue;
                    Amount = PersistentGameData.Instance.Cash;
                }
                else if (purchasewith.Equals("gold"))
                {
                    cashorgold = "1";
                    buyamount = ArmsDealer.goldvalue;
                    Amount = PersistentGameData.Instance.Gold;
                }
         
                string masg = string.Format("Personalize :  , TankName : {0} , CamoName : {1} , cashorgold :  {2} , buyamount :  {3} , Amount : {4}", TankName, CamoName, cashorgold, buyamount, Amount);
                Debug.Log("Alex  =>   " + masg);


                if (Debug.isDebugBuild)
                {
                    Debug.Log("################################################################################## Event Triggered ##################");
                }
               
                // Only purchases with the Successful state are reported. The second argument joins
                // the tank name and the bought item's name with semicolons and pads it with empty
                // fields.
                RalletecMobileAnalyticsManager.getInstance().SendEvent("Personalize", TankName + ";" + CamoName + ";" + "" + ";" + "" + ";" + "" + ";" + "" + ";" + "" + ";" + "" + ";" + "" + ";" + "" + ";" + "", cashorgold, buyamount.ToString(), Amount.ToString());
            }

            if (m_purchasingCamo)
			{
				int i = 0;
				// Searches for another camo that is still purchasable and not owned. If the loop
				// runs to the end, the one just bought was the last. For example, with 3 camos,
				// the selected camo at index 2 and indices 0 and 1 owned, i reaches 3 and the
				// maxed-out counter increases.
				for(; i < Tank.CamoList.Camos.Count; i++)
				{
					string shopItemID = Tank.CamoList.Camos[i].ShopId;
					bool canBePurchased = PersistentGameObject.Instance.Shop.IsPurchasable(shopItemID);
					if(i != m_selectedCamo && canBePurchased && !PersistentGameObject.Instance.Shop.IsPurchased(shopItemID))
					{
						break;
					}
				}

				if(i >= Tank.CamoList.Camos.Count)
				{
					PersistentGameData.Instance.TotalMaxedOutTankCamoPurchased += 1;
					if(Tank.HaveAllUpgradesBeenPurchased() && Tank.HaveAllSwatchesBeenPurchased())
					{
						PersistentGameData.Instance.TotalMaxedOutTankUpgradeCamoSwatchPurchased += 1;
					}
				}

				EquipSelectedCamo();
			}
			else if(m_purchasingSwatch)
			{
				// Same last-item check as for camos, run over the full swatch list rather than the
				// current category.
				int i = 0;
				for (; i < Tank.CamoList.SwatchList.Swatches.Count; i++)
				{
					string shopItemID = Tank.CamoList.SwatchList.Swatches[i].ShopId;
					bool canBePurchased = PersistentGameObject.Instance.Shop.IsPurchasable(shopItemID);
					if(i != m_selectedSwatchIndex && canBePurchased && !PersistentGameObject.Instance.Shop.IsPurchased(shopItemID))
					{
						break;
					}
				}

				if(i >= Tank.CamoList.SwatchList.Swatches.Count)
				{
					PersistentGameData.Instance.TotalMaxedOutSwatchPurchased += 1;
					if(Tank.HaveAllUpgradesBeenPurchased() && Tank.HaveAllCamosBeenPurchased())
					{
						PersistentGameData.Instance.TotalMaxedOutTankUpgradeCamoSwatchPurchased += 1;
					}
				}
				EquipSelectedSwatch();
			}
		}

		// Cleared on every result, including failure, so the next popup starts without a stale
		// purchase kind.
		m_purchasingCamo = false;
		m_purchasingSwatch = false;
	}

	private void EquipCamo(GameObject button)
	{
		EquipSelectedCamo();
	}

	private void EquipSwatch(GameObject button)
	{
		EquipSelectedSwatch();
	}

	/// <summary>
	/// Makes the selected camo the equipped one, so ExitScreen no longer reverts it and the buy box
	/// shows it as equipped.
	/// </summary>
	private void EquipSelectedCamo()
	{
		m_equippedCamo = m_selectedCamo;

		if(AnalyticsManager.Instance != null)
		{
			AnalyticsManager.Instance.LogEvent(new GAME_EquipCamo()  
			                                   {
				PlayerLevel = PersistentGameData.Instance.PlayerLevel,
				NoOfCamosOwned = PersistentGameData.Instance.TotalCamosPurchased,
				EquippedPaintJobName = GetSwatchName(m_equippedSwatch),
				EquippedCamoName = GetCamoName(m_equippedCamo),
				TankEquipped = PersistentGameData.Instance.CurrentTank.MetaData.TankName
			});
		}

		UpdateCamoBuyBox();
	}

	private void EquipSelectedSwatch()
	{
		m_equippedSwatch = m_selectedSwatchIndex;

		if(AnalyticsManager.Instance != null)
		{
			AnalyticsManager.Instance.LogEvent(new GAME_EquipPaintJob() 
			                                   {
				PlayerLevel = PersistentGameData.Instance.PlayerLevel,
				NoOfPaintJobsOwned = PersistentGameData.Instance.TotalSwatchesPurchased,
				EquippedPaintJobName = GetSwatchName(m_equippedSwatch),
				EquippedCamoName = GetCamoName(m_equippedCamo),
				TankEquipped = PersistentGameData.Instance.CurrentTank.MetaData.TankName
			});
		}

		UpdateSwatchBuyBox();
	}

	/// <summary>
	/// The delivered item could be a camo or a swatch, so both boxes are refreshed.
	/// </summary>
	private void OnItemDelivered(string shopItem)
	{
		UpdateCamoBuyBox();
		UpdateSwatchBuyBox();
	}
	
	/// <summary>
	/// Returns true when nothing is pending. If the selection differs from what is equipped, it
	/// shows a stay-or-exit popup and returns false. Choosing exit equips the previewed camo and
	/// swatch before going back.
	/// </summary>
	private bool OnToolbarBackPressed()
	{
		if(m_equippedCamo != m_selectedCamo || m_equippedSwatch != m_selectedSwatchIndex)
		{
			TwoButtonPopup popup = PopupManager.Instance.CreatePopUpMessage("TwoButtonPopup") as TwoButtonPopup;
			if(popup != null)
			{
				popup.AcceptButton = "id_personalise_stay";
				popup.RejectButton = "id_personalise_exit";
				popup.BodyID = "id_personalise_changes_confirm";
				popup.PopupDisplayMode = TwoButtonPopup.DisplayMode.NoImage;
                popup.OnReject += () => { EquipSelectedCamo(); EquipSelectedSwatch(); FrontendManager.Instance.GoBack(); };
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Maps a full list swatch index to a button position in the current row. For example, if
	/// buttons show swatches 2, 5 and 7, index 5 gives position 1. It returns 0 when no button
	/// matches.
	/// </summary>
	private int GetButtonForSwatchIndex(int swatchIndex)
	{
		int buttonIndex = 0;
		for(int i=0; i<m_swatchButtons.Count; ++i)
		{
			if(m_swatchButtons[i].SwatchIndex == swatchIndex)
			{
				buttonIndex = i;
				break;
			}
		}
		return buttonIndex;
	}

	/// <summary>
	/// Shows either a purchase offer or equip and equipped buttons for one item.
	/// </summary>
	[Serializable]
	public class PersonaliseBuyBox
	{
		[SerializeField] private GameObject m_purchaseBoxRoot;
		[SerializeField] private PurchaseBoxController m_purchaseBoxController;
		[SerializeField] private GameObject m_equippedButtonRoot;
		[SerializeField] private GameObject m_equipButtonRoot;
		[SerializeField] private GameObject m_equipBackgroundRoot;

		/// <summary>
		/// Whatever handler is set when Init runs is subscribed to the controller's delivery event.
		/// </summary>
		public Action<string> OnItemDelivered;

		public void Init()
		{
			m_purchaseBoxController.ShopItemDelivered += OnItemDelivered;
		}

		public void Destroy()
		{
			m_purchaseBoxController.ShopItemDelivered -= OnItemDelivered;
		}

		public void Refresh(ShopItem shopItem, bool isEquipped)
		{
			// An item with no shop entry or no positive price cannot be bought and is treated as
			// owned. For example, CashAmount 0 and GoldAmount 0 gives canPurchase false, so
			// isPurchased is true and the equip controls are shown.
			bool canPurchase = shopItem != null && (shopItem.CashAmount > 0 || shopItem.GoldAmount > 0);
			bool isPurchased = canPurchase ? shopItem.IsPurchased : true;
			m_purchaseBoxRoot.SetActive(canPurchase && !isPurchased);
			
			if(canPurchase && !isPurchased)
			{
				m_purchaseBoxController.Setup(shopItem);
				m_equipButtonRoot.SetActive(false);
				m_equippedButtonRoot.SetActive(false);
				m_equipBackgroundRoot.SetActive(false);
			}
			else if(isPurchased)
			{
				m_equipButtonRoot.SetActive(!isEquipped);
				m_equippedButtonRoot.SetActive(isEquipped);
				m_equipBackgroundRoot.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Plays the fade-on and fade-off clips for the swatch tap hint.
	/// </summary>
	[Serializable]
	private class TapSwatchPrompt
	{
		[SerializeField] private Animation m_animation;
		[SerializeField] private AnimationClip m_fadeOnClip;
		[SerializeField] private AnimationClip m_fadeOffClip;
		 /// <summary>
		 /// Starts false, so the first FadeOn plays its clip. Repeated calls in the same state play
		 /// nothing.
		 /// </summary>
		 bool m_isOn;
		
		public void FadeOn()
		{
			if(!m_isOn)
			{
				m_animation.clip = m_fadeOnClip;
				m_animation.Play();
				m_isOn = true;
			}
		}

		public void FadeOff()
		{
			if(m_isOn)
			{
				m_animation.clip = m_fadeOffClip;
				m_animation.Play();
				m_isOn = false;
			}
		}
	}

	/// <summary>
	/// Ignored while a shuffle is running. Both flags are set before either shuffle starts, so the
	/// tank is rebuilt once, after both rows have finished scrolling.
	/// </summary>
	private void OnShufflePressed(GameObject button)
	{
		if(!IsShuffling)
		{
			m_swatchTapPrompt.FadeOff();
			m_isShufflingCamos = true;
			m_isShufflingSwatches = true;
			ShuffleCamo();
			ShuffleSwatch();
		}
	}

	private void ShuffleCamo()
	{
		// The new camo is redrawn until it differs from the current one. With a single button the
		// loop is skipped and the same camo is reselected.
		int camoIndex = UnityEngine.Random.Range(0, m_camoButtons.Count);
		while (camoIndex == m_selectedCamo && m_camoButtons.Count > 1)
		{
			camoIndex = UnityEngine.Random.Range(0, m_camoButtons.Count);
		}

		ChangeCamo(m_camoButtons[camoIndex].gameObject, true, false);
	}

	private void ShuffleSwatch()
	{
		// Picks a tab index from 0 to 3. m_shouldUpdateTank is raised around the tab change so the
		// category switch does not rebuild the tank during the shuffle.
		int categoryIndex = UnityEngine.Random.Range(0, 4);
		m_shouldUpdateTank = true;
		m_tabController.ChangeTab(categoryIndex);
		m_shouldUpdateTank = false;

		int swatchIndex = UnityEngine.Random.Range(0, m_swatchButtons.Count);
		while (swatchIndex == m_selectedSwatchButton && m_swatchButtons.Count > 1)
		{
			swatchIndex = UnityEngine.Random.Range(0, m_swatchButtons.Count);
		}

		// The random colour order, 0 to 5, is stored under the swatch's full list index before
		// ChangeSwatch, so the button and the later UpdateTank both pick it up.
		int swatchOrderIndex = UnityEngine.Random.Range(0, 6);
		m_swatchOrders[m_swatchButtons[swatchIndex].SwatchIndex] = swatchOrderIndex;
		ChangeSwatch(m_swatchButtons[swatchIndex].gameObject, false, true, false);

	}

	private string GetCamoName(int index)
	{
		// Names come from the current tank in PersistentGameData, not the screen's Tank field. A
		// missing shop item gives an empty string.
		ShopItem camoShopItem = PersistentGameObject.Instance.Shop.GetItem(PersistentGameData.Instance.CurrentTank.CamoList.Camos[index].ShopId);
		if (camoShopItem != null)
		{
			return Localiser.Instance.GetString(camoShopItem.NameID);
		}
		return string.Empty;
	}
	
	private string GetSwatchName(int index)
	{
		ShopItem swatchShopItem = PersistentGameObject.Instance.Shop.GetItem(PersistentGameData.Instance.CurrentTank.CamoList.SwatchList.Swatches[index].ShopId);
		if (swatchShopItem != null)
		{
			return Localiser.Instance.GetString(swatchShopItem.NameID);
		}
		return string.Empty;
	}
}
