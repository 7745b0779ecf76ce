// Stand-in for Unity's 3D physics (the Unity engine is not rebuilt here): Physics.Raycast, Collider,
// Rigidbody, RaycastHit, ForceMode and Plane. There is no simulation: a ray is tested
// against the world bounds of the active, enabled colliders on the layers of the mask, nearest hit
// first; a Rigidbody keeps its values and turns torques into angular velocity (unit mass and
// inertia), capped by maxAngularVelocity.
using System;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    /// <summary>
    /// Here a plain Collider's bounds is a zero-size box at its transform's position, so a ray hits
    /// it only through that point; in Unity, rays test the collider's own shape.
    /// </summary>
    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        /// <summary>The world-space box the collider occupies.</summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) { continue; }
                if (RaycastCollider(c, ray, maxDistance, out RaycastHit hit) && (!found || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        // Slab test of the ray against the collider's world bounds.
        static bool RaycastCollider(Collider collider, Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            Bounds b = collider.bounds;
            Vector3 o = ray.origin;
            Vector3 d = ray.direction;
            // With the origin inside the box, no slab raises tMin, so this reports a hit at
            // distance 0 with a zero normal; Unity's Raycast does not detect a collider its origin
            // is inside.
            float tMin = 0f;
            float tMax = maxDistance;
            int hitAxis = -1;
            float hitSign = 0f;
            for (int axis = 0; axis < 3; axis++)
            {
                float min = b.min[axis];
                float max = b.max[axis];
                if (Math.Abs(d[axis]) < 1e-8f)
                {
                    if (o[axis] < min || o[axis] > max) { return false; }
                    continue;
                }
                float t1 = (min - o[axis]) / d[axis];
                float t2 = (max - o[axis]) / d[axis];
                float sign = -1f;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; sign = 1f; }
                if (t1 > tMin) { tMin = t1; hitAxis = axis; hitSign = sign; }
                if (t2 < tMax) { tMax = t2; }
                if (tMin > tMax) { return false; }
            }
            Vector3 normal = Vector3.zero;
            if (hitAxis >= 0) { normal[hitAxis] = hitSign; }
            hit = new RaycastHit { collider = collider, point = ray.GetPoint(tMin), normal = normal, distance = tMin };
            return true;
        }
    }

    public class Rigidbody : Component
    {
        [SerializeField] float m_MaxAngularVelocity = 7f;

        public Vector3 angularVelocity { get; set; }

        public float maxAngularVelocity
        {
            get { return m_MaxAngularVelocity; }
            set { m_MaxAngularVelocity = value; }
        }

        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            // Unity applies torque at the next physics step; here angularVelocity changes and is
            // clamped at once.
            Vector3 change = mode == ForceMode.Force || mode == ForceMode.Acceleration ? torque * Time.fixedDeltaTime : torque;
            angularVelocity = Vector3.ClampMagnitude(angularVelocity + change, m_MaxAngularVelocity);
        }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode) { AddTorque(transform.rotation * torque, mode); }
    }

    public struct Plane
    {
        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            normal = inNormal.normalized;
            distance = -Vector3.Dot(normal, inPoint);
        }

        public Vector3 normal { get; set; }
        public float distance { get; set; }

        /// <summary>As Unity: enter is the distance along the ray (0 when parallel, negative behind).</summary>
        public bool Raycast(Ray ray, out float enter)
        {
            float vdot = Vector3.Dot(ray.direction, normal);
            float ndot = -Vector3.Dot(ray.origin, normal) - distance;
            if (Mathf.Approximately(vdot, 0f))
            {
                enter = 0f;
                return false;
            }
            enter = ndot / vdot;
            return enter > 0f;
        }
    }
}
