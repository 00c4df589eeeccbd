/*
 * Runs the tank garage screen: it lists owned or awaiting-delivery tanks as buttons in a scrolling
 * grid, shows the selected tank, and toggles stats or info panels with a matching camera framing.
 * A selection, from a button press, grid centering or a delivery, goes through SelectTank, which
 * only records m_desiredTank and scrolls the grid. Update sees that the desired tank differs from
 * the persisted current tank and starts a camera fade. The fader's faded-out callback then assigns
 * CurrentTank, which persists the choice and refreshes the panels. EnableScreen subscribes to
 * fader, centering and shop events and ExitScreen removes them, so the two must stay paired.
 */
using UnityEngine;
using System.Collections.Generic;

public class MyTanksNew : MonoBehaviour, IFrontendScreen
{
    [SerializeField]
    private Journey m_journey;

    [SerializeField]
    private CameraFrameProvider m_cameraProvider;

    [SerializeField]
	private CameraController.Transition m_transition;

    [SerializeField]
    private MyTanksButton m_buttonPrefab;

    [SerializeField]
    private UIDraggablePanel m_dragPanel;

    [SerializeField]
    private UIGrid m_buttonGrid;

    [SerializeField]
    private TankInfoBox m_infoBox;
    [SerializeField]
    private TankStatsBox m_statsBox;

    [SerializeField]
    private PurchaseBoxController m_purchaseBox;

    [SerializeField]
    private UIButtonMessage m_infoButton;

    [SerializeField]
    private UIButtonMessage m_statsButton;

    [SerializeField]
    private AnimatedInfo m_classIcon;

    [SerializeField]
    private AnimationCurve m_fadeOutCurve;

    [SerializeField]
    private AnimationCurve m_fadeInCurve;

    /// <summary>
    /// Index 0 and index 1 are passed in order as the first two durations of Fade, so the array
    /// needs at least two entries.
    /// </summary>
    [SerializeField]
    private float[] m_fadeTimes = new float[] { 0.25f, 0.1f };

    /// <summary>
    /// Applied every frame in Update as the Y offset of the original camera provider, when that
    /// provider is a CameraLookAtScript.
    /// </summary>
    private float m_verticalOffset = 0.8f;

    /// <summary>
    /// Frame provider active when the screen was enabled; it is restored when Mode returns to None
    /// and on exit.
    /// </summary>
    private CameraFrameProvider m_originalProvider;
    private CameraController m_cameraController;
    private CameraFadeScript m_fader;


	private List<MyTanksButton> m_tankButtons;
	private UICenterOnChild m_centerOnChild;

    /// <summary>
    /// Target selection; it can lead the persisted current tank until the fade reaches its
    /// faded-out point.
    /// </summary>
    private Tank m_desiredTank;

	private enum DisplayMode
	{
		Stats,
		Info,
		None
	}

    /// <summary>
    /// Set by the info and stats handlers so the mouse-up from the same click does not reset Mode
    /// to None in Update; cleared at the end of every Update.
    /// </summary>
    private bool m_ignoreNextInput = false;

	private DisplayMode m_mode = DisplayMode.None;

    /// <summary>
    /// Consumed in Update: looked up, selected through SelectTank, then cleared.
    /// </summary>
    public static string DeliveredTankID { get; set; }

    private Tank CurrentTank
    {
        get
        {
            return PersistentGameData.Instance.CurrentTank;
        }
        set
        {
            // A null tank skips the icon and panel setup but is still passed to persistence and
            // the display refresh.
            if (value != null)
			{
				string tankClass = value.Class.ToString().ToLower();
				// Sprite name is the fixed prefix plus the lowercased class name.
				m_classIcon.gameObject.GetComponent<UISprite>().spriteName = "tank classes_" + tankClass;

                // The purchase box is bound to this tank's shop item only while its delivery is
                // pending.
                if (AwaitingDelivery(value))
                {
                    Shop shop = PersistentGameObject.Instance.Shop;
                    ShopItem item = shop.GetItem(value.ID);
                    m_purchaseBox.Setup(item);
                }

                m_infoBox.SelectedTank = value;
			    m_statsBox.SelectedTank = value;
            }

            // Persisted state is written only when the tank actually changes.
            if( value != PersistentGameData.Instance.CurrentTank )
                PersistentGameData.Instance.SetCurrentTank( value as PlayerTank ); 

            UpdateDisplay();
        }
    }

