/*
 * Holds inspector data for a timed fixed camera shot: a camera position object, a look-at type and
 * a duration.
 */
using UnityEngine;

public class TargetCameraFixedCut : MonoBehaviour {

	[SerializeField] public GameObject m_CameraPos;
	[SerializeField] public GameObject m_Target;
	[SerializeField] public TargetType m_Type;
	[SerializeField] public float m_Time;

	public enum TargetType
	{
		PlayerTank,
		TargetTank,
		Placement
	}
}
