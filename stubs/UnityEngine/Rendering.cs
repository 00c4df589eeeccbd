// Stand-in for Unity's rendering types (UnityEngine), written from the game's calls: they only hold their state.
namespace UnityEngine
{
    public class Renderer : Component
    {
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
    }

    public class Mesh : Object
    {
    }

    public class Material : Object
    {
    }

    public class Shader : Object
    {
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public class RenderTexture : Texture
    {
    }

    public class Cubemap : Texture
    {
    }

    public class Sprite : Object
    {
    }

    public class TextMesh : Component
    {
    }

    public static class Graphics
    {
    }

    public static class GL
    {
    }

    public static class RenderSettings
    {
    }

    public static class LightmapSettings
    {
    }

    public class LightmapData
    {
    }

    public class LightProbes : Object
    {
    }

    public static class StaticBatchingUtility
    {
    }

    public class Terrain : Behaviour
    {
    }
}