	private DisplayMode Mode
	{
		get
		{
			return m_mode;
		}
		set
		{
			// The field is assigned first because UpdateDisplay and UpdateCamera both read Mode.
			m_mode = value;
			UpdateDisplay();

			UpdateCamera();
		}
	}

	private DisplayMode PrevMode
	{
		get;
		set;
	}

    /// <summary>
    /// Last desired tank a fade was started for, so Update does not restart the fade every frame
    /// while it runs.
    /// </summary>
    private Tank m_preloadTank = null;

    // Use this for initialization
	void Start () 
    {
		// Without a FrontendManager nothing else calls EnableScreen, so the screen enables itself.
		if (FrontendManager.Instance == null)
        {
            EnableScreen(null);
        }
    }
	
    public void EnableScreen(IScreenSetupParams parameters)
    {
        if (AnalyticsManager.Instance != null)
        {
            AnalyticsManager.Instance.LogEvent<UM_EntersMyTanks>(new UM_EntersMyTanks());
        }
        if (CameraSwitch.Instance != null)
        {
            CameraSwitch.Instance.SwitchCamera(CameraSwitch.CameraScene.Garage);
        }

        gameObject.SetActive(true);
        CamoCompositor.CompressOutput = false;

        m_cameraController = Camera.main.GetComponent<CameraController>();
        if (m_cameraController != null)
        {
            // The original provider is captured only when a CameraController exists; otherwise the
            // camera switching steps are skipped.
            m_originalProvider = m_cameraController.CurrentFrameProvider;
        }

        m_fader = Camera.main.GetComponent<CameraFadeScript>();
        m_fader.OnFadedOut += OnFadeSwapTank;

        m_centerOnChild = m_buttonGrid.gameObject.GetComponent<UICenterOnChild>();
		m_centerOnChild.onFinished += OnCenterFinished;

        m_purchaseBox.ShopItemDelivered += OnShopItemDelivered;
        Shop.ItemHasBeenDelivered += OnShopItemDelivered;

        // Buttons must exist before the fallback to the first button and before GetButtonIndex
        // below.
        UpdateButtons();

        m_desiredTank = PersistentGameData.Instance.CurrentTank;
        if (m_desiredTank == null)
        {
            m_desiredTank = m_tankButtons[0].Tank;
        }

        // Assigning directly makes desired and current equal, so entering the screen swaps the
        // tank without a fade.
        CurrentTank = m_desiredTank;
        if (AwaitingDelivery(CurrentTank))
        {
            // A pending delivery forces None, the only mode that shows the purchase box.
            Mode = DisplayMode.None;
        }

        // Called explicitly because the Mode setter only runs in the branch above.
        UpdateDisplay();
		UpdateCamera();

        int buttonIndex = GetButtonIndex(m_desiredTank);

        // JumpTo places the grid on the selected button at once, unlike the animated ScrollTo used
        // for later selections.
        Utilities.JumpTo(m_dragPanel, m_buttonGrid, m_tankButtons[buttonIndex].transform );
        ToolBar.Instance.OnBackPressed = OnBackPressed;
	}

    public void EnterScreen()
    {
    }

	public void ExitScreen() 
	{
        // Cleared so a tank still pending on re-entry triggers a new fade.
        m_preloadTank = null;
		CamoCompositor.CompressOutput = true;
        m_centerOnChild.onFinished -= OnCenterFinished;
        m_fader.OnFadedOut -= OnFadeSwapTank;
        m_purchaseBox.ShopItemDelivered -= OnShopItemDelivered;
        Shop.ItemHasBeenDelivered -= OnShopItemDelivered;

        ToolBar.Instance.HideBackButton = false;
        ToolBar.Instance.BackButtonEnabled = true;

        // The camera is switched back only if a panel mode changed it.
        if (m_cameraController != null && m_cameraController.CurrentFrameProvider != m_originalProvider)
        {
            m_cameraController.SetFrameProvider(m_originalProvider, m_transition);
        }
	}

