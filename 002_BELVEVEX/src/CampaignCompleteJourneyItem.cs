using UnityEngine;

/// <summary>
/// Journey step that shows the campaign-complete popup for one tier.
/// </summary>
public class CampaignCompleteJourneyItem : PopupJourneyItem
{
    [SerializeField] private int m_completedCampaignIndex;

    public int CompletedCampaignIndex { get { return m_completedCampaignIndex; } }

    protected override void Setup()
    {
        CampaignCompletePopup.PendingCampaignIndex = m_completedCampaignIndex;
        base.Setup();
    }
}
