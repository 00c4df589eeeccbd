using UnityEngine;

/// <summary>
/// Title of a locked campaign page: its number and where it is fought.
/// </summary>
public class CampaignTitleWidget : MonoBehaviour
{
    [SerializeField] private UILabelLocalised m_tierLabel;
    [SerializeField] private UILabelLocalised m_locationLabel;

    public int CampaignTier
    {
        set { m_tierLabel.Format(value); }
    }

    public string CampaignLocation
    {
        set { m_locationLabel.TextID = value; }
    }
}
