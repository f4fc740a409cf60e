// Stand-in for Unity's physics: box, capsule and sphere colliders as world-aligned bounds; raycasts
// against them filtered by layer; rigidbodies moved by velocity, drag and gravity, pushed out of
// solid colliders; overlaps send OnCollisionEnter / OnTriggerEnter.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }
    [System.Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public bool isKinematic;
        public RigidbodyConstraints constraints;
        /// <summary>
        /// collisionDetectionMode is never read, so every body moves a whole step at a time and can
        /// pass through a thin collider, even in the continuous modes that Unity sweeps.
        /// </summary>
        public CollisionDetectionMode collisionDetectionMode;

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            // The velocity changes at once, while Unity gathers forces and applies them in the
            // next physics step, so velocity read right after this call differs.
            switch (mode)
            {
                case ForceMode.Force: velocity += force * (Time.fixedDeltaTime / mass); break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        internal abstract Bounds LocalBounds { get; }

        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds;
                Transform t = transform;
                // Transform.TransformPoint of each corner, with the world pose read once.
                Vector3 position = t.position, scale = t.lossyScale;
                Quaternion rotation = t.rotation;
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = local.center + Vector3.Scale(local.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    Vector3 w = position + rotation * Vector3.Scale(scale, corner);
                    min = Vector3.Min(min, w);
                    max = Vector3.Max(max, w);
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Bounds LocalBounds { get { return new Bounds(center, size); } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        /// <summary>
        /// Sphere colliders, and the capsules below, collide and take raycasts as this box. A ray
        /// passing near a corner hits here where it would miss Unity's round shape.
        /// </summary>
        internal override Bounds LocalBounds { get { return new Bounds(center, Vector3.one * radius * 2f); } }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;
        internal override Bounds LocalBounds
        {
            get
            {
                Vector3 size = Vector3.one * radius * 2f;
                size[direction] = Mathf.Max(height, radius * 2f);
                return new Bounds(center, size);
            }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
        public Transform transform
        {
            get
            {
                if (collider == null) return null;
                Rigidbody rb = rigidbody;
                return rb != null ? rb.transform : collider.transform;
            }
        }
    }

    public class Collision
    {
        public Collider collider;
        public Vector3 relativeVelocity;
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        public const int DefaultRaycastLayers = ~4;
        static readonly HashSet<long> touching = new HashSet<long>();

        static IEnumerable<Collider> Colliders()
        {
            foreach (GameObject go in Host.Objects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    var col = c as Collider;
                    if (col != null && col.enabled && !col.destroyed) yield return col;
                }
            }
        }

        public static bool Raycast(Vector3 origin, Vector3 direction) { RaycastHit h; return Raycast(origin, direction, out h, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { RaycastHit h; return Raycast(origin, direction, out h, distance, DefaultRaycastLayers); }
        public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) { RaycastHit h; return Raycast(origin, direction, out h, distance, layerMask); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit) { return Raycast(origin, direction, out hit, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance) { return Raycast(origin, direction, out hit, distance, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hit, float distance) { return Raycast(ray.origin, ray.direction, out hit, distance, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask) { return Raycast(ray.origin, ray.direction, out hit, distance, layerMask); }

        /// <summary>The nearest collider the ray enters within the distance, on a layer of the mask; a collider around the origin is not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask)
        {
            hit = new RaycastHit();
            var ray = new Ray(origin, direction);
            float best = float.MaxValue;
            foreach (Collider c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.bounds;
                float d;
                if (b.Contains(origin) || !b.IntersectRay(ray, out d) || d > distance || d >= best) continue;
                best = d;
                hit.collider = c;
                hit.distance = d;
                hit.point = ray.GetPoint(d);
                hit.normal = Normal(b, hit.point);
            }
            return hit.collider != null;
        }

        static Vector3 Normal(Bounds b, Vector3 p)
        {
            Vector3 rel = p - b.center, e = b.extents, n = Vector3.zero;
            float bestGap = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float gap = Mathf.Abs(e[i] - Mathf.Abs(rel[i]));
                if (gap < bestGap) { bestGap = gap; n = Vector3.zero; n[i] = Mathf.Sign(rel[i]); }
            }
            return n;
        }

        internal static void Step(float dt)
        {
            var all = new List<Collider>(Colliders());
            var boundsOf = new Dictionary<Collider, Bounds>();
            foreach (Collider c in all) boundsOf[c] = c.bounds;
            var bodies = new List<Rigidbody>();
            foreach (GameObject go in Host.Objects())
            {
                if (!go.activeInHierarchy) continue;
                Rigidbody rb = go.GetComponent<Rigidbody>();
                if (rb != null) bodies.Add(rb);
            }
            var now = new HashSet<long>();
            foreach (Rigidbody rb in bodies)
            {
                var own = new List<Collider>();
                foreach (Collider c in all) if (c.attachedRigidbody == rb) own.Add(c);
                if (!rb.isKinematic)
                {
                    if (rb.useGravity) rb.velocity += gravity * dt;
                    rb.velocity *= Mathf.Clamp01(1f - rb.drag * dt);
                    if ((rb.constraints & RigidbodyConstraints.FreezePositionX) != 0) rb.velocity.x = 0f;
                    if ((rb.constraints & RigidbodyConstraints.FreezePositionY) != 0) rb.velocity.y = 0f;
                    if ((rb.constraints & RigidbodyConstraints.FreezePositionZ) != 0) rb.velocity.z = 0f;
                    rb.transform.position += rb.velocity * dt;
                }
                foreach (Collider mine in own)
                {
                    Bounds mb = mine.bounds;
                    foreach (Collider other in all)
                    {
                        if (other.attachedRigidbody == rb || !mb.Intersects(boundsOf[other])) continue;
                        // Only a body against a collider with no rigidbody is pushed out, and only
                        // along x or y, never z. Two rigidbodies overlap freely, while Unity
                        // separates them.
                        if (!rb.isKinematic && !mine.isTrigger && !other.isTrigger && other.attachedRigidbody == null)
                            PushOut(rb, mb, boundsOf[other]);
                        // Two colliders that each have their own body are met once from each body,
                        // under two different keys. Each side then gets the enter message twice,
                        // where Unity sends one.
                        long key = ((long)mine.GetHashCode() << 32) ^ (uint)other.GetHashCode();
                        now.Add(key);
                        if (touching.Contains(key)) continue;
                        // Only enter messages are sent, with no Stay or Exit. A kinematic body
                        // meeting a collider without a body still gets OnCollisionEnter, which
                        // Unity does not send.
                        if (mine.isTrigger || other.isTrigger)
                        {
                            mine.gameObject.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
                            other.gameObject.SendMessage("OnTriggerEnter", mine, SendMessageOptions.DontRequireReceiver);
                        }
                        else
                        {
                            // relativeVelocity is this body's velocity alone and ignores the other
                            // collider's body, while Unity gives the difference of the two.
                            mine.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = other, relativeVelocity = rb.velocity }, SendMessageOptions.DontRequireReceiver);
                            other.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = mine, relativeVelocity = -rb.velocity }, SendMessageOptions.DontRequireReceiver);
                        }
                    }
                }
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        /// <summary>Moves the body out of a solid collider along the side of least overlap (x or y), stopping its motion there;
        /// a body whose centre starts inside goes out through the top, where bodies rest.</summary>
        static void PushOut(Rigidbody rb, Bounds mine, Bounds other)
        {
            float up = other.max.y - mine.min.y, down = mine.max.y - other.min.y;
            float right = other.max.x - mine.min.x, left = mine.max.x - other.min.x;
            bool inside = other.Contains(new Vector3(mine.center.x, mine.center.y, other.center.z));
            float dy = up < down || inside ? up : -down, dx = right < left ? right : -left;
            if (inside || Mathf.Abs(dy) <= Mathf.Abs(dx))
            {
                rb.transform.position += new Vector3(0f, dy, 0f);
                if (rb.velocity.y * dy < 0f) rb.velocity.y = 0f;
            }
            else
            {
                rb.transform.position += new Vector3(dx, 0f, 0f);
                if (rb.velocity.x * dx < 0f) rb.velocity.x = 0f;
            }
        }

        internal static void Reset() { touching.Clear(); }
    }
}
