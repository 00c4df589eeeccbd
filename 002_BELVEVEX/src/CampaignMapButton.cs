using UnityEngine;

/// <summary>
/// A mission on a campaign map page (also the tune-up engineer's button, which only shows and
/// hides). Taps go to the page, which tells the campaign map.
/// </summary>
public class CampaignMapButton : MonoBehaviour
{
    [SerializeField] private UILabel m_missionLabel;
    [SerializeField] private GameObject m_selectedRoot;
    [SerializeField] private GameObject m_lockedRoot;
    [SerializeField] private GameObject m_completeRoot;
    [SerializeField] private GameObject m_unavailableRoot;
    [SerializeField] private string m_selectSound = string.Empty;

    private CampaignMapPage m_page;
    private LadderData m_ladder;
    private int m_missionNumber;
    private BattleSettings m_battleSettings;
    private bool m_canSelectMission;

    public LadderData Ladder { get { return m_ladder; } }
    public int MissionNumber { get { return m_missionNumber; } }
    public string LadderID { get { return m_ladder.LadderID; } }
    public LadderData.LadderMissionType LadderType { get { return m_ladder.LadderType; } }
    public LadderMissionData LadderMissionData { get { return m_ladder.Missions[m_missionNumber]; } }
    public BattleSettings BattleSettings { get { return m_battleSettings; } }

    /// <summary>
    /// The mission's tier and place in its ladder are reached and the active journey allows its
    /// type; whether the current tank can go is LadderMissionData.Available.
    /// </summary>
    public bool CanSelectMission { get { return m_canSelectMission; } }

    /// <summary>
    /// Silences the next selection, when the tap itself already sounded.
    /// </summary>
    public bool AudioDisabled { get; set; }

    public void Setup(CampaignMapPage page, LadderData ladder, int missionNumber)
    {
        m_page = page;
        m_ladder = ladder;
        m_missionNumber = missionNumber;
        m_battleSettings = ladder.Missions[missionNumber].GetBattleSettings(ladder.LadderID, missionNumber);
        m_missionLabel.text = (missionNumber + 1).ToString();
        Select(false);
    }

    /// <summary>
    /// Works out whether the mission can be chosen and, through the campaign map's rules, whether
    /// the current tank may fly it, and shows it.
    /// </summary>
    public void Refresh(CampaignMap campaignMap)
    {
        PersistentGameData data = PersistentGameData.Instance;
        bool tierUnlocked = m_ladder.Tier <= data.CurrentUnlockedTier || CampaignMap.DebugUnlockAll;
        int currentMission = data.GetCurrentMissionForLadder(m_ladder.LadderID);
        bool missionReached = m_ladder.Repeatable || m_ladder.Daily || m_missionNumber <= currentMission || CampaignMap.DebugUnlockAll;
        bool available = campaignMap.CanSelectLadder(m_ladder, m_missionNumber, m_battleSettings);

        m_canSelectMission = tierUnlocked && missionReached && campaignMap.AllowMissionDuringJourney(m_ladder.LadderType);
        m_lockedRoot.SetActive(!m_canSelectMission);
        m_completeRoot.SetActive(m_missionNumber < currentMission);
        m_unavailableRoot.SetActive(m_canSelectMission && !available);
    }

    public void Select(bool selected)
    {
        m_selectedRoot.SetActive(selected);
        if (selected && !AudioDisabled && !string.IsNullOrEmpty(m_selectSound))
        {
            AudioManager.PlaySound(m_selectSound);
        }
        AudioDisabled = false;
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    void OnClick()
    {
        if (m_page != null)
        {
            m_page.OnButtonClicked(this);
        }
    }

    void OnDoubleClick()
    {
        if (m_page != null)
        {
            m_page.OnButtonDoubleClicked(this);
        }
    }
}
