/*
 * Mirrors SuppliesSystem onto the energy HUD: slot sprites for the current count, VIP and non-VIP
 * sprites, the limited or unlimited root, and a slider showing progress to the next refill. While
 * enabled it subscribes to the system's delegates and redraws only the affected parts on each
 * change. Init draws everything once, which is needed because the handlers run only on later
 * changes. Subscription happens only if SuppliesSystem.Instance already exists when the widget is
 * enabled.
 */
using UnityEngine;

public class SuppliesWidget : MonoBehaviour {

    // Variables
    [SerializeField]
    private SupplyWidget[] m_normalEnergySlots;

    [SerializeField]
    private SupplyWidget[] m_vipEnergySlots;

    [SerializeField]
    private UISprite[] m_vipElements;

    [SerializeField]
    private UISprite[] m_nonVipElements;

    [SerializeField]
    private UISlider m_replenishSLider;

    [SerializeField]
    private GameObject m_limitedSuppliesRoot;

    [SerializeField]
    private GameObject m_unlimitedSuppliesRoot;

    /// <summary>
    /// True only when every slot in both arrays reports HasFinished; each loop stops at the first
    /// slot still animating.
    /// </summary>
    public bool HasFinishedAnimatingSupplies
    {
        get
        {
            bool anyAnimating = true;

            for( int i = 0; i < m_normalEnergySlots.Length && anyAnimating; ++i )
            {
                anyAnimating &= m_normalEnergySlots[i].HasFinished;
            }

            for( int i = 0; i < m_vipEnergySlots.Length && anyAnimating; ++i )
            {
                anyAnimating &= m_vipEnergySlots[i].HasFinished;
            }

            return anyAnimating;
        }
    }

    void OnEnable()
    {
        if( SuppliesSystem.Instance != null )
        {
            SuppliesSystem.Instance.OnEnergyDecrease += OnEnergyDecrease;
            SuppliesSystem.Instance.OnEnergyIncrease += OnEnergyIncrease;
            SuppliesSystem.Instance.OnVIPChange += OnVIPChange;
            SuppliesSystem.Instance.OnUnlimitedSuppliesChange += OnUnlimitedSuppliesChange;
        }
    }

    /// <summary>
    /// Removes the same handlers added in OnEnable, so the singleton no longer calls into a
    /// disabled widget.
    /// </summary>
    void OnDisable()
    {
        if( SuppliesSystem.Instance != null )
        {
            SuppliesSystem.Instance.OnEnergyDecrease -= OnEnergyDecrease;
            SuppliesSystem.Instance.OnEnergyIncrease -= OnEnergyIncrease;
            SuppliesSystem.Instance.OnVIPChange -= OnVIPChange;
            SuppliesSystem.Instance.OnUnlimitedSuppliesChange -= OnUnlimitedSuppliesChange;
        }
    }

	// Set the correct energy bars.
	void SetBars()
    {
        int slotsAvailable = 0;
        // Base slots fill first, so with 8 base slots VIP slot i stands for overall slot 8 + i.
        int vipSlotIndexStart = SuppliesSystem.Instance.NumberOfBaseSlots;

        if( SuppliesSystem.Instance != null )
            slotsAvailable = SuppliesSystem.Instance.CurrentEnergy;

        for( int i = 0; i < m_normalEnergySlots.Length; ++i )
        {
            m_normalEnergySlots[i].SetVisible( i < slotsAvailable );
        }

        for( int i = 0; i < m_vipEnergySlots.Length; ++i )
        {
            int slotabsolutePosition = vipSlotIndexStart + i;

            // Example: with 10 energy, base slots 0 to 7 and VIP slots 0 and 1 (overall 8 and 9)
            // show, and the rest hide.
            m_vipEnergySlots[i].SetVisible( slotabsolutePosition < slotsAvailable );
        }
    }

