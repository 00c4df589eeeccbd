// Stand-in for Unity's rendering types (UnityEngine), written from the game's calls: they draw nothing and
// only hold their state (materials keep their properties, meshes their data and bounds).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        bool m_Instanced;

        public bool enabled { get; set; } = true;
        /// <summary>
        /// In this stub this is always a zero-size box at the transform position. Unity gives the
        /// world-space box around the renderer's geometry.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { sharedMaterials = new Material[] { value }; }
        }
        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = (Material[])value.Clone(); m_Instanced = false; }
        }
        // The first use gives this renderer its own copies of its materials, as Unity does.
        public Material material { get { return materials.Length > 0 ? m_Materials[0] : null; } set { sharedMaterial = value; } }
        public Material[] materials
        {
            get
            {
                if (!m_Instanced)
                {
                    m_Instanced = true;
                    for (int i = 0; i < m_Materials.Length; i++)
                        if (m_Materials[i] != null) { Material m = new Material(m_Materials[i]); m.name = m_Materials[i].name + " (Instance)"; m_Materials[i] = m; }
                }
                return (Material[])m_Materials.Clone();
            }
            set { sharedMaterials = value; }
        }

        internal override Object CloneObject()
        {
            Renderer r = (Renderer)base.CloneObject();
            r.m_Materials = (Material[])m_Materials.Clone();
            return r;
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
        public Sprite sprite { get; set; }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];
        /// <summary>
        /// The widths are dropped in this stub; Unity keeps them for drawing the line.
        /// </summary>
        public void SetWidth(float start, float end) { }
        public void SetVertexCount(int count) { Array.Resize(ref m_Positions, count); }
        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
        public Bounds bounds { get; set; }

        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Vector3 lo = vertices[0], hi = vertices[0];
            foreach (Vector3 v in vertices)
            {
                lo = new Vector3(Math.Min(lo.x, v.x), Math.Min(lo.y, v.y), Math.Min(lo.z, v.z));
                hi = new Vector3(Math.Max(hi.x, v.x), Math.Max(hi.y, v.y), Math.Max(hi.z, v.z));
            }
            bounds = new Bounds((lo + hi) * 0.5f, hi - lo);
        }
    }

    public class Material : Object
    {
        Dictionary<string, object> m_Properties = new Dictionary<string, object>();

        internal Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            m_Properties = new Dictionary<string, object>(source.m_Properties);
        }

        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return Get("_MainTex_Scale", new Vector2(1f, 1f)); } set { SetTextureScale("_MainTex", value); } }

        T Get<T>(string name, T fallback) { object v; return m_Properties.TryGetValue(name, out v) && v is T ? (T)v : fallback; }
        public void SetFloat(string propertyName, float value) { m_Properties[propertyName] = value; }
        public float GetFloat(string propertyName) { return Get(propertyName, 0f); }
        public void SetColor(string propertyName, Color color) { m_Properties[propertyName] = color; }
        public Color GetColor(string propertyName) { return Get(propertyName, Color.white); }
        public void SetVector(string propertyName, Vector4 vector) { m_Properties[propertyName] = vector; }
        public void SetTexture(string propertyName, Texture texture) { m_Properties[propertyName] = texture; }
        public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
        public void SetTextureScale(string propertyName, Vector2 scale) { m_Properties[propertyName + "_Scale"] = scale; }

        internal override Object CloneObject()
        {
            Material m = (Material)base.CloneObject();
            m.m_Properties = new Dictionary<string, object>(m_Properties);
            return m;
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// The global keyword switches and setters keep nothing in this stub, so no value can be
        /// read back from them. Unity holds them as global shader state.
        /// </summary>
        public static void EnableKeyword(string keyword) { }
        public static void DisableKeyword(string keyword) { }
        public static void SetGlobalVector(string propertyName, Vector4 vec) { }
        public static void SetGlobalTexture(string propertyName, Texture tex) { }
        public static void SetGlobalFloat(string propertyName, float value) { }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        internal Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
        /// <summary>
        /// Reading, compressing and applying pixels do nothing here, because a Texture2D holds only
        /// its width and height. The constructor above also drops the format and mipmap flag.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Compress(bool highQuality) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
    }

    public enum TextureFormat { ARGB32 = 5 }

    public class RenderTexture : Texture
    {
        internal RenderTexture() { }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
        public int depth { get; set; }
        public static RenderTexture active { get; set; }
        /// <summary>
        /// Each call here makes a new texture and ignores the format, and ReleaseTemporary does
        /// nothing. Unity hands out textures from a pool, and ReleaseTemporary returns them to it.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) { return new RenderTexture(width, height, depthBuffer); }
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public enum RenderTextureFormat { ARGB32 = 0 }

    public class Cubemap : Texture { }

    public class Sprite : Object
    {
        public Texture2D texture { get; set; }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
    }

    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
    }

    public sealed class LightmapData
    {
        public Texture2D lightmapFar { get; set; }
        public Texture2D lightmapNear { get; set; }
    }

    public sealed class LightProbes : Object { }

    public static class LightmapSettings
    {
        public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
        public static LightProbes lightProbes { get; set; }
    }

    public static class StaticBatchingUtility
    {
        public static void Combine(GameObject staticBatchRoot) { }
    }

    public class Terrain : Behaviour
    {
        public float heightmapPixelError { get; set; } = 5f;
        public static Terrain activeTerrain { get { return (Terrain)FindObjectOfType(typeof(Terrain)); } }
        /// <summary>
        /// Always 0 in this stub, whatever the position. Unity samples the terrain's heightmap.
        /// </summary>
        public float SampleHeight(Vector3 worldPosition) { return 0f; }
    }
}
