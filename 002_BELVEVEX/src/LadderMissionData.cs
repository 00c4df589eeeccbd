using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Authored description of one mission in a ladder; GetBattleSettings turns it into a runtime
/// BattleSettings.
/// </summary>
[Serializable]
public class LadderMissionData
{
    public enum Availability
    {
        Available,
        WrongTank,
        WrongUpgrades,
        DailyDone,
        WrongTier,
        WrongNationality
    };

    [Serializable]
    public class LadderUnlockCriteria
    {
        public string m_ladderID = string.Empty;
        public string m_missionID = string.Empty;
    }

    [SerializeField]
    private string m_missionID = string.Empty;             // Unique instance identifier

    [SerializeField]
    private string m_sceneToLoad = string.Empty;           // Name of the scene to load

    [SerializeField]
    private int m_stageIndex = 0;                          // which stage of the trial     

    [SerializeField]
    private EnvironmentData m_environmentData = null;       // Environment data

    [SerializeField]
    private int m_route = 0;                                // Route the player takes to destination

    [SerializeField]
    private int m_suppliesRequired = 0;                      // Number of supplies to complete the journey

    [SerializeField]
    private List<EnemyTank> m_targets1 = new List<EnemyTank>();             // The targets for the player to destroy (formerly enemies. - We use the same refactoring but we reference enemy set)

    [SerializeField]
    private List<EnemyTank> m_targets2 = new List<EnemyTank>();             // The targets for the player to destroy (formerly enemies. - We use the same refactoring but we reference enemy set)

    [SerializeField]
    private List<EnemyTank> m_targets3 = new List<EnemyTank>();             // The targets for the player to destroy (formerly enemies. - We use the same refactoring but we reference enemy set)

    [SerializeField]
    private List<EnemyTank> m_targets4 = new List<EnemyTank>();             // The targets for the player to destroy (formerly enemies. - We use the same refactoring but we reference enemy set)

    [SerializeField]
    private List<EnemyTank> m_targets5 = new List<EnemyTank>();             // The targets for the player to destroy (formerly enemies. - We use the same refactoring but we reference enemy set)

    [SerializeField]
    private List<PlayerTank> m_validPlayerTanks = new List<PlayerTank>();   // The tanks that can be chosen for this mission (for special game modes)

    [SerializeField]
    private int m_cashReward = 0;                           // The amount of cash received if this mission is won

    [SerializeField]
    private int m_goldReward = 0;                           // The amount of Gold received if this mission is won

    [SerializeField]
    private int m_uiBarAverageOfMission = 0;                            // Prefered Tank level (from trial writers)

    [SerializeField]
    private int m_missionTPI = 0;                           // Target TPI for this mission (from trial writers)

    [SerializeField]
    private int m_minAttack = 0;                            // min attack value of NPC of TPI for this mission

    [SerializeField]
    private int m_maxAttack = 0;                            // max attack value of NPC of TPI for this mission

    [SerializeField]
    private int m_minDefense = 0;                           // min defense value of NPC of TPI for this mission

    [SerializeField]
    private int m_maxDefense = 0;                           // max defense value of NPC of TPI for this mission

    [SerializeField]
    private int m_minAiming = 0;                            // min aiming value of NPC of TPI for this mission

    [SerializeField]
    private int m_maxAiming = 0;                            // max aiming value of NPC of TPI for this mission

    [SerializeField]
    private int m_minRecoil = 0;                            // min recoil value of NPC of TPI for this mission

    [SerializeField]
    private int m_maxRecoil = 0;                            // max recoil value of NPC of TPI for this mission

    /// <summary>
    /// -1 means no upgrade level is required.
    /// </summary>
    [SerializeField]
    private int m_upgradeLevelRequired = -1;                // Specific upgrade level the player must have for this mission to be chosen

    [SerializeField]
    private int m_upgradeItemRequired = 0;                  // Specific level of upgrade items

