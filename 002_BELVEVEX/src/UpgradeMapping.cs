using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Maps the upgrade properties onto the tank stats: each mapped stat is raised by the summed property
/// values of the equipped (or given) levels times the entry's change per point.
/// </summary>
[Serializable]
public class UpgradeMapping : ScriptableObject
{
    public enum UpgradeVariable
    {
        Damage,
        Health,
        ReloadSpeed,
        ReloadDelay,
        KnockbackOutgoing,
        GreenMaxWidth,
        GreenMinWidth,
        GreenGrowth,
        GoodPoorDivisionPoint,
        RedMaxWidth,
        RedMinWidth,
        RedShrink,
        CursorSpeed,
        PerfectMultiplier,
        GoodMultiplier,
        PoorMultiplier,
        PerfectChargeBonus,
        GoodChargeBonus,
        TurretRotation,
        AimReticuleSizeHorizontal,
        AimReticuleSizeVertical,
        TargetLockFillRate,
        LockTime,
        AIShotChance_Perfect,
        AIShotChance_Good,
        AIShotChance_Poor
    }

    [Serializable]
    public class Mapping
    {
        public UpgradeVariable Variable;
        public string PropertyID = string.Empty;
        public float ChangePerPoint = 0f;
    }

    [SerializeField] private List<Mapping> m_mappings = new List<Mapping>();

    public List<Mapping> Mappings { get { return m_mappings; } }

    public float GetModifiedValueFloat(Upgrade upgrade, UpgradeVariable variable, float value)
    {
        return GetModifiedValueFloat(upgrade, variable, value, null);
    }

    /// <summary>
    /// Levels of -1 (the default part) add nothing; without levels the items' equipped levels count.
    /// </summary>
    public float GetModifiedValueFloat(Upgrade upgrade, UpgradeVariable variable, float value, int[] levels)
    {
        foreach (Mapping mapping in m_mappings)
        {
            if (mapping.Variable != variable)
            {
                continue;
            }
            int points = 0;
            for (int i = 0; i < upgrade.Items.Count; ++i)
            {
                int level = levels != null ? (i < levels.Length ? levels[i] : -1) : upgrade.Items[i].EquippedLevel;
                if (level >= 0 && level < upgrade.Items[i].Levels.Count)
                {
                    Property property = upgrade.Items[i].Levels[level].GetPropertyForID(mapping.PropertyID);
                    if (property != null)
                    {
                        points += property.Value;
                    }
                }
            }
            value += points * mapping.ChangePerPoint;
        }
        return value;
    }
}
