using Elvevik.MGS.MGSClient;
using System;
using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// Class that adds additional data common to Player tanks that is not part of the base Tank class.
/// </summary>
[Serializable]
public class PlayerTank : Tank, IGameItem
{
    // Constants.
    private const int c_maxLevel = 4;

    // Fields.
    [SerializeField]
    private Upgrade m_upgrades;               // Upgrades for this tank.

    [SerializeField]
    private UpgradeMapping m_upgradeMapping;  // Value mapping for stats.

    // Unlock state for the tank (has it been purchased yet?)
    [SerializeField]
    private Tank.TankUnlockState m_unlockState = Tank.TankUnlockState.Owned;

    // Flat modifier used for tune-up power-up.
    [SerializeField]
    private float m_tuneUpEffect = 1.1f;

    public PlayerTank()
        : base()
    {
    }

    public string ShopId { get { return ID; } }

    [XmlIgnore]
    public Tank.TankUnlockState UnlockState
    {
        get
        {
            // A stored Owned is reported as Owned only when the shop records the purchase, and as
            // Unlocked otherwise. Any other stored state is returned as-is. This reads
            // PersistentGameObject.Instance, which must exist.
            if (m_unlockState == Tank.TankUnlockState.Owned)
            {
                if (PersistentGameObject.Instance.Shop.IsPurchased(ShopId))
                {
                    return TankUnlockState.Owned;
                }
                else
                {
                    return TankUnlockState.Unlocked;
                }
            }
            
            return m_unlockState;
        }
        set { m_unlockState = value; }
    }

    /// <summary>
    /// Get/Set the upgrade information for this tank.
    /// </summary>
    public Upgrade Upgrades
    {
        get { return m_upgrades; }

        set { m_upgrades = value; }
    }

    /// <summary>
    /// Gets max upgrade level that can be achieved.
    /// </summary>
    public static int MaxLevel
    {
        get { return c_maxLevel; }
    }

    /// <summary>
    /// Gets the mapping of property to stat for any upgrades that are made.
    /// </summary>
    public UpgradeMapping UpgradeMapping
    {
        get { return m_upgradeMapping; }
        
        set { m_upgradeMapping = value; }
    }

    /// <summary>
    /// Gets the flat modifier that should be applied for tune-up power-ups.
    /// </summary>
    public float TuneUpEffect
    {
        get { return m_tuneUpEffect; }
        set { m_tuneUpEffect = value; }
    }

    /// <summary>
    /// Gets whether or not the tune-up effect is active.
    /// </summary>
    public bool TuneUpIsActive { get; set; }

    /// <summary>
    /// Clones the PlayerTank with the actual unique reference values.
    /// </summary>
    /// <returns></returns>
    public override object Clone()
    {
        // MemberwiseClone is shallow. Only TargetParams gets its own copy; m_upgrades and
        // m_upgradeMapping stay shared with the original, so EquippedLevel writes in ApplyUpgrades
        // show on both.
        PlayerTank newObject = (PlayerTank)MemberwiseClone();
        newObject.TargetParams = TargetParams.Clone();
        return newObject;
    }

    /// <summary>
    /// Creates a new GameObject that is a garage instance of this tank.
    /// </summary>
    public GameObject CreateGaragePrefab()
    {
        // Make a simple new prefab instantiation.
        GameObject prefab = LoadTargetPrefab();

        // A MonoBehaviour that is disabled before its first frame gets no Start or Update calls,
        // so the garage copy creates no particle objects.
        PlayParticles particles = prefab.GetComponent<PlayParticles>();
        if (particles != null)
        {
            particles.enabled = false;
        }

        // Treads need to spin at right speed.
        TrackControlComplex complex = prefab.GetComponent<TrackControlComplex>();
        if (complex != null)
		{
			complex.GaragePhysics = true;
		}
		
        // Disable turret control unless this is the garage tank.
        TurretControl control = prefab.GetComponent<TurretControl>();
        if (control != null)
        {
            control.enabled = false;
        }

        return prefab;
    }

