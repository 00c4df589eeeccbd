/*
 * Holds one tank's stats as an asset and turns it into a battle object. LoadTargetPrefab
 * instantiates the prefab named by the asset, and CreateInGameTank makes sure the result carries a
 * TankObject pointing back here, then lets a CamoCompositor paint it. A TPI number is cached
 * together with the upgrade levels and tune-up flag it was stored with. Callers check IsTPIDirty
 * with their current inputs and, when it returns true, store a new value through SetTPI. Clone,
 * Copy and Merge duplicate or combine tanks, and each gives the receiver its own copy of the
 * target params.
 */
using System;
using UnityEngine;

/// <summary>
/// The data of one tank, shared by player and enemy tanks: identity, looks and every battle stat.
/// </summary>
[Serializable]
public class Tank : ScriptableObject, ICloneable
{
    /// <summary>
    /// Unity stores enum fields by their integer value, so reordering or inserting members changes
    /// what saved tank assets read back as.
    /// </summary>
    public enum TankClass
    {
        Gladiator,
        Mauler,
        Legion,
        Titan,
        Lieutenant,
        Boss
    }

    /// <summary>
    /// Like TankClass, saved by integer value, so member order must stay fixed.
    /// </summary>
    public enum TankUnlockState
    {
        Locked,
        Unlocked,
        Owned
    }

    /// <summary>
    /// Also part of every TankStats prefs key, so changing it switches which saved record a tank
    /// reads.
    /// </summary>
    [SerializeField] private string m_id = string.Empty;
    [SerializeField] private int m_tier = 0;
    [SerializeField] private string m_description = string.Empty;
    [SerializeField] private string m_atlasImageName = string.Empty;
    [SerializeField] private TankClass m_class = TankClass.Gladiator;
    /// <summary>
    /// Shared asset reference: Clone and Copy leave both tanks pointing at the same metadata, and
    /// Merge fills it only when this tank has none.
    /// </summary>
    [SerializeField] private TankMetaData m_metaData;
    [SerializeField] private CamoList m_camoList;
    /// <summary>
    /// Path handed to Resources.Load in LoadTargetPrefab, and also the name given to the spawned
    /// instance.
    /// </summary>
    [SerializeField] private string m_prefabName = string.Empty;
    [SerializeField] private string m_engineSFXName = string.Empty;
    [SerializeField] private int m_defaultCamo = 0;
    [SerializeField] private int m_defaultSwatch = 0;
    [SerializeField] private int m_defaultSwatchOrder = 0;
    [SerializeField] private int m_premiumCamo = 0;
    [SerializeField] private int m_premiumSwatch = 0;
    [SerializeField] private int m_premiumSwatchOrder = 0;
    /// <summary>
    /// The only field that Clone, Copy and Merge give the receiver its own copy of; the other
    /// references stay shared.
    /// </summary>
    [SerializeField] private IM2_TargetParams m_targetParams = new IM2_TargetParams();

    [SerializeField] private float m_defaultShotStrength = 10f;
    [SerializeField] private float m_defaultHitPoints = 100f;
    [SerializeField] private float m_tankPower = 1f;
    [SerializeField] private float m_reloadRate = 1f;
    [SerializeField] private float m_reloadDelay = 0f;
    [SerializeField] private float m_reloadKnockBack = 0.1f;
    [SerializeField] private float m_startReloadPosition = 0f;

    [SerializeField] private float m_aimSweetSpotStartingSize = 0.1f;
    [SerializeField] private float m_aimSweetSpotEndingSize = 0.2f;
    [SerializeField] private float m_aimSweetSpotIncreaseRate = 1f;
    [SerializeField] private float m_aimMissRangeStartingSize = 0.4f;
    [SerializeField] private float m_aimMissRangeEndingSize = 0.2f;
    [SerializeField] private float m_aimMissRangeDecreaseRate = 1f;
    [SerializeField] private float m_aimGoodPoorDivisionPoint = 0.5f;
    [SerializeField] private float m_aimCursorSpeed = 1f;
    [SerializeField] private float m_aimBarMaxDamageBonus_Perfect = 0f;
    [SerializeField] private float m_aimBarMaxDamageBonus_Good = 0f;
    [SerializeField] private float m_aimBarMaxDamageBonus_Poor = 0f;
    /// <summary>
    /// When left null, GetAimBarBonusCurveAmount falls back to a straight clamped line.
    /// </summary>
    [SerializeField] private AnimationCurve m_aimBarBonusCurve;

    [SerializeField] private float m_strengthMultiplierForPerfect = 1.5f;
    [SerializeField] private float m_strengthMultiplierForGood = 1f;
    [SerializeField] private float m_strengthMultiplierForPoor = 0.5f;
    [SerializeField] private float m_strengthMultiplierForMiss = 0f;

