/*
 * Drives the screen effects on an FxController. Trigger methods either set targets or set the
 * controller's values directly, and Update eases each value toward its target at a fixed rate per
 * second. Warp has no target and always eases back to zero, so every warp set by a trigger plays
 * as a short pulse.
 */
using UnityEngine;

public class FxAnimator : MonoBehaviour 
{
	[SerializeField]
	private FxController m_controller = null;

	[SerializeField]
	private float m_vignetteChangeSpeed = 1.0f;
	
	[SerializeField]
	private float m_noiseChangeSpeed = 0.3f;
	
	[SerializeField]
	private float m_warpChangeSpeed = 0.2f;
	
	[SerializeField]
	private float m_bloomChangeSpeed = 5.0f;
	
	[SerializeField]
	private float m_tankDamagedNoiseIntensity = 0.15f;
	
	[SerializeField]
	private float m_tankHitWarpScale = 0.15f;
	
	[SerializeField]
	private float m_tankHitNoiseIntensity = 0.3f;
	
	[SerializeField]
	private float m_tankFiredWarpScale = 0.08f;
	
	[SerializeField]
	private float m_tankDestroyedBloom = 18.0f;
	
	[SerializeField]
	private float m_tankDestroyedWarpScale = 0.15f;
	
	// Interpolation state
	public float TargetVignetteStrength { get; set; }
	public float TargetNoiseStrength { get; set; }
	public float TargetBloomAmount { get; set; }
	
	// - Unity event functions -----------------------------------
	
	private void Start() 
	{
		// Copies the controller's starting values as targets, so nothing moves until a trigger
		// runs. m_controller must be assigned before this runs.
		TargetVignetteStrength = m_controller.m_vignetteStrength;
		TargetNoiseStrength = m_controller.m_noiseIntensity;
		TargetBloomAmount = m_controller.m_bloomAmount;
	}
	
	private void Update() 
	{
		m_controller.m_vignetteStrength = Mathf.MoveTowards(
			m_controller.m_vignetteStrength, TargetVignetteStrength, m_vignetteChangeSpeed * Time.deltaTime);
		
		m_controller.m_noiseIntensity = Mathf.MoveTowards(
			m_controller.m_noiseIntensity, TargetNoiseStrength, m_noiseChangeSpeed * Time.deltaTime);
		
		// For example, TankHit's 0.15 warp at 0.2 per second fades to zero in 0.75 seconds.
		m_controller.m_warpScale = Mathf.MoveTowards(
			m_controller.m_warpScale, 0.0f, m_warpChangeSpeed * Time.deltaTime);
			
		// TankDestroyed jumps bloom to 18, which at 5 per second takes 3.6 seconds to ease down to
		// a target of 0.
		m_controller.m_bloomAmount = Mathf.MoveTowards(
			m_controller.m_bloomAmount, TargetBloomAmount, m_bloomChangeSpeed * Time.deltaTime);
	}
	
	// - FX Triggers ---------------------------------------------
	
	public void SetTankDamage(float healthRatio)
	{
		// Health at or above half leaves the targets unchanged. At 0.2, vignette becomes 0.8 and
		// noise 0.8 × 0.15 = 0.12; at 0.4, vignette becomes 0.6 and noise 0.
		if (healthRatio < 0.50f)
		{
			float vignetteStrength = 1.0f - healthRatio;
			TargetVignetteStrength = vignetteStrength;
			
			if (healthRatio < 0.25f)
			{
				TargetNoiseStrength = vignetteStrength * m_tankDamagedNoiseIntensity;
			}
			else
			{
				TargetNoiseStrength = 0.0f;
			}
		}
	}
	
	public void TankHit()
	{
		// Sets the live values directly rather than the targets; Update then eases noise back to
		// TargetNoiseStrength.
		m_controller.m_noiseIntensity = m_tankHitNoiseIntensity;
		m_controller.m_warpScale = m_tankHitWarpScale;
	}
	
	public void TankFired()
	{
		m_controller.m_warpScale = m_tankFiredWarpScale;
	}
	
	public void TankDestroyed()
	{
		m_controller.m_bloomAmount = m_tankDestroyedBloom;
		m_controller.m_warpScale = m_tankDestroyedWarpScale;
	}
	
	public void Reset()
	{
		// Zeroes the live values as well as the targets, so the effects do not fade out from their
		// old levels.
		TargetVignetteStrength = 0.0f;
		TargetNoiseStrength = 0.0f;
		
		m_controller.m_vignetteStrength = 0.0f;
		m_controller.m_noiseIntensity = 0.0f;
		m_controller.m_warpScale = 0.0f;
		m_controller.m_bloomAmount = 0.0f;
	}
}
