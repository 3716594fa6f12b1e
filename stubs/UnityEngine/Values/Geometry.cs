// Stand-in for Unity's UnityEngine.Rect, Bounds, Ray, RaycastHit and LayerMask: plain value types. RaycastHit's
// members are settable so the physics stand-in can fill them; transform and rigidbody default to the collider's, as
// in Unity. LayerMask names: Unity's built-in layers plus the game's "Invisible" (8) and "Invincible" (9).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Rect
    {
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

        public float x { get; set; }
        public float y { get; set; }
        public float width { get; set; }
        public float height { get; set; }
    }

    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }

        public Vector3 center { get; set; }
        public Vector3 extents { get; set; }
        public Vector3 size { get => extents * 2f; set => extents = value * 0.5f; }
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }

        public Vector3 origin { get; set; }
        /// <summary>
        /// Unity's setter normalises the assigned direction. This one stores the value as given, so
        /// only the constructor yields a unit direction.
        /// </summary>
        public Vector3 direction { get; set; }
    }

    public struct RaycastHit
    {
        Transform _transform;
        Rigidbody _rigidbody;

        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }

        public Rigidbody rigidbody
        {
            get => _rigidbody != null ? _rigidbody : collider != null ? collider.attachedRigidbody : null;
            set => _rigidbody = value;
        }

        public Transform transform
        {
            get
            {
                if (_transform != null) return _transform;
                Rigidbody rb = rigidbody;
                if (rb != null) return rb.transform;
                return collider != null ? collider.transform : null;
            }
            set => _transform = value;
        }
    }

    public struct LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
            { "Invisible", 8 }, { "Invincible", 9 },
        };

        int mask;

        public int value { get => mask; set => mask = value; }

        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int i) => new LayerMask { mask = i };

        public static int NameToLayer(string layerName) =>
            layerName != null && layers.TryGetValue(layerName, out int l) ? l : -1;

        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (string n in layerNames)
            {
                int l = NameToLayer(n);
                if (l != -1) m |= 1 << l;
            }
            return m;
        }
    }
}
