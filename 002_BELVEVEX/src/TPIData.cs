/*
 * CalculateTPI starts from the tank's default damage, health, reload rate and sweet-spot size. For
 * a PlayerTank it passes each through the UpgradeMapping at the given levels, then optionally
 * scales all four by the tune-up effect. Finally it adds the weighted stats to the base value and
 * rounds to an int.
 */
using System;
using UnityEngine;

/// <summary>
/// Tank Power Index weights for one tier (-1 for any tier): the TPI is the weighted sum of the tank's
/// damage, health, reload rate and sweet-spot size after the given upgrade levels and tune-up.
/// </summary>
[Serializable]
public class TPIData
{
    [SerializeField] private int m_tankTier = -1;
    [SerializeField] private float m_baseValue = 0f;
    /// <summary>
    /// With the default weights of 1 and a base of 0, the TPI is just the plain sum of the four
    /// stats.
    /// </summary>
    [SerializeField] private float m_damageWeight = 1f;
    [SerializeField] private float m_healthWeight = 1f;
    [SerializeField] private float m_reloadWeight = 1f;
    [SerializeField] private float m_aimWeight = 1f;

    public int TankTier { get { return m_tankTier; } set { m_tankTier = value; } }
    public float BaseValue { get { return m_baseValue; } set { m_baseValue = value; } }
    public float DamageWeight { get { return m_damageWeight; } set { m_damageWeight = value; } }
    public float HealthWeight { get { return m_healthWeight; } set { m_healthWeight = value; } }
    public float ReloadWeight { get { return m_reloadWeight; } set { m_reloadWeight = value; } }
    public float AimWeight { get { return m_aimWeight; } set { m_aimWeight = value; } }

    public int CalculateTPI(Tank tank, bool applyTuneUp, int[] upgradeLevels)
    {
        float damage = tank.DefaultShotStrength;
        float health = tank.DefaultHitPoints;
        float reload = tank.ReloadRate;
        float aim = tank.AimSweetSpotStartingSize;

        // A Tank that is not a PlayerTank skips both the upgrade and tune-up steps and is scored
        // on its defaults.
        PlayerTank playerTank = tank as PlayerTank;
        if (playerTank != null)
        {
            // The upgrade step is skipped if any of these is null, but the tune-up below can still
            // apply.
            if (playerTank.Upgrades != null && playerTank.UpgradeMapping != null && upgradeLevels != null)
            {
                UpgradeMapping mapping = playerTank.UpgradeMapping;
                damage = mapping.GetModifiedValueFloat(playerTank.Upgrades, UpgradeMapping.UpgradeVariable.Damage, damage, upgradeLevels);
                health = mapping.GetModifiedValueFloat(playerTank.Upgrades, UpgradeMapping.UpgradeVariable.Health, health, upgradeLevels);
                reload = mapping.GetModifiedValueFloat(playerTank.Upgrades, UpgradeMapping.UpgradeVariable.ReloadSpeed, reload, upgradeLevels);
                aim = mapping.GetModifiedValueFloat(playerTank.Upgrades, UpgradeMapping.UpgradeVariable.GreenMinWidth, aim, upgradeLevels);
            }
            if (applyTuneUp)
            {
                // The tune-up multiplies all four stats by the same factor before weighting.
                damage *= playerTank.TuneUpEffect;
                health *= playerTank.TuneUpEffect;
                reload *= playerTank.TuneUpEffect;
                aim *= playerTank.TuneUpEffect;
            }
        }

        // Example: base 10, damage 50, health 200, reload 1.5 and aim 0.2 with weights of 1 sum to
        // 261.7, which rounds to 262.
        return Mathf.RoundToInt(m_baseValue + damage * m_damageWeight + health * m_healthWeight + reload * m_reloadWeight + aim * m_aimWeight);
    }
}
