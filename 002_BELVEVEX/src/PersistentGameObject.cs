using System;
using UnityEngine;

/// <summary>
/// The object that lives through every scene and holds the game's lasting parts: the shop, the
/// ladders, the challenge data, the camo render textures and the ad rewards. It ticks the shop's
/// deliveries, saves the profile when it has changed and opens the level-up reward popup.
/// </summary>
public class PersistentGameObject : MonoBehaviour
{
    private const string c_timestampPrefix = "timestamp_";

    [SerializeField] private Shop m_shop = new Shop();
    [SerializeField] private LadderManager m_ladderManager;
    [SerializeField] private MultiplayerChallengeSelector m_challengeSelector;
    [SerializeField] private ChallengeRewardsData m_challengeRewards;
    [SerializeField] private RenderTexture[] m_camoRTs;
    [SerializeField] private AdvertRewardData m_adRewardData;
    [SerializeField] private DeliveryListener m_deliveryListener;
    [SerializeField] private CutsceneManager m_cutsceneManager;

    private static PersistentGameObject ms_instance;

    // The player's level as of the last frame; a higher one reported by AddXP is a level-up.
    private int m_playerLevel;

    public static PersistentGameObject Instance { get { return ms_instance; } }

    public Shop Shop { get { return m_shop; } }
    public LadderManager LadderManager { get { return m_ladderManager; } }
    public MultiplayerChallengeSelector ChallengeSelector { get { return m_challengeSelector; } }
    public ChallengeRewardsData ChallengeRewards { get { return m_challengeRewards; } }
    public RenderTexture[] CamoRTs { get { return m_camoRTs; } }
    public AdvertRewardData AdRewardData { get { return m_adRewardData; } }
    public DeliveryListener DeliveryListener { get { return m_deliveryListener; } }
    public CutsceneManager CutsceneManager { get { return m_cutsceneManager; } }

    /// <summary>
    /// The first instance stays for the whole run; later copies remove themselves.
    /// </summary>
    void Awake()
    {
        if (ms_instance == null)
        {
            ms_instance = this;
            DontDestroyOnLoad(gameObject);
            PersistentGameData.PlayerXpHasChanged += OnPlayerXpHasChanged;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        if (ms_instance == this)
        {
            ms_instance = null;
            PersistentGameData.PlayerXpHasChanged -= OnPlayerXpHasChanged;
        }
    }

    void Update()
    {
        if (PersistentGameData.Instance != null)
        {
            m_shop.UpdateDeliveries();
            m_playerLevel = PersistentGameData.Instance.PlayerLevel;
        }
    }

    void LateUpdate()
    {
        if (PersistentGameData.Instance != null)
        {
            if (PersistentGameData.Instance.IsDirty)
            {
                PlayerProfile.Instance.FlagForSave();
            }
            PlayerProfile.Instance.SaveIfFlagged();
        }
    }

    void OnApplicationPause(bool pause)
    {
        if (pause && PersistentGameData.Instance != null)
        {
            PlayerProfile.Instance.SaveProfile();
        }
    }

    void OnApplicationQuit()
    {
        if (PersistentGameData.Instance != null)
        {
            PlayerProfile.Instance.SaveProfile();
        }
    }

    /// <summary>
    /// A new level opens the level-up popup with that level's rewards, kept until they are claimed
    /// (a scene change in between leaves them for the frontend to show again).
    /// </summary>
    void OnPlayerXpHasChanged(float progress, int level)
    {
        if (level > m_playerLevel && PopupManager.Instance != null)
        {
            PlayerLevelData.PlayerLevel levelData = PersistentGameData.Instance.CurrentPlayerLevelData.PlayerLevels[level - 1];
            LevelUpRewardPopup popup = PopupManager.Instance.CreatePopUpMessage("LevelUpRewardPopUp", true) as LevelUpRewardPopup;
            if (popup != null)
            {
                popup.CashReward = levelData.CashReward;
                popup.GoldReward = levelData.GoldReward;
                popup.ShareCashReward = levelData.ShareCashReward;
                popup.ShareGoldReward = levelData.ShareGoldReward;
                popup.PlayerLevel = level;
                popup.RefreshShareButton();
                popup.StoreUnClaimedRewards();
            }
        }
        m_playerLevel = level;
    }

    public static void SetTimestamp(string key)
    {
        SDDPrefs.SetString(c_timestampPrefix + key, DateTime.UtcNow.Ticks.ToString());
    }

    /// <summary>
    /// Time since SetTimestamp was called with the key; TimeSpan.MaxValue when it never was.
    /// </summary>
    public static TimeSpan TimeSince(string key)
    {
        string ticks = SDDPrefs.GetString(c_timestampPrefix + key, string.Empty);
        if (string.IsNullOrEmpty(ticks))
        {
            return TimeSpan.MaxValue;
        }
        return DateTime.UtcNow - new DateTime(long.Parse(ticks), DateTimeKind.Utc);
    }
}
