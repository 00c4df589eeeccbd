using UnityEngine;

/// <summary>
/// The "lock acquired" message of the targeting HUD: its label's text and colour.
/// </summary>
public class AcquiredLockUI : MonoBehaviour
{
    [SerializeField] private UILabel m_label;

    public string Text
    {
        set { m_label.text = value; }
    }

    public Color Colour
    {
        set { m_label.color = value; }
    }
}
