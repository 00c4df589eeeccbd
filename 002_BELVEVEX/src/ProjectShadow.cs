/*
 * Drives globally shared shader values for a projected blob shadow and a single per-vertex shadow
 * point, and runs in the editor as well as at play time. Update runs once per frame and resets the
 * static distance and counter that every instance shares, and it publishes defaults. Each
 * OnWillRenderObject call then compares this renderer's squared distance to the current camera
 * against the nearest one seen so far. Only a renderer that is not farther than that nearest one
 * goes on to publish its projection matrix rows, texture, tiling and offset.
 */
using UnityEngine;

[ExecuteInEditMode]

public class ProjectShadow : MonoBehaviour {

	[SerializeField] private Texture2D m_shadowTexture;
	[SerializeField] private float m_shadowLightOffset;

	[SerializeField] private Vector4 m_shadowScaleOffset = new Vector4(0.1f,0.1f,0.5f,0.5f); // tile, offset
	[SerializeField] private float m_vertexShadowSize = 4.0f;
	[SerializeField] private float m_vertexShadowMaxDist = 141.0f; // setting this really strange value in purpose so it will stay
	private static float m_distance = 1000000;
	private static int m_count = 0;
	private static Vector3 m_pos = Vector3.zero;

	/// <summary>
	/// Copies only the five serialized settings. The shared statics are left as they are.
	/// </summary>
	public void Copy(ProjectShadow source) {

		this.m_shadowTexture = source.m_shadowTexture;
		this.m_shadowScaleOffset = source.m_shadowScaleOffset;
		this.m_shadowLightOffset = source.m_shadowLightOffset;
		this.m_vertexShadowSize = source.m_vertexShadowSize;
		this.m_vertexShadowMaxDist = source.m_vertexShadowMaxDist;
	}

	#region Methods
	
	void Update() {

		// These statics are shared by all instances. Resetting them here makes every frame's
		// nearest-renderer search start from scratch.
		m_distance = 1000000;
		m_count = 0;
		
		// Uses the position remembered from the previous frame's first renderer, with 10000 in w.
		Shader.SetGlobalVector("_gVertexShadow", new Vector4(m_pos.x, m_pos.y, m_pos.z, 10000));
		Shader.SetGlobalTexture("_gShadowTex", m_shadowTexture);
		Shader.SetGlobalVector("_gShadowTex_ST", Vector4.zero);
	}
	
	void OnWillRenderObject () {

		// The size is stored as a reciprocal square, so a size of 4 gives 1/16 = 0.0625. The
		// maximum distance is squared, so 141 gives 19881, which matches the squared distance that
		// SqrDistance returns.
		float sizeRec = 1.0f/(m_vertexShadowSize*m_vertexShadowSize);
		float maxSqr = m_vertexShadowMaxDist*m_vertexShadowMaxDist;

		if ( m_count++ == 0 ) {

			// The first renderer in each frame records its position into m_pos.
			m_pos = transform.position;
		}

		Camera cam = Camera.current;			
		if (cam) {

			float dist = gameObject.renderer.bounds.SqrDistance(cam.transform.position);
			// This renderer is farther than the nearest one so far. It only updates the vertex
			// shadow point when it is within range, and it returns before the projector values are
			// written.
			if (dist > m_distance) {

				if ( dist < maxSqr ) {
					
					Shader.SetGlobalVector("_gVertexShadow", new Vector4(
						transform.position.x,
						transform.position.y, 
						transform.position.z, 
						sizeRec));
				}
				return;
			}
			else if ( m_count > 1 && m_distance < maxSqr ) {
				
				Shader.SetGlobalVector("_gVertexShadow", new Vector4(m_pos.x, m_pos.y, m_pos.z, sizeRec));
			}

			m_distance = dist;
		}

		// The projector looks straight down (90 degrees around X) and follows the yaw of the
		// parent if there is one, otherwise its own yaw.
		Quaternion q = transform.parent
			 ? Quaternion.Euler(new Vector3(90.0f, transform.parent.eulerAngles.y, 0.0f) )
			 : Quaternion.Euler(new Vector3(90.0f, transform.eulerAngles.y, 0.0f) );

		Matrix4x4 mat = Matrix4x4.TRS(transform.position, q, transform.lossyScale);

		Vector4 row1 = mat.GetRow(0);
		Vector4 row2 = mat.GetRow(1);
		Vector4 row3 = mat.GetRow(2);

		// Each vector is a column of the TRS matrix's upper 3x3 part, with the matching
		// translation component negated in w.
		Vector4 mrow1 = new Vector4(row1.x, row2.x, row3.x, -row1.w);
		Vector4 mrow2 = new Vector4(row1.y, row2.y, row3.y, -row2.w);
		Vector4 mrow3 = new Vector4(row1.z, row2.z, row3.z, -row3.w);

		Shader.SetGlobalVector("_gMatrixRow1", mrow1);
		Shader.SetGlobalVector("_gMatrixRow2", mrow2);
		Shader.SetGlobalVector("_gMatrixRow3", mrow3);

		Shader.SetGlobalTexture("_gShadowTex", m_shadowTexture);
		Shader.SetGlobalVector("_gShadowTex_ST", m_shadowScaleOffset);

		Shader.SetGlobalFloat("_gShadowOffset", m_shadowLightOffset);
	}	
	#endregion
}
