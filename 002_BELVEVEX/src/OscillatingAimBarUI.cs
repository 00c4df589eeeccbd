using UnityEngine;

/// <summary>
/// The swinging aim bar on the HUD: the cursor runs across the bar (-1 left end, 1 right end),
/// the perfect and good zones sit at the centre, miss zones at both ends, and a power gauge fills
/// as the bonus charges, glowing while FillUpPowerGlow is on.
/// </summary>
public class OscillatingAimBarUI : MonoBehaviour
{
    [SerializeField] private Transform m_cursor;
    [SerializeField] private Transform m_perfectZone;
    [SerializeField] private Transform m_goodZone;
    [SerializeField] private UIFilledSprite m_missLeft;
    [SerializeField] private UIFilledSprite m_missRight;
    [SerializeField] private UIFilledSprite m_powerFill;
    [SerializeField] private UISprite m_powerGlow;
    [SerializeField] private float m_halfWidth = 200f;

    private float m_shownCharge;

    public bool FillUpPowerGlow { get; set; }
    public float PowerCharge { get; set; }
    public float PowerChargeTime { get; set; }
    public float CursorPosition { get; set; }

    /// <summary>
    /// Ranges as the aim bar grades them, as fractions of half the bar measured from the centre.
    /// </summary>
    public void SetRegions(float perfectRange, float missRange, float goodPoorSplit)
    {
        float missPos = 1f - missRange;
        float goodPos = perfectRange + (missPos - perfectRange) * goodPoorSplit;
        m_perfectZone.localScale = new Vector3(perfectRange * 2f * m_halfWidth, m_perfectZone.localScale.y, 1f);
        m_goodZone.localScale = new Vector3(goodPos * 2f * m_halfWidth, m_goodZone.localScale.y, 1f);
        m_missLeft.fillAmount = missRange;
        m_missRight.fillAmount = missRange;
    }

    private void Update()
    {
        m_cursor.localPosition = new Vector3(Mathf.Clamp(CursorPosition, -1f, 1f) * m_halfWidth, m_cursor.localPosition.y, 0f);

        // The gauge follows the charge no faster than a full fill over the charge time.
        float rate = PowerChargeTime > 0f ? Time.deltaTime / PowerChargeTime : 1f;
        m_shownCharge = Mathf.MoveTowards(m_shownCharge, PowerCharge, rate);
        m_powerFill.fillAmount = m_shownCharge;
        m_powerGlow.alpha = FillUpPowerGlow ? m_shownCharge : 0f;
    }
}
