// Stand-in for Unity's 2D physics: dynamic circle bodies swept against static and kinematic boxes, polygons, edges and circles,
// elastic bounces, triggers, the game's layer collision matrix, collision/trigger messages, CircleCast; 3D types as plain holders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Steps a simplified 2D world at each fixed step. Forces, gravity and drag update dynamic
    /// velocities, and kinematic bodies move by their velocity. Each dynamic circle is then pushed
    /// out of non-dynamic solids, swept along its path and bounced. Collision and trigger pairs are
    /// compared with the previous step to send Enter, Stay and Exit messages. There is no Static
    /// body type, unlike Unity's RigidbodyType2D.
    /// </summary>
    public enum RigidbodyType2D { Dynamic, Kinematic }
    public enum CollisionDetectionMode2D { Discrete, Continuous }

    public sealed class Rigidbody2D : Component
    {
        internal static readonly List<Rigidbody2D> All = new List<Rigidbody2D>();
        static Rigidbody2D() { Engine.OnFixedStep += Physics2D.Step; }
        public Rigidbody2D() { All.Add(this); }
        public Vector2 velocity;
        public float mass = 1f, gravityScale = 1f, drag, angularDrag = 0.05f;
        public RigidbodyType2D bodyType;
        public CollisionDetectionMode2D collisionDetectionMode;
        internal Vector2 _force;
        /// <summary>A force over the next fixed step: velocity += force / mass * fixedDeltaTime.</summary>
        public void AddForce(Vector2 force) { _force += force; }
    }

    public abstract class Collider2D : Behaviour
    {
        internal static readonly List<Collider2D> All = new List<Collider2D>();
        protected Collider2D() { All.Add(this); }
        public bool isTrigger;
        public Vector2 offset;
        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
        internal abstract Shape World();
        internal Shape Poly(Vector2[] pts, bool closed)
        {
            return new Shape(pts.Select(q => (Vector2)transform.TransformPoint(q + offset)).ToArray(), closed, 0);
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Shape World()
        {
            Vector2 h = size / 2;
            return Poly(new[] { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(h.x, h.y), new Vector2(-h.x, h.y) }, true);
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Shape World()
        {
            Vector3 s = transform.lossyScale;
            return new Shape(new Vector2[] { transform.TransformPoint(offset) }, false, radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)));
        }
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0, 0.5f) };
        internal override Shape World() { return Poly(points, true); }
    }

    public sealed class EdgeCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };
        internal override Shape World() { return Poly(points, false); }
    }

    public class Collision2D
    {
        internal Collision2D(Collider2D other) { collider = other; }
        public Collider2D collider { get; private set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point, normal;
    }

    public struct Ray2D
    {
        public Ray2D(Vector2 origin, Vector2 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector2 origin { get; private set; }
        public Vector2 direction { get; private set; }
    }

    /// <summary>A collider in world space: a polygon (closed), a polyline (edge) or a single point, grown by rad (a circle).</summary>
    sealed class Shape
    {
        internal readonly Vector2[] p, a, b;
        internal readonly bool closed;
        internal readonly float rad;
        internal Collider2D col;
        internal Rigidbody2D body;
        internal int index;
        readonly Vector2 _lo, _hi;
        internal Shape(Vector2[] p, bool closed, float rad)
        {
            this.p = p; this.closed = closed; this.rad = rad;
            int n = p.Length, m = n < 2 ? 0 : closed && n > 2 ? n : n - 1;
            a = new Vector2[m]; b = new Vector2[m];
            for (int i = 0; i < m; i++) { a[i] = p[i]; b[i] = p[(i + 1) % n]; }
            _lo = new Vector2(p.Min(q => q.x) - rad, p.Min(q => q.y) - rad);
            _hi = new Vector2(p.Max(q => q.x) + rad, p.Max(q => q.y) + rad);
        }
        internal bool Dynamic { get { return body != null && body.bodyType == RigidbodyType2D.Dynamic; } }
        internal bool Near(Vector2 c, float reach) { return _lo.x - reach <= c.x && _hi.x + reach >= c.x && _lo.y - reach <= c.y && _hi.y + reach >= c.y; }
    }

    public static class Physics2D
    {
        const float Skin = 1e-4f, Eps = 1e-4f;
        static readonly Vector2 Gravity = new Vector2(0, -9.81f);
        static List<Contact> _was = new List<Contact>();

        struct Contact : IEquatable<Contact>
        {
            public Collider2D a, b;
            public bool trigger;
            public bool Equals(Contact o) { return ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b) && trigger == o.trigger; }
            public override int GetHashCode() { return a._id * 7919 + b._id; }
        }

        // The game's layer collision matrix, from its project settings.
        static bool Meets(int x, int y) { return ProjectSettings.Current.Meets(x, y); }

        /// <summary>
        /// Unlike Unity, every argument is required, and the hit carries no distance, fraction or
        /// centroid. Shapes the circle already overlaps at the origin are skipped here, where Unity
        /// reports them at distance zero by default.
        /// </summary>
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D best = new RaycastHit2D();
            float bestT = distance;
            Vector2 dir = direction.normalized;
            foreach (Shape s in Live())
            {
                if ((layerMask & (1 << s.col.gameObject.layer)) == 0) continue;
                float t; Vector2 n;
                if (Cast(s, origin, dir, radius, out t, out n) && t <= bestT)
                {
                    bestT = t;
                    best = new RaycastHit2D { collider = s.col, normal = n, point = origin + dir * t - n * radius };
                }
            }
            return best;
        }

        static List<Shape> Live()
        {
            Collider2D.All.RemoveAll(c => c._destroyed);
            List<Shape> all = new List<Shape>();
            foreach (Collider2D c in Collider2D.All)
            {
                if (!c.isActiveAndEnabled) continue;
                Shape s = c.World();
                s.col = c; s.body = c.attachedRigidbody; s.index = all.Count;
                all.Add(s);
            }
            return all;
        }

        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            Rigidbody2D.All.RemoveAll(b => b._destroyed);
            List<Rigidbody2D> bodies = Rigidbody2D.All.Where(b => b.gameObject.activeInHierarchy).ToList();
            foreach (Rigidbody2D rb in bodies)
            {
                if (rb.bodyType == RigidbodyType2D.Dynamic)
                {
                    rb.velocity += (rb._force / Math.Max(rb.mass, 1e-4f) + Gravity * rb.gravityScale) * dt;
                    rb.velocity *= 1f / (1f + dt * rb.drag);
                }
                else if (rb.bodyType == RigidbodyType2D.Kinematic && rb.velocity != Vector2.zero) rb.transform.position += (Vector3)(rb.velocity * dt);
                rb._force = Vector2.zero;
            }

            // Dynamic shapes never collide with each other here, unlike Unity.
            List<Shape> all = Live(), still = all.Where(s => !s.Dynamic).ToList();
            Dictionary<Rigidbody2D, Shape> circles = new Dictionary<Rigidbody2D, Shape>();
            foreach (Shape s in all) if (s.Dynamic && s.col is CircleCollider2D && !circles.ContainsKey(s.body)) circles[s.body] = s;
            List<Contact> now = new List<Contact>();
            Action<Collider2D, Collider2D, bool> touch = (a, b, trig) =>
            {
                Contact k = new Contact { a = a, b = b, trigger = trig };
                if (!now.Contains(k)) now.Add(k);
            };

            foreach (Rigidbody2D rb in bodies)
            {
                Shape me;
                if (rb.bodyType != RigidbodyType2D.Dynamic) continue;
                // A dynamic body without a circle collider moves freely through everything here,
                // unlike Unity, which collides every collider shape.
                if (!circles.TryGetValue(rb, out me)) { rb.transform.position += (Vector3)(rb.velocity * dt); continue; }
                float r = me.rad;
                Vector2 start = me.p[0], c0 = start, v = rb.velocity;
                int layer = me.col.gameObject.layer;
                float reach = r + v.magnitude * dt + 0.1f;
                List<Shape> others = still.Where(o => Meets(layer, o.col.gameObject.layer) && o.Near(start, reach)).ToList();
                List<Shape> solids = others.Where(o => !o.col.isTrigger && !me.col.isTrigger).ToList();
                List<Vector2> path = new List<Vector2> { c0 };

                for (int pass = 0; pass < 2; pass++)
                    foreach (Shape o in solids)
                    {
                        Vector2 n;
                        float d = Nearest(o, c0, out n);
                        if (d >= r - Eps) continue;
                        c0 += n * (r - d + Skin);
                        // The bounce is always fully elastic here, whatever the physics material.
                        // Unity's default material has zero bounciness, so the body would stop
                        // along the normal instead.
                        if (Vector2.Dot(v, n) < 0) v = Vector2.Reflect(v, n);
                        touch(me.col, o.col, false);
                    }
                path.Add(c0);

                float left = v.magnitude * dt;
                for (int i = 0; i < 8 && left > 1e-6f; i++)
                {
                    Vector2 dir = v.normalized, hitN = Vector2.zero;
                    float hitT = left;
                    Shape hit = null;
                    foreach (Shape o in solids)
                    {
                        float t; Vector2 n;
                        if (Cast(o, c0, dir, r, out t, out n) && t < hitT) { hitT = t; hitN = n; hit = o; }
                    }
                    c0 += dir * hitT;
                    path.Add(c0);
                    if (hit == null) break;
                    c0 += hitN * Skin;
                    left -= hitT;
                    v = Vector2.Reflect(v, hitN);
                    touch(me.col, hit.col, false);
                }
                rb.velocity = v;
                if (c0 != start) rb.transform.position += (Vector3)(c0 - start);

                foreach (Shape o in others)
                    if ((o.col.isTrigger || me.col.isTrigger) && Swept(o, path, r)) touch(me.col, o.col, true);
            }

            foreach (Shape x in still)
            {
                if (x.body == null) continue;
                foreach (Shape y in still)
                {
                    if (y == x || y.body == x.body || y.body != null && y.index < x.index) continue;
                    if ((x.col.isTrigger || y.col.isTrigger) && Meets(x.col.gameObject.layer, y.col.gameObject.layer) && Overlap(x, y)) touch(x.col, y.col, true);
                }
            }

            List<Contact> was = _was;
            _was = now;
            foreach (Contact k in now) Send(k, was.Contains(k) ? "Stay" : "Enter");
            foreach (Contact k in was) if (!now.Contains(k)) Send(k, "Exit");
        }

        static void Send(Contact k, string phase)
        {
            if (k.trigger) { Message(k.a, "OnTrigger" + phase + "2D", k.b); Message(k.b, "OnTrigger" + phase + "2D", k.a); }
            else { Message(k.a, "OnCollision" + phase + "2D", new Collision2D(k.b)); Message(k.b, "OnCollision" + phase + "2D", new Collision2D(k.a)); }
        }

        static void Message(Collider2D to, string method, object arg)
        {
            GameObject go = to._go;
            if (go == null || !go.activeInHierarchy) return;
            // Only the collider's own GameObject gets the message here. Unity also sends it to the
            // GameObject holding the attached Rigidbody2D.
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) Engine.Call(mb, method, arg);
        }

        static float Cross(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }

        static Vector2 Closest(Vector2 q, Vector2 a, Vector2 b)
        {
            Vector2 e = b - a;
            float l = e.sqrMagnitude;
            return l < 1e-12f ? a : a + e * Mathf.Clamp01(Vector2.Dot(q - a, e) / l);
        }

        static bool Inside(Shape s, Vector2 q)
        {
            if (!s.closed) return false;
            bool inside = false;
            for (int i = 0; i < s.a.Length; i++)
            {
                Vector2 a = s.a[i], b = s.b[i];
                if ((a.y > q.y) != (b.y > q.y) && q.x < a.x + (q.y - a.y) * (b.x - a.x) / (b.y - a.y)) inside = !inside;
            }
            return inside;
        }

        /// <summary>Signed distance from q to the shape's surface (negative inside) and the outward normal there.</summary>
        static float Nearest(Shape s, Vector2 q, out Vector2 normal)
        {
            Vector2 best = s.p[0];
            for (int i = 0; i < s.a.Length; i++)
            {
                Vector2 c = Closest(q, s.a[i], s.b[i]);
                if ((c - q).sqrMagnitude < (best - q).sqrMagnitude) best = c;
            }
            float d = (q - best).magnitude;
            bool inside = Inside(s, q);
            normal = d > 1e-6f ? (q - best) / d * (inside ? -1 : 1) : Vector2.up;
            return (inside ? -d : d) - s.rad;
        }

        /// <summary>Sweeps a circle of radius r from o along dir (unit): the distance to the first touch, moving into the shape.</summary>
        static bool Cast(Shape s, Vector2 o, Vector2 dir, float r, out float t, out Vector2 normal)
        {
            float R = r + s.rad;
            t = float.MaxValue; normal = Vector2.zero;
            for (int i = 0; i < s.a.Length; i++)
            {
                Vector2 a = s.a[i], ed = s.b[i] - a;
                float len = ed.magnitude;
                if (len < 1e-6f) continue;
                Vector2 n = new Vector2(-ed.y, ed.x) / len;
                if (Vector2.Dot(o - a, n) < 0) n = -n;
                float d0 = Vector2.Dot(o - a, n), den = Vector2.Dot(dir, n);
                if (den > -1e-6f || d0 < R - Eps) continue;
                float th = Math.Max(0, (d0 - R) / -den);
                float u = Vector2.Dot(o + dir * th - a, ed) / (len * len);
                if (u >= 0 && u <= 1 && th < t) { t = th; normal = n; }
            }
            foreach (Vector2 p in s.p)
            {
                Vector2 m = o - p;
                float b = Vector2.Dot(m, dir), c = m.sqrMagnitude - R * R;
                if (b >= 0 || c < -Eps * R) continue;
                float disc = b * b - c;
                if (disc < 0) continue;
                float th = Math.Max(0, -b - (float)Math.Sqrt(disc));
                if (th < t) { t = th; normal = (o + dir * th - p).normalized; }
            }
            return t < float.MaxValue;
        }

        static float SegDist(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            if (Cross(b - a, c - a) * Cross(b - a, d - a) < 0 && Cross(d - c, a - c) * Cross(d - c, b - c) < 0) return 0;
            return Math.Min(Math.Min((Closest(a, c, d) - a).magnitude, (Closest(b, c, d) - b).magnitude),
                Math.Min((Closest(c, a, b) - c).magnitude, (Closest(d, a, b) - d).magnitude));
        }

        /// <summary>Whether a circle of radius r moving along the path overlaps the shape.</summary>
        static bool Swept(Shape s, List<Vector2> path, float r)
        {
            Vector2 n;
            foreach (Vector2 q in path) if (Nearest(s, q, out n) < r - Eps) return true;
            for (int i = 0; i + 1 < path.Count; i++)
            {
                if (s.p.Length == 1 && (Closest(s.p[0], path[i], path[i + 1]) - s.p[0]).magnitude < r + s.rad - Eps) return true;
                for (int j = 0; j < s.a.Length; j++)
                    if (SegDist(s.a[j], s.b[j], path[i], path[i + 1]) < r + s.rad - Eps) return true;
            }
            return false;
        }

        static bool Overlap(Shape x, Shape y)
        {
            Vector2 n;
            if (y.p.Length == 1) return Nearest(x, y.p[0], out n) < y.rad - Eps;
            if (x.p.Length == 1) return Nearest(y, x.p[0], out n) < x.rad - Eps;
            if (x.p.Any(q => Nearest(y, q, out n) < -Eps) || y.p.Any(q => Nearest(x, q, out n) < -Eps)) return true;
            for (int i = 0; i < x.a.Length; i++)
                for (int j = 0; j < y.a.Length; j++)
                    if (Cross(x.b[i] - x.a[i], y.a[j] - x.a[i]) * Cross(x.b[i] - x.a[i], y.b[j] - x.a[i]) < -1e-9f
                        && Cross(y.b[j] - y.a[j], x.a[i] - y.a[j]) * Cross(y.b[j] - y.a[j], x.b[i] - y.a[j]) < -1e-9f) return true;
            return false;
        }
    }

    /// <summary>
    /// These are empty holders; no 3D physics runs here, unlike Unity.
    /// </summary>
    public class Collider : Component { }
    public class Rigidbody : Component { }
    public class Collision { }
}