    public void DisableScreen()
    {
        ToolBar.Instance.OnBackPressed = null;
        ReleaseButtons();
        gameObject.SetActive(false);
    }

    public void PlayEnterAnimation()
    {
    }

    public void PlayExitAnimation()
    {
    }

    void Update()
    {
        // A fade starts once per new desired tank; for example, choosing tank B while A is current
        // sets m_preloadTank to B, and later frames skip this until the swap.
        if (m_desiredTank != PersistentGameData.Instance.CurrentTank && m_preloadTank != m_desiredTank)
        {
            m_preloadTank = m_desiredTank;
            if (m_fader != null)
            {
                m_fader.Fade(m_fadeTimes[0], m_fadeTimes[1], 0.02f, m_fadeOutCurve, m_fadeInCurve);
            }
        }

        // A click released outside any NGUI element closes an open panel.
        if (!m_ignoreNextInput && Input.GetMouseButtonUp(0) && !FrontendManager.IsPointOverNGUIElement(Input.mousePosition) && Mode != DisplayMode.None)
        {
            Mode = DisplayMode.None;
        }

        // The purchase box is refreshed every frame while it is shown.
        if (m_purchaseBox.gameObject.activeInHierarchy)
        {
            m_purchaseBox.Refresh();
        }

        if (!string.IsNullOrEmpty(DeliveredTankID))
        {
            Tank tank = TankManager.Instance.GetTankForID(DeliveredTankID);
            SelectTank(tank);
            DeliveredTankID = null;
        }

        // Reset after this frame's click check, so the skip only covers the frame that set it.
        m_ignoreNextInput = false;

        // Set general vertical camera offset.
        if (m_originalProvider != null)
        {
            CameraLookAtScript offsetSettings = m_originalProvider as CameraLookAtScript;
            if (offsetSettings != null)
            {
                offsetSettings.DesiredOffset = new Vector3(0.0f, m_verticalOffset, 0.0f);
            }
        }
    }

    #region Button Handlers

    /// <summary>
    /// Returning false blocks the back action; a pending delivery opens the delivery popup instead
    /// of leaving.
    /// </summary>
    private bool OnBackPressed()
    {
        // Block back button when awaiting delivery
        if (AwaitingDelivery(CurrentTank))
        {
            OpenDeliveryPopup();
            return false;
        }

        return ToolBar.Instance.BackButtonEnabled;
    }

    /// <summary>
    /// Runs when the screen is fully faded out, so the tank swap is hidden, and re-enables the back
    /// button disabled in OnSelectTankButton.
    /// </summary>
    private void OnFadeSwapTank()
    {
        CurrentTank = m_desiredTank;
        ToolBar.Instance.BackButtonEnabled = true;
    }

    /// <summary>
    /// Rebuilds the button list from scratch, destroying any previous buttons first.
    /// </summary>
    private void UpdateButtons()
    {
        ReleaseButtons();
        m_tankButtons = new List<MyTanksButton>();

        if (TankManager.Instance != null)
        {
            Shop shop = PersistentGameObject.Instance.Shop;
            // Sorting a copy leaves the manager's own list in its order.
            List<Tank> tanks = new List<Tank>(TankManager.Instance.Tanks);
            tanks.Sort(TankManager.TankSortComparison);

            foreach (Tank tank in tanks)
            {
                // Pre-purchased vehicle check.
                bool showTank = false;
                // With no FrontendManager every tank is listed, regardless of ownership.
                if (FrontendManager.Instance == null) // In testing scenes
                {
                    showTank = true;
                }
                else if (shop.IsPurchased(tank.ID) || AwaitingDelivery(tank))
                {
                    showTank = true;
                }
                
                // Continue if is allowed to be shown.
                if (showTank == true)
                {
                    MyTanksButton newButton = Instantiate(m_buttonPrefab) as MyTanksButton;
                    m_tankButtons.Add(newButton);
                    newButton.Tank = tank;
                    newButton.transform.parent = m_buttonGrid.transform;
                    newButton.transform.localScale = Vector3.one;

                    // Each button sends OnSelectTankButton to this object with itself as the
                    // argument.
                    UIButtonMessage buttonMessage = newButton.GetComponent<UIButtonMessage>();
                    buttonMessage.target = gameObject;
                    buttonMessage.functionName = "OnSelectTankButton";
                }
            }
        }

        // Repositioned after every button is parented so the grid lays them out together.
        m_buttonGrid.Reposition();
        Utilities.RefreshPanels(this.gameObject);
    }

