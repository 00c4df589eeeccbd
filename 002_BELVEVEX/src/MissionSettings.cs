using UnityEngine;
using MobileGameServices.DtoModels;

/// <summary>
/// Carries the chosen mission from the frontend into the battle: its settings, the tanks on both
/// sides, the target being fought, the daily assignment's random tanks and the challenge played.
/// </summary>
public class MissionSettings : MonoBehaviour
{
    [SerializeField] private DailyAssignmentMapping m_dailyAssignmentMapping;
    [SerializeField] private EnvironmentData[] m_dailyEnvironments;

    private static MissionSettings ms_instance;

    private PlayerTank m_dailyPlayerTank;
    private EnemyTank m_dailyEnemyTank;

    public static MissionSettings Instance { get { return ms_instance; } }

    public BattleSettings CurrentBattleSettings { get; set; }
    public PlayerTank CurrentPlayerTank { get; set; }
    public EnemyTank CurrentEnemyTank { get; set; }
    public int CurrentTargetIndex { get; set; }
    public LimitedUserDTO ChallengedUser { get; set; }
    public ChallengeDTO ActiveChallenge { get; set; }

    void Awake()
    {
        if (ms_instance == null)
        {
            ms_instance = this;
        }
    }

    void OnDestroy()
    {
        if (ms_instance == this)
        {
            ms_instance = null;
        }
    }

    /// <summary>
    /// Picks the tanks of the target now being fought: a daily assignment uses its random pair, other
    /// missions the mission's own player tank or else the player's current tank.
    /// </summary>
    public void GetTanksForMission(BattleSettings settings, ref PlayerTank playerTank, ref EnemyTank enemyTank)
    {
        int target = Mathf.Clamp(CurrentTargetIndex, 0, settings.Targets.Length - 1);
        if (settings.LadderType == LadderData.LadderMissionType.DailyAssignment && m_dailyPlayerTank != null)
        {
            playerTank = m_dailyPlayerTank;
            enemyTank = m_dailyEnemyTank;
        }
        else
        {
            PlayerTank[] overrides = settings.m_playerTankOverrides;
            if (overrides != null && overrides.Length > 0)
            {
                playerTank = overrides[Mathf.Min(target, overrides.Length - 1)];
            }
            else if (PersistentGameData.Instance != null)
            {
                playerTank = PersistentGameData.Instance.CurrentTank;
            }
            enemyTank = settings.Targets[target];
        }
        CurrentPlayerTank = playerTank;
        CurrentEnemyTank = enemyTank;
    }

    /// <summary>
    /// Draws the random player and enemy tanks of the daily ladder's tier.
    /// </summary>
    public void SelectTankForDailyMission(string ladderID)
    {
        LadderData ladder = PersistentGameObject.Instance.LadderManager.GetLadder(ladderID);
        DailyAssignmentMapping.TierGroup group = m_dailyAssignmentMapping.GetRandomTierGroup(ladder.Tier);
        if (group != null)
        {
            m_dailyPlayerTank = group.GetRandomPlayerTank(ladder.Tier);
            m_dailyEnemyTank = group.GetRandomEnemyTank(ladder.Tier);
        }
    }

    public void ResetSelectedDailyTank()
    {
        m_dailyPlayerTank = null;
        m_dailyEnemyTank = null;
    }

    public EnvironmentData GetRandomDailyAssignmentEnvironment(BattleSettings settings)
    {
        if (m_dailyEnvironments == null || m_dailyEnvironments.Length == 0)
        {
            return settings.m_environment;
        }
        return m_dailyEnvironments[Random.Range(0, m_dailyEnvironments.Length)];
    }
}
