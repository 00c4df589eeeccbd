/*
 * Implements the same three-tap power-and-accuracy shot as MechanicC4, driving the c5 UI singleton
 * through one arrow position. After the locked power drops back to 0, the accuracy sweep is drawn
 * as a negated arrow position, with the firing phase shown and hidden separately. Unlike C4, speed
 * scaling and the Idle state tolerate a missing UI. Reset runs when the post-shot delay expires
 * rather than when WaitingForReset is left. The tutorial pause comes at 0.95 power, and
 * AwaitingInput is cleared on entering Aiming.
 */
using Battle;
using UnityEngine;

public class MechanicC5 : MechanicGolf
{
    /// <summary>
    /// Last volume sent for the boost sound, updated by reference in Utilities.StepVolume.
    /// </summary>
    private float m_chargeVolumne;
    
    private c5_mechanicUI m_mechaninUI { get { return MonoSingleton<c5_mechanicUI>.Instance; } }
    
	private void Start () 
    {
        AdjustMechanicRates();
        // Without a UI instance, the firing speed keeps its scaled value and the drop speed stays
        // at 1.
        if (m_mechaninUI != null)
        {
            m_firingSpeed /= m_mechaninUI.PowerBar.AimingToFiringRatio;
            m_dropSpeed = m_firingSpeed * m_mechaninUI.PowerBar.AimingToFiringRatio;
        }
        
        Game.OnStateChange += GameStateChanged;
        m_killCamera = Camera.main.GetComponent<KillCamera>();

        ChangeState(TankState.Idle);
	}

    private void OnDestroy()
    {
        if (Game != null)
            Game.OnStateChange -= GameStateChanged;
    }
    
    /// <summary>
    /// Any battle state other than PreCombat or Combat hides the mechanic's UI.
    /// </summary>
    private void GameStateChanged(BattleConstants.BattleState state)
    {
        switch (state)
        {
            case BattleConstants.BattleState.PreCombat:
            case BattleConstants.BattleState.Combat:
                break;
            default:
                m_mechaninUI.gameObject.SetActive(false);
                break;
        }
    }
    
	public override void ChangeState(TankState newState)
	{
		switch (newState)
		{
			case TankState.Idle:
				Reset();
                if (m_mechaninUI != null)
                {
    				m_mechaninUI.gameObject.SetActive(false);
                }
				break;
				
			case TankState.BonusCharge:
				m_mechaninUI.gameObject.SetActive(true);
				// The power bar stays hidden until the reload is full.
				m_mechaninUI.PowerBar.gameObject.SetActive(false);
	            StartBonusReload();
				m_mechaninUI.ReloadBar.Reloading = true;
                m_mechaninUI.ReloadBar.ReloadPosition = m_reloadPosition;
                AudioManager.PlaySound("UI/AIM_BOOST");
				break;
				
			case TankState.Reloading:
                m_mechaninUI.ReloadBar.Reloading = true;
                m_mechaninUI.ReloadBar.Constant();
				m_mechaninUI.PowerBar.gameObject.SetActive(false);
	            PlayTankSound("PlayerTankLoading");
				break;
				
            case TankState.AwaitShot:
                m_mechaninUI.ReloadBar.Reloading = false;
                m_mechaninUI.ReloadBar.Constant();
				m_mechaninUI.PowerBar.gameObject.SetActive(true);
                m_mechaninUI.PowerBar.ReadyToFire.SetActive(true);
				m_mechaninUI.PowerBar.AimingPosition = 0.0f;
				m_mechaninUI.PowerBar.ArrowPosition = 0.0f;
				// Zeroes both the UI arrow and the stored positions, and hides the firing phase
				// until the next power lock.
				m_mechaninUI.PowerBar.HideFiringPhase();
                m_aimingPosition = 0.0f;
                m_firingPosition = 0.0f;
                PlayTankSound("PlayerTankLoaded");
				break;
				
			case TankState.Aiming:
                m_timer = 0.0f;
                m_knockbackResistanceFactor = 1.0f;
                // The tutorial pause is cleared at the start of each power sweep.
                AwaitingInput = false;
				m_mechaninUI.PowerBar.ReadyToFire.SetActive(false);
				break;

            case TankState.PreFiring:
                m_mechaninUI.PowerBar.ShowFiringPhase();
                break;

			case TankState.Firing:
				break;
				
			case TankState.WaitingForReset:
			    m_firingDelay = 0.5f;
				break;
		}

        base.ChangeState(newState);
	}
    
