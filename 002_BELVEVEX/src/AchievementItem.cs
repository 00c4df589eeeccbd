/*
 * Fills one achievement row's labels and icon; every property is write-only.
 */
using UnityEngine;

/// <summary>
/// One row of the achievements screen.
/// </summary>
public class AchievementItem : MonoBehaviour
{
    [SerializeField] private UILabel m_title;
    [SerializeField] private UILabel m_description;
    [SerializeField] private UILabel m_progress;
    [SerializeField] private UISprite m_icon;

    public string Title { set { m_title.text = value; } }
    public string Description { set { m_description.text = value; } }
    /// <summary>
    /// Progress is a fraction. For example, 0.456 becomes RoundToInt(45.6) = 46, shown as "46%".
    /// </summary>
    public float Progress { set { m_progress.text = Mathf.RoundToInt(value * 100f) + "%"; } }
    public string Icon { set { m_icon.spriteName = value; } }
}