    [SerializeField] private float m_knockbackForPerfect = 1f;
    [SerializeField] private float m_knockbackForGood = 0.5f;
    [SerializeField] private float m_knockbackForPoor = 0.25f;

    [SerializeField] private float m_aiOddsForPerfect = 0.2f;
    [SerializeField] private float m_aiOddsForGood = 0.4f;
    [SerializeField] private float m_aiOddsForPoor = 0.3f;
    [SerializeField] private float m_aiShotChanceAffector_Perfect = 1f;
    [SerializeField] private float m_aiShotChanceAffector_Good = 1f;
    [SerializeField] private float m_aiShotChanceAffector_Poor = 1f;

    [SerializeField] private float m_lockFillSpeedPerSecondOnFull = 1f;
    [SerializeField] private float m_lockAimingTimerInSeconds = 3f;

    // Cached TPI and the state it was worked out for.
    private int m_tpi = -1;
    /// <summary>
    /// Holds a clone of the array passed to SetTPI, so a caller that later edits its own array
    /// still sees IsTPIDirty report the change.
    /// </summary>
    private int[] m_tpiLevels;
    private bool m_tpiTuneUp;
    /// <summary>
    /// False until the first SetTPI and set false again by Copy. It carries no SerializeField, so
    /// Copy's reflection loop never copies it, or the other cache fields, from the source tank.
    /// </summary>
    private bool m_tpiSet;

    public string ID { get { return m_id; } set { m_id = value; } }
    public int Tier { get { return m_tier; } set { m_tier = value; } }
    public string Description { get { return m_description; } set { m_description = value; } }
    public string AtlasImageName { get { return m_atlasImageName; } set { m_atlasImageName = value; } }
    public TankClass Class { get { return m_class; } set { m_class = value; } }
    public TankMetaData MetaData { get { return m_metaData; } set { m_metaData = value; } }
    public CamoList CamoList { get { return m_camoList; } set { m_camoList = value; } }
    public string PrefabName { get { return m_prefabName; } set { m_prefabName = value; } }
    public string EngineSFXName { get { return m_engineSFXName; } set { m_engineSFXName = value; } }
    public int DefaultCamo { get { return m_defaultCamo; } set { m_defaultCamo = value; } }
    public int DefaultSwatch { get { return m_defaultSwatch; } set { m_defaultSwatch = value; } }
    public int DefaultSwatchOrder { get { return m_defaultSwatchOrder; } set { m_defaultSwatchOrder = value; } }
    public int PremiumCamo { get { return m_premiumCamo; } set { m_premiumCamo = value; } }
    public int PremiumSwatch { get { return m_premiumSwatch; } set { m_premiumSwatch = value; } }
    public int PremiumSwatchOrder { get { return m_premiumSwatchOrder; } set { m_premiumSwatchOrder = value; } }
    public IM2_TargetParams TargetParams { get { return m_targetParams; } set { m_targetParams = value; } }

    public float DefaultShotStrength { get { return m_defaultShotStrength; } set { m_defaultShotStrength = value; } }
    public float DefaultHitPoints { get { return m_defaultHitPoints; } set { m_defaultHitPoints = value; } }
    /// <summary>
    /// Read-only alias of the base hit points, not a running value that drops during battle.
    /// </summary>
    public float Health { get { return m_defaultHitPoints; } }
    public float TankPower { get { return m_tankPower; } set { m_tankPower = value; } }
    /// <summary>
    /// Auto-property whose backing field has no SerializeField, so Copy skips it, while
    /// MemberwiseClone in Clone does carry it over.
    /// </summary>
    public float TargetHitPoints { get; set; }
    public float ReloadRate { get { return m_reloadRate; } set { m_reloadRate = value; } }
    public float ReloadDelay { get { return m_reloadDelay; } set { m_reloadDelay = value; } }
    public float ReloadKnockBack { get { return m_reloadKnockBack; } set { m_reloadKnockBack = value; } }
    public float StartReloadPosition { get { return m_startReloadPosition; } set { m_startReloadPosition = value; } }