    /// <summary>
    /// Retrieves the current upgrade level for this tank.
    /// </summary>
    /// <returns></returns>
    public int[] GetUpgradeLevels()
    {
        if (PersistentGameData.Instance != null)
        {
            // One entry per upgrade item, in item order. Returns null when there is no persistent
            // data.
            int[] levels = new int[m_upgrades.Items.Count];

            for (int i = 0; i < m_upgrades.Items.Count; ++i)
            {
                int upgradeLevel = PersistentGameData.Instance.GetUpgradeLevelForTank(ID, i);

                levels[i] = upgradeLevel;
            }

            return levels;
        }

        return null;
    }

    /// <summary>
    /// Retrieves the current upgrade level for this tank as a string.
    /// <returns></returns>
    public string GetUpgradeLevelsString()
    {
        // Joins levels with "/"; for example {2, 0, 3} becomes "2/0/3".
        int[] levels = GetUpgradeLevels();
        string levelsString = String.Empty;
        for (int i = 0; i < levels.Length; ++i)
        {
            levelsString = levelsString + levels[i];
            if (i < (levels.Length - 1))
            {
                levelsString += "/";
            }
        }
        return levelsString;
    }

    /// <summary>
    /// Retrieves the current bought upgrade level for this tank. (In case it differs)
    /// </summary>
    /// <returns></returns>
    public int[] GetBoughtUpgradeLevels()
    {
        if (PersistentGameData.Instance != null)
        {
            int[] levels = new int[m_upgrades.Items.Count];

            for (int i = 0; i < m_upgrades.Items.Count; ++i)
            {
                int upgradeLevel = PersistentGameData.Instance.GetBoughtUpgradeLevelForTank(ID, i);

                levels[i] = upgradeLevel;
            }

            return levels;
        }

        return null;
    }

    /// <summary>
    /// Updates the base values to the current value the tank is upgraded to.
    /// </summary>
    public void ApplyUpgrades()
    {
        if (m_upgrades != null && m_upgradeMapping != null)
        {
            int[] levels = GetUpgradeLevels();

            ApplyUpgrades(levels);
        }
    }

