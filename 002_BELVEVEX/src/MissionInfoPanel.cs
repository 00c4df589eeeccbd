/*
 * Fills the mission panel's labels from the mission at a zero-based index in the ladder. The gold
 * row is shown only when the mission pays gold. An availability reason is shown only when the
 * mission is not available.
 */
using UnityEngine;

/// <summary>
/// Campaign map panel describing the selected mission: its text, supplies cost, rewards and why
/// the current tank cannot go, if it cannot.
/// </summary>
public class MissionInfoPanel : MonoBehaviour
{
    [SerializeField] private UILabelLocalised m_descriptionLabel;
    [SerializeField] private UILabel m_missionLabel;
    [SerializeField] private UILabel m_suppliesLabel;
    [SerializeField] private UILabel m_cashRewardLabel;
    [SerializeField] private UILabel m_goldRewardLabel;
    [SerializeField] private GameObject m_goldRewardRoot;
    [SerializeField] private UILabelLocalised m_availabilityLabel;

    public void UpdateInfo(LadderData ladder, int missionNumber)
    {
        // missionNumber must be a valid index into ladder.Missions.
        LadderMissionData mission = ladder.Missions[missionNumber];
        m_descriptionLabel.TextID = mission.Description;
        // Shown one-based: index 2 in a five-mission ladder reads "3/5".
        m_missionLabel.text = (missionNumber + 1).ToString() + "/" + ladder.Missions.Count.ToString();
        m_suppliesLabel.text = mission.SuppliesRequired.ToString();
        m_cashRewardLabel.text = mission.CashReward.ToString();
        m_goldRewardLabel.text = mission.GoldReward.ToString();
        m_goldRewardRoot.SetActive(mission.GoldReward > 0);

        bool available = mission.Available == LadderMissionData.Availability.Available;
        m_availabilityLabel.gameObject.SetActive(!available);
        if (!available)
        {
            // The text id is "id_mission_" followed by the lower-cased name of the Availability
            // value.
            m_availabilityLabel.TextID = "id_mission_" + mission.Available.ToString().ToLower();
        }
    }
}
