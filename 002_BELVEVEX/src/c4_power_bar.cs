/*
 * Drives a vertical power bar made of three parts: a shader slice for the fill, a pair of arrows
 * moved either between the power markers or within the impact zone, and a right arrow that also
 * follows a spline. Start caches the right arrow's x offset from the spline and the impact-zone
 * ratio. The marker transforms must therefore be placed before Start, and ImpactZoneStart reads 0
 * until then.
 */
using UnityEngine;

public class c4_power_bar : MonoBehaviour {

	[SerializeField]
	private Transform m_maxPowerMarker; 

	[SerializeField]
	private Transform m_minPowerMarker;

	[SerializeField]
	private Transform m_impactStartMarker;

	[SerializeField]
	private Transform m_impactEndMarker;

	[SerializeField]
	private Transform m_arrows;
	
	[SerializeField]
	private Spline m_arrowSplineTrack;

	[SerializeField]
	private SpriteRenderer m_rightArrow;

	[SerializeField]
	private Material m_powerBarMaterial;

	[SerializeField]
	private float m_minSlice;

	[SerializeField]
	private float m_maxSlice = 1.0f;

	[SerializeField]
	private GameObject m_readyToFire;

	[SerializeField]
	private float m_splineSplitPoint = 0.344f;

	private float m_rightArrowOffset;
	private float m_impactZoneStart;

	/// <summary>
	/// Impact-zone height divided by full power height. An impact zone of 2 units on an 8-unit bar
	/// gives 0.25.
	/// </summary>
	public float AimingToFiringRatio {
		get {
			return Mathf.Abs(m_impactEndMarker.position.y - m_impactStartMarker.position.y) /
				Mathf.Abs(m_maxPowerMarker.position.y - m_minPowerMarker.position.y);
		}
	}

	public float AimingPosition {
		set {
			m_powerBarMaterial.SetFloat("_SliceY", Mathf.Lerp(m_minSlice, m_maxSlice, Mathf.Clamp01(value)));
		}
	}

	public float ArrowAimPosition { 
		set {
			Vector3 arrowPosition = m_arrows.position;
			
			float position = Mathf.Clamp01(value);
			
			arrowPosition.y = Mathf.Lerp(m_minPowerMarker.position.y, m_maxPowerMarker.position.y, position);
			m_arrows.position = arrowPosition;
			
			// Aim positions use the spline from m_splineSplitPoint to its end. A value of 0.5
			// samples 0.344 + 0.5 * 0.656 = 0.672.
			position = Mathf.Lerp(m_splineSplitPoint, 1.0f, position);
			
			Vector3 splinePosition = m_arrowSplineTrack.getPosition(position);
			splinePosition.x += m_rightArrowOffset;
			splinePosition.y = arrowPosition.y;
			splinePosition.z = arrowPosition.z;
			m_rightArrow.transform.position = splinePosition;
		}
	}
	
	public float ArrowAccuracyPosition { 
		set {
			Vector3 arrowPosition = m_arrows.position;
			
			float position = Mathf.Clamp01(value);
			
			arrowPosition.y = Mathf.Lerp(m_impactStartMarker.position.y, m_impactEndMarker.position.y, position);
			m_arrows.position = arrowPosition;
			
			// Accuracy positions use the other spline segment, which runs from the split point
			// back to 0 as the value rises.
			position = Mathf.Lerp(m_splineSplitPoint, 0.0f, position);
			
			Vector3 splinePosition = m_arrowSplineTrack.getPosition(position);
			splinePosition.x += m_rightArrowOffset;
			splinePosition.y = arrowPosition.y;
			splinePosition.z = arrowPosition.z;
			m_rightArrow.transform.position = splinePosition;
		}
	}

	public float ImpactZoneStart { get { return m_impactZoneStart; } }

	void Start()
	{
		m_rightArrowOffset = m_rightArrow.transform.position.x - m_arrowSplineTrack.transform.position.x;
		m_impactZoneStart = Mathf.Abs(m_maxPowerMarker.position.y - m_minPowerMarker.position.y);
		// Half the impact-zone ratio: the 2-unit zone on an 8-unit bar gives 0.125.
		m_impactZoneStart = Mathf.Abs(m_impactStartMarker.position.y - m_impactEndMarker.position.y) * 0.5f / m_impactZoneStart;
	}

	public GameObject ReadyToFire { get { return m_readyToFire; } }
}
