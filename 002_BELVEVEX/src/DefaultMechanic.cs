/*
 * Runs one tank's battle loop as a per-frame state machine: bonus charge, reloading, aiming,
 * firing, then a short delay before reloading again. Player tanks aim with an aim bar and fire on
 * a screen tap. AI tanks wait a random aim time and roll shot quality against odds set by
 * AlterShotOdds. ChangeState runs the entry actions for the new state, then passes the state on to
 * the base class, and Update advances whatever state is current. Hits taken while reloading knock
 * the reload bar back at once; hits taken in other states are stored and applied the next time the
 * reload position is reset.
 */
using System;
using UnityEngine;
using Battle;

public class DefaultMechanic : BattleMechanic
{
    private BattleReloadBar m_reloadBar;
    private ChargeBar m_chargeBar;
    private AimBar_BB m_aimBar;
    private TargetCamera m_TargetCamera;

    /// <summary>
    /// When true, a player tank entering Reloading sets the target camera zoom back to zero.
    /// </summary>
    private bool m_zoomAim = true;
    /// <summary>
    /// Set at the end of each Update from Game.IsPlayerFiringOff, so the Reloading case reads the
    /// value from the previous frame; only player tanks check it.
    /// </summary>
    private bool m_canReload = true;

    /// <summary>
    /// Countdown for WaitingForReset, set back to 0.5 on entering that state and reduced by
    /// TimeStep each frame.
    /// </summary>
    private float m_firingDelay = 0.5f;
    /// <summary>
    /// Cursor position from the previous frame, compared with the current one to detect the cursor
    /// crossing zero.
    /// </summary>
    private float m_lastCursorPosition = 1.0f;

    /// <summary>
    /// Scales knockback distance and delay while reloading. It is reset to 1 on entering Aiming and
    /// halved after each player hit, so the third hit in one reload uses 0.25.
    /// </summary>
    private float m_knockbackResistanceFactor = 1.0f;

    /// <summary>
    /// AI countdown before firing, drawn on entering Aiming and reduced by TimeStep each frame.
    /// </summary>
    public float AimingWait { get; set; }

    /// <summary>
    /// Zero for player tanks; AI tanks are cast to EnemyTank to read their aim time limits.
    /// </summary>
    public float AimingMinWait
    {
        get { return ((IsAI) ? ((EnemyTank)Tank).EnemyMinAimTime : 0.0f); }
    }

    public float AimingMaxWait
    {
        get { return ((IsAI) ? ((EnemyTank)Tank).EnemyMaxAimTime : 0.0f); }
    }

    /// <summary>
    /// Cumulative thresholds tested against one roll in CalculateShotDetails, in the order Perfect,
    /// Good, Poor, so each later value also covers the bands before it.
    /// </summary>
    public float AIShotOdds_Perfect { get; set; }

    public float AIShotOdds_Good { get; set; }

    public float AIShotOdds_Poor { get; set; }

	/// <summary>
	/// Scales the tank's start position by the lock-on result, e.g. 0.4 × 0.5 = 0.2.
	/// SetReloadPosition throws if the result is outside 0–1.
	/// </summary>
	public float ReloadStartPosition
	{
		get { return Tank.StartReloadPosition * LockOnResult; }
	}

    public BattleReloadBar ReloadBar
    {
        get { return m_reloadBar; }
        // Assigning a bar immediately applies the start position and any stored hit effect to it.
        set { m_reloadBar = value; ResetReloadPosition(); }
    }

    public AimBar_BB AimBar
    {
        get { return m_aimBar; }
        set { m_aimBar = value; }
    }

    public ChargeBar ChargeBar
    {
        get { return m_chargeBar; }
        set { m_chargeBar = value; }
    }

    /// <summary>
    /// Knockback saved from hits taken outside Reloading. It is subtracted at the next
    /// ResetReloadPosition and then cleared.
    /// </summary>
    private float StoredHitEffect { get; set; }
    
    /// <summary>
    /// Takes both bars from the same GameObject; the charge bar is only set through the ChargeBar
    /// property.
    /// </summary>
    private void Awake()
    {
		m_reloadBar = gameObject.GetComponent<BattleReloadBar>();
		m_aimBar = gameObject.GetComponent<AimBar_BB>();
	}

