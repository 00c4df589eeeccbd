/*
 * Draws a flare quad at this transform's position, rotation and scale each frame through
 * Graphics.DrawMesh, in edit mode as well as in play.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Flare : MonoBehaviour 
{
	[SerializeField] private Material m_flareMaterial = null;
	[SerializeField] private float m_scale = 1.0f;

	private Mesh m_mesh = null;
	private bool m_delay = true; // Wait for the first update

	void Start()
	{
		BuildMesh();
	}

	void BuildMesh()
	{
		m_mesh = new Mesh();

		// Quad verts
		Vector3[] vertices = new Vector3[4];
		Vector2[] uvs = new Vector2[4];

		// All verts at the same point on the line
		vertices[0] = Vector3.zero;
		vertices[1] = Vector3.zero;
		vertices[2] = Vector3.zero;
		vertices[3] = Vector3.zero;

		// Pass on UVS
		uvs[0] = new Vector2(0.0f, 0.0f);
		uvs[1] = new Vector2(1.0f, 0.0f);
		uvs[2] = new Vector2(0.0f, 1.0f);
		uvs[3] = new Vector2(1.0f, 1.0f);

		m_mesh.vertices = vertices;
		m_mesh.uv = uvs;
		
		int[] triangles = new int[6] { 0, 1, 2, 2, 1, 3};
		m_mesh.triangles = triangles;

		// Explicit bounds are needed because the zero-sized vertex extent would give an empty box.
		// With m_scale 2, the box is one unit on each axis.
		m_mesh.bounds = new Bounds(Vector3.zero, Vector3.one * m_scale * 0.5f);
	}
	
	void Update () 
	{
		// m_mesh is not serialized, so it is rebuilt here if it is missing.
		if (m_mesh == null)
		{
			BuildMesh();
		}

		if (m_delay)
		{
			m_delay = false;
			return;
		}

		m_flareMaterial.SetFloat("_Scale", m_scale);
		Graphics.DrawMesh(m_mesh, Matrix4x4.TRS(this.transform.position, this.transform.rotation, this.transform.localScale), m_flareMaterial, LayerMask.NameToLayer("Default"));
	}
}
