/*
 * Shows reload progress as a plunger animation that pushes a shell, with an optional bonus charge
 * phase. Awake puts the state machine in Idle. Reset moves it to Start, which rewinds the plunger
 * clip and returns the shell to its locator. The next UpdateBar call then moves to BonusCharge or
 * Reloading, and Reloading toggles with KnockedBack as the reloader is knocked back and recovers.
 * UpdateBar moves m_animationTime toward the reload position. LateUpdate then poses the plunger
 * clip at that time, drags the shell with the locator, and switches to Retracting at the end of
 * the clip. Nothing leaves Retracting except a new Reset.
 */
using UnityEngine;

using Battle;

public class ShellReloadBarUI : ReloadBar
{
	[SerializeField]
	private Animation m_plungerAnimation;
    
	[SerializeField]
	private Transform m_shellLocator;
    
	[SerializeField]
	private GameObject m_shell;
    
	[SerializeField]
	private Animation m_knockBackAnim;
    
	[SerializeField]
	private Animation m_bonusChargeAnim;

    [SerializeField]
    private UIWidgetAnimateColor m_bonusFillSprite;

	private float m_animationTime;
    
	private AnimationState m_reloadState;
	private AnimationState m_retractState;

    public enum ShellState
    {
        Idle, 
        Start,
        BonusCharge,
        Reloading,
        Retracting,
        KnockedBack
    }

	/// <summary>
	/// Awake replaces this starting value with Idle, which has no actions of its own.
	/// </summary>
	private ShellState m_state = ShellState.Reloading;

	private bool m_bonusCharge;

	private BattleMechanic m_tank;

	private float m_chargeVolumne;

	private void Awake()
	{
        ChangeState( ShellState.Idle );

        // Make sure the knockback anim is hidden
        if ( m_knockBackAnim != null )
        {
            m_knockBackAnim.gameObject.SetActive( false );
        }
    }

	// Use this for initialization
	private void Start() 
	{
		// Both clip names must exist on the plunger Animation. The cached states are needed by
		// ChangeState(Start) and LateUpdate.
		m_reloadState = m_plungerAnimation["ShellReloader_plunger"];
		m_retractState = m_plungerAnimation["ShellReload_plunger_retract"];

        // Requires BattleGameAB.Instance to exist by Start; the tank is read in BonusCharge.
        m_tank = BattleGameAB.Instance.PlayerTankUnit;
	}

    public override void Reset()
    {
        // A plain Reset never requests the bonus charge.
        Reset( false );
    }

    public override void Reset( bool bonus )
	{
		m_bonusCharge = bonus;
        ChangeState(ShellState.Start );
	}

    private void ChangeState( ShellState newState )
    {
        switch ( newState )
        {
            case ShellState.Start:

                m_plungerAnimation.Play( m_reloadState.name );
                m_animationTime = 0.0f;
                // Sampling right after Play at time 0 snaps the plunger to its first pose this
                // frame instead of waiting for the animation update.
                m_plungerAnimation.Sample();

                m_shell.transform.position = m_shellLocator.position;

                // hide kickback
                if ( m_knockBackAnim != null )
                {
                    m_knockBackAnim.gameObject.SetActive( false );
                }

                break;

            case ShellState.BonusCharge:

                AudioManager.PlaySound( "UI/AIM_BOOST" );

                // show bonus charge
                if ( m_bonusChargeAnim != null )
                {
                    m_bonusChargeAnim.gameObject.SetActive( true );
                    m_bonusChargeAnim.Rewind();
                    m_bonusChargeAnim.Play();
                    // Sample applies the bonus animation's first frame immediately after
                    // rewinding.
                    m_bonusChargeAnim.Sample();
                }

                break;

            case ShellState.Reloading:

                // hide bonus charge
                if ( m_bonusChargeAnim != null )
                {
                    m_bonusChargeAnim.gameObject.SetActive( false );
                }

                // Stops the boost sound that BonusCharge started.
                AudioManager.StopSound( "UI/AIM_BOOST" );

                break;

            case ShellState.Retracting:

                m_plungerAnimation.Play( m_retractState.name );

                break;

            case ShellState.KnockedBack:

                // show kickback
                if ( m_knockBackAnim != null )
                {
                    m_knockBackAnim.gameObject.SetActive( true );
                    m_knockBackAnim.Rewind();
                    m_knockBackAnim.Play();
                }

                break;
        }

        m_state = newState;
    }

