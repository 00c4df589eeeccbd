/*
 * Once the camera on this object finishes rendering, blits the assigned render texture through the
 * assigned material, but only when both are set.
 */
using UnityEngine;

public class Composite : MonoBehaviour
{
	[SerializeField]
	private RenderTexture m_RT;
	
	[SerializeField]
	private Material m_material;
	
	public RenderTexture RT
	{
		set { m_RT = value; }
	}

	public Material Material
	{
		set { m_material = value; }
	}

	private void OnPostRender()
	{
		if (m_RT != null && m_material != null)
		{
			Graphics.Blit(m_RT, null, m_material);
		}
	}
}
