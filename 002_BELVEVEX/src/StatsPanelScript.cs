/*
 * StartScreen reads the current battle's statistics from BattleGameAB once and writes them to the
 * labels: the three shot counts as they are, the two damage figures rounded to whole numbers, and
 * the battle time as minutes and seconds.
 */
using UnityEngine;

/// <summary>
/// First page of the results screen: the player's shooting in the battle just fought.
/// </summary>
public class StatsPanelScript : MonoBehaviour
{
    [SerializeField] private UILabel m_perfectsLabel;
    [SerializeField] private UILabel m_goodsLabel;
    [SerializeField] private UILabel m_missesLabel;
    [SerializeField] private UILabel m_damageLabel;
    [SerializeField] private UILabel m_highestShotLabel;
    [SerializeField] private UILabel m_timeLabel;

    public BattleStatistics Statistics { get { return BattleGameAB.Instance.Statistics; } }

    public void StartScreen()
    {
        BattleStatistics stats = Statistics;
        m_perfectsLabel.text = stats.PlayerPerfects.ToString();
        m_goodsLabel.text = stats.PlayerGoods.ToString();
        m_missesLabel.text = stats.PlayerMisses.ToString();
        // Damage values are floats, rounded to the nearest whole number for display.
        m_damageLabel.text = Mathf.RoundToInt(stats.PlayerTotalDamageDealt).ToString();
        m_highestShotLabel.text = Mathf.RoundToInt(stats.PlayerHighestShotDamage).ToString();
        System.TimeSpan time = System.TimeSpan.FromSeconds(stats.BattleTime);
        // Example: 125 seconds shows as 2:05; minutes are not wrapped at an hour, so 3700 seconds
        // shows as 61:40.
        m_timeLabel.text = string.Format("{0}:{1:D2}", (int)time.TotalMinutes, time.Seconds);
    }
}
