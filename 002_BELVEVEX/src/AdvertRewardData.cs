/*
 * Grants ad-watching rewards of gold or energy, capped per day by each type's MaxRewards. Every
 * Reward call first clears the stored count if the saved reset date has arrived, then pays only
 * while the count is below the cap. After paying, it stores tomorrow's date and increments the
 * count. All state lives in SDDPrefs under keys made from the enum name plus "_year", "_month",
 * "_day" and "_count".
 */
using System;
using UnityEngine;

/// <summary>
/// Contains the data for ad watching rewards.
/// </summary>
public class AdvertRewardData : ScriptableObject
{
    /// <summary>
    /// Rewards enum.
    /// </summary>
    public enum RewardType
    {
        Gold,
        Energy
    }

    [Serializable]
    class AdvertViewReward
    {
        public int Amount;
        public int MaxRewards = 5;
    }

    [SerializeField]
    private AdvertViewReward m_goldReward;

    [SerializeField]
    private AdvertViewReward m_energyReward;

    public void Reward(RewardType rewardType)
    {
        // The reset must run before CanReward, or a count left over from an earlier day would
        // block today's rewards.
        ResetIfRequired(rewardType);

        switch (rewardType)
        {
            case RewardType.Gold:
                if (CanReward(rewardType, m_goldReward))
                {
                    PersistentGameData.Instance.AddGold(m_goldReward.Amount, 0);
                    ToolBar.Instance.UpdateCashAndGoldLabels();

                    SaveRewardCount(rewardType);
                }
                break;

            case RewardType.Energy:
                if (CanReward(rewardType, m_energyReward))
                {
                    SuppliesSystem.Instance.IncrementEnergy(m_energyReward.Amount);

                    SaveRewardCount(rewardType);
                }
                break;
        }
    }

    private void SaveRewardCount(RewardType rewardType)
    {
        // Set the date to when it'll next reset
        DateTime now = DateTime.Today.AddDays(1);
        // Each payout moves the reset date to tomorrow. For example, a reward on day 10 stores day
        // 11, and the first call on day 11 clears the count.
        SDDPrefs.SetInt(rewardType.ToString() + "_year", now.Year);
        SDDPrefs.SetInt(rewardType.ToString() + "_month", now.Month);
        SDDPrefs.SetInt(rewardType.ToString() + "_day", now.Day);

        int rewardCount = LoadRewardCount(rewardType);

        SDDPrefs.SetInt(rewardType.ToString() + "_count", rewardCount + 1);
    }

    private int LoadRewardCount(RewardType rewardType)
    {
        return SDDPrefs.GetInt(rewardType.ToString() + "_count", 0);
    }

    private bool CanReward(RewardType rewardType, AdvertViewReward reward)
    {
        int rewardCount = LoadRewardCount(rewardType);

        // With MaxRewards 5, counts 0 to 4 pay out. The fifth payout stores 5, and later calls pay
        // nothing until the reset.
        return rewardCount < reward.MaxRewards;
    }

    private void ResetIfRequired(RewardType rewardType)
    {
        // Read the date when it'll next reset - default to the minimum date (so that it's always < today)
        DateTime now = DateTime.MinValue;
        int year = SDDPrefs.GetInt(rewardType.ToString() + "_year", now.Year);
        int month = SDDPrefs.GetInt(rewardType.ToString() + "_month", now.Month);
        int day = SDDPrefs.GetInt(rewardType.ToString() + "_day", now.Day);

        // With no saved date, the defaults give year 1, month 1, day 1, so the count is cleared.
        DateTime resetDate = new DateTime(year, month, day);
        DateTime today = DateTime.Today;

        if (today >= resetDate)
        {
            // Once the key is deleted, LoadRewardCount falls back to 0.
            SDDPrefs.DeleteKey(rewardType.ToString() + "_count");
        }
    }
}
