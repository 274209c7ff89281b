// Stand-in for Unity's physics, kept plain: axis-aligned boxes (rotation ignored), gravity, drag,
// push-out from solid colliders, contact and trigger messages, and raycasts. Not Unity's code, and
// no real physics engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Only two of Unity's four modes are here; Unity also has Acceleration and VelocityChange.
    /// </summary>
    public enum ForceMode { Force, Impulse }

    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class Collider : Component
    {
        public bool isTrigger;

        /// <summary>The nearest Rigidbody on this object or above it.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        internal virtual void WorldBox(out Vector3 min, out Vector3 max)
        {
            Vector3 half = Abs(transform.lossyScale) * 0.5f;
            min = transform.position - half;
            max = transform.position + half;
        }

        internal static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override void WorldBox(out Vector3 min, out Vector3 max)
        {
            Vector3 s = transform.lossyScale;
            Vector3 c = transform.position + Vector3.Scale(center, s);
            Vector3 half = Abs(Vector3.Scale(size, s)) * 0.5f;
            min = c - half;
            max = c + half;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;
        public float drag;
        public bool useGravity = true;
        public bool isKinematic;
        public RigidbodyConstraints constraints;
        internal Vector3 pendingVelocity;
        /// <summary>The velocity at the start of this step, which contacts report.</summary>
        internal Vector3 stepVelocity;

        public Vector3 position { get => transform.position; set => transform.position = value; }

        /// <summary>Forces act over the next physics step; impulses change velocity at once there.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
            => pendingVelocity += force / mass * (mode == ForceMode.Impulse ? 1f : Time.fixedDeltaTime);

        /// <summary>
        /// Axis 0 to 2 tests the flags 2, 4 and 8, the position freezes; the rotation flags are
        /// never read, since bodies in this stub never turn, whereas Unity's rigidbodies rotate
        /// under contacts and torque.
        /// </summary>
        internal bool Frozen(int axis) => (constraints & (RigidbodyConstraints)(2 << axis)) != 0;
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public GameObject gameObject;
        public Rigidbody rigidbody;
        public Collider collider;
        public Vector3 relativeVelocity;
        public ContactPoint[] contacts;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Rigidbody rigidbody => collider == null ? null : collider.attachedRigidbody;
        public Transform transform => collider == null ? null : collider.transform;
    }

    public static class LayerMask
    {
        /// <summary>
        /// Gives 1 when "Default" is among the names and 0 otherwise, ignoring every other name,
        /// while Unity sets the bit of each named layer.
        /// </summary>
        public static int GetMask(params string[] names) => names.Contains("Default") ? 1 : 0;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        const float ContactDistance = 0.01f;

        static Dictionary<(int, int), (Collider, Collider)> touching = new Dictionary<(int, int), (Collider, Collider)>();

        internal static void Reset() => touching.Clear();

        /// <summary>
        /// layerMask defaults to -1, every layer, whereas Unity's default,
        /// Physics.DefaultRaycastLayers, leaves out the Ignore Raycast layer.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = -1, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            float best = float.PositiveInfinity;
            foreach (Collider c in Colliders())
            {
                if (c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore) continue;
                if (((1 << c.gameObject.layer) & layerMask) == 0) continue;
                c.WorldBox(out Vector3 min, out Vector3 max);
                if (Inside(origin, min, max)) continue;
                float enter = 0, exit = float.PositiveInfinity;
                bool missed = false;
                for (int i = 0; i < 3 && !missed; i++)
                {
                    if (Math.Abs(dir[i]) < 1e-8f) { missed = origin[i] < min[i] || origin[i] > max[i]; continue; }
                    float t1 = (min[i] - origin[i]) / dir[i], t2 = (max[i] - origin[i]) / dir[i];
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    exit = Math.Min(exit, Math.Max(t1, t2));
                    missed = enter > exit;
                }
                if (missed || enter > maxDistance || enter >= best) continue;
                best = enter;
                hitInfo = new RaycastHit { collider = c, distance = enter, point = origin + dir * enter };
            }
            return hitInfo.collider != null;
        }

        static bool Inside(Vector3 p, Vector3 min, Vector3 max)
            => p.x > min.x && p.x < max.x && p.y > min.y && p.y < max.y && p.z > min.z && p.z < max.z;

        static List<Collider> Colliders() => Host.LiveComponents().OfType<Collider>().ToList();

        /// <summary>One fixed step: move the bodies, push them out of solids, then send the messages.</summary>
        internal static void Step(float dt)
        {
            var bodies = Host.LiveComponents().OfType<Rigidbody>().ToList();
            foreach (Rigidbody rb in bodies)
            {
                rb.stepVelocity = rb.velocity;
                Vector3 v = rb.velocity + rb.pendingVelocity;
                rb.pendingVelocity = Vector3.zero;
                if (rb.isKinematic) continue;
                if (rb.useGravity) v += gravity * dt;
                v *= Math.Max(0f, 1f - rb.drag * dt);
                for (int i = 0; i < 3; i++) if (rb.Frozen(i)) v[i] = 0;
                rb.velocity = v;
                rb.position += v * dt;
            }

            List<Collider> colliders = Colliders();
            // Out of other bodies before static colliders, so a body pressed by one landing on it
            // ends back on what it rests on, and the falling one stops on top.
            var solids = colliders.Where(c => !c.isTrigger).OrderBy(c => c.attachedRigidbody == null).ToList();
            foreach (Rigidbody rb in bodies)
            {
                if (rb.isKinematic) continue;
                foreach (Collider own in solids.Where(c => c.attachedRigidbody == rb))
                    foreach (Collider solid in solids.Where(c => c.attachedRigidbody != rb))
                        PushOut(rb, own, solid);
            }

            var now = new Dictionary<(int, int), (Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    // Two kinematic bodies touching still get OnCollision messages here; Unity
                    // sends those only when at least one of the bodies is non-kinematic.
                    if ((ra == null && rb == null) || ra == rb) continue;
                    if (Gap(a, b) <= ContactDistance) now[(a.id, b.id)] = (a, b);
                }

            foreach (var pair in now)
                Send(pair.Value.Item1, pair.Value.Item2, touching.ContainsKey(pair.Key) ? "Stay" : "Enter");
            foreach (var pair in touching)
                if (!now.ContainsKey(pair.Key) && Alive(pair.Value.Item1) && Alive(pair.Value.Item2))
                    Send(pair.Value.Item1, pair.Value.Item2, "Exit");
            touching = now;
        }

        static bool Alive(Collider c) => c != null && c.gameObject.activeInHierarchy;

        /// <summary>The largest separation along any axis; negative while the boxes overlap.</summary>
        static float Gap(Collider a, Collider b)
        {
            a.WorldBox(out Vector3 amin, out Vector3 amax);
            b.WorldBox(out Vector3 bmin, out Vector3 bmax);
            float gap = float.NegativeInfinity;
            for (int i = 0; i < 3; i++) gap = Math.Max(gap, Math.Max(bmin[i] - amax[i], amin[i] - bmax[i]));
            return gap;
        }

        static void PushOut(Rigidbody rb, Collider own, Collider solid)
        {
            own.WorldBox(out Vector3 amin, out Vector3 amax);
            solid.WorldBox(out Vector3 bmin, out Vector3 bmax);
            int axis = -1;
            float depth = float.PositiveInfinity, push = 0;
            for (int i = 0; i < 3; i++)
            {
                float overlap = Math.Min(amax[i], bmax[i]) - Math.Max(amin[i], bmin[i]);
                if (overlap <= 0) return;
                if (rb.Frozen(i) || overlap >= depth) continue;
                depth = overlap;
                axis = i;
                push = amin[i] + amax[i] < bmin[i] + bmax[i] ? -overlap : overlap;
            }
            if (axis < 0) return;
            Vector3 p = rb.position, v = rb.velocity;
            p[axis] += push;
            v[axis] = 0;
            rb.position = p;
            rb.velocity = v;
        }

        static void Send(Collider a, Collider b, string phase)
        {
            if (a.isTrigger || b.isTrigger)
            {
                Deliver(a, "OnTrigger" + phase, b);
                Deliver(b, "OnTrigger" + phase, a);
                return;
            }
            Deliver(a, "OnCollision" + phase, MakeCollision(a, b));
            Deliver(b, "OnCollision" + phase, MakeCollision(b, a));
        }

        static Collision MakeCollision(Collider self, Collider other)
        {
            Rigidbody mine = self.attachedRigidbody, theirs = other.attachedRigidbody;
            self.WorldBox(out Vector3 amin, out Vector3 amax);
            other.WorldBox(out Vector3 bmin, out Vector3 bmax);
            Vector3 point = default;
            for (int i = 0; i < 3; i++) point[i] = (Math.Max(amin[i], bmin[i]) + Math.Min(amax[i], bmax[i])) / 2;
            return new Collision
            {
                collider = other,
                rigidbody = theirs,
                gameObject = theirs != null ? theirs.gameObject : other.gameObject,
                relativeVelocity = (theirs != null ? theirs.stepVelocity : Vector3.zero) - (mine != null ? mine.stepVelocity : Vector3.zero),
                contacts = new[] { new ContactPoint { point = point } }
            };
        }

        /// <summary>To the scripts on the collider's object and on its rigidbody's object.</summary>
        static void Deliver(Collider to, string message, object argument)
        {
            Host.SendMessage(to.gameObject, message, argument);
            Rigidbody rb = to.attachedRigidbody;
            if (rb != null && rb.gameObject != to.gameObject) Host.SendMessage(rb.gameObject, message, argument);
        }
    }
}