    public float AimSweetSpotStartingSize { get { return m_aimSweetSpotStartingSize; } set { m_aimSweetSpotStartingSize = value; } }
    public float AimSweetSpotEndingSize { get { return m_aimSweetSpotEndingSize; } set { m_aimSweetSpotEndingSize = value; } }
    public float AimSweetSpotIncreaseRate { get { return m_aimSweetSpotIncreaseRate; } set { m_aimSweetSpotIncreaseRate = value; } }
    public float AimMissRangeStartingSize { get { return m_aimMissRangeStartingSize; } set { m_aimMissRangeStartingSize = value; } }
    public float AimMissRangeEndingSize { get { return m_aimMissRangeEndingSize; } set { m_aimMissRangeEndingSize = value; } }
    public float AimMissRangeDecreaseRate { get { return m_aimMissRangeDecreaseRate; } set { m_aimMissRangeDecreaseRate = value; } }
    public float AimGoodPoorDivisionPoint { get { return m_aimGoodPoorDivisionPoint; } set { m_aimGoodPoorDivisionPoint = value; } }
    public float AimCursorSpeed { get { return m_aimCursorSpeed; } set { m_aimCursorSpeed = value; } }
    public float AimBarMaxDamageBonus_Perfect { get { return m_aimBarMaxDamageBonus_Perfect; } set { m_aimBarMaxDamageBonus_Perfect = value; } }
    public float AimBarMaxDamageBonus_Good { get { return m_aimBarMaxDamageBonus_Good; } set { m_aimBarMaxDamageBonus_Good = value; } }
    public float AimBarMaxDamageBonus_Poor { get { return m_aimBarMaxDamageBonus_Poor; } set { m_aimBarMaxDamageBonus_Poor = value; } }

    public float StrengthMultiplierForPerfect { get { return m_strengthMultiplierForPerfect; } set { m_strengthMultiplierForPerfect = value; } }
    public float StrengthMultiplierForGood { get { return m_strengthMultiplierForGood; } set { m_strengthMultiplierForGood = value; } }
    public float StrengthMultiplierForPoor { get { return m_strengthMultiplierForPoor; } set { m_strengthMultiplierForPoor = value; } }
    public float StrengthMultiplierForMiss { get { return m_strengthMultiplierForMiss; } set { m_strengthMultiplierForMiss = value; } }

    public float KnockbackForPerfect { get { return m_knockbackForPerfect; } set { m_knockbackForPerfect = value; } }
    public float KnockbackForGood { get { return m_knockbackForGood; } set { m_knockbackForGood = value; } }
    public float KnockbackForPoor { get { return m_knockbackForPoor; } set { m_knockbackForPoor = value; } }

    public float AIOddsForPerfect { get { return m_aiOddsForPerfect; } set { m_aiOddsForPerfect = value; } }
    public float AIOddsForGood { get { return m_aiOddsForGood; } set { m_aiOddsForGood = value; } }
    public float AIOddsForPoor { get { return m_aiOddsForPoor; } set { m_aiOddsForPoor = value; } }
    public float AIShotChanceAffector_Perfect { get { return m_aiShotChanceAffector_Perfect; } set { m_aiShotChanceAffector_Perfect = value; } }
    public float AIShotChanceAffector_Good { get { return m_aiShotChanceAffector_Good; } set { m_aiShotChanceAffector_Good = value; } }
    public float AIShotChanceAffector_Poor { get { return m_aiShotChanceAffector_Poor; } set { m_aiShotChanceAffector_Poor = value; } }

    public float LockFillSpeedPerSecondOnFull { get { return m_lockFillSpeedPerSecondOnFull; } set { m_lockFillSpeedPerSecondOnFull = value; } }
    public float LockAimingTimerInSeconds { get { return m_lockAimingTimerInSeconds; } set { m_lockAimingTimerInSeconds = value; } }

    /// <summary>
    /// Reads -1 until SetTPI is first called.
    /// </summary>
    public int TPI { get { return m_tpi; } }

    /// <summary>
    /// Damage this tank takes from a shot of the given strength.
    /// </summary>
    public float GetDamage(float shotStrength)
    {
        // Strength passes through unchanged, with no tank stat applied: a shot of 25 deals 25.
        return shotStrength;
    }

    /// <summary>
    /// Where the reload bar starts after a lock-on of the given quality (0..1).
    /// </summary>
    public float GetReloadPosition(float lockOnResult)
    {
        // The quality is clamped first: with a start position of 0.8, a result of 0.5 gives 0.4,
        // 1.5 gives 0.8 and -0.3 gives 0.
        return m_startReloadPosition * Mathf.Clamp01(lockOnResult);
    }

    /// <summary>
    /// Share of the aim-bar bonus given at time t (0..1) of the sweet-spot timer; linear without a curve.
    /// </summary>
    public float GetAimBarBonusCurveAmount(float t)
    {
        // Without a curve, t is clamped, so 1.3 gives 1 and -0.2 gives 0.
        return m_aimBarBonusCurve != null ? m_aimBarBonusCurve.Evaluate(t) : Mathf.Clamp01(t);
    }

    public GameObject LoadTargetPrefab()
    {
        // The path is relative to a Resources folder.
        GameObject prefab = (GameObject)Resources.Load(m_prefabName, typeof(GameObject));
        GameObject instance = (GameObject)UnityEngine.Object.Instantiate(prefab);
        // Replaces the "(Clone)" suffix Unity adds to instantiated objects with the plain prefab
        // name.
        instance.name = m_prefabName;
        return instance;
    }

