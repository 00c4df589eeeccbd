/*
 * Keeps the player's energy count, its cap and a timed refill, and exposes them through a
 * singleton that UI such as SuppliesWidget reads and subscribes to. Awake sets defaults. Init then
 * applies the VIP cap from PlayerProfile, and only after Init does Update start adding points for
 * each elapsed ReplenishTime. Every change to the count goes through IncrementEnergy or
 * DecrementEnergy, which clamp to zero and to NumberOfSlots, flag the profile for save and fire
 * the matching delegate. While PersistentGameData reports unlimited supplies, both return without
 * any change.
 */
using UnityEngine;
using System;

// Persistent Object containing all suppliesInformation. Called because supplies is a "store" for Project MGS    
public class SuppliesSystem : MonoBehaviour
{
    // Delegates and Event Handlers for Unity Messaging System
    public delegate void EnergyIncrease( int n );
    public delegate void EnergyDecrease( int n );
    public delegate void VIPChange( bool isVip );
    public delegate void UnlimitedSuppliesChange( bool hasUnlimitedSupplies );
    public EnergyIncrease OnEnergyIncrease;
    public EnergyDecrease OnEnergyDecrease;
    public VIPChange OnVIPChange;
    public UnlimitedSuppliesChange OnUnlimitedSuppliesChange;

    // Singleton instance

    private const int c_numberOfBaseSlots = 8;
    private const int c_numberOfVIPSlots = 4;    // Don't forget to change achievements to 12 if this number changes!

    public static SuppliesSystem Instance
    {
        get
        {
            return m_instance;
        }

        private set
        {
            m_instance = value;
        }
    }

    public const int MaxSuppliesVIP = 12;

    public int NumberOfBaseSlots
    {
        get { return c_numberOfBaseSlots; }
    }

    public int NumberOfVIPSlots
    {
        // Evaluates to 8 with the constant at 4; Init and BecomeVIP use MaxSuppliesVIP, not this
        // value, as the VIP cap.
        get { return c_numberOfVIPSlots * 2; }
    }

    public int NumberOfSlots
    {
        get;
        private set;
    }

    public int CurrentEnergy
    {
        get;
        set;
    }

    public DateTime NextReplenishTime
    {
        get;
        set;
    }

    public TimeSpan ReplenishTime
    {
        get;
        private set;
    }

    public SupplyItem ReplenishItem
    {
        get
        {
            return m_replenishItem;
        }
    }

    private bool Initialized
    {
        get;
        set;
    }

    public FreeItem FreeSupplies
    {
        get
        {
            return m_freeSupplies;
        }
    }

    /// <summary>
    /// Remaining time over the full interval: with the default 8 minutes and 2 minutes left this is
    /// 0.25. It can fall below zero once NextReplenishTime passes, until Update moves it forward.
    /// </summary>
    public float EstimateNormalizedTimeToReplenish
    {
        get { return ( float )( ( NextReplenishTime - DateTime.Now ).TotalSeconds / ReplenishTime.TotalSeconds ); }
    }

    /// <summary>
    /// Exact equality is enough because the clamps in IncrementEnergy, Init and RevokeVIP keep
    /// energy at or below NumberOfSlots.
    /// </summary>
    public bool SuppliesFull
    {
        get { return CurrentEnergy == NumberOfSlots; }
    }

    [SerializeField]
    private SupplyItem m_replenishItem;

    [SerializeField]
    private int m_minutesToReplenish = 8;

    private FreeItem m_freeSupplies;

    private static SuppliesSystem m_instance;

    public void Awake() 
    {
        // Only the first instance becomes the singleton; any later one still sets up its own
        // fields below.
        if( m_instance == null ) 
            m_instance = this;

        NumberOfSlots = c_numberOfBaseSlots;
        CurrentEnergy = NumberOfSlots;
        NextReplenishTime = DateTime.Now;
        ReplenishTime = new TimeSpan( 0, m_minutesToReplenish, 0 );
        m_freeSupplies = new FreeItem( ShopItem.ShopItemType.Energy, "supplies", 1 );
    }


    /// <summary>
    /// Must run after Awake, and Update does nothing until it has run because Initialized gates the
    /// refill. It lowers a carried-over count if the cap shrank, but never fills.
    /// </summary>
    public void Init()
    {
        bool isVip = false;

        if( PlayerProfile.Instance != null )
            isVip = PlayerProfile.Instance.IsVIP;

        if( isVip )
            NumberOfSlots = MaxSuppliesVIP;
        else
            NumberOfSlots = c_numberOfBaseSlots;

        if( CurrentEnergy > NumberOfSlots )
            CurrentEnergy = NumberOfSlots;

        Initialized = true;
    }

