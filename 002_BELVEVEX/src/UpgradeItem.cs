using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One upgradeable part of a tank with its levels; EquippedLevel -1 is the default part.
/// </summary>
[Serializable]
public class UpgradeItem
{
    [SerializeField] private string m_nameID = string.Empty;
    [SerializeField] private List<UpgradeLevel> m_levels = new List<UpgradeLevel>();

    private int m_equippedLevel = -1;

    public string NameID { get { return m_nameID; } set { m_nameID = value; } }
    public List<UpgradeLevel> Levels { get { return m_levels; } }
    public int EquippedLevel { get { return m_equippedLevel; } set { m_equippedLevel = value; } }
}
