/*
 * Tab button tagged with the store tab it selects, BuyCash by default.
 */
using UnityEngine;

public class StoreTabButton : TabButton 
{
    [SerializeField] private StoreNew.StoreTab m_screenTab = StoreNew.StoreTab.BuyCash;
    public StoreNew.StoreTab ScreenTab { get { return m_screenTab; } }
}
