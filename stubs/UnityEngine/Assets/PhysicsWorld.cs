// Stand-in for Unity's physics simulation step (PhysX): integrates rigidbodies, pushes dynamic bodies out of the
// solid colliders they overlap (so units stand on the ground), and sends the trigger and collision messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class PhysicsWorld
    {
        sealed class Pair { public Collider a, b; public bool trigger; }

        static Dictionary<(int, int), Pair> pairs = new Dictionary<(int, int), Pair>();

        static PhysicsWorld() => Host.Player.Resetting += () => pairs.Clear();

        // Called by the host loop once per fixed step, after FixedUpdate.
        internal static void Step(float dt)
        {
            foreach (var rb in Rigidbody.Live())
                if (!rb.isKinematic) rb.Integrate(dt);

            var cols = Collider.Live();
            foreach (var c in cols) c.CacheShape();
            cols.Sort((p, q) => p.shape.min.x.CompareTo(q.shape.min.x));

            var now = new Dictionary<(int, int), Pair>();
            var events = new List<(Pair, string)>();
            for (int i = 0; i < cols.Count; i++)
            {
                var a = cols[i];
                for (int j = i + 1; j < cols.Count; j++)
                {
                    var b = cols[j];
                    if (b.shape.min.x > a.shape.max.x) break;
                    if (!Shape.BoundsOverlap(a.shape, b.shape) || a.gameObject == b.gameObject) continue;
                    var ra = a.attachedRigidbody; var rb = b.attachedRigidbody;
                    if (ra == null && rb == null) continue;
                    if (ra != null && ra == rb) continue;
                    if (Physics.Ignored(a, b)) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    bool dynA = ra != null && !ra.isKinematic, dynB = rb != null && !rb.isKinematic;
                    if (!trigger && !dynA && !dynB) continue;
                    if (!Shape.Overlap(a.shape, b.shape, out var normal, out var depth)) continue;
                    var key = Key(a, b);
                    now[key] = pairs.TryGetValue(key, out var old) ? old : new Pair { a = a, b = b, trigger = trigger };
                    if (!trigger) Resolve(a, ra, dynA, b, rb, dynB, normal, depth);
                    events.Add((now[key], old != null ? "Stay" : "Enter"));
                }
            }
            foreach (var kv in pairs)
                if (!now.ContainsKey(kv.Key)) events.Add((kv.Value, "Exit"));
            pairs = now;
            // messages go out after the step, as in Unity; a side destroyed meanwhile gets none
            foreach (var (p, what) in events)
            {
                if (p.trigger) SendTrigger("OnTrigger" + what, p.a, p.b);
                else SendCollision("OnCollision" + what, p.a, p.b);
            }
        }

        static (int, int) Key(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x, y) : (y, x);
        }

        // Pushes the dynamic side(s) apart along the contact normal (pointing from b to a) and ends their approach, as
        // PhysX's solver does with no bounce: against a static or kinematic side the approach stops; two moving bodies
        // go on together at their common, momentum-weighted speed along the normal (OnCollisionEnter sees that speed).
        static void Resolve(Collider a, Rigidbody ra, bool dynA, Collider b, Rigidbody rb, bool dynB, Vector3 n, float depth)
        {
            if (depth <= 0f) return;
            float wa = dynA ? (dynB ? rb.mass / (ra.mass + rb.mass) : 1f) : 0f;
            float wb = dynB ? 1f - wa : 0f;
            if (dynA) ra.PushOut(n * (depth * wa));
            if (dynB) rb.PushOut(n * (-depth * wb));
            if (dynA && dynB) Rigidbody.EndApproach(ra, rb, n);
            else if (dynA) ra.StopAlong(n);
            else rb.StopAlong(n * -1f);
        }

        static void Send(Component to, string msg, object arg)
        {
            if (to == null) return;
            try { to.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver); }
            catch (Exception e) { Debug.LogError(e.ToString()); }
        }

        static void SendTo(Collider self, string msg, object arg)
        {
            if (self == null) return;
            Send(self, msg, arg);
            var rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) Send(rb, msg, arg);
        }

        // Each side still alive gets the message (an Exit may follow the other side's destruction).
        static void SendTrigger(string msg, Collider a, Collider b)
        {
            SendTo(a, msg, b);
            SendTo(b, msg, a);
        }

        static void SendCollision(string msg, Collider a, Collider b)
        {
            SendTo(a, msg, new Collision(b));
            SendTo(b, msg, new Collision(a));
        }
    }

    // A collider's world shape: an axis-aligned box, or a segment with a radius (sphere: a == b; capsule).
    internal struct Shape
    {
        public bool box;
        public Vector3 min, max;   // bounds (for a box, the box itself)
        public Vector3 a, b;
        public float r;

        public static Shape Box(Vector3 c, Vector3 half) =>
            new Shape { box = true, min = c - half, max = c + half };

        public static Shape Capsule(Vector3 a, Vector3 b, float r) => new Shape
        {
            a = a, b = b, r = r,
            min = new Vector3(Math.Min(a.x, b.x) - r, Math.Min(a.y, b.y) - r, Math.Min(a.z, b.z) - r),
            max = new Vector3(Math.Max(a.x, b.x) + r, Math.Max(a.y, b.y) + r, Math.Max(a.z, b.z) + r)
        };

        public Vector3 Center => (min + max) * 0.5f;

        public static bool BoundsOverlap(Shape s, Shape t) =>
            s.min.x <= t.max.x && t.min.x <= s.max.x && s.min.y <= t.max.y && t.min.y <= s.max.y &&
            s.min.z <= t.max.z && t.min.z <= s.max.z;

        public static float Dot(Vector3 u, Vector3 v) => u.x * v.x + u.y * v.y + u.z * v.z;
        public static float Len(Vector3 v) => (float)Math.Sqrt(Dot(v, v));

        public static Vector3 OnSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            var ab = b - a; float l = Dot(ab, ab);
            if (l < 1e-12f) return a;
            return a + ab * Math.Clamp(Dot(p - a, ab) / l, 0f, 1f);
        }

        public Vector3 ClampToBox(Vector3 p) =>
            new Vector3(Math.Clamp(p.x, min.x, max.x), Math.Clamp(p.y, min.y, max.y), Math.Clamp(p.z, min.z, max.z));

        // The point of the shape nearest to p (p itself when inside).
        public Vector3 Closest(Vector3 p)
        {
            if (box) return ClampToBox(p);
            var c = OnSegment(p, a, b); var d = p - c; float l = Len(d);
            return l <= r ? p : c + d * (r / l);
        }

        // Closest points of two segments.
        static void SegSeg(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2)
        {
            Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
            float a = Dot(d1, d1), e = Dot(d2, d2), f = Dot(d2, r), s, t;
            if (a < 1e-12f && e < 1e-12f) { c1 = p1; c2 = p2; return; }
            if (a < 1e-12f) { s = 0f; t = Math.Clamp(f / e, 0f, 1f); }
            else
            {
                float c = Dot(d1, r);
                if (e < 1e-12f) { t = 0f; s = Math.Clamp(-c / a, 0f, 1f); }
                else
                {
                    float b = Dot(d1, d2), den = a * e - b * b;
                    s = den > 1e-12f ? Math.Clamp((b * f - c * e) / den, 0f, 1f) : 0f;
                    t = (b * s + f) / e;
                    if (t < 0f) { t = 0f; s = Math.Clamp(-c / a, 0f, 1f); }
                    else if (t > 1f) { t = 1f; s = Math.Clamp((b - c) / a, 0f, 1f); }
                }
            }
            c1 = p1 + d1 * s; c2 = p2 + d2 * t;
        }

        // Box push-out of a point inside it: direction and distance to the nearest face.
        void InsideExit(Vector3 p, out Vector3 n, out float d)
        {
            float[] dist = { max.x - p.x, p.x - min.x, max.y - p.y, p.y - min.y, max.z - p.z, p.z - min.z };
            Vector3[] dirs = { new Vector3(1, 0, 0), new Vector3(-1, 0, 0), new Vector3(0, 1, 0), new Vector3(0, -1, 0), new Vector3(0, 0, 1), new Vector3(0, 0, -1) };
            int k = 0;
            for (int i = 1; i < 6; i++) if (dist[i] < dist[k]) k = i;
            n = dirs[k]; d = dist[k];
        }

        // Do s and t overlap? normal points from t towards s; depth is how far s must move along it to separate.
        public static bool Overlap(Shape s, Shape t, out Vector3 normal, out float depth)
        {
            normal = new Vector3(0, 1, 0); depth = 0f;
            if (s.box && t.box)
            {
                float[] o = { s.max.x - t.min.x, t.max.x - s.min.x, s.max.y - t.min.y, t.max.y - s.min.y, s.max.z - t.min.z, t.max.z - s.min.z };
                Vector3[] dirs = { new Vector3(-1, 0, 0), new Vector3(1, 0, 0), new Vector3(0, -1, 0), new Vector3(0, 1, 0), new Vector3(0, 0, -1), new Vector3(0, 0, 1) };
                int k = 0;
                for (int i = 0; i < 6; i++) { if (o[i] < 0f) return false; if (o[i] < o[k]) k = i; }
                normal = dirs[k]; depth = o[k];
                return true;
            }
            if (!s.box && !t.box)
            {
                SegSeg(s.a, s.b, t.a, t.b, out var c1, out var c2);
                var d = c1 - c2; float l = Len(d);
                if (l > s.r + t.r) return false;
                if (l > 1e-6f) normal = d * (1f / l);
                depth = s.r + t.r - l;
                return true;
            }
            bool flip = s.box;
            Shape seg = flip ? t : s, bx = flip ? s : t;
            var p = OnSegment(bx.Center, seg.a, seg.b);
            for (int i = 0; i < 4; i++) p = OnSegment(bx.ClampToBox(p), seg.a, seg.b);
            var q = bx.ClampToBox(p); var dd = p - q; float dl = Len(dd);
            if (dl > seg.r) return false;
            if (dl > 1e-6f) { normal = dd * (1f / dl); depth = seg.r - dl; }
            else { bx.InsideExit(p, out normal, out var inside); depth = inside + seg.r; }
            if (flip) normal = normal * -1f;
            return true;
        }

        // Ray entry distance (no hit when the origin is inside, as in Unity).
        public bool Raycast(Vector3 o, Vector3 dir, float maxDist, out float dist, out Vector3 normal)
        {
            dist = 0f; normal = new Vector3(0, 0, 0);
            if (box)
            {
                float tmin = 0f, tmax = maxDist; int axis = -1; float sign = 0f;
                for (int i = 0; i < 3; i++)
                {
                    float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? dir.x : i == 1 ? dir.y : dir.z;
                    float lo = i == 0 ? min.x : i == 1 ? min.y : min.z, hi = i == 0 ? max.x : i == 1 ? max.y : max.z;
                    if (Math.Abs(di) < 1e-12f) { if (oi < lo || oi > hi) return false; continue; }
                    float t1 = (lo - oi) / di, t2 = (hi - oi) / di, sg = -1f;
                    if (t1 > t2) { (t1, t2) = (t2, t1); sg = 1f; }
                    if (t1 > tmin) { tmin = t1; axis = i; sign = sg; }
                    if (t2 < tmax) tmax = t2;
                    if (tmin > tmax) return false;
                }
                if (axis < 0) return false;
                dist = tmin;
                normal = axis == 0 ? new Vector3(sign, 0, 0) : axis == 1 ? new Vector3(0, sign, 0) : new Vector3(0, 0, sign);
                return true;
            }
            Vector3 sa = a, sb = b; float sr = r;
            float D(float t) { var p = o + dir * t; return Len(p - OnSegment(p, sa, sb)) - sr; }
            if (D(0f) <= 0f) return false;
            // closest approach of the ray to the segment, then the first point within the radius by bisection
            SegSeg(o, o + dir * Math.Min(maxDist, 1e7f), sa, sb, out var c1, out _);
            float tc = Dot(c1 - o, dir);
            if (D(tc) > 0f) return false;
            float lo2 = 0f, hi2 = tc;
            for (int i = 0; i < 40; i++) { float m = (lo2 + hi2) * 0.5f; if (D(m) > 0f) lo2 = m; else hi2 = m; }
            dist = hi2;
            var hp = o + dir * dist; var nn = hp - OnSegment(hp, sa, sb); float nl = Len(nn);
            normal = nl > 1e-6f ? nn * (1f / nl) : dir * -1f;
            return true;
        }
    }
}