    private void ReleaseButtons()
    {
        if (m_tankButtons != null)
        {
            for(int i = 0; i < m_tankButtons.Count; i++)
            {
                // Detached first because Destroy is deferred to the end of the frame, and the grid
                // would otherwise still see these children.
                m_tankButtons[i].gameObject.transform.parent = null;
                Destroy( m_tankButtons[i].gameObject );
            }
            m_tankButtons = null;
        }
    }

    private bool AwaitingDelivery(Tank tank)
    {
        return PersistentGameData.Instance.IsWaitingForDelivery(tank.ID);
    }

    /// <summary>
    /// Pressing the tank that is already current leaves the screen; pressing another tank starts
    /// selecting it.
    /// </summary>
    private void OnSelectTankButton(GameObject button)
    {
        MyTanksButton tankButton = button.GetComponent<MyTanksButton>();
        if (tankButton != null)
        {
            if (tankButton.Tank == CurrentTank) //selecting an already selected tank return to the previous page
            {
                //check to make sure it hasn't already been awarded
                if (!AwaitingDelivery(tankButton.Tank))
                {
                    if (FrontendManager.Instance != null)
                    {
                        // When this screen's journey is active, the history is reset to MainMenu
                        // and the garage opened instead of a plain back step.
                        if (m_journey != null && JourneyManager.Instance != null && JourneyManager.Instance.ActiveJourney == m_journey)
                        {
                            FrontendManager.Instance.SetHistory(new string[] { "MainMenu" });
                            FrontendManager.Instance.Goto("Garage", true);
                        }
                        else
                        {
                            FrontendManager.Instance.GoBack();
                        }
                    }
                }
                else
                {
                    OpenDeliveryPopup();
                }
            }
            else //selecting a different tank, switch to that tank model 
            {
                Utilities.ScrollTo( m_dragPanel, m_buttonGrid, tankButton.transform );
                SelectTank(tankButton.Tank);
                // Back stays disabled until OnFadeSwapTank completes the swap.
                ToolBar.Instance.BackButtonEnabled = false;
            }
        }
    }

    private void OpenDeliveryPopup()
    {
        Mode = DisplayMode.None;
        // Switches to None so the purchase box is visible before its deliver action runs.
        m_purchaseBox.OnDeliverClicked(null);
    }

    #endregion // Button Handlers

    #region Tank Handlers

    /// <summary>
    /// Linear search by reference; returns -1 when the tank has no button.
    /// </summary>
    private int GetButtonIndex(Tank tank)
    {
        for( int i = 0; i < m_tankButtons.Count; i++ )
        {
            if( m_tankButtons[i].Tank == tank )
            {
                return i;
            }
        }

        return -1;
    }

	/// <summary>
	/// Fires when grid centering settles, for example after a drag, and selects whichever tank
	/// button ended up centered.
	/// </summary>
	private void OnCenterFinished()
	{
        GameObject centered = m_centerOnChild.centeredObject;
        if (centered != null)
        {
            MyTanksButton tankButton = centered.GetComponent<MyTanksButton>();
            if (tankButton != null)
            {
                SelectTank(tankButton.Tank);
            }
        }
	}

