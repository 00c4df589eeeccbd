/*
 * Draws a stepped reload bar from BattleReloadBar state. It runs a three-stage animation that
 * Reset restarts. BonusFill blocks combat and starts the boost sound. BonusGlow snaps the lock
 * bonus to a step and pulses its glow for a set number of cycles. Normal then tracks reload
 * progress and flashes during knockback. The glow uses real time, so it keeps animating while
 * Time.timeScale is 0. The Normal pulse uses deltaTime, so it freezes then.
 */
using UnityEngine;

public class StraightReloadBarUI : ReloadBar
{	
	#region Fields
	[SerializeField] private UIFilledSprite m_kickback;
	[SerializeField] private UIFilledSprite m_bar;
	[SerializeField] private UIFilledSprite m_lockBonusBar;
	[SerializeField] private UIFilledSprite m_lockBonusGlowBar;
	[SerializeField] private UILabel m_readyText;

	[SerializeField] private AnimationCurve m_pulseCurve;

	[SerializeField] private float m_pulseDimAmount = 0.5f;
	[SerializeField] private int m_steps = 11;

	[SerializeField] private int m_timesToPulse = 8;
	[SerializeField] private float m_pulseSpeed = 6f;

	private float m_pulser = 0f;
	private float m_glowPulser = 0f;
	private int m_pulseCount = 0;
	
	private Color m_kickbackColor0 = Color.white;
	private Color m_kickbackColor1 = Color.white;
	
	private Color m_barColor0 = Color.white;
	private Color m_barColor1 = Color.white;

	private float m_lastTime = 0f;
	
	private enum AnimationState
	{
		BonusFill,
		BonusGlow,
		Normal,
	}
	
	private AnimationState m_state = AnimationState.BonusFill;
	
	#endregion

	#region Methods
	
