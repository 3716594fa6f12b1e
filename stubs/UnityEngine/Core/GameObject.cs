// Stand-in for Unity's UnityEngine.GameObject: name, tag, layer, active state (SetActive with OnEnable/OnDisable
// cascading through the hierarchy), components (AddComponent honouring [RequireComponent] and giving Unity's
// deserialisation defaults, GetComponent(s)/InChildren/InParent, TryGetComponent), Find, SendMessage, and prefab
// assets (CreateAsset: a root outside the scene whose components get no messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformRef;
        internal bool activeSelfFlag = true;
        internal bool inScene;
        internal bool dontDestroyOnLoad;
        internal int registryIndex = -1;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true, null) { }

        // The internal form builds an object without messages: inScene=false for assets, or a parent to start under.
        internal GameObject(string name, bool inScene, Transform parent)
        {
            this.name = name;
            transformRef = new Transform();
            transformRef.gameObject = this;
            components.Add(transformRef);
            if (parent is not null)
            {
                this.inScene = parent.gameObject.inScene;
                transformRef.parentRef = parent;
                parent.children.Add(transformRef);
            }
            else this.inScene = inScene;
            if (this.inScene) Engine.Register(this);
        }

        // A prefab asset: not in the scene; Object.Instantiate makes live copies of it.
        internal static GameObject CreateAsset(string name) => new GameObject(name, false, null);

        public Transform transform => transformRef;
        public GameObject gameObject => this;

        /// <summary>
        /// The setter here takes any string, while Unity throws a UnityException when the tag is
        /// not defined in the Tag Manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string tag) => this.tag == tag;
        /// <summary>
        /// Any int is kept here, while Unity logs an error for a layer outside 0 to 31 and does not
        /// change it.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy
        {
            get
            {
                for (var t = transformRef; t is not null; t = t.parentRef)
                    if (!t.gameObject.activeSelfFlag) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            // A destroyed object makes SetActive return quietly in this stub, while Unity throws
            // MissingReferenceException when a destroyed GameObject is used.
            if (activeSelfFlag == value || destroyed) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            bool now = activeInHierarchy;
            if (was == now || !inScene) return;
            if (now) Engine.Activate(this); else Engine.Deactivate(this);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return transformRef;
            if (type == typeof(RectTransform))
                return transformRef as RectTransform ?? transformRef.ReplaceWithRect();
            if (type.IsAbstract)
            {
                Debug.LogError("Cannot add component of abstract type " + type.Name + " to " + name);
                return null;
            }
            Serializer.AddRequired(this, type);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            Serializer.ApplyDefaults(c);
            components.Add(c);
            if (Engine.Live(this)) Engine.Wake(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in components)
                if (c is T t) list.Add(t);
            return list.ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            var list = new List<Component>();
            foreach (var c in components)
                if (type.IsInstanceOfType(c)) list.Add(c);
            return list.ToArray();
        }

        // Only active objects are searched (this one included).
        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default;
            foreach (var c in components)
                if (c is T t) return t;
            foreach (var child in transformRef.children)
            {
                var r = child.gameObject.GetComponentInChildren<T>();
                if (r != null) return r;
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }

        void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (var c in components)
                if (c is T t) list.Add(t);
            foreach (var child in transformRef.children)
                child.gameObject.CollectInChildren(list, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            for (var tr = transformRef; tr is not null; tr = tr.parentRef)
            {
                if (!tr.gameObject.activeInHierarchy) continue;
                foreach (var c in tr.gameObject.components)
                    if (c is T t) return t;
            }
            return default;
        }

        // ---- find ----
        // Finds an active object by name, or by path ("a/b/c", "/root/child") through the hierarchy.
        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                bool absolute = name.StartsWith("/");
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string first = slash < 0 ? path : path.Substring(0, slash);
                foreach (var go in Engine.SceneObjects())
                {
                    if (go.name != first || (absolute && go.transformRef.parentRef is not null)) continue;
                    var t = slash < 0 ? go.transformRef : go.transformRef.Find(path.Substring(slash + 1));
                    if (t is not null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (var go in Engine.SceneObjects())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        // ---- messages ----
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            if (!destroyed && activeInHierarchy)
                foreach (var c in components.ToArray())
                {
                    if (c.destroyed || c is not MonoBehaviour) continue;
                    var m = Messages.Find(c.GetType(), methodName, value);
                    if (m is null) continue;
                    received = true;
                    Engine.Call(c, m, value);
                }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
