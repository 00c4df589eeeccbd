/*
 * Power gauge whose arrow rotates between angle markers and whose fill is a material slice.
 * ArrowPosition takes a signed value: 0 to 1 sweeps the min-to-max power range, and a negative
 * value sweeps the impact range by its magnitude. AimingPosition writes a value clamped to 0 to 1
 * into the material's _Slice property.
 */
using UnityEngine;

public class c5_powerbarUI : MonoBehaviour {
	[SerializeField]
	private float m_maxPowerMarker;
	[SerializeField]
	private float m_minPowerMarker;
	[SerializeField]
	private float m_impactStartMarker;
	[SerializeField]
	private float m_impactEndMarker;
	[SerializeField]
	private Transform m_arrows;
	[SerializeField]
	private SpriteRenderer m_leftArrow;
	[SerializeField]
	private Material m_powerBarMaterial;
	[SerializeField]
	private GameObject m_firingPhase;
	[SerializeField]
	private GameObject m_readyToFire;

	public float AimingToFiringRatio
	{
		get
		{
			// Size of the impact arc relative to the power arc: with power markers 0 and 90 and
			// impact markers 90 and 135, the ratio is 0.5.
			return Mathf.Abs(this.m_impactEndMarker - this.m_impactStartMarker) / Mathf.Abs(this.m_maxPowerMarker - this.m_minPowerMarker);
		}
	}

	public float AimingPosition
	{
		set
		{
			this.m_powerBarMaterial.SetFloat("_Slice", Mathf.Lerp(0f, 1f, Mathf.Clamp01(value)));
		}
	}

	public float ArrowPosition
	{
		set
		{
			float angle = 0f;
			if (value >= 0f)
			{
				float powerFraction = Mathf.Clamp01(value);
				angle = Mathf.Lerp(this.m_minPowerMarker, this.m_maxPowerMarker, powerFraction);
				this.m_arrows.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
			}
			else
			{
				float impactFraction = Mathf.Clamp01(-value);
				angle = Mathf.Lerp(this.m_impactStartMarker, this.m_impactEndMarker, impactFraction);
				this.m_arrows.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
			}
		}
	}

	public GameObject ReadyToFire
	{
		get
		{
			return this.m_readyToFire;
		}
	}

	private void Start()
	{
	}

	public void ShowFiringPhase()
	{
		this.m_firingPhase.gameObject.SetActive(true);
	}

	public void HideFiringPhase()
	{
		this.m_firingPhase.gameObject.SetActive(false);
	}
}
