/*
 * Draws a flat ring arc in the XY plane, either as points on an optional LineRenderer or as a
 * quad-strip mesh on the MeshFilter. Update compares the serialized values with the copies taken
 * at the last rebuild. A changed start or end calls UpdateMesh for a full rebuild, while a changed
 * radius or stroke only repositions the existing vertices. BuildMesh works out the arc length and
 * section count, then updateVertices fills inner/outer vertex pairs and UVs, with cap regions at
 * both ends mapped to the texture's edge strips. OnDestroy frees the runtime mesh.
 */
using UnityEngine;

public class RadialSprite : MonoBehaviour
{
    //! Radius of ring
    [SerializeField] float m_radius = 256f;
    //! Width of ring
    [SerializeField] float m_stroke = 32f;
    //! Size of the caps at the ends of the arc
    [SerializeField] float m_capSize = 8f;
    //! Start of arc in degrees
    [SerializeField] float m_start = 0f;
    //! End of arc in degrees
    [SerializeField] float m_end = 180f;
    //! Angle resolution in degrees
    [SerializeField] float m_angleStep = 8f;
    //! Optional line renderer
    [SerializeField] LineRenderer m_line;

    //! Cached mesh filter
    MeshFilter m_filter;

    //! The values of the last update
    float m_lastRadius, m_lastStroke, m_lastStart, m_lastEnd;
    //! Length of the arc
    float m_arcLength;
    //! Number of mesh sections
    int m_sections = 1;

    //! Radius of ring
    public float Radius
    {
        get { return m_radius; }
        set { m_radius = value; }
    }

    //! Width of ring
    public float Stroke
    {
        get { return m_stroke; }
        set { m_stroke = value; }
    }

    //! Size of the end caps
    public float CapSize
    {
        get { return m_capSize; }
        set { m_capSize = value; }
    }

    //! Angle resolution in degrees
    public float AngleStep
    {
        get { return m_angleStep; }
        set { m_angleStep = value; }
    }

    //! Start of arc
    public float ArcStart
    {
        get { return m_start; }
        set { m_start = value; }
    }

    //! End of arc
    public float ArcEnd
    {
        get { return m_end; }
        set { m_end = value; }
    }

    //! Sweep of the arc in degrees
    public float Sweep
    {
        get { return Mathf.Abs(ArcEnd - ArcStart); }
    }

    //! Get mesh filter
    public MeshFilter filter
    {
        get
        {
            if (m_filter == null)
            {
                m_filter = GetComponent<MeshFilter>();
                if (m_filter == null)
                {
                    m_filter = gameObject.AddComponent<MeshFilter>();
                }
            }
            return m_filter;
        }
    }

    //! Get the line renderer
    public LineRenderer Line
    {
        get { return m_line; }
        set { m_line = value; }
    }

    //! Find components
    void Awake()
    {
        if (m_line == null)
        {
            m_line = GetComponent<LineRenderer>();
        }
    }

    //! Check if the arc, radius or stroke have been modified
    void Update()
    {
        // Start/end changes take precedence, because the section count can change and only a full
        // rebuild resizes the arrays.
        if (m_lastStart != m_start || m_lastEnd != m_end)
        {
            UpdateMesh();
        }
        else if (m_lastRadius != m_radius || m_lastStroke != m_stroke)
        {
            updateRadius();
        }
    }

    void OnDestroy()
    {
        // Meshes made with new Mesh() are not released with the GameObject, so the one owned here
        // is destroyed explicitly.
        if (filter != null && filter.sharedMesh != null)
        {
            Destroy(filter.sharedMesh);
        }
    }

    //! Rebuild the attached mesh
    public void UpdateMesh()
    {
        if(m_line != null)
        {
            UpdateLineMesh();
        }
        else
        {
            BuildMesh();
        }
        // Copying the current values stops Update from rebuilding again on the next frame.
        m_lastRadius = m_radius;
        m_lastStroke = m_stroke;
        m_lastStart = m_start;
        m_lastEnd = m_end;
    }

