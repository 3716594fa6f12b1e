// Stand-in for Unity's asset classes: TextAsset, ScriptableObject, Texture, Texture2D, RenderTexture, Sprite, Material,
// AudioClip and RuntimeAnimatorController. There is no art: these hold the state the game sets and reads back.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] data = new byte[0];
        public TextAsset() { }
        internal TextAsset(string name, byte[] data) { this.name = name; this.data = data; }
        public string text => Encoding.UTF8.GetString(data);
        public byte[] bytes => data;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var o = (ScriptableObject)Activator.CreateInstance(type, true);
            Resources.EmptyDefaults(o);
            return o;
        }
    }

    public class Texture : Object
    {
        internal int _width = 1, _height = 1;
        public int width { get => _width; internal set => _width = value; }
        public int height { get => _height; internal set => _height = value; }
        internal Texture() { }
    }

    public class Texture2D : Texture
    {
        internal Texture2D() { }
    }

    public class RenderTexture : Texture
    {
        internal RenderTexture() { }
        /// <summary>
        /// The depth argument is dropped; Unity's RenderTexture keeps it as its depth property.
        /// </summary>
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public RenderTextureFormat format { get; set; }
        public FilterMode filterMode { get; set; }
    }

    public class Sprite : Object
    {
        Rect _rect = new Rect(0, 0, 1, 1);
        Vector2 _pivot = new Vector2(0.5f, 0.5f);
        float pixelsPerUnit = 1f;
        internal Sprite() { }
        public Rect rect => _rect;
        public Vector2 pivot => _pivot;
        public Bounds bounds => new Bounds(
            new Vector3((_rect.width * 0.5f - _pivot.x) / pixelsPerUnit, (_rect.height * 0.5f - _pivot.y) / pixelsPerUnit, 0f),
            new Vector3(_rect.width / pixelsPerUnit, _rect.height / pixelsPerUnit, 0f));
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        internal Material() { }
        public Material(Material source)
        {
            name = source.name;
            foreach (var kv in source.props) props[kv.Key] = kv.Value;
        }
        public void SetFloat(string name, float value) => props[name] = value;
        public void SetColor(string name, Color value) => props[name] = value;
        public void SetTexture(string name, Texture value) => props[name] = value;
    }

    public class AudioClip : Object
    {
        float length;   // seconds; blank clips are 0 long
        internal AudioClip() { }
        internal float Length => length;
    }

    public class RuntimeAnimatorController : Object
    {
        internal RuntimeAnimatorController() { }
    }
}
