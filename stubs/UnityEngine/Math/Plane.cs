// Stand-in for Unity's Plane (UnityEngine), written from the game's calls.
namespace UnityEngine
{
    public struct Plane
    {
        public Vector3 normal;
        public float distance;

        public Plane(Vector3 inNormal, Vector3 inPoint) { normal = inNormal.normalized; distance = -Vector3.Dot(normal, inPoint); }

        public float GetDistanceToPoint(Vector3 p) { return Vector3.Dot(normal, p) + distance; }

        public bool Raycast(Ray ray, out float enter)
        {
            float vdot = Vector3.Dot(ray.direction, normal);
            if (System.Math.Abs(vdot) < 1E-06f) { enter = 0f; return false; }
            enter = (-Vector3.Dot(ray.origin, normal) - distance) / vdot;
            return enter > 0f;
        }
    }
}