	private void Start()
	{
        // Uses the first TargetCamera found in the scene.
        m_TargetCamera = FindObjectOfType(typeof(TargetCamera)) as TargetCamera;
        ChangeState(TankState.Idle);
	}

    public override void Initialise(TankObject tankObject, bool ai)
    {
        base.Initialise(tankObject, ai);

        if (m_aimBar != null)
            m_aimBar.Initialise(Tank);
    }

    /// <summary>
    /// Scales each of this tank's base odds by the player tank's matching affector, e.g. 0.2 × 1.5
    /// gives a 0.3 perfect threshold.
    /// </summary>
    public override void AlterShotOdds(Tank playerTank)
    {
        AIShotOdds_Perfect = Tank.AIOddsForPerfect * playerTank.AIShotChanceAffector_Perfect;
        AIShotOdds_Good = Tank.AIOddsForGood * playerTank.AIShotChanceAffector_Good;
        AIShotOdds_Poor = Tank.AIOddsForPoor * playerTank.AIShotChanceAffector_Poor;
    }

    public override void StartBattle()
    {
        // Cleared first so that BonusCharge waits for the bar to report ready again, instead of
        // passing straight to Reloading.
        m_reloadBar.IsReadyForCombat = false;

        // Player tanks start with the lock-on bonus charge. AI tanks wait until the player tank is
        // reloading or aiming.
        if (!IsAI)
            ChangeState(TankState.BonusCharge);
        else
            ChangeState(TankState.Waiting);
    }

    public override void FinishBattle()
	{
        ChangeState(TankState.Idle);
	}
	
	public override void ChangeState(TankState state)
    {
        // Entry actions run before base.ChangeState, so State still holds the old state while they
        // execute.
        switch (state)
        {
            case TankState.Idle:
                break;

            case TankState.Waiting:
                break;

			case TankState.BonusCharge:
			    // The bar restarts from the lock-on position, and any stored hits are dropped
			    // rather than applied.
			    m_reloadBar.Reset();
                SetFirstReloadPosition();
                break;

			case TankState.Reloading:
				if (m_aimBar != null)
					m_aimBar.Reset();
				
				if (!IsAI)
				{
                    if (m_zoomAim && m_TargetCamera != null)
                    {
                        m_TargetCamera.SetZoom(0.0f);
                    }

                    PlayTankSound("PlayerTankLoading");
				}
				break;
                
			case TankState.PreAiming:
                if (!IsAI)
                {
				    if(m_chargeBar != null)
    				    m_chargeBar.StartCharge();
                }
				break;
				
			case TankState.Aiming:
                // Each aiming phase starts with full knockback again.
                m_knockbackResistanceFactor = 1.0f;

			    if (IsAI)
			    {
                    // Example: limits 1 and 3 draw 2, and a player AIAimTimeScale of 2 makes the
                    // wait 4.
                    AimingWait = UnityEngine.Random.Range(AimingMinWait, AimingMaxWait);
                    AimingWait *= BattleGameAB.Instance.PlayerTankUnit.AIAimTimeScale;
			    }

				if (m_aimBar != null)
				{
                    m_aimBar.TimeScale = TimeScale;
					m_aimBar.StartAim();
					// Gives the first aiming frame a baseline for its crossing check.
					m_lastCursorPosition = m_aimBar.CursorPosition;
				}

				if (!IsAI)
				{
                    PlayTankSound("PlayerTankLoaded");
				}
                break;
				
			case TankState.Firing:
				if (m_aimBar != null)
				{
					m_aimBar.Stop();
				}
				break;
				
			case TankState.WaitingForReset:
			    // Half a second passes before the bar is reset and reloading restarts.
			    m_firingDelay = 0.5f;
				break;
				
			case TankState.FinishedDead:
				break;
        }

        // Called last so that the per-state setup above is already done when the state is
        // recorded.
        base.ChangeState(state);
    }

