// Stand-in for Unity's Renderer, SpriteRenderer and LineRenderer: they draw nothing and hold what the game sets.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        bool _enabled = true;
        Material _material;
        int materialOwner;   // instance id of the renderer whose own copy _material is (copies made by Instantiate make theirs)

        public bool enabled { get => _enabled; set => _enabled = value; }

        // As in Unity, reading material gives this renderer its own copy of the shared one.
        public Material material
        {
            get
            {
                if (materialOwner != GetInstanceID() || _material == null)
                {
                    _material = _material == null ? new Material { name = "Default" } : new Material(_material);
                    materialOwner = GetInstanceID();
                }
                return _material;
            }
            set { _material = value; materialOwner = GetInstanceID(); }
        }
    }

    public class SpriteRenderer : Renderer
    {
        Sprite _sprite;
        Color _color = new Color(1f, 1f, 1f, 1f);
        bool _flipX, sizeSet;
        Vector2 _size;

        public Sprite sprite { get => _sprite; set => _sprite = value; }
        public Color color { get => _color; set => _color = value; }
        public bool flipX { get => _flipX; set => _flipX = value; }

        public Vector2 size
        {
            get
            {
                if (sizeSet || _sprite == null) return _size;
                var s = _sprite.bounds.size;
                return new Vector2(s.x, s.y);
            }
            set { _size = value; sizeSet = true; }
        }

        public Bounds bounds
        {
            get
            {
                var sz = size; var sc = transform.lossyScale;
                var c = _sprite == null ? new Vector3(0, 0, 0) : _sprite.bounds.center;
                var p = transform.position;
                return new Bounds(new Vector3(p.x + c.x * sc.x, p.y + c.y * sc.y, p.z),
                    new Vector3(Math.Abs(sz.x * sc.x), Math.Abs(sz.y * sc.y), 0f));
            }
        }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];

        public void SetPosition(int index, Vector3 position)
        {
            if (index >= positions.Length) System.Array.Resize(ref positions, index + 1);
            positions[index] = position;
        }
    }
}
