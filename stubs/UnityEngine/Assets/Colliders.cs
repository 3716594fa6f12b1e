// Stand-in for Unity's Collider, BoxCollider, SphereCollider, CapsuleCollider and Collision: simple world-space shapes that
// PhysicsWorld and Physics test (a box is axis-aligned and scaled by lossyScale; a capsule is a segment with a radius).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        bool _enabled = true, _isTrigger;
        LayerMask _excludeLayers;
        internal Shape shape;

        // Every collider made (scene, prefab assets and copies alike); queries take the live ones from it.
        static readonly List<Collider> all = new List<Collider>();
        protected Collider() => all.Add(this);

        // The enabled colliders of active scene objects.
        internal static List<Collider> Live()
        {
            var live = new List<Collider>();
            bool dead = false;
            foreach (var c in all)
            {
                if (c.destroyed) { dead = true; continue; }
                if (c._enabled && c.gameObject.inScene && c.gameObject.activeInHierarchy) live.Add(c);
            }
            if (dead) all.RemoveAll(c => c.destroyed);
            return live;
        }

        public bool enabled { get => _enabled; set => _enabled = value; }
        public bool isTrigger { get => _isTrigger; set => _isTrigger = value; }
        public LayerMask excludeLayers { get => _excludeLayers; set => _excludeLayers = value; }

        // The Rigidbody on this object or the nearest parent.
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        public Vector3 ClosestPoint(Vector3 position) => GetShape().Closest(position);

        internal abstract Shape GetShape();
        internal void CacheShape() => shape = GetShape();

        internal Vector3 AbsScale { get { var s = transform.lossyScale; return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)); } }
    }

    public class BoxCollider : Collider
    {
        Vector3 _center, _size = new Vector3(1, 1, 1);
        public Vector3 center { get => _center; set => _center = value; }
        public Vector3 size { get => _size; set => _size = value; }

        internal override Shape GetShape()
        {
            var s = AbsScale;
            return Shape.Box(transform.TransformPoint(_center), new Vector3(_size.x * s.x, _size.y * s.y, _size.z * s.z) * 0.5f);
        }
    }

    public class SphereCollider : Collider
    {
        Vector3 center;
        float radius = 0.5f;

        internal override Shape GetShape()
        {
            var s = AbsScale; var c = transform.TransformPoint(center);
            return Shape.Capsule(c, c, radius * Math.Max(s.x, Math.Max(s.y, s.z)));
        }
    }

    public class CapsuleCollider : Collider
    {
        Vector3 center;
        float _radius = 0.5f, height = 2f;
        int direction = 1;   // 0 = x, 1 = y, 2 = z
        public float radius { get => _radius; set => _radius = value; }

        internal override Shape GetShape()
        {
            var s = AbsScale;
            var c = transform.TransformPoint(center);
            float along = direction == 0 ? s.x : direction == 1 ? s.y : s.z;
            float across = direction == 0 ? Math.Max(s.y, s.z) : direction == 1 ? Math.Max(s.x, s.z) : Math.Max(s.x, s.y);
            float r = _radius * across, half = Math.Max(0f, height * along * 0.5f - r);
            var axis = direction == 0 ? new Vector3(half, 0, 0) : direction == 1 ? new Vector3(0, half, 0) : new Vector3(0, 0, half);
            return Shape.Capsule(c - axis, c + axis, r);
        }
    }

    // What OnCollisionEnter/Stay/Exit receive: the other side of the contact.
    public class Collision
    {
        readonly Collider other;
        internal Collision(Collider other) { this.other = other; }
        public GameObject gameObject => other.gameObject;
    }
}