    public void UpdateLineMesh()
    {
        // The +0.5 before rounding biases the step count upward: sweep 180 and step 8 give
        // 22.5+0.5 = 23 steps, so 24 line points.
        int lineStepsCount = Mathf.RoundToInt(Sweep / m_angleStep + 0.5f);
        float radius = m_radius;

        // Make sure the texture ratios are correct
        Texture2D tex = renderer.sharedMaterial.mainTexture as Texture2D;

        m_line.SetWidth(m_stroke, m_stroke);
        m_line.SetVertexCount(lineStepsCount + 1);
        for (int i = 0; i <= lineStepsCount; i++)
        {
            float normal = (float)i / (float)lineStepsCount;
            float rad = Mathf.Lerp(ArcStart, ArcEnd, normal) * Mathf.Deg2Rad;
            // Angle 0 places the point at (0, -radius), below the centre.
            m_line.SetPosition(i, new Vector3(-Mathf.Sin(rad) * radius, -Mathf.Cos(rad) * radius, 0f));
        }

        if (tex != null)
        {
            // The repeat count uses a half circle whatever the sweep, then scales by Sweep/180.
            // For radius 256 and stroke 32 with a square texture: 804.2/32 ≈ 25.1, rounded to 25,
            // and a 90° sweep gives 12.5.
            float arcLength = 180 * Radius * Mathf.Deg2Rad;
            float texRepeats = arcLength / (float)m_stroke;
           
            // Correct for aspect
            if(tex != null)
            {
                texRepeats *= (float)tex.height / (float)tex.width;
            }
            
            texRepeats = Mathf.RoundToInt(texRepeats);
            texRepeats *= Sweep / 180f;
            renderer.sharedMaterial.mainTextureScale = new Vector2(texRepeats, 1f);
        }
    }

    //! Update the radius of the mesh
    void updateRadius()
    {
        if(m_line != null)
        {
            UpdateLineMesh();
        }
        else
        {
            // This path takes m_arcLength and m_sections from the last BuildMesh and does not
            // recompute them, so the vertex count stays the same.
            Mesh mesh = filter.sharedMesh;
            Vector3[] vertices = mesh.vertices;
            updateVertices(vertices, null);
            mesh.vertices = vertices;
            mesh.RecalculateBounds();
        }
        m_lastRadius = m_radius;
        m_lastStroke = m_stroke;
    }

	//! Build the mesh we will display
    public void BuildMesh()
    {
        // The arc length is clamped to at least two cap sizes so the head and tail regions never
        // overlap. For example, capSize 8 gives a minimum of 16.
        m_arcLength = Sweep * Mathf.Deg2Rad * m_radius;
	    if(m_arcLength < m_capSize * 2)
        {
            m_arcLength = m_capSize * 2;
        }

        // At least one section is kept, so a sweep of 0 still gives a valid (flat) mesh.
        m_sections = Mathf.Max(1, Mathf.CeilToInt(Sweep / m_angleStep));

        // Each section boundary contributes an inner and an outer vertex. Sweep 180 with step 8
        // gives 23 sections, 48 vertices and 138 triangle indices.
        Vector3[] vertices = new Vector3[(m_sections + 1) * 2];
        Vector2[] uvs = new Vector2[(m_sections + 1) * 2];
        int[] triangles = new int[m_sections * 3 * 2];

        updateVertices(vertices, uvs);

        for (int i = 0; i < m_sections; ++i)
        {
            // Even indices are inner vertices and odd indices are outer vertices, so each section
            // joins pair i to pair i+1 with two triangles.
            int bl = i * 2;
            int br = i * 2 + 1;
            int tl = i * 2 + 2;
            int tr = i * 2 + 3;
            triangles[i * 6] = bl;
            triangles[i * 6 + 1] = br;
            triangles[i * 6 + 2] = tl;
            triangles[i * 6 + 3] = tl;
            triangles[i * 6 + 4] = br;
            triangles[i * 6 + 5] = tr;
        }

        Mesh mesh = filter.sharedMesh;
        // The previous mesh is destroyed before being replaced so that rebuilds do not leak
        // meshes.
        if (mesh != null)
            Destroy(mesh);
        mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.triangles = triangles;
        mesh.RecalculateBounds();
        filter.sharedMesh = mesh;
    }