    private void Update () 
    {
        if (m_killCamera != null && m_killCamera.enabled)
        {
            m_mechaninUI.gameObject.SetActive(false);
        }

        switch (State)
        {
            case TankState.Idle:
                break;

            case TankState.BonusCharge:
                // The bonus timer uses Time.deltaTime. The phase ends after two seconds, or at
                // once if the bonus phase is disabled.
                m_bonusTimer -= Time.deltaTime;
                m_mechaninUI.ReloadBar.Pulse();

                if (Utilities.StepVolume(m_reloadPosition * 100.0f, ref m_chargeVolumne, 20))
                {
                    AudioManager.UpdateSound("UI/AIM_BOOST", "Power", m_chargeVolumne);
                }

                if (m_bonusTimer <= 0.0f || DisableReloadBonusPhase)
                {
                    AudioManager.StopSound("UI/AIM_BOOST");
                    ChangeState(TankState.Reloading);
                }
                break;

            case TankState.Reloading:
                UpdateReload();
                m_mechaninUI.ReloadBar.ReloadPosition = m_reloadPosition;

                // UpdateReload clamps the position to 1, so this test is reached exactly when the
                // bar is full.
                if (m_reloadPosition >= 1f)
                {
                    ChangeState(TankState.AwaitShot);
                }
                break;

			case TankState.AwaitShot:
                m_mechaninUI.PowerBar.AimingPosition = m_aimingPosition;
                m_mechaninUI.PowerBar.ArrowPosition = m_aimingPosition;

                // The power sweep starts on a raw mouse-button press, not on ScreenTapped.
                if (Input.GetMouseButtonDown(0))
                    ChangeState(TankState.Aiming);
                break;

			case TankState.Aiming:
                if (!TutorialMode || !AwaitingInput)
                {
                    if (!AwaitingInput)
                    {
                        m_timer += m_aimingSpeed * TimeStep;
                        m_aimingPosition = Mathf.PingPong(m_timer, 1f);
                        m_mechaninUI.PowerBar.AimingPosition = m_aimingPosition;
                        m_mechaninUI.PowerBar.ArrowPosition = m_aimingPosition;
                    }
                    // The tutorial pause triggers at 0.95 power here.
                    if (TutorialMode && m_aimingPosition >= 0.95f)
                    {
                        AwaitingInput = true;
                    }
                }

				if (ScreenTapped())
				{
				    m_timer = m_aimingPosition;
				    ChangeState(TankState.PreFiring);
				}
				else if (m_timer >= 2.0f)
				{
                    ChangeState(TankState.AwaitShot);
				}
				break;

			case TankState.PreFiring:
				m_timer -= m_dropSpeed * TimeStep;
				m_mechaninUI.PowerBar.ArrowPosition = m_timer;
				// The arrow drops to 0, and the overshoot becomes the first firing position, e.g.
				// a timer of -0.03 gives 0.03.
				if (m_timer <= 0.0f)
				{
					m_timer = -m_timer;
					m_firingPosition = m_timer;
					ChangeState(TankState.Firing);
				}
				break;

			case TankState.Firing:
                if (!TutorialMode || !AwaitingInput)
                {
				    var prevPos = m_firingPosition;
				    
				    if (!AwaitingInput)
					{
						m_timer += m_firingSpeed * TimeStep;
						m_firingPosition = Mathf.PingPong(m_timer, 1f);
					}
					
					// The tutorial stops the accuracy sweep at 0.5, which CalculateShotDetails
					// grades as a perfect distance of 0.
					if (TutorialMode && prevPos < 0.5f && m_firingPosition >= 0.5f)
					{
						m_firingPosition = 0.5f;
						m_timer = m_firingPosition;
						AwaitingInput = true;	
					}

                    // Negated, so the accuracy sweep shows on the arrow as values from 0 down to
                    // -1.
                    m_mechaninUI.PowerBar.ArrowPosition = -m_firingPosition;
                }
				
                if (ScreenTapped())
				{
					Fire();
					ChangeState(TankState.ShotFired);
				}
				else if (m_timer >= 1.0f && SinglePassMode)
				{
                    ChangeState(TankState.AwaitShot);
				}

				break;

            case TankState.ShotFired:
				ChangeState(TankState.WaitingForReset);

                break;

			case TankState.WaitingForReset:
                // Reset runs before Reloading, so the bar restarts from 0; this countdown uses
                // Time.deltaTime.
                m_firingDelay -= Time.deltaTime;
                if (m_firingDelay < 0)
                {
                Reset();
                  ChangeState(TankState.Reloading);
                }
				break;
        }
	}

    /// <summary>
    /// Only the reload and aiming positions are pushed to the UI here.
    /// </summary>
    protected override void Reset()
    {
        base.Reset();
        if (m_mechaninUI != null)
        {
        m_mechaninUI.ReloadBar.ReloadPosition = m_reloadPosition;
        m_mechaninUI.PowerBar.AimingPosition = m_aimingPosition;
    }
}
}
