// Stand-in for the game engine: plain rigid bodies, axis-aligned box colliders, contact messages
// and raycasts. The only contact response keeps bodies on top of the static ground.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Acceleration, VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float drag;
        public bool useGravity = true;

        /// <summary>Acceleration adds force times the fixed step; VelocityChange adds it whole.</summary>
        public void AddForce(Vector3 force, ForceMode mode) => velocity += mode == ForceMode.Acceleration ? force * Time.fixedDeltaTime : force;
    }

    public struct Bounds
    {
        public Vector3 min, max;

        public Vector3 center => (min + max) / 2f;

        /// <summary>
        /// Boxes up to 1e-4 apart on an axis still count as touching here, unlike Unity's
        /// Bounds.Intersects, which has no such margin.
        /// </summary>
        public bool Intersects(Bounds other) =>
            min.x <= other.max.x + 1e-4f && max.x >= other.min.x - 1e-4f &&
            min.y <= other.max.y + 1e-4f && max.y >= other.min.y - 1e-4f &&
            min.z <= other.max.z + 1e-4f && max.z >= other.min.z - 1e-4f;
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;

        public Rigidbody attachedRigidbody => GetComponent<Rigidbody>();
        public abstract Bounds bounds { get; }
    }

    /// <summary>Axis-aligned: the object's rotation and scale do not turn or stretch the box.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                var middle = transform.position + center;
                return new Bounds { min = middle - size / 2f, max = middle + size / 2f };
            }
        }
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public Collider collider;
        public Vector3 relativeVelocity;
        public ContactPoint[] contacts;

        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            var key = (System.Math.Min(layer1, layer2), System.Math.Max(layer1, layer2));
            if (ignore)
            {
                ignoredLayers.Add(key);
            }
            else
            {
                ignoredLayers.Remove(key);
            }
        }

        static bool Ignored(Collider a, Collider b)
        {
            int layerA = a.gameObject.layer, layerB = b.gameObject.layer;
            return ignoredLayers.Contains((System.Math.Min(layerA, layerB), System.Math.Max(layerA, layerB)));
        }

        internal static void Reset(bool keepLayers = false)
        {
            touching.Clear();
            if (!keepLayers)
            {
                ignoredLayers.Clear();
            }
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            var dir = direction.normalized;
            bool found = false;
            foreach (var c in Engine.Live<Collider>())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                var box = c.bounds;
                // A ray that starts inside a box hits it at distance 0, with the origin as the
                // point, because near starts at 0; Unity's raycasts do not detect colliders the
                // ray starts inside.
                float near = 0f, far = found ? hitInfo.distance : maxDistance;
                if (Slab(origin.x, dir.x, box.min.x, box.max.x, ref near, ref far)
                    && Slab(origin.y, dir.y, box.min.y, box.max.y, ref near, ref far)
                    && Slab(origin.z, dir.z, box.min.z, box.max.z, ref near, ref far))
                {
                    found = true;
                    hitInfo = new RaycastHit { point = origin + dir * near, distance = near, collider = c };
                }
            }
            return found;
        }

        static bool Slab(float origin, float dir, float min, float max, ref float near, ref float far)
        {
            if (Mathf.Abs(dir) < 1e-8f)
            {
                return origin >= min && origin <= max;
            }
            float t1 = (min - origin) / dir, t2 = (max - origin) / dir;
            near = Mathf.Max(near, Mathf.Min(t1, t2));
            far = Mathf.Min(far, Mathf.Max(t1, t2));
            return near <= far;
        }

        /// <summary>One fixed step: move the bodies, keep them on the ground, then report contacts that began or ended.</summary>
        internal static void Simulate(float dt)
        {
            var colliders = Engine.Live<Collider>();
            foreach (var body in Engine.Live<Rigidbody>())
            {
                if (body.useGravity)
                {
                    body.velocity += gravity * dt;
                }
                body.velocity *= Mathf.Max(0f, 1f - body.drag * dt);
                body.transform.position += body.velocity * dt;
                var own = body.GetComponent<Collider>();
                if (own == null || own.isTrigger)
                {
                    continue;
                }
                foreach (var ground in colliders)
                {
                    var mine = own.bounds;
                    var below = ground.bounds;
                    if (ground.isTrigger || ground.attachedRigidbody != null || Ignored(own, ground)
                        || !mine.Intersects(below) || mine.center.y < below.max.y)
                    {
                        continue;
                    }
                    body.transform.position += new Vector3(0, below.max.y - mine.min.y, 0);
                    if (body.velocity.y < 0)
                    {
                        body.velocity.y = 0;
                    }
                }
            }

            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if ((a.attachedRigidbody != null || b.attachedRigidbody != null) && a.gameObject != b.gameObject
                        && !Ignored(a, b) && a.bounds.Intersects(b.bounds))
                    {
                        now.Add((a, b));
                    }
                }
            }
            foreach (var (a, b) in now)
            {
                if (!touching.Contains((a, b)))
                {
                    Touch(a, b, "Enter");
                }
            }
            foreach (var (a, b) in touching)
            {
                // Only pairs that include a trigger get an exit message here, and no Stay message
                // is ever sent; Unity also sends OnCollisionExit and the Stay messages.
                if (!now.Contains((a, b)) && a != null && b != null && (a.isTrigger || b.isTrigger))
                {
                    Touch(a, b, "Exit");
                }
            }
            touching = now;
        }

        static void Touch(Collider a, Collider b, string phase)
        {
            if (a.isTrigger || b.isTrigger)
            {
                Engine.Send(a.gameObject, "OnTrigger" + phase, b);
                Engine.Send(b.gameObject, "OnTrigger" + phase, a);
                return;
            }
            Bounds boxA = a.bounds, boxB = b.bounds;
            var contact = new[] { new ContactPoint { point = (Vector3.Max(boxA.min, boxB.min) + Vector3.Min(boxA.max, boxB.max)) / 2f } };
            Vector3 velocityA = Velocity(a), velocityB = Velocity(b);
            var toA = new Collision { collider = b, relativeVelocity = velocityB - velocityA, contacts = contact };
            var toB = new Collision { collider = a, relativeVelocity = velocityA - velocityB, contacts = contact };
            Engine.Send(a.gameObject, "OnCollisionEnter", toA);
            Engine.Send(b.gameObject, "OnCollisionEnter", toB);
        }

        static Vector3 Velocity(Collider c) => c.attachedRigidbody?.velocity ?? Vector3.zero;
    }
}