    //! Update mesh vertices and UVs
    void updateVertices(Vector3[] vertices, Vector2[] uvs)
    {
        if(renderer == null)
        {
            gameObject.AddComponent<MeshRenderer>();
        }

        Texture2D tex = renderer.sharedMaterial != null ? renderer.sharedMaterial.mainTexture as Texture2D : null;
        float ratio = 0f;
        if (tex != null)
        {
            // ratio is the fraction of the texture width given to each cap. For example, capSize 8
            // on a 64-pixel texture gives 0.125, and a missing texture gives 0.
            ratio = m_capSize / tex.width;
        }

        // Cache values
        float innerRadius = m_radius - m_stroke / 2f;
        float outerRadius = m_radius + m_stroke / 2f;
        float lastP = 0f;

        // head and tail are the distances along the arc where the start cap ends and the end cap
        // begins.
        float head = m_capSize, tail = m_arcLength - m_capSize;
        bool headSet = false, tailSet = false;

        for (int i = 0; i <= m_sections; ++i)
        {
            float peri0 = (float)i / (float)m_sections;
            float peri1 = (float)(i+1) / (float)m_sections;

            float p = peri0 * m_arcLength;
            float p1 = peri1 * m_arcLength;
            float uvX = 0f;

            if (m_capSize > 0)
            {
                if (p < head)
                {
                    uvX = p / head * ratio;
                }
                else if (lastP < head && p >= head && !headSet)
                {
                    // The first vertex past head is moved back onto head itself, so the cap edge
                    // falls exactly at u = ratio.
                    uvX = ratio;
                    peri0 = head / m_arcLength;
                    headSet = true;
                }
                else if (p < tail && p1 >= tail && !tailSet)
                {
                    // The vertex whose next neighbour crosses tail is moved forward onto tail, so
                    // the end cap starts exactly at u = 1 - ratio.
                    uvX = 1f - ratio;
                    peri0 = (tail) / m_arcLength;
                    tailSet = true;
                }
                else if (p > tail)
                {
                    uvX = (p - tail) / m_capSize;
                    uvX *= ratio;
                    uvX += (1 - ratio);
                }
                else
                {
                    // Vertices between the caps map linearly from u = ratio to u = 1 - ratio.
                    uvX = (p - head) / (tail - head);
                    uvX *= (1 - ratio*2);
                    uvX += ratio;
                }
            }
            else
            {
                uvX = peri0;
            }
            // The angle is taken from peri0 after any snapping, so moving a vertex to a cap edge
            // also moves its position.
            float angle = (m_start + Sweep * peri0) * Mathf.Deg2Rad;

            if (uvs != null)
            {
                uvs[i * 2] = new Vector2(uvX, 0);
                uvs[i * 2 + 1] = new Vector2(uvX, 1);
            }
            // Here angle 0 lies on +Y and angles increase toward +X.
            vertices[i * 2] = new Vector3(Mathf.Sin(angle) * innerRadius, Mathf.Cos(angle) * innerRadius, 0.0f);
            vertices[i * 2 + 1] = new Vector3(Mathf.Sin(angle) * outerRadius, Mathf.Cos(angle) * outerRadius, 0.0f);
            // lastP is stored from the possibly snapped peri0, and the next vertex uses it to
            // detect crossing head.
            lastP = peri0 * m_arcLength;
        }
    }
}
