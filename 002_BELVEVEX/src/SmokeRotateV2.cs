using UnityEngine;

/// <summary>
/// Yaws the object toward the camera, keeping it level, without the 90° correction.
/// </summary>
public class SmokeRotateV2 : MonoBehaviour 
{
	[SerializeField] private Camera m_cameraOverride = null;

	private Camera m_camera = null;

	// Use this for initialization
	void Start () 
	{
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
		if(m_camera != null)
		{
			Vector3 pos = m_camera.transform.position;
			// Target at the object's own height so LookAt only turns about Y.
			pos.y = transform.position.y;

			transform.LookAt(pos);
		}
	}
}