	public override void UpdateBar( BattleReloadBar reloader )
	{
		switch( m_state )
		{
			case ShellState.Idle:

				break;

			case ShellState.Start:

                if ( m_bonusCharge == true )
                {
				    ChangeState( ShellState.BonusCharge );
			    }
                else
                {
                    ChangeState( ShellState.Reloading );
                }

				break;

			case ShellState.BonusCharge:
				
				// In this state the time jumps straight to the reload position, so the speed limit
				// in UpdateAnimationTime has no effect here.
				m_animationTime = reloader.ReloadPosition;

				UpdateAnimationTime( reloader );

                if ( m_bonusFillSprite != null )
                {
                    // charge start = 0.10
                    // charge end = 0.66
                    // size = 1
                    // range = 0.56
                    float bonusCharge = Mathf.Clamp01( (reloader.ReloadPosition - 0.10f) / 0.56f );
                    // Maps the reload window 0.10–0.66 onto a 0–1 fill: position 0.38 gives 0.28 /
                    // 0.56 = 0.5, and anything below 0.10 or above 0.66 clamps to 0 or 1.
                    m_bonusFillSprite.fillAmount = bonusCharge;
                }

                // don't allow the player to fire when charging
                reloader.IsReadyForCombat = false;

                // Only when StepVolume returns true is the boost sound's Power parameter updated,
                // using the volume it wrote into m_chargeVolumne.
                if ( Utilities.StepVolume( reloader.LockBonusPosition * 100, ref m_chargeVolumne, 20 ) )
                {
                    AudioManager.UpdateSound( "UI/AIM_BOOST", "Power", m_chargeVolumne );
                }

				// if the bar is set to reloading (like with the dumpster) skip the bonus charge
				if ( m_bonusChargeAnim == null || m_bonusChargeAnim.isPlaying == false || m_tank.DisableReloadBonusPhase )
				{
					// Leaves the bonus phase when there is no bonus animation, when it has
					// finished playing, or when the tank disables the phase.
					ChangeState( ShellState.Reloading );
				}
                
				break;

			case ShellState.Reloading:
                
				// set the sprite ready for firing
				reloader.IsReadyForCombat = true;
				
				// Here the time follows the reload position at limited speed, so a sudden jump in
				// position is drawn as a quick sweep.
				UpdateAnimationTime( reloader );

				if ( reloader.IsKnockedBack == true )
				{
					ChangeState( ShellState.KnockedBack );
				}

				break;

			case ShellState.KnockedBack:

				UpdateAnimationTime( reloader );
              
				if ( reloader.IsKnockedBack == false )
				{
					ChangeState( ShellState.Reloading );
				}
				
				break;
		}
	}

	/// <summary>
	/// Each frame moves at most 4 units per second toward the reload position, in either direction.
	/// At deltaTime 0.02 the step is capped at 0.08, so a full 0→1 sweep takes at least 0.25
	/// seconds. The result is then clamped to 0–1.
	/// </summary>
	private void UpdateAnimationTime( BattleReloadBar reloader )
	{
		// negative if going down
		float diff = reloader.ReloadPosition - m_animationTime;

		// get min speed
		float upperLimit = 4.0f * Time.deltaTime;

		// limit the speed
		diff = Mathf.Clamp( diff, -upperLimit, upperLimit );

        m_animationTime += diff;

        m_animationTime = Mathf.Clamp01(m_animationTime);
	}

	private void LateUpdate()
	{
		// ensure we do our animating after everything else has been calculated
		switch ( m_state )
		{
            case ShellState.BonusCharge:
            case ShellState.Reloading:
            case ShellState.KnockedBack:

                // Runs after every Update, so the time UpdateBar set this frame is what gets
                // drawn. Setting normalizedTime and then sampling poses the plunger at exactly
                // that fraction.
                m_reloadState.normalizedTime = m_animationTime;

                m_plungerAnimation.Play();
                m_plungerAnimation.Sample();

                // shell wasn't updating due to shell locator having bounds set which disables the renderable
                if ( m_shellLocator.transform.position.x >= m_shell.transform.position.x )
                {
                    // The shell follows the locator only while the locator is at or to the right
                    // of it, so it is pushed forward but never pulled back.
                    m_shell.transform.position = m_shellLocator.position;
                }

                if ( m_animationTime >= 1.0f )
                {
                    // Once the time reaches 1, the retract clip plays; since neither UpdateBar nor
                    // LateUpdate handles Retracting, the bar stays there until the next Reset.
                    ChangeState( ShellState.Retracting );
                }

                break;
		}
	}
}