    /// <summary>
    /// Builds the battle object of this tank, painted with its default camo or the player's own.
    /// </summary>
    public TankObject CreateInGameTank(bool useDefaultCamo)
    {
        // Each call spawns a new instance; nothing is pooled or reused.
        GameObject instance = LoadTargetPrefab();
        TankObject tankObject = instance.GetComponent<TankObject>();
        // A prefab without a TankObject gets one added, so callers always receive a component to
        // work with.
        if (tankObject == null)
        {
            tankObject = instance.AddComponent<TankObject>();
        }
        tankObject.Tank = this;
        CamoCompositor compositor = instance.GetComponentInChildren<CamoCompositor>();
        if (compositor != null)
        {
            // Painting happens only when the prefab has a CamoCompositor somewhere under it;
            // otherwise the tank keeps the prefab's own materials.
            compositor.Build(instance, this, useDefaultCamo);
        }
        return tankObject;
    }

    /// <summary>
    /// Reports whether the cached TPI no longer matches the given inputs, checking cheapest first.
    /// For example, with {2,1,0} cached and {2,1,1} passed under the same tune-up flag, the loop
    /// returns true at index 2.
    /// </summary>
    public bool IsTPIDirty(int[] upgradeLevels, bool applyTuneUp)
    {
        if (!m_tpiSet || m_tpiTuneUp != applyTuneUp)
        {
            return true;
        }
        if (upgradeLevels == null || m_tpiLevels == null)
        {
            // Reference comparison: two nulls count as unchanged (false), and exactly one null
            // counts as changed (true).
            return upgradeLevels != m_tpiLevels;
        }
        if (upgradeLevels.Length != m_tpiLevels.Length)
        {
            return true;
        }
        for (int i = 0; i < upgradeLevels.Length; ++i)
        {
            if (upgradeLevels[i] != m_tpiLevels[i])
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Stores the value together with the inputs it belongs to, so IsTPIDirty can later compare
    /// against them.
    /// </summary>
    public void SetTPI(int tpi, int[] upgradeLevels, bool applyTuneUp)
    {
        m_tpi = tpi;
        m_tpiLevels = upgradeLevels != null ? (int[])upgradeLevels.Clone() : null;
        m_tpiTuneUp = applyTuneUp;
        m_tpiSet = true;
    }

    /// <summary>
    /// Shallow copy: metadata, camo list, curve and the TPI levels array are shared with the
    /// source. The shared levels array is never edited in place, because SetTPI replaces it rather
    /// than writing into it.
    /// </summary>
    public virtual object Clone()
    {
        Tank newObject = (Tank)MemberwiseClone();
        // There is no null check here, so a tank whose target params are null cannot be cloned.
        newObject.m_targetParams = m_targetParams.Clone();
        return newObject;
    }

    /// <summary>
    /// Copies every value of the other tank over this one (the cached TPI is dropped).
    /// </summary>
    public virtual void Copy(Tank tank)
    {
        // Walks only the private instance fields declared on Tank (typeof(Tank), not the runtime
        // type), so fields a subclass adds are not copied.
        foreach (System.Reflection.FieldInfo field in typeof(Tank).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
        {
            if (field.IsDefined(typeof(SerializeField), false))
            {
                // Reference fields such as metadata, camo list and curve are copied as references,
                // so both tanks share those objects afterwards.
                field.SetValue(this, field.GetValue(tank));
            }
        }
        // This replaces the reference the loop just copied with a private copy; if the source's
        // params are null, this tank keeps that null.
        if (tank.m_targetParams != null)
        {
            m_targetParams = tank.m_targetParams.Clone();
        }
        // m_tpi keeps its old number, so TPI still returns it, but IsTPIDirty now reports true
        // until the next SetTPI.
        m_tpiSet = false;
    }

    /// <summary>
    /// Takes the other tank's references only where this one has none.
    /// </summary>
    public virtual void Merge(Tank tank)
    {
        // Merge fills gaps only: any reference this tank already has is kept, and no numeric field
        // is touched.
        if (m_metaData == null) m_metaData = tank.m_metaData;
        if (m_camoList == null) m_camoList = tank.m_camoList;
        if (m_targetParams == null && tank.m_targetParams != null) m_targetParams = tank.m_targetParams.Clone();
        if (m_aimBarBonusCurve == null) m_aimBarBonusCurve = tank.m_aimBarBonusCurve;
        // Both null and empty count as missing.
        if (string.IsNullOrEmpty(m_prefabName)) m_prefabName = tank.m_prefabName;
    }
}
