using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A row of tabs of which one is on; turning a tab on tells the screen through OnTabToggled.
/// </summary>
public class TabController : MonoBehaviour
{
    [SerializeField] private List<TabButton> m_tabs = new List<TabButton>();

    public event Action<TabButton> OnTabToggled;

    /// <summary>
    /// Turns on the tab at index and the others off. The screen hears of it even when the tab was
    /// already on, so it can redraw after coming back.
    /// </summary>
    public void ChangeTab(int index)
    {
        for (int i = 0; i < m_tabs.Count; ++i)
        {
            m_tabs[i].Selected = i == index;
        }
        if (OnTabToggled != null)
        {
            OnTabToggled(m_tabs[index]);
        }
    }

    public void OnTabPressed(TabButton tab)
    {
        int index = m_tabs.IndexOf(tab);
        if (index >= 0)
        {
            ChangeTab(index);
        }
    }
}