    /// <summary>
    /// Updates the base values to the current value the tank is upgraded to.
    /// </summary>
    public void ApplyUpgrades(int[] levels)
    {
        if (m_upgrades != null && m_upgradeMapping != null)
        {
            // As the player tank is a cached value, we cache the level of the tank being updated here so
            // if we want to retrieve the bonuses we can as all mods to the tank stats that are not upgrades
            // are stored in here as well.
            if (levels != null)
            {
                // Stops at the shorter of the two lengths, so a short or long levels array neither
                // throws nor touches unmatched items.
                for (int i = 0; i < levels.Length && i < m_upgrades.Items.Count; ++i)
                {
                    m_upgrades.Items[i].EquippedLevel = levels[i];
                }
            }

            //
            // Translate properties into proper values to be used by game.
            //
            DefaultShotStrength =
                m_upgradeMapping.GetModifiedValueFloat(m_upgrades, global::UpgradeMapping.UpgradeVariable.Damage,
                                                       DefaultShotStrength);
            DefaultHitPoints =
                m_upgradeMapping.GetModifiedValueFloat(m_upgrades, global::UpgradeMapping.UpgradeVariable.Health,
                                                       DefaultHitPoints);
            ReloadRate =
                m_upgradeMapping.GetModifiedValueFloat(m_upgrades, global::UpgradeMapping.UpgradeVariable.ReloadSpeed,
                                                       ReloadRate);
            ReloadDelay =
                m_upgradeMapping.GetModifiedValueFloat(m_upgrades, global::UpgradeMapping.UpgradeVariable.ReloadDelay,
                                                       ReloadDelay);
            ReloadKnockBack =
                m_upgradeMapping.GetModifiedValueFloat(m_upgrades, global::UpgradeMapping.UpgradeVariable.KnockbackOutgoing,
                                                       ReloadKnockBack);
            AimSweetSpotEndingSize =
                m_upgradeMapping.GetModifiedValueFloat(m_upgrades, global::UpgradeMapping.UpgradeVariable.GreenMaxWidth,
                                                       AimSweetSpotEndingSize);
            AimSweetSpotStartingSize =
                m_upgradeMapping.GetModifiedValueFloat(m_upgrades, global::UpgradeMapping.UpgradeVariable.GreenMinWidth,
                                                       AimSweetSpotStartingSize);
            AimSweetSpotIncreaseRate =
                m_upgradeMapping.GetModifiedValueFloat(m_upgrades, global::UpgradeMapping.UpgradeVariable.GreenGrowth,
                                                       AimSweetSpotIncreaseRate);
            AimGoodPoorDivisionPoint =
                m_upgradeMapping.GetModifiedValueFloat(m_upgrades,
                                                       global::UpgradeMapping.UpgradeVariable.GoodPoorDivisionPoint,
                                                       AimGoodPoorDivisionPoint);
            AimMissRangeEndingSize =
                m_upgradeMapping.GetModifiedValueFloat(m_upgrades, global::UpgradeMapping.UpgradeVariable.RedMaxWidth,
                                                       AimMissRangeEndingSize);
            AimMissRangeStartingSize =
                m_upgradeMapping.GetModifiedValueFloat(m_upgrades, global::UpgradeMapping.UpgradeVariable.RedMinWidth,
                                                       AimMissRangeStartingSize);
            AimMissRangeDecreaseRate =
                m_upgradeMapping.GetModifiedValueFloat(m_upgrades, global::UpgradeMapping.UpgradeVariable.RedShrink,
                                                       AimMissRangeDecreaseRate);
            AimCursorSpeed =
                m_upgradeMapping.GetModifiedValueFloat(m_upgrades, global::UpgradeMapping.UpgradeVariable.CursorSpeed,
                                                       AimCursorSpeed);
            StrengthMultiplierForPerfect =
                m_upgradeMapping.GetModifiedValueFloat(m_upgrades, global::UpgradeMapping.UpgradeVariable.PerfectMultiplier,
                                                       StrengthMultiplierForPerfect);
            StrengthMultiplierForGood =
                m_upgradeMapping.GetModifiedValueFloat(m_upgrades, global::UpgradeMapping.UpgradeVariable.GoodMultiplier,
                                                       StrengthMultiplierForGood);
            StrengthMultiplierForPoor =
                m_upgradeMapping.GetModifiedValueFloat(m_upgrades, global::UpgradeMapping.UpgradeVariable.PoorMultiplier,
                                                       StrengthMultiplierForPoor);
            AimBarMaxDamageBonus_Perfect =
                m_upgradeMapping.GetModifiedValueFloat(m_upgrades, global::UpgradeMapping.UpgradeVariable.PerfectChargeBonus,
                                                       AimBarMaxDamageBonus_Perfect);
            AimBarMaxDamageBonus_Good =
                m_upgradeMapping.GetModifiedValueFloat(m_upgrades, global::UpgradeMapping.UpgradeVariable.GoodChargeBonus,
                                                       AimBarMaxDamageBonus_Good);
            TargetParams.FastTurretSpeed =
                m_upgradeMapping.GetModifiedValueFloat(m_upgrades, global::UpgradeMapping.UpgradeVariable.TurretRotation,
                                                       TargetParams.FastTurretSpeed);
            TargetParams.HorizontalTargetSize =
                m_upgradeMapping.GetModifiedValueFloat(m_upgrades,
                                                       global::UpgradeMapping.UpgradeVariable.AimReticuleSizeHorizontal,
                                                       TargetParams.HorizontalTargetSize);
            TargetParams.VerticalTargetSize =
                m_upgradeMapping.GetModifiedValueFloat(m_upgrades,
                                                       global::UpgradeMapping.UpgradeVariable.AimReticuleSizeVertical,
                                                       TargetParams.VerticalTargetSize);
            LockFillSpeedPerSecondOnFull =
                m_upgradeMapping.GetModifiedValueFloat(m_upgrades,
                                                       global::UpgradeMapping.UpgradeVariable.TargetLockFillRate,
                                                       LockFillSpeedPerSecondOnFull);
            LockAimingTimerInSeconds =
                m_upgradeMapping.GetModifiedValueFloat(m_upgrades,
                                                       global::UpgradeMapping.UpgradeVariable.LockTime,
                                                       LockAimingTimerInSeconds);

            // AI effects.
            AIShotChanceAffector_Perfect =
                m_upgradeMapping.GetModifiedValueFloat(m_upgrades, global::UpgradeMapping.UpgradeVariable.AIShotChance_Perfect,
                                                       AIShotChanceAffector_Perfect);
            AIShotChanceAffector_Good =
                m_upgradeMapping.GetModifiedValueFloat(m_upgrades, global::UpgradeMapping.UpgradeVariable.AIShotChance_Good,
                                                       AIShotChanceAffector_Good);
            AIShotChanceAffector_Poor =
                m_upgradeMapping.GetModifiedValueFloat(m_upgrades, global::UpgradeMapping.UpgradeVariable.AIShotChance_Poor,
                                                       AIShotChanceAffector_Poor);
        }
    }