    void SetVIPButton()
    {
        bool isVip = false;

        // VIP state is read from PlayerProfile, not from the bool passed to OnVIPChange; without a
        // profile the non-VIP sprites show.
        if( PlayerProfile.Instance != null )
            isVip = PlayerProfile.Instance.IsVIP;

        for( int i = 0; i < m_vipElements.Length; ++i )
        {
            m_vipElements[i].enabled = isVip ;
        }

        for( int i = 0; i < m_nonVipElements.Length; i++ )
        {
            m_nonVipElements[i].enabled = !isVip;
        }
    }

    void SetUnlimitedSupplies()
    {
        bool isUnlimited = true;

        // The two roots are set to opposite states, so exactly one shows when both are assigned.
        if( m_unlimitedSuppliesRoot != null )
            m_unlimitedSuppliesRoot.SetActive( SuppliesSystem.Instance.HasUnlimitedSupplies() == isUnlimited );

        if( m_limitedSuppliesRoot != null )
            m_limitedSuppliesRoot.SetActive( !SuppliesSystem.Instance.HasUnlimitedSupplies() );
    }

    // Called by Unity when the script object is active and during game
    void Update()
    {
        if( SuppliesSystem.Instance != null )
        {
            // Inverts the remaining fraction so the slider fills as the refill nears: 2 of 8
            // minutes left gives 1 - 0.25 = 0.75.
            float timeToReplenish = 1.0f - SuppliesSystem.Instance.EstimateNormalizedTimeToReplenish;

            // A full bar shows a full slider, since SuppliesSystem keeps pushing the timer ahead
            // while full.
            if( SuppliesSystem.Instance.SuppliesFull )
                timeToReplenish = 1.0f;

            // Set the slider.
            m_replenishSLider.sliderValue = timeToReplenish;
        }
    }

    public void NGUIVIPButtonCallback( GameObject src )
    {
        // The popup opens when there is no WTFJourneyManager or when it allows VIP; otherwise the
        // tap does nothing.
        if( WTFJourneyManager.Instance == null || WTFJourneyManager.Instance.AllowVIP )
        {
            PopupManager.Instance.CreatePopUpMessage( "VIPPopup" );

            if( AnalyticsManager.Instance != null )
                AnalyticsManager.Instance.LogEvent( new MONE_ButtonTap_VIP() 
                {
                    IsVIP = PersistentGameData.Instance.IsVIP,
                    Gold = PersistentGameData.Instance.Gold,
                    Cash = PersistentGameData.Instance.Cash,
                    TriggeredFrom = FrontendManager.Instance.CurrentScreen.name,
                    PlayerLevel = PersistentGameData.Instance.PlayerLevel 
                } );
        }
    }

	// Callback for when the user taps the supplies button.
	private void SuppliesButtonCallback( GameObject src )
    {
        // Opens the supplies popup and, when analytics exists, logs the energy count at the time
        // of the tap.
        PopupManager.Instance.CreatePopUpMessage( "Supplies" );

        if( AnalyticsManager.Instance != null )
            AnalyticsManager.Instance.LogEvent( new MONE_ButtonTap_Supplies() 
            {
                SuppliesAvaliable = SuppliesSystem.Instance.CurrentEnergy,
                TriggeredFrom = FrontendManager.Instance.CurrentScreen.name,
                PlayerLevel = PersistentGameData.Instance.PlayerLevel 
            } );
    }

    /// <summary>
    /// The amount is ignored; the whole bar is redrawn from CurrentEnergy.
    /// </summary>
    public void OnEnergyIncrease( int n ) 
    {
        SetBars();
    }

    public void OnEnergyDecrease( int n ) 
    {
        SetBars();
    }

    public void OnVIPChange( bool isNowVIP )
    {
        // Bars are redrawn here because RevokeVIP can drop energy without raising
        // OnEnergyDecrease.
        SetBars();

        SetVIPButton();
    }

    void OnUnlimitedSuppliesChange( bool hasUnlimitedSupplies )
    {
        SetUnlimitedSupplies();
    }

    public void Init()
    {
        SetBars();

        SetVIPButton();

        SetUnlimitedSupplies();
    }
}