    /// <summary>
    /// Only records the desired tank and scrolls; the actual swap waits for the fade in Update.
    /// </summary>
    private void SelectTank(Tank tank)
    {
        GameObject centered = m_centerOnChild.centeredObject;

        MyTanksButton currentButton = null;
        if (centered != null)
        {
            currentButton = centered.GetComponent<MyTanksButton>();
        }

        m_desiredTank = tank;

        // Scrolling is skipped when the centered button already holds this tank, so a selection
        // coming from OnCenterFinished does not scroll again.
        if (currentButton == null || currentButton.Tank != tank)
        {
            int buttonIndex = GetButtonIndex(tank);
            Utilities.ScrollTo( m_dragPanel, m_buttonGrid, m_tankButtons[ buttonIndex ].transform );
        }
    }

    #endregion // Tank Handlers

    #region Button Animation Handlers
	
	private void OnInfoButtonPressed(GameObject button)
	{
		// Switches to Info from any other mode; pressing it while Info is open does nothing.
		if (Mode != DisplayMode.Info)
		{
			Mode = DisplayMode.Info;
            m_ignoreNextInput = true;
		}
	}

	private void OnStatsOnButtonPressed(GameObject button)
	{
		// Stats opens from None or Info and is a no-op while already in Stats.
		if (Mode == DisplayMode.None)
		{
			Mode = DisplayMode.Stats;
            m_ignoreNextInput = true;
		}
		else if (Mode == DisplayMode.Info)
		{
			Mode = DisplayMode.Stats;
            m_ignoreNextInput = true;
		}
	}
    #endregion
    #region UI Updating Functions

    /// <summary>
    /// Delivery events from the purchase box and the shop both land here; only tank items with a
    /// button in the grid are refreshed.
    /// </summary>
    private void OnShopItemDelivered(string shopID)
    {
        Shop shop = PersistentGameObject.Instance.Shop;
        ShopItem item = shop.GetItem(shopID);
        if (item != null)
        {
            if (item.ItemType == ShopItem.ShopItemType.Tank)
            {
                Tank tank = TankManager.Instance.GetTankForID(shopID);
                int tankIndex = GetButtonIndex(tank);

                if (tankIndex != -1)
                {
                    m_tankButtons[tankIndex].Refresh();
                    UpdateDisplay();
                }
            }
        }
    }
    #endregion
    #region Display Handlers
    /// <summary>
    /// Shows the panels for the current mode: None hides both boxes and the class icon, and the
    /// others show one box plus the icon.
    /// </summary>
    private void UpdateDisplay()
    {
        switch(Mode)
        {
		    case DisplayMode.None:
            {
                m_statsBox.Hide();
                m_infoBox.Hide();

                m_statsButton.gameObject.SetActive(true);

                // The purchase box appears only in None and only for a tank still awaiting
                // delivery.
                if (AwaitingDelivery(CurrentTank))
                {
                    m_purchaseBox.gameObject.SetActive(true);
                }
                else
                {
                    m_purchaseBox.gameObject.SetActive(false);
                }
                m_classIcon.Hide();
            }
            break;
            case DisplayMode.Stats:
            {
                m_statsButton.gameObject.SetActive(false);

                m_statsBox.Show();
                m_infoBox.Hide();

                m_purchaseBox.gameObject.SetActive(false);
                m_classIcon.Show();
            }
            break;
            case DisplayMode.Info:
            {
                m_statsButton.gameObject.SetActive(false);

                m_statsBox.Hide();
                m_infoBox.Show();

                m_purchaseBox.gameObject.SetActive(false);
                m_classIcon.Show();
            }
            break;
        }

        PrevMode = Mode;
    }

    /// <summary>
    /// None uses the original framing and any panel mode uses m_cameraProvider; the provider is set
    /// only when it differs from the current one.
    /// </summary>
    private void UpdateCamera()
    {
        if (m_cameraController != null)
        {
            if (Mode == DisplayMode.None && m_cameraController.CurrentFrameProvider != m_originalProvider)
            {
                m_cameraController.SetFrameProvider(m_originalProvider, m_transition);
            }
            else if (Mode != DisplayMode.None && m_cameraController.CurrentFrameProvider != m_cameraProvider)
            {
                m_cameraController.SetFrameProvider(m_cameraProvider, m_transition);
            }
        }
    }

    #endregion // Display Handlers
}
