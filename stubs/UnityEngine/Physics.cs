// Stand-in for Unity's physics types (UnityEngine), written from the game's calls: no simulation; a BoxCollider
// answers ray and bounds queries against its box for real.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        /// <summary>
        /// Only BoxCollider supplies a box in this stub, so any other collider has a zero-size
        /// bounds at its transform position and its Raycast always misses; Unity uses the
        /// collider's real shape.
        /// </summary>
        internal virtual bool LocalBox(out Vector3 min, out Vector3 max) { min = max = Vector3.zero; return false; }

        public Bounds bounds
        {
            get
            {
                Vector3 min, max;
                if (!LocalBox(out min, out max)) return new Bounds(transform.position, Vector3.zero);
                Vector3 lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), hi = lo * -1f;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 p = transform.TransformPoint(new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z));
                    lo = new Vector3(Math.Min(lo.x, p.x), Math.Min(lo.y, p.y), Math.Min(lo.z, p.z));
                    hi = new Vector3(Math.Max(hi.x, p.x), Math.Max(hi.y, p.y), Math.Max(hi.z, p.z));
                }
                return new Bounds((lo + hi) * 0.5f, hi - lo);
            }
        }

        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            Bounds b = bounds;
            Vector3 lo = b.center - b.size * 0.5f, hi = b.center + b.size * 0.5f;
            return new Vector3(Math.Max(lo.x, Math.Min(hi.x, position.x)), Math.Max(lo.y, Math.Min(hi.y, position.y)), Math.Max(lo.z, Math.Min(hi.z, position.z)));
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit();
            Vector3 min, max;
            if (!enabled || !LocalBox(out min, out max)) return false;
            Vector3 o = transform.InverseTransformPoint(ray.origin), d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            float near = 0f, far = float.MaxValue;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (ds[i] == 0f) { if (os[i] < mins[i] || os[i] > maxs[i]) return false; continue; }
                float a = (mins[i] - os[i]) / ds[i], b = (maxs[i] - os[i]) / ds[i];
                near = Math.Max(near, Math.Min(a, b));
                far = Math.Min(far, Math.Max(a, b));
            }
            if (near > far) return false;
            Vector3 point = transform.TransformPoint(o + d * near), v = point - ray.origin;
            float dist = (float)Math.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
            if (dist > distance) return false;
            hitInfo = new RaycastHit { point = point, distance = dist };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override bool LocalBox(out Vector3 min, out Vector3 max)
        {
            min = center - size * 0.5f;
            max = center + size * 0.5f;
            return true;
        }
    }

    public class Rigidbody : Component
    {
        public float mass { get; set; } = 1f;
        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        /// <summary>
        /// Forces and torque are ignored in this stub, so velocity changes only when it is set
        /// directly. In Unity they accelerate the body during the physics step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode) { }
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) { }
        public void AddTorque(Vector3 torque) { }
    }

    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
    }

    public static class Physics
    {
        /// <summary>
        /// In this stub the ray never hits anything: it gives false and an empty hit. Unity casts
        /// the ray against the colliders in the scene.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit();
            return false;
        }

        /// <summary>
        /// The layer mask is ignored here. Since the overload above always misses, the result does
        /// not change.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
        {
            return Raycast(origin, direction, out hitInfo, distance);
        }
    }

    public struct LayerMask
    {
        static readonly string[] s_Names = new string[32];

        public int value { get; set; }
        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

        // Unity's built-in layers, then each other name gets the next free user layer (from 8) on first ask.
        public static int NameToLayer(string layerName)
        {
            // Unity returns -1 for a name that is not defined in the project's layers. This stub
            // instead assigns the name a new layer, and gives -1 only once layers 8 to 31 are all
            // taken.
            if (s_Names[0] == null) { s_Names[0] = "Default"; s_Names[1] = "TransparentFX"; s_Names[2] = "Ignore Raycast"; s_Names[4] = "Water"; s_Names[5] = "UI"; }
            int i = Array.IndexOf(s_Names, layerName);
            if (i >= 0) return i;
            for (i = 8; i < 32; i++) if (s_Names[i] == null) { s_Names[i] = layerName; return i; }
            return -1;
        }
    }
}
