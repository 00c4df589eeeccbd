/*
 * Implements a three-tap power-and-accuracy shot on top of MechanicGolf, driving the shared c4 UI
 * singleton. After the bonus charge, the reload fills to 1. A tap then starts a power sweep that
 * ping-pongs between 0 and 1. A second tap locks the power, and the arrow drops back to the impact
 * zone start. An accuracy sweep then runs until a third tap fires. Start scales the sweep speeds
 * and subscribes to game state changes, which OnDestroy undoes. The UI is hidden outside PreCombat
 * and Combat, and while the kill camera is enabled.
 */
using Battle;
using UnityEngine;

public class MechanicC4 : MechanicGolf
{
    /// <summary>
    /// Last volume sent for the boost sound, updated by reference in Utilities.StepVolume.
    /// </summary>
    private float m_chargeVolumne;

    /// <summary>
    /// Looked up through the singleton on every access.
    /// </summary>
    private c4_mechanicUI m_mechaninUI { get { return MonoSingleton<c4_mechanicUI>.Instance; } }

	private void Start () 
    {
        // Must run first, because the lines below rescale the speeds it sets. For example, a
        // firing speed of 2 and a ratio of 4 give a firing speed of 0.5 and a drop speed of 2.
        AdjustMechanicRates();
        m_firingSpeed /= m_mechaninUI.PowerBar.AimingToFiringRatio;
        m_dropSpeed = m_firingSpeed * m_mechaninUI.PowerBar.AimingToFiringRatio;
        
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
		// Leaving WaitingForReset always runs Reset, so the reload restarts from position 0.
		switch (State)
		{
            case TankState.WaitingForReset:					Reset();break;
		}
		
		switch (newState)
		{
			case TankState.Idle:
                Reset();
                m_mechaninUI.gameObject.SetActive(false);
                break;

			case TankState.BonusCharge:
                m_mechaninUI.gameObject.SetActive(true);
                m_mechaninUI.ImpactZone.SetActive(false);
                m_mechaninUI.PowerBar.ReadyToFire.SetActive(false);
                // Sets a two-second timer and the lock-on reload position, which is then shown on
                // the bar.
                StartBonusReload();
                m_mechaninUI.ReloadBar.ReloadPosition = m_reloadPosition;
                m_mechaninUI.ReloadBar.Reloading = true;
                AudioManager.PlaySound("UI/AIM_BOOST");
                break;

			case TankState.Reloading:
                m_mechaninUI.ReloadBar.Reloading = true;
                m_mechaninUI.ReloadBar.Constant();
                m_mechaninUI.PowerBar.ReadyToFire.SetActive(false);
                m_mechaninUI.ImpactZone.SetActive(false);
	            PlayTankSound("PlayerTankLoading");
				break;
				
            case TankState.AwaitShot:
                m_mechaninUI.ReloadBar.Reloading = false;
                m_mechaninUI.ReloadBar.Constant();
                m_mechaninUI.ImpactZone.SetActive(false);
                m_mechaninUI.PowerBar.gameObject.SetActive(true);
                m_mechaninUI.PowerBar.ReadyToFire.SetActive(true);
                // Clears both positions and the tutorial pause, so each shot starts fresh.
                m_aimingPosition = 0.0f;
                m_firingPosition = 0.0f;
                AwaitingInput = false;
                PlayTankSound("PlayerTankLoaded");
				break;

			case TankState.Aiming:
                // The power sweep starts from 0 on every Aiming entry.
                m_timer = 0.0f;
                m_knockbackResistanceFactor = 1.0f;
                m_mechaninUI.PowerBar.ReadyToFire.SetActive(false);
                break;
                
            case TankState.PreFiring:
                m_mechaninUI.ImpactZone.SetActive(true);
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
                // The bonus timer uses Time.deltaTime rather than TimeStep. The phase ends after
                // two seconds, or at once if the bonus phase is disabled.
                m_bonusTimer -= Time.deltaTime;
                m_mechaninUI.ReloadBar.Pulse();

                // Volume follows the reload position on a 0–100 scale.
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
                m_mechaninUI.PowerBar.ArrowAimPosition = m_aimingPosition;

                // The power sweep starts on a raw mouse-button press, not on ScreenTapped.
                if (Input.GetMouseButtonDown(0))
                    ChangeState(TankState.Aiming);
                break;
                
			case TankState.Aiming:
                if (!TutorialMode || !AwaitingInput)
                {
                    if (!AwaitingInput)
                    {
                        // PingPong folds the timer into 0–1, e.g. a timer of 1.3 gives 0.7.
                        m_timer += m_aimingSpeed * TimeStep;
                        m_aimingPosition = Mathf.PingPong(m_timer, 1f);
                        m_mechaninUI.PowerBar.AimingPosition = m_aimingPosition;
                        m_mechaninUI.PowerBar.ArrowAimPosition = m_aimingPosition;
                    }
					// In tutorial mode, the sweep pauses near the top, waiting for input.
					if (TutorialMode && m_aimingPosition >= 0.97f)
					{
						AwaitingInput = true;
					}
				}

				if (ScreenTapped())
				{
				    // The timer takes the locked power, so the arrow drops from there.
				    m_timer = m_aimingPosition;
				    ChangeState(TankState.PreFiring);
				}
				else if (m_timer >= 2.0f)
				{
			    m_aimingPosition = 0.0f;
				    m_mechaninUI.PowerBar.AimingPosition = m_aimingPosition;
				    m_mechaninUI.PowerBar.ArrowAimPosition = m_aimingPosition;
				    ChangeState(TankState.AwaitShot);
				}
				break;
				
			case TankState.PreFiring:
				// The overshoot past the zone start becomes the first firing position. For
				// example, with a start of 0.1, reaching 0.08 gives 0.02.
				m_timer -= m_dropSpeed * TimeStep;
				m_mechaninUI.PowerBar.ArrowAimPosition = m_timer;
                if (m_timer <= m_mechaninUI.PowerBar.ImpactZoneStart)
				{
                    m_timer = m_mechaninUI.PowerBar.ImpactZoneStart - m_timer;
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
					
					// The tutorial stops the accuracy sweep at 0.5, the centre that
					// CalculateShotDetails grades as distance 0.
					if (TutorialMode && prevPos < 0.5f && m_firingPosition >= 0.5f)
					{
						m_firingPosition = 0.5f;
						m_timer = m_firingPosition;
						AwaitingInput = true;	
					}

                    m_mechaninUI.PowerBar.ArrowAccuracyPosition = m_firingPosition;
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
                m_firingDelay -= TimeStep;
                // Moving to Reloading triggers Reset in ChangeState, so the bar starts empty.
                if (m_firingDelay < 0)
                {
                    ChangeState(TankState.Reloading);
                }
				break;
        }
	}

    /// <summary>
    /// Clears the base positions, then pushes them to the UI when an instance exists.
    /// </summary>
    protected override void Reset()
    {
        base.Reset();
        if (m_mechaninUI != null)
        {
        m_mechaninUI.ReloadBar.ReloadPosition = m_reloadPosition;
            m_mechaninUI.PowerBar.AimingPosition = m_aimingPosition;
            m_mechaninUI.PowerBar.ArrowAimPosition = m_aimingPosition;
        }
    }
}
