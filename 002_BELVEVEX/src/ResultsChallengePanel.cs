/*
 * Turns the current battle's statistics into challenge-mode score labels, and keeps the total so
 * TotalScore can report it. StartScreen needs BattleGameAB.Instance to be populated, because it
 * reads wins, battle time, enemy damage and the player tank's health from it.
 */
using UnityEngine;
using System;

// Panel for challenge mode result screens
public class ResultsChallengePanel : MonoBehaviour 
{
	// Button data
	[Serializable]
	class ChallengeButton
	{
		public UIButtonDisable ButtonDisable;
		public UIWidget[] Widgets;

		public float EnabledAlpha = 1.0f;
		public float DisabledAlpha = 0.5f;
		
		// Change to reflect enabled or disabled
		public void Refresh(bool isEnabled)
		{
			// Every widget gets the same alpha, and then the button's enabled flag is set to
			// match.
			float alpha = isEnabled ? EnabledAlpha : DisabledAlpha;
			for(int i = 0; i < Widgets.Length; i++)
			{
				Widgets[i].alpha = alpha;
			}
			ButtonDisable.Enabled = isEnabled;
		}
	}
	
	enum FriendsLoadState
	{
		NotLoaded,
		Loading,
		Loaded,
	}
	
	[SerializeField] GameObject m_scoreRoot;
	[SerializeField] UILabel m_roundsWonLabel;
	[SerializeField] UILabel m_timeBonusLabel;
	[SerializeField] UILabel m_skillBonusLabel;
	[SerializeField] UILabel m_damageLabel;
	[SerializeField] UILabel[] m_totalLabels;
	[SerializeField] ChallengeScoreData m_challengeScoreData;

	int m_challengeScore;

	public int TotalScore { get { return m_challengeScore; } }

	// Initialize this panel
	public void StartScreen (int totalCashRewardWithoutVIP)
	{
		// Calculate score
		BattleStatistics stats = BattleGameAB.Instance.Statistics;
		m_roundsWonLabel.text = string.Format("{0}/{1}", stats.RoundsWon.ToString(), BattleGameAB.Instance.TotalTargets);
		// This is the player's combined health across all rounds. For example, health 100 with 5
		// targets gives 500, and 150 enemy damage then gives a reduction factor of 0.3.
		float totalHealth = (BattleGameAB.Instance.ActivePlayerTank.Health * BattleGameAB.Instance.TotalTargets);
		// Rounds lost is targets minus wins, so 5 targets with 3 won gives 2.
		int damageRoundsLost = BattleGameAB.Instance.TotalTargets - stats.RoundsWon;
		float damageReductionFactor = stats.EnemyTotalDamageDealt / totalHealth;
		m_challengeScore = m_challengeScoreData.CalculateTotalScore(damageRoundsLost, stats.BattleTime, damageReductionFactor);
		m_timeBonusLabel.text = m_challengeScoreData.GetOffensiveBonus(damageRoundsLost, stats.BattleTime).ToString("0");
		// The format puts a literal minus sign before the rounded amount, so 12.4 is shown as
		// "-12".
		m_skillBonusLabel.text = m_challengeScoreData.GetDamageReductionAmount(damageReductionFactor).ToString("-0");
		for(int i = 0; i < m_totalLabels.Length; i++)
		{
			// Every total label shows the same score.
			m_totalLabels[i].text = m_challengeScore.ToString();
		}
	}
}