    /// <summary>
    /// Updates the tank with a battle based effect if a power-up was used.
    /// </summary>
    public void ApplyTuneUp()
    {
        //
        // Go after stats provided by power ups. Adjust stats so that shots come in faster.
        //
        DefaultShotStrength *= TuneUpEffect;
        DefaultHitPoints *= TuneUpEffect;
        ReloadRate *= TuneUpEffect;
        AimSweetSpotEndingSize *= TuneUpEffect;
        AimSweetSpotStartingSize *= TuneUpEffect;
        // Divided rather than multiplied; with 1.1, a rate of 2 becomes about 1.818.
        AimSweetSpotIncreaseRate /= TuneUpEffect; // reciprocal
        AimMissRangeDecreaseRate *= TuneUpEffect;
        StrengthMultiplierForPerfect *= TuneUpEffect;
        StrengthMultiplierForGood *= TuneUpEffect;
        StrengthMultiplierForPoor *= TuneUpEffect;
        AimBarMaxDamageBonus_Perfect *= TuneUpEffect;
        AimBarMaxDamageBonus_Good *= TuneUpEffect;
        TargetParams.FastTurretSpeed *= TuneUpEffect;
        TargetParams.HorizontalTargetSize *= TuneUpEffect;
        TargetParams.VerticalTargetSize *= TuneUpEffect;
        LockFillSpeedPerSecondOnFull *= TuneUpEffect;
    }

    /// <summary>
    /// Resets any upgrades that have been applied to default LEVEL.
    /// </summary>
    public void RemoveUpgrades()
    {
        if (m_upgrades != null)
        {
            for (int i = 0; i < m_upgrades.Items.Count; ++i)
            {
                // -1 marks the default level. GetValueForUpgradeProperty skips negative levels.
                m_upgrades.Items[i].EquippedLevel = -1;
            }
        }
    }

    /// <summary>
    /// Retrieves a defined property value that is not affected by the player's upgrade state. If there is no valid
    /// mapping of the given key to actual stat then the value if fed back into defaults.
    /// </summary>
    /// <param name="propertyTag"></param>
    /// <returns></returns>
    public int GetValueForDefaultProperty(string propertyTag)
    {
        // Returns 0 when there are no upgrades or no property with the tag.
        int value = 0;

        if (m_upgrades != null)
        {
            Property property = m_upgrades.GetDefaultPropertyForID(propertyTag);

            if (property != null)
            {
                value = property.Value;
            }
        }

        return value;
    }