    public void BecomeVIP()
    {
        NumberOfSlots = MaxSuppliesVIP;
        // Fills to the new cap through IncrementEnergy, so nothing is added while unlimited
        // supplies are active.
        ReplenishEnergy();

        if( OnVIPChange != null )
            OnVIPChange.Invoke( true );
    }

    public void RevokeVIP()
    {
        NumberOfSlots = c_numberOfBaseSlots;

        // Energy above the base cap is dropped without raising OnEnergyDecrease; only OnVIPChange
        // tells listeners.
        if( CurrentEnergy > NumberOfSlots )
            CurrentEnergy = NumberOfSlots;

        if( OnVIPChange != null )
            OnVIPChange.Invoke( false );
    }

    // Update the energy bar
    public void Update()
    {
        if( !Initialized )
            return;

        // While full, the timer keeps being pushed ahead, so the first refill after spending comes
        // a whole interval later.
        if( SuppliesFull )
        {
			NextReplenishTime = DateTime.Now + ReplenishTime;
		}
        else if( DateTime.Now >= NextReplenishTime )
        {
            TimeSpan timeSinceReplenishCalc = DateTime.Now - NextReplenishTime;
            // Counts every interval that passed while no update ran. With 8-minute intervals and
            // NextReplenishTime 20 minutes ago, floor(20/8) = 2, plus 1, gives 3 points. The next
            // point is then scheduled a full interval from now.
            int addEnergy = 1 + ( int )Math.Floor( timeSinceReplenishCalc.TotalSeconds / ReplenishTime.TotalSeconds );
			NextReplenishTime = DateTime.Now + ReplenishTime;
            IncrementEnergy( addEnergy );
        }
    }

    // Method that enables the player to add energy to their current pool of energy
    public void IncrementEnergy( int amount )
    {
        if( PersistentGameData.Instance.HasUnlimitedSupplies )
            return;

        // Can only increment up to the cap
        if( CurrentEnergy + amount > NumberOfSlots )
        {
            // Example: 7 of 8 with amount 3 becomes amount 1. Listeners receive this clamped
            // amount, which may be 0.
            amount = NumberOfSlots - CurrentEnergy;
        }

        CurrentEnergy += amount;

        // Also fires when nothing was added because energy was already full, such as
        // ReplenishEnergy at the cap.
        if( CurrentEnergy >= NumberOfSlots && AnalyticsManager.Instance != null )
        {
            AnalyticsManager.Instance.LogEvent( new GAME_AtFullSupplies()
            {
                PlayerLevel = PersistentGameData.Instance.PlayerLevel
            } );
        }

        if( PlayerProfile.Instance != null )
            PlayerProfile.Instance.FlagForSave();

        // Run event delegate.
        if( OnEnergyIncrease != null ) {
            OnEnergyIncrease( amount );
        }
    }

    // Method that enables the player to decrement energy from their current pool of energy.
    public void DecrementEnergy( int amount )
    {
        if( PersistentGameData.Instance.HasUnlimitedSupplies )
            return;

        // Can only decrement down to zero.
        if( CurrentEnergy - amount < 0 )
        {
            // Example: 2 left with amount 5 removes only 2.
            amount = CurrentEnergy;
        }

        CurrentEnergy -= amount;
        
        if( PlayerProfile.Instance != null )
            PlayerProfile.Instance.FlagForSave();

        // Run event delegate.
        if( OnEnergyDecrease != null ) {
            OnEnergyDecrease( amount );
        }
    }

    /// <summary>
    /// Checks to see if you have the specified amount of supplies.
    /// </summary>
    /// <param name="amount">Amount.</param>
    /// <returns><c>true</c>, if we have enough energy, <c>false</c> otherwise.</returns>
    public bool HasEnoughEnergy( int amount )
    {
        // Unlimited supplies pass any amount without reading CurrentEnergy.
        if( PersistentGameData.Instance.HasUnlimitedSupplies )
            return true;

        return CurrentEnergy >= amount;
    }

    // Method that replenishes the player's energy.
    public void ReplenishEnergy()
    {
        int amount = NumberOfSlots - CurrentEnergy;

        IncrementEnergy( amount );
    }

    public void UnlockUnlimitedSupplies()
    {
        // The flag lives in PersistentGameData, so HasUnlimitedSupplies and the early returns in
        // IncrementEnergy and DecrementEnergy all read it from there.
        PersistentGameData.Instance.HasUnlimitedSupplies = true;

        if( OnUnlimitedSuppliesChange != null )
            OnUnlimitedSuppliesChange.Invoke( true );
    }

    public void RevokeUnlimitedSupplies()
    {
        PersistentGameData.Instance.HasUnlimitedSupplies = false;

        if( OnUnlimitedSuppliesChange != null )
            OnUnlimitedSuppliesChange.Invoke( false );
    }

    public bool HasUnlimitedSupplies()
    {
        return PersistentGameData.Instance.HasUnlimitedSupplies;
    }
}