    [SerializeField]
    private TankMetaData.Country m_nationalityRequired = TankMetaData.Country.None;
                                                            // Specific nationality the player must have for this mission to be chosen

    [SerializeField]
    private List<LadderUnlockCriteria> m_ladderUnlockCriteria = new List<LadderUnlockCriteria>();

    [SerializeField]
    private string m_description;

    [SerializeField]
    private string m_prePopupID;

    [SerializeField]
    private string m_postWinPopupID;

    [SerializeField]
    private string m_postLosePopupID;

    [SerializeField]
    private PlayerTank[] m_playerTankOverrides;

    [SerializeField]
    private float m_aimOffsetAngle;

    /// <summary>
    /// A unique instance identifier
    /// </summary>
    public string MissionID { get { return m_missionID; } set { m_missionID = value; } }

    /// <summary>
    /// Gets or sets the stage index.
    /// </summary>
    /// <value>The stage index.</value>
    public int StageIndex
    {
        get { return m_stageIndex; }
        set { m_stageIndex = value; }
    }

    /// <summary>
    /// A text description of the specifics for this mission
    /// </summary>
    public string Description { get { return m_description; } set { m_description = value; } }

    /// <summary>
    /// A Popup to be shown before the mission begins.
    /// </summary>
    public string PrePopupID { get { return m_prePopupID; } set { m_prePopupID = value; } }

    /// <summary>
    /// A Popup to be shown after the player wins the mission.
    /// </summary>
    public string PostWinPopupID { get { return m_postWinPopupID; } set { m_postWinPopupID = value; } }

    /// <summary>
    /// A Popup to be shown after the player Loses the mission.
    /// </summary>
    public string PostLosePopupID { get { return m_postLosePopupID; } set { m_postLosePopupID = value; } }

    /// <summary>
    /// The name of the scene to load when this mission is selected
    /// </summary>
    public string SceneToLoad { get { return m_sceneToLoad; } set { m_sceneToLoad = value; } }

    /// <summary>
    /// The environment data.
    /// </summary>
    public EnvironmentData EnvironmentData
    {
        get { return m_environmentData; }
        set { m_environmentData = value; }
    }

    /// <summary>
    /// The route (according to the trial writers)
    /// </summary>
    public int Route
    {
        get { return m_route; }
        set { m_route = value; }
    }

    /// <summary>
    /// The supplies required for this trial mission
    /// </summary>
    public int SuppliesRequired
    {
        get { return m_suppliesRequired; }
        set { m_suppliesRequired = value; }
    }

    /// <summary>
    /// The targets the player will have to kill in an NPC battle 
    /// </summary>
    public List<EnemyTank> TargetsGroup1
    {
        get { return m_targets1; }
        set { m_targets1 = value; }
    }

    /// <summary>
    /// The targets the player will have to kill in an NPC battle 
    /// </summary>
    public List<EnemyTank> TargetsGroup2
    {
        get { return m_targets2; }
        set { m_targets2 = value; }
    }
    /// <summary>
    /// The targets the player will have to kill in an NPC battle 
    /// </summary>
    public List<EnemyTank> TargetsGroup3
    {
        get { return m_targets3; }
        set { m_targets3 = value; }
    }

    /// <summary>
    /// The targets the player will have to kill in an NPC battle 
    /// </summary>
    public List<EnemyTank> TargetsGroup4
    {
        get { return m_targets4; }
        set { m_targets4 = value; }
    }

    /// <summary>
    /// The targets the player will have to kill in an NPC battle 
    /// </summary>
    public List<EnemyTank> TargetsGroup5
    {
        get { return m_targets5; }
        set { m_targets5 = value; }
    }

    /// <summary>
    /// The player tanks that can be chosen for this mission (for special game modes)
    /// </summary>
    public List<PlayerTank> ValidPlayerTanks
    {
        get { return m_validPlayerTanks; }
        set { m_validPlayerTanks = value; }
    }

