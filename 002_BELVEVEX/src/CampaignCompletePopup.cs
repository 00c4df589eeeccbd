/*
 * Shows one tier's campaign-complete rewards and pays each at most once, tracked by a per-tier
 * flag in SDDPrefs. Open reads the tier from PendingCampaignIndex, fetches its reward from the
 * LadderManager, fills the labels and enables only the buttons whose flag is unset. Collect pays
 * gold, sets its flag and closes. Share hands off to the SocialManager, and cash and gold are paid
 * in the callback only on success and if not already shared; the popup stays open.
 */
using Elvevik.Social;
using UnityEngine;

/// <summary>
/// Congratulates the player on finishing a campaign tier: gold to collect, and cash and gold more
/// for sharing it. Each reward is paid once per tier, remembered in the prefs.
/// </summary>
public class CampaignCompletePopup : Popup
{
    [SerializeField] private UILabelLocalised m_titleLabel;
    [SerializeField] private UILabel m_collectGoldLabel;
    [SerializeField] private UILabel m_shareCashLabel;
    [SerializeField] private UILabel m_shareGoldLabel;
    [SerializeField] private UIButtonDisable m_collectButton;
    [SerializeField] private UIButtonDisable m_shareButton;
    [SerializeField] private string m_shareID = "id_campaign_complete_share";

    /// <summary>
    /// The tier the next popup is for, set by CampaignCompleteJourneyItem before it opens one.
    /// </summary>
    public static int PendingCampaignIndex { get; set; }

    private int m_campaignIndex;
    private LadderManager.CampaignCompletionReward m_reward;

    public static bool HasShared(int tier)
    {
        return SDDPrefs.GetInt(SharedKey(tier), 0) == 1;
    }

    public static bool HasCollected(int tier)
    {
        return SDDPrefs.GetInt(CollectedKey(tier), 0) == 1;
    }

    private static string SharedKey(int tier)
    {
        // The tier number is appended to the key, so tier 2 reads and writes
        // "CampaignCompleteShared2"; each tier has its own flag.
        return "CampaignCompleteShared" + tier;
    }

    private static string CollectedKey(int tier)
    {
        return "CampaignCompleteCollected" + tier;
    }

    public override void Open()
    {
        // The static is copied at open, so a later change to PendingCampaignIndex does not affect
        // this popup's rewards.
        m_campaignIndex = PendingCampaignIndex;
        m_reward = PersistentGameObject.Instance.LadderManager.GetCampaignCompletionReward(m_campaignIndex);
        // The index is zero-based, so the title shows it plus one: index 0 reads as campaign 1.
        m_titleLabel.Format(m_campaignIndex + 1);
        m_collectGoldLabel.text = m_reward.GoldCollectAmount.ToString();
        m_shareCashLabel.text = m_reward.CashShareAmount.ToString();
        m_shareGoldLabel.text = m_reward.GoldShareAmount.ToString();
        RefreshButtons();
        base.Open();
    }

    private void RefreshButtons()
    {
        m_collectButton.Enabled = !HasCollected(m_campaignIndex);
        m_shareButton.Enabled = !HasShared(m_campaignIndex);
    }

    private void OnCollectClicked(GameObject button)
    {
        if (!HasCollected(m_campaignIndex))
        {
            PersistentGameData.Instance.AddGold(m_reward.GoldCollectAmount, 0);
            SDDPrefs.SetInt(CollectedKey(m_campaignIndex), 1);
            UpdateToolBar();
        }
        // Closes whether or not gold was paid, so a second tap after collecting just dismisses the
        // popup.
        Close();
    }

    private void OnShareClicked(GameObject button)
    {
        MonoSingleton<SocialManager>.Instance.Share(m_shareID, OnShareResult);
    }

    private void OnShareResult(bool success, SocialMethod method)
    {
        // The flag is re-checked here because the share result arrives later and the reward may
        // have been paid meanwhile.
        if (success && !HasShared(m_campaignIndex))
        {
            PersistentGameData.Instance.AddCash(m_reward.CashShareAmount, false);
            PersistentGameData.Instance.AddGold(m_reward.GoldShareAmount, 0);
            SDDPrefs.SetInt(SharedKey(m_campaignIndex), 1);
            UpdateToolBar();
            // Buttons are refreshed so the share button greys out while the popup remains open.
            RefreshButtons();
        }
    }

    private void OnCloseClicked(GameObject button)
    {
        Close();
    }

    private static void UpdateToolBar()
    {
        if (ToolBar.Instance != null)
        {
            ToolBar.Instance.UpdateCashAndGoldLabels();
        }
    }
}
