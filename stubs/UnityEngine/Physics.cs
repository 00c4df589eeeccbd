// Stand-in for Unity's physics types (UnityEngine), written from the game's calls: they only hold their state.
namespace UnityEngine
{
    public class Collider : Component
    {
    }

    public class BoxCollider : Collider
    {
    }

    public class Rigidbody : Component
    {
    }

    public static class Physics
    {
    }

    public struct RaycastHit
    {
    }

    public struct LayerMask
    {
    }
}