    /// <summary>
    /// How much cash the player will get if this mission is won
    /// </summary>
    public int CashReward
    {
        get { return m_cashReward; }
        set { m_cashReward = value; }
    }

    /// <summary>
    /// How much gold the player will get if this mission is won
    /// </summary>
    public int GoldReward
    {
        get { return m_goldReward; }
        set { m_goldReward = value; }
    }

    /// <summary>
    /// If set, This is the prefered level of tank the player should have when selecting this trial stage
    /// </summary>
    public int UIBarAverageOfMission
    {
        get { return m_uiBarAverageOfMission; }
        set { m_uiBarAverageOfMission = value; }
    }

    /// <summary>
    /// If set, The Tank Performance Indicator the player should have for the mission,
    /// To handle grindable ladders
    /// </summary>
    public int MissionTPI
    {
        get { return m_missionTPI; }
        set { m_missionTPI = value; }
    }

    /// <summary>
    /// The min Attack value of the NPC.
    /// </summary>
    public int MinAttack
    {
        get { return m_minAttack; }
        set { m_minAttack = value; }
    }

    /// <summary>
    /// The max Attack value of the NPC.
    /// </summary>
    public int MaxAttack
    {
        get { return m_maxAttack; }
        set { m_maxAttack = value; }
    }

    /// <summary>
    /// The min Defense value of the NPC.
    /// </summary>
    public int MinDefense
    {
        get { return m_minDefense; }
        set { m_minDefense = value; }
    }

    /// <summary>
    /// The max Defense value of the NPC.
    /// </summary>
    public int MaxDefense
    {
        get { return m_maxDefense; }
        set { m_maxDefense = value; }
    }

    /// <summary>
    /// The min Aiming value of the NPC.
    /// </summary>
    public int MinAiming
    {
        get { return m_minAiming; }
        set { m_minAiming = value; }
    }

    /// <summary>
    /// The max Aiming value of the NPC.
    /// </summary>
    public int MaxAiming
    {
        get { return m_maxAiming; }
        set { m_maxAiming = value; }
    }

    /// <summary>
    /// The min Recoil value of the NPC.
    /// </summary>
    public int MinRecoil
    {
        get { return m_minRecoil; }
        set { m_minRecoil = value; }
    }

    /// <summary>
    /// The max Recoil value of the NPC.
    /// </summary>
    public int MaxRecoil
    {
        get { return m_maxRecoil; }
        set { m_maxRecoil = value; }
    }

    /// <summary>
    /// The required upgrade item 
    /// </summary>
    public int UpgradeItemRequired
    {
        get { return m_upgradeItemRequired; }
        set { m_upgradeItemRequired = value; }
    }
    /// <summary>
    /// The required level of upgrade an tank must have
    /// for this stage to be chosen for random selection
    /// </summary>
    public int UpgradeLevelRequired
    {
        get { return m_upgradeLevelRequired; }
        set { m_upgradeLevelRequired = value; }
    }

    /// <summary>
    /// The required nationality for this stage to be chosen for random selection
    /// </summary>
    public TankMetaData.Country NationalityRequired
    {
        get { return m_nationalityRequired; }
        set { m_nationalityRequired = value; }
    }

    /// <summary>
    /// Ladder criteria needed to unlock this mission
    /// </summary>
    public List<LadderUnlockCriteria> UnlockCriteria
    {
        get { return m_ladderUnlockCriteria; }
        set { m_ladderUnlockCriteria = value; }
    }

    public float AimOffsetAngle
    {
        get{ return m_aimOffsetAngle; }
        set{ m_aimOffsetAngle = value; }
    }

    /// <summary>
    /// Runtime availability set by callers; it is not marked for serialisation.
    /// </summary>
    public Availability Available { get; set; }

