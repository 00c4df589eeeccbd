using UnityEngine;

/// <summary>
/// The frontend's top bar: cash and gold, supplies, the deal banner, the back and store buttons and
/// the name of the tank the current screen is about.
/// </summary>
public class ToolBar : MonoBehaviour
{
    public enum ToolbarTankState
    {
        Equipped,
        ArmsDealer,
        CampaignMap,
        Upgrades
    }

    /// <summary>
    /// A screen's say on the back button: false keeps the player on the screen.
    /// </summary>
    public delegate bool BackPressed();

    public BackPressed OnBackPressed;

    [SerializeField] private GameObject m_barRoot;
    [SerializeField] private UILabel m_cashLabel;
    [SerializeField] private UILabel m_goldLabel;
    [SerializeField] private UILabel m_tankNameLabel;
    [SerializeField] private GameObject m_backButton;
    [SerializeField] private GameObject m_storeButton;
    [SerializeField] private SuppliesWidget m_suppliesWidget;
    [SerializeField] private BeginnerDealBar m_dealBar;
    [SerializeField] private Animation m_animation;

    private bool m_backButtonEnabled = true;
    private bool m_storeButtonEnabled = true;
    private ToolbarTankState m_tankState = ToolbarTankState.Equipped;

    public static ToolBar Instance { get; private set; }

    public BeginnerDealBar DealBar { get { return m_dealBar; } }

    public bool BackButtonEnabled
    {
        get { return m_backButtonEnabled; }
        set { m_backButtonEnabled = value; }
    }

    public bool HideBackButton
    {
        set { m_backButton.SetActive(!value); }
    }

    public bool StoreButtonEnabled
    {
        set { m_storeButtonEnabled = value; }
    }

    public bool DealBarEnabled
    {
        set { m_dealBar.gameObject.SetActive(value); }
    }

    public bool HasFinishedAnimatingSupplies
    {
        get { return m_suppliesWidget.HasFinishedAnimatingSupplies; }
    }

    public ToolbarTankState ToolbarTankDisplayState
    {
        get { return m_tankState; }
        set
        {
            m_tankState = value;
            UpdateTankName();
        }
    }

    void Awake()
    {
        Instance = this;
    }

    void OnEnable()
    {
        UpdateCashAndGoldLabels();
        UpdateTankName();
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void UpdateCashAndGoldLabels()
    {
        if (PersistentGameData.Instance != null)
        {
            m_cashLabel.text = PersistentGameData.Instance.Cash.ToString();
            m_goldLabel.text = PersistentGameData.Instance.Gold.ToString();
        }
    }

    public void HideToolbarForOptions(bool hide)
    {
        m_barRoot.SetActive(!hide);
    }

    public void HideForScreenCapture(bool hide)
    {
        m_barRoot.SetActive(!hide);
    }

    public bool IsAnimationFinished()
    {
        return m_animation == null || !m_animation.isPlaying;
    }

    private void UpdateTankName()
    {
        if (m_tankNameLabel == null || PersistentGameData.Instance == null)
        {
            return;
        }
        PlayerTank tank = m_tankState == ToolbarTankState.ArmsDealer ? PersistentGameData.Instance.SelectedArmsDealerTank : PersistentGameData.Instance.CurrentTank;
        m_tankNameLabel.text = tank != null ? tank.MetaData.TankName : string.Empty;
    }

    /// <summary>
    /// The back key on a frontend screen other than the main menu, with no popup, is the back button,
    /// unless the toolbar's journey crumb (in Update, for the same press) found a journey dialog open.
    /// </summary>
    void LateUpdate()
    {
        if (BackKeyEnums.m_activeBackKey && BackKeyEnums.m_exitBackKey && BackKeyEnums.m_gameState == gameState.Frontend
            && BackKeyEnums.m_menuState == menuState.NONE && !BackKeyEnums.m_IsJourney)
        {
            OnBackClicked(null);
            BackKeyEnums.m_exitBackKey = false;
        }
    }

    /// <summary>
    /// Goes back through the frontend history unless the back button is off, the active journey
    /// keeps the player here, or the screen's handler refuses.
    /// </summary>
    private void OnBackClicked(GameObject button)
    {
        if (!m_backButtonEnabled || (WTFJourneyManager.Instance != null && !WTFJourneyManager.Instance.AllowBack))
        {
            return;
        }
        if (OnBackPressed == null || OnBackPressed())
        {
            FrontendManager.Instance.GoBack();
        }
    }

    private void OnStoreClicked(GameObject button)
    {
        if (m_storeButtonEnabled && (WTFJourneyManager.Instance == null || WTFJourneyManager.Instance.AllowShop))
        {
            FrontendManager.Instance.Goto("Store");
        }
    }
}
