// Stand-in for Unity's physics: colliders as boxes and spheres, overlap queries, rigidbody velocity, OnTrigger*/OnCollision* messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Builds colliders from axis-aligned bounds, answers overlap and ray queries over Host's
    /// active objects, and moves rigidbodies by velocity. SendContacts pairs the touching colliders
    /// and sends Enter, Stay and Exit messages.
    /// </summary>
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        public virtual Vector3 ClosestPoint(Vector3 p) { return bounds.ClosestPoint(p); }
        internal virtual bool Overlaps(Vector3 point, float radius)
        {
            return (bounds.ClosestPoint(point) - point).sqrMagnitude <= radius * radius;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        /// <summary>
        /// These bounds scale the box but ignore rotation, so a rotated box keeps its unrotated
        /// extents; Unity's bounds grow to enclose the rotated box.
        /// </summary>
        public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, Abs(transform.lossyScale))); } }
        internal static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        float WorldRadius { get { var s = BoxCollider.Abs(transform.lossyScale); return radius * Mathf.Max(s.x, s.y, s.z); } }
        public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.one * 2 * WorldRadius); } }
        public override Vector3 ClosestPoint(Vector3 p)
        {
            var c = transform.TransformPoint(center);
            var d = p - c;
            return d.magnitude <= WorldRadius ? p : c + d.normalized * WorldRadius;
        }
        internal override bool Overlaps(Vector3 point, float r) { return (ClosestPoint(point) - point).sqrMagnitude <= r * r; }
    }


    public class CharacterController : Collider
    {
        public float radius = 0.5f, height = 2f, slopeLimit = 45, stepOffset = 0.3f, skinWidth = 0.08f;
        public Vector3 center;
        public bool detectCollisions = true;
        public Vector3 velocity { get; private set; }
        public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), new Vector3(radius * 2, height, radius * 2)); } }
        /// <summary>
        /// Move shifts the object by the whole motion and always reports no contact; Unity's
        /// controller stops or slides at colliders and returns the matching flags.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            transform.position += motion;
            velocity = Time.deltaTime > 0 ? motion / Time.deltaTime : Vector3.zero;
            return CollisionFlags.None;
        }
    }
    [Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f, drag, angularDrag = 0.05f, maxAngularVelocity = 7f;
        public bool isKinematic, useGravity = true, detectCollisions = true, freezeRotation;
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        public void MoveRotation(Quaternion r) { transform.rotation = r; }
        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        /// <summary>
        /// Velocity changes at once; Unity accumulates the force and applies it at the next physics
        /// step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: velocity += force / mass * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce(new Vector3(x, y, z), mode); }
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius) { AddExplosionForce(explosionForce, explosionPosition, explosionRadius, 0f, ForceMode.Force); }
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode = ForceMode.Force)
        {
            var d = transform.position - (explosionPosition - Vector3.up * upwardsModifier);
            float dist = d.magnitude;
            if (explosionRadius > 0 && dist > explosionRadius) return;
            float falloff = explosionRadius > 0 ? 1f - dist / explosionRadius : 1f;
            AddForce((dist > 0 ? d / dist : Vector3.up) * explosionForce * falloff, mode);
        }
    }


    public class Collision
    {
        public Collider collider;
        public Vector3 relativeVelocity;
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
    }

    public struct LayerMask
    {
        int mask;
        public int value { get { return mask; } set { mask = value; } }
        public static implicit operator int(LayerMask m) { return m.mask; }
        public static implicit operator LayerMask(int m) { return new LayerMask { mask = m }; }
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        /// <summary>
        /// An unknown non-empty name is added and given the next index; Unity returns -1 for a name
        /// that is not a defined layer.
        /// </summary>
        public static int NameToLayer(string name) { int i = names.IndexOf(name); if (i < 0 && !string.IsNullOrEmpty(name)) { names.Add(name); i = names.Count - 1; } return i; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5, AllLayers = -1, IgnoreRaycastLayer = 4;
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        public static bool queriesHitTriggers = true;
        static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void Reset() { ignored.Clear(); touching.Clear(); }

        static IEnumerable<Collider> Live(int layerMask, QueryTriggerInteraction q)
        {
            return Host.AllObjects().Where(g => g.activeInHierarchy && ((1 << g.layer) & layerMask) != 0)
                .SelectMany(g => g.GetComponents<Collider>())
                .Where(c => c.enabled && (!c.isTrigger || q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers)));
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            return Live(layerMask, q).Where(c => c.Overlaps(position, radius)).ToArray();
        }
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            return Fill(OverlapSphere(position, radius, layerMask, q), results);
        }
        /// <summary>
        /// Orientation is ignored, and the box is tested axis-aligned against each collider's
        /// bounds; Unity rotates the box.
        /// </summary>
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default(Quaternion), int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var box = new Bounds(center, halfExtents * 2);
            return Live(layerMask, q).Where(c => c.bounds.Intersects(box)).ToArray();
        }
        public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation = default(Quaternion), int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            return Fill(OverlapBox(center, halfExtents, orientation, layerMask, q), results);
        }
        /// <summary>
        /// Tests one sphere on the segment, at the point nearest the collider-bounds point closest
        /// to the midpoint, rather than the whole capsule as Unity does.
        /// </summary>
        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            return Live(layerMask, q).Where(c =>
            {
                var closest = c.bounds.ClosestPoint((point0 + point1) / 2);
                var axis = point1 - point0;
                float t = axis.sqrMagnitude > 0 ? Mathf.Clamp01(Vector3.Dot(closest - point0, axis) / axis.sqrMagnitude) : 0;
                return c.Overlaps(point0 + axis * t, radius);
            }).ToArray();
        }
        public static int OverlapCapsuleNonAlloc(Vector3 point0, Vector3 point1, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            return Fill(OverlapCapsule(point0, point1, radius, layerMask, q), results);
        }
        static int Fill(Collider[] found, Collider[] results)
        {
            int n = Mathf.Min(found.Length, results.Length);
            Array.Copy(found, results, n);
            return n;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var hits = RaycastAll(origin, direction, maxDistance, layerMask, q);
            hit = hits.OrderBy(h => h.distance).FirstOrDefault();
            return hits.Length > 0;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(origin, direction, out _, maxDistance, layerMask);
        }
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray.origin, ray.direction, out hit, maxDistance, layerMask);
        }
        /// <summary>
        /// Rays hit each collider's axis-aligned bounds, so a sphere is hit as a box, and the
        /// normal is always the reversed ray direction instead of Unity's surface normal.
        /// </summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var dir = direction.normalized;
            var list = new List<RaycastHit>();
            foreach (var c in Live(layerMask, q))
                if (c.bounds.IntersectRay(new Ray(origin, dir), out float d) && d <= maxDistance)
                    list.Add(new RaycastHit { collider = c, distance = d, point = origin + dir * d, normal = -dir });
            return list.ToArray();
        }

        public static void IgnoreCollision(Collider a, Collider b, bool ignore = true)
        {
            if (ignore) { ignored.Add((a, b)); ignored.Add((b, a)); } else { ignored.Remove((a, b)); ignored.Remove((b, a)); }
        }

        /// <summary>Moves non-kinematic rigidbodies by their velocity (gravity is left to the game: the brawl plane has no floor collider).</summary>
        internal static void Simulate(float dt)
        {
            foreach (var rb in Host.AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Rigidbody>()).ToList())
            {
                if (rb.isKinematic) continue;
                rb.transform.position += rb.velocity * dt;
                if (rb.drag > 0) rb.velocity *= Mathf.Clamp01(1f - rb.drag * dt);
            }
        }

        static bool Moves(Collider c) { return c.attachedRigidbody != null || c is CharacterController; }

        /// <summary>Finds the pairs of colliders that touch and sends OnTriggerEnter/Stay/Exit and OnCollisionEnter/Stay/Exit.</summary>
        internal static void SendContacts()
        {
            var cols = Live(AllLayers, QueryTriggerInteraction.Collide).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    if (a.gameObject == b.gameObject || (a.attachedRigidbody != null && a.attachedRigidbody == b.attachedRigidbody) || ignored.Contains((a, b))) continue;
                    // Any rigidbody, kinematic ones included, or a CharacterController makes a
                    // pair eligible for collision messages; Unity needs a non-kinematic rigidbody
                    // for those.
                    if (!Moves(a) && !Moves(b)) continue;
                    if (!a.bounds.Intersects(b.bounds)) continue;
                    now.Add((a, b));
                }
            foreach (var p in now)
                Contact(p.Item1, p.Item2, touching.Contains(p) || touching.Contains((p.Item2, p.Item1)) ? "Stay" : "Enter");
            foreach (var p in touching.ToList())
                if (!now.Contains(p) && !now.Contains((p.Item2, p.Item1)) && p.Item1 && p.Item2) Contact(p.Item1, p.Item2, "Exit");
            touching.Clear();
            touching.UnionWith(now);
        }

        static void Contact(Collider a, Collider b, string phase)
        {
            if (a.isTrigger || b.isTrigger)
            {
                Send(a.gameObject, "OnTrigger" + phase, b);
                Send(b.gameObject, "OnTrigger" + phase, a);
                return;
            }
            var rel = (a.attachedRigidbody != null ? a.attachedRigidbody.velocity : Vector3.zero) - (b.attachedRigidbody != null ? b.attachedRigidbody.velocity : Vector3.zero);
            Send(a.gameObject, "OnCollision" + phase, new Collision { collider = b, relativeVelocity = rel });
            Send(b.gameObject, "OnCollision" + phase, new Collision { collider = a, relativeVelocity = -rel });
        }

        static void Send(GameObject go, string message, object arg)
        {
            if (!go) return;
            // Disabled behaviours get nothing here, but Unity also sends contact messages to
            // disabled MonoBehaviours.
            foreach (var mb in go.GetComponents<MonoBehaviour>()) if (mb.isActiveAndEnabled) Host.Message(mb, message, arg);
        }
    }
}
