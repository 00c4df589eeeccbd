// Stand-in for Unity's Bounds (UnityEngine), written from the game's calls.
namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center, extents;

        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }

        public Vector3 size { get { return extents * 2f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }

        public float SqrDistance(Vector3 p)
        {
            Vector3 lo = min, hi = max;
            Vector3 d = new Vector3(Mathf.Max(Mathf.Max(lo.x - p.x, 0f), p.x - hi.x),
                Mathf.Max(Mathf.Max(lo.y - p.y, 0f), p.y - hi.y), Mathf.Max(Mathf.Max(lo.z - p.z, 0f), p.z - hi.z));
            return d.sqrMagnitude;
        }
    }
}
