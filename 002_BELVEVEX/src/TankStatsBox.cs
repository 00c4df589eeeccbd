/*
 * Fills an animated box with a tank's name and stored statistics when SelectedTank is assigned.
 */
using UnityEngine;

public class TankStatsBox : AnimatedInfo
{
	[SerializeField]
	private UILabelLocalised m_title;
	[SerializeField]
	private UILabel m_upgrades;
	[SerializeField]
	private UILabel m_missions;
	[SerializeField]
	private UILabel m_wins;
	[SerializeField]
	private UILabel m_defeats;
	[SerializeField]
	private UILabel m_distance;
	[SerializeField]
	private UILabel m_perfect;
	[SerializeField]
	private UILabel m_good;

	public Tank SelectedTank
	{
		set
		{
			TankStats stats = TankManager.Instance.GetTankStats(value);
			// Distance is divided by 1000 and shown with up to two decimals, right-aligned in 8
			// characters; 12500 becomes "12.5" padded with spaces.
			float distance = stats.Distance / 1000.0f;
			m_title.TextID = value.MetaData.TankName;
			// The upgrade count is always shown out of a fixed 30.
			m_upgrades.text = stats.Upgrades.ToString() + "/30";
			m_missions.text = stats.Missions.ToString();
			m_wins.text = stats.Wins.ToString();
			m_defeats.text = stats.Defeats.ToString();
			m_distance.text = string.Format("{0,8:0.##}", distance);
			m_perfect.text = stats.Perfect.ToString();
			m_good.text = stats.Good.ToString();
		}
	}
}
