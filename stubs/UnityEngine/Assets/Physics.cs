// Stand-in for Unity's Physics queries: gravity, OverlapSphere and RaycastAll over the enabled colliders of active
// objects in the scene (shapes as in Colliders.cs), honouring layer masks; triggers are hit (queriesHitTriggers).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        static IEnumerable<Collider> Candidates(int layerMask)
        {
            foreach (var c in Collider.Live())
                if ((layerMask & (1 << c.gameObject.layer)) != 0) yield return c;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
        {
            var ball = Shape.Capsule(position, position, radius);
            var found = new List<Collider>();
            foreach (var c in Candidates(layerMask))
            {
                var s = c.GetShape();
                if (Shape.BoundsOverlap(s, ball) && Shape.Overlap(s, ball, out _, out _)) found.Add(c);
            }
            return found.ToArray();
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = ~(1 << 2))
        {
            var hits = new List<RaycastHit>();
            float len = Shape.Len(direction);
            if (len < 1e-12f) return hits.ToArray();
            var dir = direction * (1f / len);
            foreach (var c in Candidates(layerMask))
            {
                if (c.GetShape().Raycast(origin, dir, maxDistance, out float d, out var n) && d <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, point = origin + dir * d, normal = n, distance = d });
            }
            return hits.ToArray();
        }

        // Pairs that never touch: either collider excludes the other's layer.
        internal static bool Ignored(Collider a, Collider b) =>
            (a.excludeLayers & (1 << b.gameObject.layer)) != 0 || (b.excludeLayers & (1 << a.gameObject.layer)) != 0;
    }
}
