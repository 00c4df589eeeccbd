using UnityEngine;

/// <summary>
/// A stat bar: the value as a share of MaxValue, and the change a level would make drawn as a
/// second bar with a signed label.
/// </summary>
public class UpgradeSlider : MonoBehaviour
{
    [SerializeField] private UISlider m_valueSlider;
    [SerializeField] private UISlider m_changeSlider;
    [SerializeField] private UILabel m_changeLabel;

    private int m_statValue;
    private int m_maxValue = 1;
    private int m_changeValue;

    public int StatValue
    {
        get { return m_statValue; }
        set
        {
            m_statValue = value;
            Refresh();
        }
    }

    public int MaxValue
    {
        get { return m_maxValue; }
        set
        {
            m_maxValue = value;
            Refresh();
        }
    }

    public int ChangeValue
    {
        get { return m_changeValue; }
        set
        {
            m_changeValue = value;
            Refresh();
        }
    }

    public void ResetChangeValues()
    {
        ChangeValue = 0;
    }

    /// <summary>
    /// A gain shows as the longer change bar behind the value; a loss shortens the value bar over
    /// the change bar's old length.
    /// </summary>
    private void Refresh()
    {
        float max = m_maxValue > 0 ? m_maxValue : 1f;
        float value = Mathf.Clamp01(m_statValue / max);
        float changed = Mathf.Clamp01((m_statValue + m_changeValue) / max);
        m_valueSlider.sliderValue = Mathf.Min(value, changed);
        m_changeSlider.sliderValue = Mathf.Max(value, changed);
        m_changeLabel.text = m_changeValue == 0 ? string.Empty : (m_changeValue > 0 ? "+" : string.Empty) + m_changeValue.ToString();
    }
}
