// Stand-in for Unity's engine (UnityEngine): colliders and physics queries over their bounds, triggers, NavMeshAgent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public abstract Bounds bounds { get; }
        public Vector3 ClosestPointOnBounds(Vector3 p_position) { return bounds.ClosestPoint(p_position); }

        // The sphere's radius (and its world center) for sphere colliders, -1 for boxes.
        internal virtual float Sphere(out Vector3 p_center)
        {
            p_center = Vector3.zero;
            return -1f;
        }

        internal bool Active { get { return !m_destroyed && enabled && Host.IsLive(gameObject); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Transform t = transform;
                Quaternion r = t.rotation;
                Vector3 e = Vector3.Scale(t.lossyScale, size), x = r * new Vector3(e.x, 0, 0), y = r * new Vector3(0, e.y, 0), z = r * new Vector3(0, 0, e.z);
                return new Bounds(t.TransformPoint(center), new Vector3(Math.Abs(x.x) + Math.Abs(y.x) + Math.Abs(z.x), Math.Abs(x.y) + Math.Abs(y.y) + Math.Abs(z.y), Math.Abs(x.z) + Math.Abs(y.z) + Math.Abs(z.z)));
            }
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        public override Bounds bounds
        {
            get
            {
                Vector3 c;
                float r = Sphere(out c);
                return new Bounds(c, Vector3.one * (2f * r));
            }
        }

        internal override float Sphere(out Vector3 p_center)
        {
            Vector3 s = transform.lossyScale;
            p_center = transform.position;
            return radius * Mathf.Max(Math.Abs(s.x), Mathf.Max(Math.Abs(s.y), Math.Abs(s.z)));
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;

        public Transform transform { get { return (object)collider == null ? null : collider.transform; } }
    }

    public static class Physics
    {
        internal static HashSet<long> s_contacts = new HashSet<long>();

        /// <summary>
        /// Boxes are measured by their world-axis-aligned bounds, so a rotated box reaches further
        /// than in Unity, which tests the box's real shape.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 p_position, float p_radius, int p_layerMask = -1)
        {
            return Colliders(p_layerMask).Where(c => Distance(c, p_position) <= p_radius).ToArray();
        }

        /// <summary>
        /// The default mask of -1 takes every layer, where Unity's default leaves out the Ignore
        /// Raycast layer.
        /// </summary>
        public static bool Raycast(Ray p_ray, out RaycastHit p_hit, float p_distance = Mathf.Infinity, int p_layerMask = -1)
        {
            RaycastHit[] hits = RaycastAll(p_ray, p_distance, p_layerMask);
            p_hit = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }

        public static RaycastHit[] RaycastAll(Vector3 p_origin, Vector3 p_direction, float p_distance = Mathf.Infinity, int p_layerMask = -1)
        {
            return RaycastAll(new Ray(p_origin, p_direction), p_distance, p_layerMask);
        }

        // Nearest first; like Unity, a ray starting inside a collider does not hit it.
        public static RaycastHit[] RaycastAll(Ray p_ray, float p_distance = Mathf.Infinity, int p_layerMask = -1)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Colliders(p_layerMask))
            {
                float t = Hit(c, p_ray);
                if (t >= 0f && t <= p_distance)
                {
                    hits.Add(new RaycastHit { point = p_ray.GetPoint(t), distance = t, collider = c });
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        static IEnumerable<Collider> Colliders(int p_layerMask)
        {
            return Host.s_colliders.Where(c => c.Active && (p_layerMask & 1 << c.gameObject.layer) != 0).ToArray();
        }

        static float Distance(Collider p_collider, Vector3 p_point)
        {
            Vector3 center;
            float r = p_collider.Sphere(out center);
            return r >= 0f ? Mathf.Max(0f, Vector3.Distance(center, p_point) - r) : Mathf.Sqrt(p_collider.bounds.SqrDistance(p_point));
        }

        static float Hit(Collider p_collider, Ray p_ray)
        {
            Vector3 center;
            float r = p_collider.Sphere(out center);
            if (r >= 0f)
            {
                Vector3 oc = p_ray.origin - center;
                float b = Vector3.Dot(oc, p_ray.direction), disc = b * b - oc.sqrMagnitude + r * r;
                return disc < 0f ? -1f : -b - Mathf.Sqrt(disc);
            }
            // A box is hit on its world-axis-aligned bounds rather than on its rotated faces as in
            // Unity.
            Bounds box = p_collider.bounds;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float o = p_ray.origin[i], d = p_ray.direction[i], lo = box.min[i], hi = box.max[i];
                if (Math.Abs(d) < 1E-08f)
                {
                    if (o < lo || o > hi)
                    {
                        return -1f;
                    }
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                if (near > far)
                {
                    return -1f;
                }
            }
            return near;
        }

        // OnTriggerEnter goes to both objects when two enabled colliders, one a trigger, start to overlap.
        internal static void Triggers()
        {
            // No Rigidbody is needed here, unlike Unity, and OnTriggerStay and OnTriggerExit are
            // never sent; a pair's key is kept only while the two still overlap, so they get
            // OnTriggerEnter again after parting and meeting once more.
            Collider[] all = Host.s_colliders.Where(c => c.Active).ToArray();
            HashSet<long> contacts = new HashSet<long>();
            Vector3[] lo = new Vector3[all.Length], hi = new Vector3[all.Length], centers = new Vector3[all.Length];
            float[] radii = new float[all.Length];
            bool any = all.Any(c => c.isTrigger);
            for (int i = 0; i < all.Length && any; i++)
            {
                Bounds b = all[i].bounds;
                lo[i] = b.min;
                hi[i] = b.max;
                radii[i] = all[i].Sphere(out centers[i]);
            }
            for (int i = 0; i < all.Length; i++)
            {
                for (int j = 0; j < all.Length && all[i].isTrigger; j++)
                {
                    Collider a = all[i], b = all[j];
                    if (j == i || (b.isTrigger && j < i) || a.gameObject == b.gameObject
                        || lo[i].x > hi[j].x || hi[i].x < lo[j].x || lo[i].y > hi[j].y || hi[i].y < lo[j].y || lo[i].z > hi[j].z || hi[i].z < lo[j].z)
                    {
                        continue;
                    }
                    if (radii[i] >= 0f ? Distance(b, centers[i]) > radii[i] : radii[j] >= 0f && Distance(a, centers[j]) > radii[j])
                    {
                        continue;
                    }
                    long key = (long)Math.Min(a.Id, b.Id) << 32 | (uint)Math.Max(a.Id, b.Id);
                    contacts.Add(key);
                    if (!s_contacts.Contains(key) && a.Active && b.Active)
                    {
                        a.gameObject.SendMessage("OnTriggerEnter", b, SendMessageOptions.DontRequireReceiver);
                        b.gameObject.SendMessage("OnTriggerEnter", a, SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
            s_contacts = contacts;
        }
    }

    // Moves its object straight (in x and z) to the destination at its speed.
    public class NavMeshAgent : Behaviour, ITicking
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        Vector3 m_destination;
        bool m_hasPath;

        /// <summary>
        /// Paths are never computed over several frames as in Unity, so none is ever pending.
        /// </summary>
        public bool pathPending { get { return false; } }
        public float remainingDistance { get { return m_hasPath ? Flat(m_destination - transform.position).magnitude : 0f; } }

        public bool SetDestination(Vector3 p_target)
        {
            m_destination = p_target;
            m_hasPath = true;
            // Always succeeds, with no NavMesh to check the target against; Unity can return
            // false, such as when the agent is not on a NavMesh.
            return true;
        }

        public void ResetPath()
        {
            m_hasPath = false;
        }

        static Vector3 Flat(Vector3 p_v)
        {
            return new Vector3(p_v.x, 0f, p_v.z);
        }

        void ITicking.Tick()
        {
            float left = remainingDistance - stoppingDistance;
            if (left > 0f)
            {
                transform.position += Flat(m_destination - transform.position).normalized * Mathf.Min(speed * Time.deltaTime, left);
            }
        }
    }

    public class NavMeshObstacle : Behaviour
    {
    }
}
