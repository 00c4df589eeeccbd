using UnityEngine;

/// <summary>
/// Upgrades screen tab for one upgrade category.
/// </summary>
public class UpgradeTabButton : TabButton
{
    [SerializeField] private UpgradesNew.UpgradeTab m_screenTab;

    public UpgradesNew.UpgradeTab ScreenTab { get { return m_screenTab; } }
}
