/*
 * Provides the shared core of the sweep-bar mechanics. It keeps normalised reload, aiming and
 * firing positions with timers for the bonus charge, the reload delay and the sweeps. Subclasses
 * drive their own UI and state flow, and call into this base to reset values, scale sweep speeds,
 * advance the reload with a knockback delay, take hits and fire. A shot's quality comes from how
 * far the firing position lies from 0.5. Its strength comes from the aiming position times a
 * per-quality multiplier.
 */
using UnityEngine;
using Battle;

public class MechanicGolf : BattleMechanic
{
    protected float m_bonusTimer;
    protected float m_aimingPosition;
    protected float m_firingPosition;
    protected float m_reloadPosition;
    /// <summary>
    /// Reload position just before the last knockback.
    /// </summary>
    protected float m_knockedBackFrom;
    protected bool m_isKnockedBack;
    protected float m_reloadDelay;
    protected float m_timer;
    protected KillCamera m_killCamera;
	protected float m_aimingSpeed = 1.0f;
	protected float m_firingSpeed = 1.0f;
    protected float m_dropSpeed = 1.0f;
    protected float m_firingDelay = 0.5f;
    protected float m_knockbackResistanceFactor = 1.0f;

    /// <summary>
    /// When true, subclasses end the accuracy sweep after one upward pass.
    /// </summary>
    protected virtual bool SinglePassMode { get { return true; } }

    public override float AIAimTimeScale { get { return 2.0f; } }
    
    public override float SweetSpotBlend { get { return 0.25f; } }

    public override void StartBattle()
    {
        ChangeState(TankState.BonusCharge);
    }

    public override void FinishBattle()
    {
        ChangeState(TankState.Idle);
    }

    protected virtual void Reset()
    {
        // Every position returns to 0, and any pending reload delay is dropped.
        m_reloadPosition = 0f;
        m_reloadDelay = 0f;
        m_isKnockedBack = false;
        m_firingPosition = 0f;
        m_aimingPosition = 0f;
    }

	protected virtual void AdjustMechanicRates()
	{
		var barSpeed = 0.7f;
		var barLength = 2.25f;
		// Example: an AimCursorSpeed of 3.15 gives 0.7 × 2.25 / 3.15 = 0.5, which doubles both
		// speeds. The current speeds are multiplied, so repeated calls compound.
		var movementTime = barSpeed * barLength / Tank.AimCursorSpeed;
		
		m_aimingSpeed = m_aimingSpeed * 1.0f / movementTime;
		m_firingSpeed = m_firingSpeed * 1.0f / movementTime;
	}

    protected virtual void StartBonusReload()
    {
        m_bonusTimer = 2.0f;
        // The bonus phase lasts two seconds and starts from the lock-on reload position.
        m_reloadPosition = Tank.GetReloadPosition(LockOnResult);
    }

    protected virtual void UpdateReload()
    {
        // The reload stays frozen until the knockback delay runs out. After that it gains
        // ReloadRate × TimeStep per frame, e.g. 0.5 × 0.02 = 0.01.
        if (m_reloadDelay > 0.0f)
        {
            m_reloadDelay -= TimeStep;
        }
        else
        {
            m_reloadPosition += ReloadRate * TimeStep;
            m_reloadPosition = Mathf.Clamp01(m_reloadPosition);
            m_isKnockedBack = false;
        }
    }

    protected virtual void Knockback(float dec, float delay)
    {
        m_knockedBackFrom = m_reloadPosition;
        m_isKnockedBack = true;
        // A new delay replaces any remaining one rather than adding to it.
        m_reloadDelay = delay;
        // Example: position 0.6 and knockback 0.25 give 0.35; the result is kept within 0–1.
        m_reloadPosition = Mathf.Clamp01(m_reloadPosition - dec);
    }

    public override float Hit(float shotQuality, float damage)
    {
        // Capped at the remaining health, so 50 damage against 30 health returns 30.
        float trueDamage = Mathf.Min(damage, Health);
        float reloadDecrease = Tank.ReloadKnockBack * shotQuality;
		
        // Hits in other states do not affect the reload. Only player tanks halve their resistance
        // after each hit.
        if (State == TankState.Reloading || State == TankState.WaitingForReset)
		{
            Knockback(reloadDecrease * m_knockbackResistanceFactor, Tank.ReloadDelay * m_knockbackResistanceFactor);

		    if (!IsAI)
		        m_knockbackResistanceFactor *= 0.5f;
		}

        Health -= damage;
        
        Cheats.Log("PLAYER DAMAGED :" + damage + " HIT POINTS, LEAVING " + Health + " HP LEFT");

        return (trueDamage);
    }

    protected virtual void Fire()
    {
        CalculateShotDetails();
        Game.TankFired(this);
    }

    protected virtual void CalculateShotDetails()
    {
        float missRange = 1.0f - MissRange;
        // Example: a MissRange of 0.2, a PerfectRange of 0.1 and a split of 0.5 give a miss range
        // of 0.8 and a good range of 0.1 + 0.7 × 0.5 = 0.45.
        float goodRange = PerfectRange + (missRange - PerfectRange) * GoodPoorSplit;
        float pRange = PerfectRange;

        m_lastShotDetails = new BattleConstants.ShotDetails();
        m_lastShotDetails.Value = m_aimingPosition;
        
        // The distance is 0 at the centre and 1 at either end; a firing position of 0.65 gives
        // 0.3, which is Good in the example above.
        float totalDistanceFromCenter = Mathf.Clamp01((Mathf.Abs(m_firingPosition - 0.5f)) / 0.5f);
        
        m_lastShotDetails.Quality = BattleConstants.ShotQuality.Miss;
        
        // The checks run from the widest band to the narrowest, and each match overwrites the
        // last.
        if (totalDistanceFromCenter <= missRange)
        {
            m_lastShotDetails.Quality = BattleConstants.ShotQuality.Poor;
        }
        
        if (totalDistanceFromCenter <= goodRange)
        {
            m_lastShotDetails.Quality = BattleConstants.ShotQuality.Good;
        }
        
        if (totalDistanceFromCenter <= pRange)
        {
            m_lastShotDetails.Quality = BattleConstants.ShotQuality.Perfect;
        }
    }
    
    public override float GetShotStrength(BattleConstants.ShotDetails details)
    {
        // Example: a power of 0.8, a default strength of 10 and a perfect multiplier of 1.5 give
        // 12. Other qualities keep the unscaled value.
        float kbDist = details.Value * Tank.DefaultShotStrength;
        
        switch (details.Quality)
        {
            case BattleConstants.ShotQuality.Perfect:
                kbDist *= Tank.StrengthMultiplierForPerfect;
                break;
                
            case BattleConstants.ShotQuality.Good:
                kbDist *= Tank.StrengthMultiplierForGood;
                break;
                
            case BattleConstants.ShotQuality.Poor:
                kbDist *= Tank.StrengthMultiplierForPoor;
                break;
                
            case BattleConstants.ShotQuality.Miss:
                kbDist *= Tank.StrengthMultiplierForMiss;
                break;
        }
        
        return kbDist;
    }
}
