/*
 * StartScreen fixes the three amounts once and starts a timer that Update advances each frame.
 * Until the timer reaches m_countTime, ShowCount sets each label to its total times the elapsed
 * fraction. OnSkip, called by Update when time runs out or directly, shows the full totals and
 * returns the timer to its idle value. A battle that is not won pays zero cash, gold and VIP
 * bonus.
 */
using UnityEngine;

/// <summary>
/// Rewards page of the results screen: a won battle pays the mission's cash and gold, and a VIP a
/// rolled cash bonus on top. The totals count up on the labels; a skip ends the count.
/// </summary>
public class RewardsPanelScript : MonoBehaviour
{
    [SerializeField] private VIPBonus m_vipBonus;
    [SerializeField] private UILabel m_cashLabel;
    [SerializeField] private UILabel m_goldLabel;
    [SerializeField] private UILabel m_vipBonusLabel;
    [SerializeField] private GameObject m_vipRoot;
    [SerializeField] private Animation m_vipSpinner;
    [SerializeField] private float m_countTime = 1.5f;
    [SerializeField] private string m_countSound = string.Empty;

    private int m_cashWithoutVIP;
    private int m_vipCash;
    private int m_gold;
    /// <summary>
    /// A negative value means no count is running, so Update returns at once; StartScreen sets it
    /// to 0 to begin.
    /// </summary>
    private float m_countTimer = -1f;

    public int TotalCashRewardWithoutVIP { get { return m_cashWithoutVIP; } }
    public int TotalCashReward { get { return m_cashWithoutVIP + m_vipCash; } }
    public int TotalGoldReward { get { return m_gold; } }

    public bool VIPSpinnerShowing
    {
        get { return m_vipSpinner != null && m_vipSpinner.isPlaying; }
    }

    public void StartScreen()
    {
        bool won = GameResults.Instance.CurrentGameResult == GameResults.GameResult.Win;
        m_cashWithoutVIP = won ? GameResults.Instance.CashReward : 0;
        m_gold = won ? GameResults.Instance.GoldReward : 0;
        m_vipCash = 0;

        bool vip = PersistentGameData.Instance.IsVIP;
        if (vip && m_cashWithoutVIP > 0)
        {
            float bonus = m_vipBonus.GetBonus(PlayerProfile.Instance.BattlesSinceLastIAP);
            // Example: 200 cash with a bonus of 0.25 gives 50 VIP cash, so TotalCashReward becomes
            // 250.
            m_vipCash = Mathf.RoundToInt(m_cashWithoutVIP * bonus);
        }
        m_vipRoot.SetActive(vip);
        // The VIP label shows its full amount at once and is not counted up; it reads 0 when there
        // is no bonus.
        m_vipBonusLabel.text = m_vipCash.ToString();
        if (vip && m_vipSpinner != null)
        {
            m_vipSpinner.Play();
        }

        m_countTimer = 0f;
        if (!string.IsNullOrEmpty(m_countSound))
        {
            AudioManager.PlaySound(m_countSound);
        }
        // Draws both labels at 0 so no earlier values show before the first Update.
        ShowCount(0f);
    }

    void Update()
    {
        if (m_countTimer < 0f)
        {
            return;
        }
        m_countTimer += Time.deltaTime;
        // Example: with m_countTime 1.5, a timer of 0.75 shows half of each total.
        if (m_countTimer >= m_countTime)
        {
            OnSkip();
        }
        else
        {
            ShowCount(m_countTimer / m_countTime);
        }
    }

    /// <summary>
    /// Shows the totals at once and stops the counting sound.
    /// </summary>
    public void OnSkip()
    {
        // Setting the timer negative first stops Update from redrawing partial counts over the
        // final totals.
        m_countTimer = -1f;
        ShowCount(1f);
        if (!string.IsNullOrEmpty(m_countSound))
        {
            AudioManager.StopSound(m_countSound);
        }
    }

    private void ShowCount(float fraction)
    {
        // The cash label counts up to the total including the VIP bonus.
        m_cashLabel.text = Mathf.RoundToInt(TotalCashReward * fraction).ToString();
        m_goldLabel.text = Mathf.RoundToInt(m_gold * fraction).ToString();
    }
}
