using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns the NGUI button beside it on or off: a disabled button loses its collider, so it gets no
/// touches, and its widgets are dimmed by the disabled colour until it is enabled again.
/// </summary>
public class UIButtonDisable : MonoBehaviour
{
    [SerializeField] Color m_disabledColour = new Color(0.5f, 0.5f, 0.5f, 1.0f);

    bool m_enabled = true;
    Dictionary<UIWidget, Color> m_colours = new Dictionary<UIWidget, Color>();

    public bool Enabled
    {
        get { return m_enabled; }
        set
        {
            if (m_enabled == value)
            {
                return;
            }
            m_enabled = value;
            Collider buttonCollider = GetComponent<Collider>();
            if (buttonCollider != null)
            {
                buttonCollider.enabled = value;
            }
            if (!value)
            {
                foreach (UIWidget widget in GetComponentsInChildren<UIWidget>(true))
                {
                    Color colour = widget.color;
                    m_colours[widget] = colour;
                    widget.color = new Color(colour.r * m_disabledColour.r, colour.g * m_disabledColour.g, colour.b * m_disabledColour.b, colour.a * m_disabledColour.a);
                }
            }
            else
            {
                foreach (KeyValuePair<UIWidget, Color> pair in m_colours)
                {
                    if (pair.Key != null)
                    {
                        pair.Key.color = pair.Value;
                    }
                }
                m_colours.Clear();
            }
        }
    }
}
