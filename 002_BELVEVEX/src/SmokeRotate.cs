using UnityEngine;

/// <summary>
/// Turns the smoke about the vertical axis to face the camera.
/// </summary>
public class SmokeRotate : MonoBehaviour 
{
	[SerializeField] private Camera m_cameraOverride = null;

	private Camera m_camera = null;
	private Quaternion m_afterRotation;

	// Use this for initialization
	void Start () 
	{
		// Extra -90° about X applied after facing, to correct the particle orientation.
		m_afterRotation = Quaternion.AngleAxis(-90.0f, Vector3.right);

		// If the override has been set, just use that
		if (m_cameraOverride != null)
		{
			m_camera = m_cameraOverride;
		}
		else
		{
			m_camera =  Camera.main;
		}

		if (m_camera == null)
		{
			Cheats.LogError("SmokeRotate Error:- No camera tagged MainCamera");
			this.enabled = false;
			return;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Seems realtime sfx is rotated 90 so lets compensate
		if(m_camera != null)
		{
			Vector3 cameraClamp = m_camera.transform.position - transform.position;
			// Flattening Y keeps the smoke upright; if the camera is directly above, the direction
			// is zero and LookRotation has nothing to face.
			cameraClamp.y = 0.0f;

			transform.rotation = Quaternion.LookRotation(cameraClamp) * m_afterRotation; // adjust for rotation of the particle rotation ala 90 y
		}  
	}
}