    // Update is called once per frame
    void Update()
    {        
        switch (State)
        {
            case TankState.Idle:
                break;
            
            case TankState.Waiting:
                // The AI starts its own reload only once the player tank is reloading or aiming.
                if (BattleGameAB.Instance.PlayerTankUnit.State == TankState.Reloading || BattleGameAB.Instance.PlayerTankUnit.State == TankState.Aiming)
                    ChangeState(TankState.Reloading);
                break;

			case TankState.BonusCharge:
			    if (m_reloadBar.IsReadyForCombat)
			        ChangeState(TankState.Reloading);
				break;

			case TankState.Reloading:
			    // Player reload progress pauses while player firing is off; AI reload always
			    // advances by ReloadRate × TimeStep.
			    if (IsAI || m_canReload)
			    {
                    m_reloadBar.IncreasePositionBy(ReloadRate * TimeStep);
			    }

                if (m_reloadBar.ReadyToFire())
                {    
                    // StartAiming ignores the call when the tank is already Aiming, so this is
                    // safe to reach on every frame the bar is full.
                    StartAiming();
                }
                break;
                
			case TankState.PreAiming:
				break;
				
			case TankState.Aiming:
				if(IsAI)
				{
                    AimingWait -= TimeStep;
                    if (AimingWait <= 0.0f)
                    {
                        // When target firing is off, the AI goes back to Reloading, which resets
                        // its aim bar, instead of firing.
                        if (Game.IsTargetFiringOff)
                            ChangeState(TankState.Reloading);
                        else
    					    StartFiring();
                    }
				}
				else
				{
					// In tutorial mode the cursor freezes once AwaitingInput is set; outside
					// tutorial mode the flag does not stop it.
					if (!TutorialMode || !AwaitingInput)
					{
						m_lastCursorPosition = m_aimBar.CursorPosition;
						m_aimBar.UpdateAim();
						
						// A negative product means the cursor changed sign between frames, e.g.
						// -0.1 × 0.2 < 0.
						if (AimBar.CursorPosition * m_lastCursorPosition < 0.0f)
						{
							AwaitingInput = true;
						}
					}

                    if (ScreenTapped())
                    {
                        // With poor shots disabled, a tap fires only on a Good or Perfect reading.
                        // Otherwise the tap is ignored and aiming continues. Fire recalculates the
                        // details later anyway.
                        if (DisablePoorShots)
                        {
                            CalculateShotDetails();

                            if (m_lastShotDetails.Quality == BattleConstants.ShotQuality.Good || m_lastShotDetails.Quality == BattleConstants.ShotQuality.Perfect)
                            {
                                ChangeState(TankState.Firing);
                            }
                        }
                        else
                        {
                            ChangeState(TankState.Firing);
                        }
                    }

                    // The camera zoom follows the aim bar's power charge on every aiming frame.
                    m_TargetCamera.SetZoom(AimBar.PowerCharge);
				}
				break;

			case TankState.Firing:
                // The shot is taken and the state moves to ShotFired in the same frame; the next
                // frame moves on to WaitingForReset.
                Fire();
				ChangeState(TankState.ShotFired);
				break;

            case TankState.ShotFired:
				ChangeState(TankState.WaitingForReset);
				break;

			case TankState.WaitingForReset:
                m_firingDelay -= TimeStep;
                if (m_firingDelay < 0.0f)
                {
                    // The bar is reset and placed at the start position minus the stored hits
                    // before reloading resumes.
                    m_reloadBar.Reset();
					ResetReloadPosition();
					ChangeState(TankState.Reloading);
                }
				break;
        }

        // Read on the next frame's Reloading step.
        m_canReload = !Game.IsPlayerFiringOff;
    }
	
    /// <summary>
    /// Example: start position 0.2 and stored effect 0.15 set the bar to 0.2, then lower it by
    /// 0.15. Without a bar nothing happens, and the stored effect is kept.
    /// </summary>
    public void ResetReloadPosition()
    {
        if (m_reloadBar != null)
        {
		    SetReloadPosition(ReloadStartPosition);
            m_reloadBar.DecreasePositionBy(StoredHitEffect);
            StoredHitEffect = 0.0f;
        }
    }

    /// <summary>
    /// Places the bar from Tank.GetReloadPosition instead of ReloadStartPosition, records that
    /// value as the lock bonus position, and discards stored hits.
    /// </summary>
    public void SetFirstReloadPosition()
    {
        if (m_reloadBar != null)
        {
            float lockBonusPosition = Tank.GetReloadPosition(LockOnResult);
            m_reloadBar.LockBonusPosition = lockBonusPosition;
		    SetReloadPosition(Tank.GetReloadPosition(LockOnResult));
            StoredHitEffect = 0.0f;
        }
    }