    /// <summary>
    /// Returns a populated instance of battle settings
    /// </summary>
    /// <returns>The battle settings.</returns>
    public BattleSettings GetBattleSettings(string ladderID, int missionNumber)
    {
        // A new BattleSettings is created on every call, so each battle gets its own enemy picks.
        BattleSettings battleSettings = ScriptableObject.CreateInstance<BattleSettings>();
        // A seed of 0 is always written; the random picks below use UnityEngine.Random directly,
        // not this seed.
        battleSettings.m_battleRandomSeed = 0;
        battleSettings.m_battleScene = SceneToLoad;
        battleSettings.m_environment = EnvironmentData;
        battleSettings.m_numberOfSupplies = SuppliesRequired;
        battleSettings.m_route = Route;
        battleSettings.m_cashReward = CashReward;
        battleSettings.m_goldReward = GoldReward;
        battleSettings.LadderID = ladderID;
        battleSettings.MissionNumber = missionNumber;
        battleSettings.PostGameWinPopupID = m_postWinPopupID;
        battleSettings.PostGameLosePopupID = m_postLosePopupID;
        battleSettings.m_playerTankOverrides = m_playerTankOverrides;

        // At most one enemy is drawn at random from each non-empty group, in group order, so a
        // battle has 0 to 5 targets; empty groups are skipped.
        List<EnemyTank> validEnemies = new List<EnemyTank>();
        if(TargetsGroup1.Count > 0)
        {
            // Random.Range with int bounds excludes the upper bound, so the index is always valid.
            validEnemies.Add(TargetsGroup1[UnityEngine.Random.Range(0, TargetsGroup1.Count)]);
        }
        if(TargetsGroup2.Count > 0)
        {
            validEnemies.Add(TargetsGroup2[UnityEngine.Random.Range(0, TargetsGroup2.Count)]);
        }
        if(TargetsGroup3.Count > 0)
        {
            validEnemies.Add(TargetsGroup3[UnityEngine.Random.Range(0, TargetsGroup3.Count)]);
        }
        if(TargetsGroup4.Count > 0)
        {
            validEnemies.Add(TargetsGroup4[UnityEngine.Random.Range(0, TargetsGroup4.Count)]);
        }
        if(TargetsGroup5.Count > 0)
        {
            validEnemies.Add(TargetsGroup5[UnityEngine.Random.Range(0, TargetsGroup5.Count)]);
        }
        battleSettings.m_targets = validEnemies.ToArray();

        List<PlayerTank> validTanks = new List<PlayerTank>();
        if (ValidPlayerTanks != null && ValidPlayerTanks.Count > 0)
        {
            validTanks.AddRange(ValidPlayerTanks);
        }

        // An empty valid-tank list is stored as null rather than an empty array, so consumers can
        // treat null as no restriction.
        if (validTanks.Count > 0)
        {
            battleSettings.m_validTanks = validTanks.ToArray();
        }
        else
        {
            battleSettings.m_validTanks = null;
        }
        battleSettings.m_aimOffsetAngle = AimOffsetAngle;
        return battleSettings;
    }

    /// <summary>
    /// Input format is "ladderID:missionID" pairs separated by commas, e.g. "L1:M2,L3:M4" gives two
    /// criteria.
    /// </summary>
    public void BuildUnlockCriteria(string unlockString)
    {
        // Existing criteria are always cleared, so a null or empty string leaves the mission with
        // no unlock criteria.
        m_ladderUnlockCriteria.Clear();

        if (!string.IsNullOrEmpty(unlockString))
        {
            string[] unlockInfo = unlockString.Split(',');
            foreach(string unlockCriteria in unlockInfo)
            {
                // A pair without ':' leaves values with one element, and values[1] then throws
                // IndexOutOfRangeException.
                string[] values = unlockCriteria.Split(':');
                LadderUnlockCriteria criteria = new LadderUnlockCriteria();
                criteria.m_ladderID = values[0];
                criteria.m_missionID = values[1];
                m_ladderUnlockCriteria.Add(criteria);
            }
        }
    }
}
