/*
 * Adds up the path length the object's transform travels by summing the movement between frames;
 * Reset sets the total to zero and makes the current position the new start.
 */
using UnityEngine;

public class DistanceTracker : MonoBehaviour
{
	private Vector3 m_position = Vector3.zero;

	public float Distance { get; private set; }

	private void Awake()
	{
		Reset();
	}

	public void Reset()
	{
		Distance = 0f;
		m_position = base.transform.position;
	}

	private void Update()
	{
		float magnitude = (base.transform.position - m_position).magnitude;
		Distance += magnitude;
		m_position = base.transform.position;
	}
}
