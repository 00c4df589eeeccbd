/*
 * Keeps a cubemap rendered from this object's position in edit mode as well as in play, using a
 * hidden helper camera that is created on first use, limited to the chosen layers and destroyed on
 * disable.
 */
using UnityEngine;

[ExecuteInEditMode]
public class  CubemapGenerator : MonoBehaviour
{
	public 	Cubemap		m_cubemap = null;
	public 	LayerMask	m_layer;
	public	bool		m_extractFaces = false;

	Camera				m_cam = null;
	
	void	Start()
	{
		// A face mask of 63 sets all six face bits, so every face is rendered.
		UpdateCubemap(63);
	}
	void	LateUpdate()
	{
		UpdateCubemap(63);
	}

	void	UpdateCubemap(int faceMask)
	{
		if (!m_cam)
		{
			GameObject go = new GameObject("CubemapCamera", typeof(Camera));
			go.hideFlags = HideFlags.HideAndDontSave;
			go.transform.position = transform.position;
			go.transform.rotation = Quaternion.identity;
			m_cam = go.camera;
			m_cam.enabled = true;
		}
		m_cam.cullingMask = m_layer;
		m_cam.transform.position = transform.position;
		m_cam.RenderToCubemap(m_cubemap, faceMask);
	}

	void	OnDisable()
	{
		DestroyImmediate(m_cam);
	}

}