    /// <summary>
    /// Adds up the values of the properties for each of the upgrade levels that the tank supports and exists
    /// in the given tank item set.
    /// </summary>
    /// <param name="propertyTag"></param>
    /// <returns></returns>
    public int GetValueForUpgradeProperty(string propertyTag)
    {
        int value = 0;

        if (PersistentGameData.Instance != null)
        {
            //Loop through all of the tank items
            for (int i = 0; i < m_upgrades.Items.Count; ++i)
            {
                //Get the level for the tank item
                int level = PersistentGameData.Instance.GetUpgradeLevelForTank(ID, i);

                if (level >= 0)
                {
                    Property property = m_upgrades.Items[i].Levels[level].GetPropertyForID(propertyTag);

                    if (property != null)
                    {
                        value += property.Value;
                    }
                }
            }
        }

        return value;
    }

    /// <summary>
    /// Stops at the first item bought below MaxLevel. An empty item list counts as all purchased.
    /// </summary>
    public bool HaveAllUpgradesBeenPurchased()
    {
        int upgradeIndex = 0;
        for(; upgradeIndex < Upgrades.Items.Count; ++upgradeIndex)
        {
            if (PersistentGameData.Instance.GetBoughtUpgradeLevelForTank(ShopId, upgradeIndex) < MaxLevel)
                break;
        }

        if (upgradeIndex >= Upgrades.Items.Count)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Camos the shop does not offer for purchase are ignored. An empty list returns true.
    /// </summary>
    public bool HaveAllCamosBeenPurchased()
    {
        int upgradeIndex = 0;
        for (; upgradeIndex < CamoList.Camos.Count; ++upgradeIndex)
        {
            string shopId = CamoList.Camos[upgradeIndex].ShopId;
            if (PersistentGameObject.Instance.Shop.IsPurchasable(shopId) &&
                !PersistentGameObject.Instance.Shop.IsPurchased(shopId))
                break;
        }

        if (upgradeIndex >= CamoList.Camos.Count)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Same rule as for camos: only purchasable swatches that are not yet bought block the result.
    /// </summary>
    public bool HaveAllSwatchesBeenPurchased()
    {
        int upgradeIndex = 0;
        for (; upgradeIndex < CamoList.SwatchList.Swatches.Count; ++upgradeIndex)
        {
            string shopId = CamoList.SwatchList.Swatches[upgradeIndex].ShopId;
            if (PersistentGameObject.Instance.Shop.IsPurchasable(shopId) &&
                !PersistentGameObject.Instance.Shop.IsPurchased(shopId))
                break;
        }

        if (upgradeIndex >= CamoList.SwatchList.Swatches.Count)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Copies data to the object from another source.
    /// </summary>
    /// <param name="tank"></param>
    public override void Copy(Tank tank)
    {
        // Unlock state and tune-up are always copied. Upgrades and mapping are copied only when
        // the source has them, and they are shared by reference, not duplicated.
        base.Copy(tank);

        if (tank is PlayerTank)
        {
            PlayerTank player = tank as PlayerTank;
            m_unlockState = player.m_unlockState;
            m_tuneUpEffect = player.m_tuneUpEffect;

            if (player.m_upgrades != null)
            {
                m_upgrades = player.m_upgrades;
            }

            if (player.m_upgradeMapping != null)
            {
                m_upgradeMapping = player.m_upgradeMapping;
            }
        }
    }

    /// <summary>
    /// Copies new data to the object from another source if primary fields are null.
    /// </summary>
    /// <param name="tank"></param>
    public override void Merge(Tank tank)
    {
        // Fills only fields that are still null and never overwrites existing upgrade data.
        base.Merge(tank);

        if (tank is PlayerTank)
        {
            PlayerTank player = tank as PlayerTank;

            if (m_upgrades == null)
            {
                m_upgrades = player.m_upgrades;
            }

            if (m_upgradeMapping == null)
            {
                m_upgradeMapping = player.m_upgradeMapping;
            }
        }
    }
}