	public void SetReloadPosition(float n)
	{
		// Both 0 and 1 are accepted.
		if (n < 0 || n > 1) throw new Exception("Reload position must be normalized between 0-1 inclusive " + n);
        m_reloadBar.SetPosition(n);
	}
	
    public bool ReadyToFire()
    {
        return (m_reloadBar.ReadyToFire());
    }
	
	public bool PreAimingFinished()
	{
		// Counts as finished for AI tanks and when there is no charge bar.
		if (m_chargeBar == null || IsAI)
			return true;
		
		return m_chargeBar.Finished();
	}
    
    /// <summary>
    /// The source object is not used. The tank moves to Firing from whatever state it is in, and
    /// the next Update fires.
    /// </summary>
    public void FireButtonPressed(GameObject src)
    {
        StartFiring();
    }

	private void StartAiming()
	{
        if (State == TankState.Aiming)
            return;

		ChangeState(TankState.Aiming);
	}
	
	private void StartFiring()
	{
		// Keeps repeated calls from rerunning the Firing entry actions.
		if (State == TankState.Firing)
			return;
		
		ChangeState(TankState.Firing);
	}
	
	private void Fire()
	{
		// Shot details are computed only in Firing, and the game is notified after them so that it
		// sees the new values.
		if (State != TankState.Firing)
			return;
        
		CalculateShotDetails();
		Game.TankFired(this);
	}

    public override float Hit(float shotQuality, float damage)
    {
		// Knockback scales with the incoming shot quality. Only hits taken while reloading
		// affect the bar at once. Others are saved for the next reload.
		float reloadDecrease = Tank.ReloadKnockBack * shotQuality;
		
		if (State == TankState.Reloading)
		{
            // Both the knockback distance and the reload delay are scaled by the current
            // resistance factor.
            m_reloadBar.KnockBack(reloadDecrease * m_knockbackResistanceFactor, Tank.ReloadDelay * m_knockbackResistanceFactor);

		    // Only player tanks gain resistance: 1, then 0.5, then 0.25 within one reload.
		    if (!IsAI && m_knockbackResistanceFactor > 0.0f)
		        m_knockbackResistanceFactor *= 0.5f;
		}
		else
		{
            StoredHitEffect += reloadDecrease;
		}
		
		// The returned damage is capped at the remaining health. With 30 health and 50 damage,
		// this returns 30 and health becomes -20.
		float trueDamage = Mathf.Min(damage, Health);
        Health -= damage;
        
        Cheats.Log("PLAYER DAMAGED :" + damage + " HIT POINTS, LEAVING " + Health + " HP LEFT");

        if (m_aimBar != null)
            m_aimBar.TankHit();

        return (trueDamage);
    }
	
	public AimBar GetAimBar()
	{
		return m_aimBar;
	}
    
    private void CalculateShotDetails()
    {
        if (IsAI)
        {
            // Example: odds of 0.1, 0.4 and 0.8 with a roll of 0.3 give Good; a roll of 0.9 falls
            // through to a Miss with value 0.
            float roll = UnityEngine.Random.Range(0.0f, 1.0f);
            BattleConstants.ShotDetails details = new BattleConstants.ShotDetails();
            details.Value = 0.0f;
            details.Quality = BattleConstants.ShotQuality.Miss;

            if (roll < AIShotOdds_Perfect)
            {
                details.Quality = BattleConstants.ShotQuality.Perfect;
                details.Value = Tank.KnockbackForPerfect;
            }
            else if (roll < AIShotOdds_Good)
            {
                details.Quality = BattleConstants.ShotQuality.Good;
                details.Value = Tank.KnockbackForGood;
            }
            else if (roll < AIShotOdds_Poor)
            {
                details.Quality = BattleConstants.ShotQuality.Poor;
                details.Value = Tank.KnockbackForPoor;
            }

            details.AimBonus = 0.0f;

            m_lastShotDetails = details;
        }
        else
        {
            // Player shots come from the aim bar, with an extra strength bonus taken from the same
            // details.
            m_lastShotDetails = m_aimBar.GetShotDetails();
            m_lastShotDetails.AimBonus = m_aimBar.BonusShotStrength(m_lastShotDetails);
        }
    }
}
