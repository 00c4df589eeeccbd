using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fades every widget under it by one alpha (animated) on top of each widget's own alpha, taken
/// when it starts or when RefreshInitialAlpha is called after the widgets were recoloured.
/// </summary>
public class UIPanelAlpha : MonoBehaviour
{
    public float alpha = 1f;

    private UIWidget[] m_widgets;
    private List<float> m_initialAlphas = new List<float>();
    private float m_appliedAlpha = -1f;

    void Start()
    {
        RefreshInitialAlpha();
    }

    void LateUpdate()
    {
        if (m_appliedAlpha != alpha)
        {
            Apply();
        }
    }

    public void RefreshInitialAlpha()
    {
        m_widgets = GetComponentsInChildren<UIWidget>(true);
        m_initialAlphas.Clear();
        for (int i = 0; i < m_widgets.Length; ++i)
        {
            m_initialAlphas.Add(m_widgets[i].alpha);
        }
        Apply();
    }

    private void Apply()
    {
        for (int i = 0; i < m_widgets.Length; ++i)
        {
            m_widgets[i].alpha = m_initialAlphas[i] * alpha;
        }
        m_appliedAlpha = alpha;
    }
}