	private void Awake()
	{
		m_kickbackColor0 = m_kickback.color;
		// Multiplying a Color scales alpha too, so white with a 0.5 dim becomes (0.5, 0.5, 0.5,
		// 0.5).
		m_kickbackColor1 = m_kickback.color * m_pulseDimAmount;
		
		m_barColor0 = m_bar.color;
		m_barColor1 = m_bar.color * m_pulseDimAmount;

		if(m_readyText != null)
		{
			m_readyText.alpha = 0.25f; // match this to critLabelDim in BattleReloadBar.cs
		}

		// This is the baseline for the real-time deltas used by the glow pulse.
		m_lastTime = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Only the parameterless Reset is overridden. m_pulser is not cleared, so the Normal flash
	/// keeps its phase.
	/// </summary>
	public override void Reset()
	{
		m_state = AnimationState.BonusFill;
		m_glowPulser = 0f;
		m_pulseCount = 0;
	}

	public override void UpdateBar(BattleReloadBar reloader)
	{
		switch(m_state)
		{
			case AnimationState.BonusFill:
				{
					// Combat stays blocked until the glow stage has finished.
					reloader.IsReadyForCombat = false;

					AudioManager.PlaySound( "UI/AIM_BOOST" );
					// The lock bonus position is passed to the sound as its "Power" parameter.
					AudioManager.UpdateSound( "UI/AIM_BOOST", "Power", reloader.LockBonusPosition );

					m_state = AnimationState.BonusGlow;
					// Resetting the baseline here keeps the first glow frame from counting the
					// time spent before it.
					m_lastTime = Time.realtimeSinceStartup;
					break;
				}
			case AnimationState.BonusGlow:
				{
					// bonus bar is manually animated since we need a discrete number to shoot for
					if(m_steps > 0 )
					{
						// The value is snapped down to a step. With 11 steps, 0.47 × 11 = 5.17
						// gives step 5, and 5/11 ≈ 0.4545.
						int step = (int)(reloader.LockBonusPosition * m_steps);
						m_lockBonusBar.fillAmount = 0f;
						m_lockBonusGlowBar.fillAmount = (float) step / (float) m_steps;
						
						// ensure the main bar is full and won't flash (since it's filled at the same time)
						m_bar.fillAmount = m_lockBonusGlowBar.fillAmount;
					}
					
					// handles the bonus bar shining glow out
					m_glowPulser += (Time.realtimeSinceStartup - m_lastTime) * m_pulseSpeed;

					// Each pulse sweeps the curve from 0 to 1. At speed 6 that takes about 1/6 of
					// a second of real time.
					m_lockBonusGlowBar.alpha = m_pulseCurve.Evaluate( m_glowPulser );

					if( m_glowPulser >= 1f )
					{
						m_glowPulser = 0f;

						// don't continue to pulse if the game is paused
						if(Time.timeScale != 0f)
						{
							// Pulses are not counted while paused. The glow keeps cycling, but the
							// stage cannot end until time resumes.
							++m_pulseCount;
						}

						// With 8 pulses at speed 6, the stage lasts about 1.33 seconds of unpaused
						// time.
						if( m_pulseCount >= m_timesToPulse )
						{
							reloader.IsReadyForCombat = true;
							m_state = AnimationState.Normal;
		
							AudioManager.StopSound( "UI/AIM_BOOST" );
						}
					}
	
					m_lastTime = Time.realtimeSinceStartup;
					break;
				}
			case AnimationState.Normal:
				{
					m_lockBonusBar.fillAmount = 0f;
					m_lockBonusGlowBar.fillAmount = 0f;
		
					float del = 5f * Time.deltaTime;
					// PingPong of the growing accumulator gives a 0-to-1-to-0 triangle wave. At 5
					// units per second, one full cycle takes 0.4 seconds of game time.
					float pingPong = Mathf.PingPong(m_pulser += del, 1f);
					
					Color barC = m_barColor0;
					Color kickC = m_kickbackColor0;
					
					m_bar.fillAmount = reloader.ReloadPosition;
					
					if(m_steps > 0)
					{
						int step = (int)(m_bar.fillAmount * m_steps);
						// The bar is snapped down to a step. 0.99 × 11 = 10.89 gives step 10, or
						// about 0.909. So the bar reads exactly full, and lights the ready text,
						// only when ReloadPosition reaches 1.
						m_bar.fillAmount = (float)step / (float)m_steps;
					}
					
					if(reloader.IsKnockedBack && reloader.KnockBackDelay > 0f)
					{
						// The kickback fill marks the position the reload was knocked back from,
						// snapped the same way as the bar.
						m_kickback.fillAmount = reloader.KnockedBackFrom;
						
						if(m_steps > 0)
						{
							int step = (int)(m_kickback.fillAmount * m_steps);
							m_kickback.fillAmount = (float)step / (float)m_steps;
						}
						
						barC = Color.Lerp(m_barColor0, m_barColor1, pingPong);
						kickC = Color.Lerp(m_kickbackColor0, m_kickbackColor1, pingPong);
						
						// The kickback fades as the remaining delay shrinks. For example, 0.3 /
						// 0.6 halves its alpha, and the ratio is clamped to the 0 to 1 range.
						kickC.a *= Mathf.Clamp01(reloader.ReloadDelay / reloader.KnockBackDelay);
					}
					else
					{
						m_kickback.fillAmount = 0f;
					}
					
					if( m_readyText != null )
					{
						if(m_bar.fillAmount == 1f)
						{
							m_readyText.alpha = 1f; // match this to critLabel (was formerly critLabelReady) in BattleReloadBar.cs
						}
						else
						{
							m_readyText.alpha = 0.25f; // match this to critLabelDim in BattleReloadBar.cs
						}
					}
		
					// Colours are reassigned every frame, so outside knockback they return to the
					// full, undimmed values.
					m_bar.color = barC;
					m_kickback.color = kickC;

					break;
				}
		}
	}
	#endregion
}
