// Stand-in for UnityEngine 2D physics, lite: Rigidbody2D, Collider2D, BoxCollider2D, CircleCollider2D, Physics2D,
// Physics (gravity), RigidbodyType2D, ForceMode2D.
// Each fixed step (after FixedUpdate): simulated bodies move (Dynamic: gravity * gravityScale and forces into
// velocity, then velocity; Kinematic: MovePosition target, else velocity; Static: nothing); a Dynamic body's solid
// colliders are pushed out of static solid colliders (no Rigidbody2D or a Static one) along the shallower axis;
// then every pair of enabled colliders on active objects, one of them a trigger and at least one with a simulated
// Rigidbody2D (not the same one), that starts to overlap sends OnTriggerEnter2D(other) to both GameObjects'
// MonoBehaviours (and to the body's GameObject when it is another one); pairs that stop overlapping send
// OnTriggerExit2D. Shapes: axis-aligned boxes and circles at transform.position + offset ⊙ lossyScale
// (rotation is ignored).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2
    }

    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    public sealed class Rigidbody2D : Component
    {
        RigidbodyType2D m_BodyType;
        bool m_Simulated = true;
        float m_GravityScale = 1f, m_Mass = 1f, m_Drag, m_AngularDrag = 0.05f;
        [NonSerialized] Vector2 m_Velocity, m_Force;
        [NonSerialized] float m_AngularVelocity;
        [NonSerialized] Vector2? m_MoveTarget;
        [NonSerialized] bool m_Registered;

        public Vector2 velocity { get => m_Velocity; set => m_Velocity = value; }
        public Vector2 linearVelocity { get => m_Velocity; set => m_Velocity = value; }
        public float angularVelocity { get => m_AngularVelocity; set => m_AngularVelocity = value; }
        public RigidbodyType2D bodyType { get => m_BodyType; set => m_BodyType = value; }
        public bool simulated { get => m_Simulated; set => m_Simulated = value; }
        public float gravityScale { get => m_GravityScale; set => m_GravityScale = value; }
        public float mass { get => m_Mass; set => m_Mass = value > 0f ? value : 0.0001f; }
        public float drag { get => m_Drag; set => m_Drag = Math.Max(0f, value); }
        public float angularDrag { get => m_AngularDrag; set => m_AngularDrag = Math.Max(0f, value); }

        public bool isKinematic
        {
            get => m_BodyType == RigidbodyType2D.Kinematic;
            set => m_BodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic;
        }

        public Vector2 position
        {
            get
            {
                var p = m_GameObject.m_Transform.position;
                return new Vector2(p.x, p.y);
            }
            set
            {
                var t = m_GameObject.m_Transform;
                t.position = new Vector3(value.x, value.y, t.position.z);
            }
        }

        public float rotation
        {
            get => m_GameObject.m_Transform.eulerAngles.z;
            set => m_GameObject.m_Transform.rotation = Quaternion.Euler(0f, 0f, value);
        }

        public void MovePosition(Vector2 position) => m_MoveTarget = position;

        public void AddForce(Vector2 force) => AddForce(force, ForceMode2D.Force);

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (m_BodyType != RigidbodyType2D.Dynamic) return;
            if (mode == ForceMode2D.Impulse) m_Velocity += force * (1f / m_Mass);
            else m_Force += force;
        }

        internal override void EngineEnable() => Register();

        internal override void EngineDestroy()
        {
            Physics2DWorld.Bodies.Remove(this);
            m_Registered = false;
        }

        void Register()
        {
            if (m_Registered) return;
            m_Registered = true;
            Physics2DWorld.Bodies.Add(this);
        }

        internal bool Active => !m_Destroyed && m_Simulated && m_GameObject.activeInHierarchy;

        internal void Integrate(float dt)
        {
            var t = m_GameObject.m_Transform;
            var p = t.position;
            switch (m_BodyType)
            {
                case RigidbodyType2D.Dynamic:
                    var g = Physics2D.gravity * m_GravityScale;
                    m_Velocity += (g + m_Force * (1f / m_Mass)) * dt;
                    if (m_Drag > 0f) m_Velocity *= 1f / (1f + m_Drag * dt);
                    if (m_MoveTarget.HasValue) t.position = new Vector3(m_MoveTarget.Value.x, m_MoveTarget.Value.y, p.z);
                    else t.position = new Vector3(p.x + m_Velocity.x * dt, p.y + m_Velocity.y * dt, p.z);
                    break;
                case RigidbodyType2D.Kinematic:
                    if (m_MoveTarget.HasValue) t.position = new Vector3(m_MoveTarget.Value.x, m_MoveTarget.Value.y, p.z);
                    else t.position = new Vector3(p.x + m_Velocity.x * dt, p.y + m_Velocity.y * dt, p.z);
                    break;
            }
            // Angular drag is stored but never slows the spin here, while Unity damps the angular
            // velocity of a Dynamic body by angularDrag each step.
            if (m_BodyType != RigidbodyType2D.Static && m_AngularVelocity != 0f)
                t.rotation = t.rotation * Quaternion.Euler(0f, 0f, m_AngularVelocity * dt);
            m_Force = default;
            m_MoveTarget = null;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        bool m_IsTrigger;
        Vector2 m_Offset;
        [NonSerialized] bool m_Registered;

        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public Vector2 offset { get => m_Offset; set => m_Offset = value; }

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = m_GameObject.m_Transform; t != null; t = t.m_Parent)
                {
                    var rb = t.m_GameObject.GetComponent(typeof(Rigidbody2D)) as Rigidbody2D;
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        public Bounds bounds
        {
            get
            {
                var (c, h) = WorldBox();
                return new Bounds(new Vector3(c.x, c.y, m_GameObject.m_Transform.position.z), new Vector3(h.x * 2f, h.y * 2f, 0f));
            }
        }

        public bool OverlapPoint(Vector2 point) => Physics2DWorld.Contains(this, point);

        internal Vector2 WorldCenter
        {
            get
            {
                var t = m_GameObject.m_Transform;
                var p = t.position;
                var s = t.lossyScale;
                return new Vector2(p.x + m_Offset.x * s.x, p.y + m_Offset.y * s.y);
            }
        }

        // Centre and half extents of the collider's axis-aligned box.
        internal abstract (Vector2 center, Vector2 half) WorldBox();

        internal bool Usable => !m_Destroyed && isActiveAndEnabled;

        internal override void EngineEnable()
        {
            if (m_Registered) return;
            m_Registered = true;
            Physics2DWorld.Colliders.Add(this);
        }

        internal override void EngineDestroy()
        {
            Physics2DWorld.Colliders.Remove(this);
            m_Registered = false;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        Vector2 m_Size = new Vector2(1f, 1f);

        public Vector2 size { get => m_Size; set => m_Size = value; }

        internal override (Vector2, Vector2) WorldBox()
        {
            var s = m_GameObject.m_Transform.lossyScale;
            return (WorldCenter, new Vector2(Math.Abs(m_Size.x * s.x) * 0.5f, Math.Abs(m_Size.y * s.y) * 0.5f));
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        float m_Radius = 0.5f;

        public float radius { get => m_Radius; set => m_Radius = value; }

        internal float WorldRadius
        {
            get
            {
                var s = m_GameObject.m_Transform.lossyScale;
                return m_Radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            }
        }

        internal override (Vector2, Vector2) WorldBox()
        {
            float r = WorldRadius;
            return (WorldCenter, new Vector2(r, r));
        }
    }

    public static class Physics2D
    {
        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        /// <summary>
        /// A mask of -1 also takes in the Ignore Raycast layer, which Unity's default mask for
        /// these queries (Physics2D.DefaultRaycastLayers) leaves out.
        /// </summary>
        public static Collider2D OverlapPoint(Vector2 point) => OverlapPoint(point, -1);

        public static Collider2D OverlapPoint(Vector2 point, int layerMask)
        {
            foreach (var c in Physics2DWorld.Colliders.ToArray())
                if (c.Usable && InMask(c, layerMask) && Physics2DWorld.Contains(c, point)) return c;
            return null;
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius) => OverlapCircle(point, radius, -1);

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
        {
            foreach (var c in Physics2DWorld.Colliders.ToArray())
                if (c.Usable && InMask(c, layerMask) && Physics2DWorld.OverlapsCircle(c, point, radius)) return c;
            return null;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) => OverlapCircleAll(point, radius, -1);

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            var result = new List<Collider2D>();
            foreach (var c in Physics2DWorld.Colliders.ToArray())
                if (c.Usable && InMask(c, layerMask) && Physics2DWorld.OverlapsCircle(c, point, radius)) result.Add(c);
            return result.ToArray();
        }

        static bool InMask(Collider2D c, int mask) => (mask & (1 << c.m_GameObject.m_Layer)) != 0;
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
    }

    internal static class Physics2DWorld
    {
        internal static readonly List<Rigidbody2D> Bodies = new List<Rigidbody2D>();
        internal static readonly List<Collider2D> Colliders = new List<Collider2D>();
        static readonly Dictionary<(Collider2D, Collider2D), bool> s_Contacts = new Dictionary<(Collider2D, Collider2D), bool>();

        internal static void Step(float dt)
        {
            foreach (var rb in Bodies.ToArray())
                if (rb.Active) rb.Integrate(dt);
            var cols = Colliders.ToArray();
            ResolveSolids(cols);
            DetectTriggers(cols);
        }

        /// <summary>
        /// Solid contacts only push and zero velocity here: no OnCollisionEnter2D,
        /// OnCollisionStay2D or OnCollisionExit2D is ever sent, unlike Unity.
        /// </summary>
        static void ResolveSolids(Collider2D[] cols)
        {
            foreach (var a in cols)
            {
                if (!a.Usable || a.isTrigger) continue;
                var rb = a.attachedRigidbody;
                if (rb == null || !rb.Active || rb.bodyType != RigidbodyType2D.Dynamic) continue;
                foreach (var b in cols)
                {
                    if (b == a || !b.Usable || b.isTrigger) continue;
                    var brb = b.attachedRigidbody;
                    if (brb != null && brb.bodyType != RigidbodyType2D.Static) continue;
                    var (ac, ah) = a.WorldBox();
                    var (bc, bh) = b.WorldBox();
                    float px = ah.x + bh.x - Math.Abs(ac.x - bc.x), py = ah.y + bh.y - Math.Abs(ac.y - bc.y);
                    if (px <= 0f || py <= 0f) continue;
                    var t = rb.m_GameObject.m_Transform;
                    var p = t.position;
                    var v = rb.velocity;
                    if (py <= px)
                    {
                        float dir = ac.y >= bc.y ? 1f : -1f;
                        t.position = new Vector3(p.x, p.y + dir * py, p.z);
                        if (v.y * dir < 0f) rb.velocity = new Vector2(v.x, 0f);
                    }
                    else
                    {
                        float dir = ac.x >= bc.x ? 1f : -1f;
                        t.position = new Vector3(p.x + dir * px, p.y, p.z);
                        if (v.x * dir < 0f) rb.velocity = new Vector2(0f, v.y);
                    }
                }
            }
        }

        static void DetectTriggers(Collider2D[] all)
        {
            // Shapes and bodies are read once per step.
            var cols = Array.FindAll(all, c => c.Usable);
            int n = cols.Length;
            var center = new Vector2[n];
            var half = new Vector2[n];
            var radius = new float[n];
            var body = new Rigidbody2D[n];
            for (int i = 0; i < n; i++)
            {
                (center[i], half[i]) = cols[i].WorldBox();
                radius[i] = cols[i] is CircleCollider2D ? half[i].x : -1f;
                var rb = cols[i].attachedRigidbody;
                body[i] = rb != null && rb.Active ? rb : null;
            }
            var seen = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < n; i++)
            {
                var a = cols[i];
                for (int j = i + 1; j < n; j++)
                {
                    var b = cols[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    if (body[i] == null && body[j] == null) continue;
                    if (body[i] != null && ReferenceEquals(body[i], body[j])) continue;
                    if (!Overlaps(center[i], half[i], radius[i], center[j], half[j], radius[j])) continue;
                    var key = a.m_InstanceID < b.m_InstanceID ? (a, b) : (b, a);
                    seen.Add(key);
                    // A pair that keeps overlapping is only marked seen, so no OnTriggerStay2D is
                    // sent, while Unity sends it on each step of the overlap.
                    if (s_Contacts.ContainsKey(key)) continue;
                    s_Contacts[key] = true;
                    Send(a, b, true);
                    Send(b, a, true);
                }
            }
            foreach (var key in new List<(Collider2D, Collider2D)>(s_Contacts.Keys))
            {
                if (seen.Contains(key)) continue;
                s_Contacts.Remove(key);
                var (a, b) = key;
                // A pair whose collider was destroyed is dropped without OnTriggerExit2D, while
                // Unity by default (Physics2D.callbacksOnDisable) still sends the exit when a
                // collider is destroyed.
                if (!a.m_Destroyed && !b.m_Destroyed)
                {
                    Send(a, b, false);
                    Send(b, a, false);
                }
            }
        }

        // Circle (radius >= 0) or box (half extents) against circle or box.
        static bool Overlaps(Vector2 ca, Vector2 ha, float ra, Vector2 cb, Vector2 hb, float rb)
        {
            if (ra >= 0f && rb >= 0f)
            {
                float r = ra + rb, dx = ca.x - cb.x, dy = ca.y - cb.y;
                return dx * dx + dy * dy < r * r;
            }
            if (ra >= 0f) return CircleBox(ca, ra, cb, hb);
            if (rb >= 0f) return CircleBox(cb, rb, ca, ha);
            return Math.Abs(ca.x - cb.x) < ha.x + hb.x && Math.Abs(ca.y - cb.y) < ha.y + hb.y;
        }

        static bool CircleBox(Vector2 c, float r, Vector2 bc, Vector2 bh)
        {
            float dx = Math.Max(Math.Abs(c.x - bc.x) - bh.x, 0f), dy = Math.Max(Math.Abs(c.y - bc.y) - bh.y, 0f);
            return dx * dx + dy * dy < r * r;
        }

        // OnTriggerEnter2D/Exit2D(other) to the collider's object, and to its body's object when that is another one.
        static void Send(Collider2D self, Collider2D other, bool enter)
        {
            if (self.m_Destroyed || other.m_Destroyed) return;
            var go = self.m_GameObject;
            Deliver(go, other, enter);
            var rb = self.attachedRigidbody;
            if (rb != null && rb.m_GameObject != go) Deliver(rb.m_GameObject, other, enter);
        }

        static void Deliver(GameObject go, Collider2D other, bool enter)
        {
            if (go.m_Destroyed || !go.activeInHierarchy) return;
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed)
                {
                    var set = Messages.Get(mb);
                    Messages.Call(mb, enter ? set.OnTriggerEnter2D : set.OnTriggerExit2D, other);
                }
        }

        internal static bool OverlapsCircle(Collider2D c, Vector2 center, float radius)
        {
            var (bc, bh) = c.WorldBox();
            return Overlaps(bc, bh, c is CircleCollider2D ? bh.x : -1f, center, new Vector2(radius, radius), radius);
        }

        internal static bool Contains(Collider2D c, Vector2 p)
        {
            if (c is CircleCollider2D cc) return (cc.WorldCenter - p).sqrMagnitude <= cc.WorldRadius * cc.WorldRadius;
            var (bc, bh) = c.WorldBox();
            return Math.Abs(p.x - bc.x) <= bh.x && Math.Abs(p.y - bc.y) <= bh.y;
        }
    }
}
