using System;
using UnityEngine;

/// <summary>
/// Contains all the rewards for winning challenges.
/// </summary>
public class ChallengeRewardsData : ScriptableObject 
{
    /// <summary>
    /// A single bracket of winning rewards.
    /// </summary>
    [Serializable]
    public class RewardBand
    {
        public int TPIRequired;
        public int CashRewardForBattle;
        public int CashRewardForChallenge;
    }

    /// <summary>
    /// The various reward brackets.
    /// </summary>
    [SerializeField]
    private RewardBand[] m_rewardBands;

    /// <summary>
    /// The amount of cash to reward for connecting to facebook.
    /// </summary>
    [SerializeField]
    private int m_cashRewardForConnecting;

    public int CashRewardForConnecting
    {
        get { return m_cashRewardForConnecting; }
    }

    /// <summary>
    /// Gets the amount of rewards based on the tpi amount.
    /// </summary>
    /// <param name="tpiAmount">The tpi amount.</param>
    /// <param name="rewardForBattle">The reward amount for a battle.</param>
    /// <param name="rewardForChallenge">The reward amount for a challenge.</param>
    public void GetRewardsForTPI(int tpiAmount, out int rewardForBattle, out int rewardForChallenge)
    {
        int bandIndex = 0;
        // This finds the first band whose requirement exceeds the TPI. The bands must be sorted by
        // ascending TPIRequired.
        for (; bandIndex < m_rewardBands.Length; bandIndex++)
        {
            if (tpiAmount < m_rewardBands[bandIndex].TPIRequired)
            {
                break;
            }
        }
        bandIndex--;
        // A TPI below the first band is clamped to band 0. Example: thresholds {0,100,500} with
        // TPI 250 give band 1, and TPI 900 gives band 2. An empty band array throws.
        bandIndex = Mathf.Clamp(bandIndex, 0, m_rewardBands.Length - 1);
        rewardForBattle = m_rewardBands[bandIndex].CashRewardForBattle;
        rewardForChallenge = m_rewardBands[bandIndex].CashRewardForChallenge;
    }

}
