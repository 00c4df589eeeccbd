/*
 * Pushes a rigidbody back toward upright when it rolls too far about its forward axis. Each
 * physics step it applies torque that grows with how far the roll exceeds m_limit degrees, and
 * draws debug lines for the reference up and the current up.
 */
using UnityEngine;

public class AntiTilt : MonoBehaviour {
	private float m_limit = 30.0f;

	private void Awake()
	{
	
	}
	
	private void FixedUpdate()
	{
		// Projects world up onto the plane perpendicular to forward, giving the up direction with
		// zero roll.
		Vector3 upAngle = Vector3.up - Vector3.Dot(transform.forward, Vector3.up) * transform.forward;
		float angle = Vector3.Angle(upAngle, transform.up);
		if(angle > m_limit)
		{
			Vector3 cross = Vector3.Cross(transform.up, upAngle);

			// Grows linearly from 0 at the limit to 500 × mass at 90°. For example, an angle of 60
			// and a mass of 2 give 30 × 500 × 2 / 60 = 500.
			float forceMult = (angle - m_limit) * 500 * rigidbody.mass / (90 - m_limit);
			//Need to determine which rotational force (+ve or -ve) brings the shape away from upAngle
			if(Vector3.Dot(transform.forward, cross) < 0)
			{
				rigidbody.AddTorque(transform.forward * (-1) * forceMult);
			}
			else
			{
				rigidbody.AddTorque(transform.forward * (1) * forceMult);
			}
		}
		Debug.DrawLine(transform.position, transform.position + upAngle * 5, Color.green);
		Debug.DrawLine(transform.position, transform.position + transform.up * 5, Color.red);
	}
}
