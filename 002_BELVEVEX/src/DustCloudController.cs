/*
 * Keeps a set of dust planes in front of a named camera, turned to the camera's horizontal heading
 * and held at a fixed ground height. Each LateUpdate subtracts the camera's movement along its
 * last heading from a distance, wraps it into the spacing range, and places the object that
 * distance plus an offset ahead of the camera, so the cloud scrolls past in repeating steps. The
 * first and third planes cross-fade as the distance wraps. Awake must find the camera before Start
 * and LateUpdate use it, and m_planes needs at least three entries.
 */
using UnityEngine;

public class DustCloudController : MonoBehaviour 
{
	[SerializeField]
	string m_CameraName = string.Empty;
	
    [SerializeField]
    float m_spacing = 50;
	[SerializeField]
	float m_offet = 5;

	[SerializeField]
	float m_defaultGroundHeight = -2;

	Camera m_camera;

	[SerializeField]
	GameObject[] m_planes;
	
	float m_distance = 20;

	Vector3 m_lastPos;
	Vector3 m_lastFwd;

	void Awake()
	{
		Camera[] cameras = Camera.allCameras;
		for(int i = 0; i < cameras.Length; i++)
		{
			// If several cameras share the name, the last one in the list wins.
			if(cameras[i].name == m_CameraName)
			{
				m_camera = cameras[i];
			}
		}

		Color color = m_planes[0].renderer.material.color;
		m_planes[0].renderer.material.color = color;
		m_planes[2].renderer.material.color = color;

		UpdatePlanePositions();
	}
	
	void Start () 
	{
		float yRot = Mathf.Atan2(m_camera.transform.forward.x, m_camera.transform.forward.z);
		transform.rotation = Quaternion.AngleAxis(yRot * Mathf.Rad2Deg, Vector3.up);
		
		//Initial position:
		Vector3 newPos = new Vector3();
		
		Vector3 camFwd = m_camera.transform.forward;
		camFwd.Normalize();
		newPos.x = camFwd.x * m_distance;
		newPos.y = m_defaultGroundHeight;
		newPos.z = camFwd.z * m_distance;
		transform.position = newPos;
		
		m_lastFwd = camFwd;
		m_lastPos = m_camera.transform.position;
	}
	
	void LateUpdate () 
	{
		float yRot = Mathf.Atan2(m_camera.transform.forward.x, m_camera.transform.forward.z);
		transform.rotation = Quaternion.AngleAxis(yRot * Mathf.Rad2Deg, Vector3.up);
		
		Vector3 camFwd = m_camera.transform.forward;
		camFwd.y = 0;
		camFwd.Normalize();
		Vector3 delta = m_camera.transform.position - m_lastPos;
		delta.y = 0;
		
		float deltaDot = Vector3.Dot(m_lastFwd, delta);
		m_distance -= deltaDot;
		
		// Only one spacing is added or removed per frame; with spacing 50, distance 3 and a 5-unit
		// step forward, 3 - 5 = -2 becomes 48.
		if(m_distance < 0)
		{
			m_distance += m_spacing;
		}
		else if(m_distance >= m_spacing)
		{
			m_distance -= m_spacing;
		}
		
		Vector3 newPos = m_camera.transform.position + camFwd * (m_distance + m_offet);
		newPos.y = m_defaultGroundHeight;
		transform.position = newPos;

		m_lastFwd = camFwd;
		m_lastPos = m_camera.transform.position;

		Color color = m_planes[0].renderer.material.color;
		// Plane 0 fades in as the distance grows toward the spacing while plane 2 gets the
		// opposite alpha, e.g. distance 40 of 50 gives 0.8 and 0.2.
		color.a = Mathf.Clamp01(m_distance / m_spacing);
		m_planes[0].renderer.material.color = color;
		color.a = 1 - color.a;
		m_planes[2].renderer.material.color = color;
	}

	void UpdatePlanePositions()
	{
		Vector3 pos = Vector3.zero;
		// Reset to a full spacing, so Start first places the cloud 50 units ahead by default
		// instead of the field's initial 20.
		m_distance = m_spacing;
		foreach(GameObject plane in m_planes)
		{
			plane.transform.position = pos;
			pos.z += m_spacing;
		}
	}
}
