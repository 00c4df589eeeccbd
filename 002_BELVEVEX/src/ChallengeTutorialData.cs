using UnityEngine;

/// <summary>
/// Defines all data used for the challenge tutorial prefab
/// </summary>
public class ChallengeTutorialData : ScriptableObject
{
    [SerializeField]
    private string m_enemyPlayerName = string.Empty;

    /// <summary>
    /// The playername
    /// </summary>
    public string EnemyPlayerName
    {
        get { return m_enemyPlayerName; }
    }

    [SerializeField]
    private Texture2D m_enemyPlayerImage;

    /// <summary>
    /// The playerimage to display
    /// </summary>
    public Texture2D EnemyPlayerImage
    {
        get { return m_enemyPlayerImage; }
    }

    [SerializeField]
    private PlayerTank m_enemyPlayerTank;

    /// <summary>
    /// The playertank used in this matchup
    /// </summary>
    public PlayerTank EnemyPlayerTank
    {
        get { return m_enemyPlayerTank; }
    }

    [SerializeField]
    private EnemyTank[] m_opponentTanks;

    public EnemyTank[] Opponents
    {
        get { return m_opponentTanks; }
    }

    /// <summary>
    /// How many perfects the enemy received (there is no count of good hits)
    /// </summary>
    [SerializeField]
    private int m_enemyPerfects;

    /// <summary>
    /// Perfects received by the provided enemy
    /// </summary>
    public int EnemyPerfects
    {
        get { return m_enemyPerfects; }
    }

    [SerializeField]
    private int m_enemyMisses;

    /// <summary>
    /// Missed shots by the provided enemy
    /// </summary>
    public int EnemyMisses
    {
        get { return m_enemyMisses; }
    }

    [SerializeField]
    private int m_enemyDPS;

    /// <summary>
    /// DPS to register for the enemy in this matchup
    /// </summary>
    public int EnemyDPS
    {
        get { return m_enemyDPS; }
    }

    /// <summary>
    /// Single shot damage to register for this enemy
    /// </summary>
    [SerializeField]
    private int m_enemySingleShotDamage;

    public int EnemySingleShotDamage
    {
        get { return m_enemySingleShotDamage; }
    }

    /// <summary>
    /// How long it took in seconds to win the match
    /// </summary>
    [SerializeField]
    private int m_timeTakenInSeconds;

    public int TimeTakenInSeconds
    {
        get { return m_timeTakenInSeconds; }
    }

    /// <summary>
    /// These are preset outcome values shown for the scripted matchup rather than calculated.
    /// </summary>
    [SerializeField]
    private int m_challengeScore;

    public int ChallengeScore
    {
        get { return m_challengeScore; }
    }

    [SerializeField]
    private int m_challengePointsRewarded;

    public int ChallengePointsRewarded
    {
        get { return m_challengePointsRewarded; }
    }

    [SerializeField]
    int m_opponentsChallengePoints;

    public int OpponentsChallengePoints
    {
        get { return m_opponentsChallengePoints; }
    }
}
