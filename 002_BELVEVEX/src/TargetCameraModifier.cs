/*
 * Holds inspector values for a camera blend: distance, side offset, heights, blend time, and an
 * optional preset that replaces the four numbers.
 */
using UnityEngine;

public class TargetCameraModifier : MonoBehaviour {

	[SerializeField] public float m_Distance = 15;
	[SerializeField] public float m_Offset = 5;
	[SerializeField] public float m_Up = 5;
	[SerializeField] public float m_TargetUp = 0;
	[SerializeField] public CameraPreset m_Preset;
	[SerializeField] public float m_Time = 1;	

}
