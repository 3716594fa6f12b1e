// Stand-in for the part of Unity's native engine that tracks scene objects and sends the lifecycle messages:
// the registry of scene GameObjects, Awake/OnEnable/Start/OnDisable/OnDestroy in Unity's order, the lists of live
// behaviours that get Update/LateUpdate/FixedUpdate, deferred Destroy, and message methods found by reflection.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        static readonly List<GameObject> registry = new List<GameObject>();
        static int registryHoles;
        internal static int deferDepth;   // > 0 while a scene builder runs: messages wait until it has finished
        internal static readonly List<(Object obj, double due)> pendingDestroys = new List<(Object, double)>();
        internal static List<Component> pendingStarts = new List<Component>();
        internal static readonly UpdateList updates = new UpdateList(0), lateUpdates = new UpdateList(1), fixedUpdates = new UpdateList(2);

        // ---- registry of scene objects ----
        internal static void Register(GameObject go)
        {
            go.registryIndex = registry.Count;
            registry.Add(go);
        }

        internal static void Unregister(GameObject go)
        {
            if (go.registryIndex < 0) return;
            registry[go.registryIndex] = null;
            go.registryIndex = -1;
            registryHoles++;
        }

        // Called between frames only (never while SceneObjects/FindAll enumerate).
        internal static void Compact()
        {
            if (registryHoles < 256 || registryHoles * 2 < registry.Count) return;
            registry.RemoveAll(g => g is null);
            for (int i = 0; i < registry.Count; i++) registry[i].registryIndex = i;
            registryHoles = 0;
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            for (int i = 0; i < registry.Count; i++)
            {
                var go = registry[i];
                if (go is not null && !go.destroyed) yield return go;
            }
        }

        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            bool wantGameObject = type == typeof(GameObject);
            foreach (var go in SceneObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (wantGameObject) { yield return go; continue; }
                for (int i = 0; i < go.components.Count; i++)
                    if (type.IsInstanceOfType(go.components[i])) yield return go.components[i];
            }
        }

        internal static bool Live(GameObject go) => go.inScene && deferDepth == 0 && !go.destroyed && go.activeInHierarchy;

        // ---- lifecycle ----
        internal static void Wake(Component c)
        {
            if (!c.awakened)
            {
                c.awakened = true;
                c.messages = Messages.For(c.GetType());
                Call(c, c.messages.Awake);
            }
            if (c.destroyed || !Live(c.gameObject)) return;
            if (c is Behaviour b && !b.enabledFlag) return;
            Enable(c);
        }

        internal static void Enable(Component c)
        {
            if (c.live) return;
            c.live = true;
            var m = c.messages;
            if (m.Update is not null) updates.Add(c);
            if (m.LateUpdate is not null) lateUpdates.Add(c);
            if (m.FixedUpdate is not null) fixedUpdates.Add(c);
            if (!c.started && !c.startQueued) { c.startQueued = true; pendingStarts.Add(c); }
            Call(c, m.OnEnable);
        }

        internal static void Disable(Component c)
        {
            if (!c.live) return;
            c.live = false;
            Unlist(c);
            Call(c, c.messages.OnDisable);
        }

        static void Unlist(Component c)
        {
            updates.Remove(c);
            lateUpdates.Remove(c);
            fixedUpdates.Remove(c);
        }

        // The object has just become active in the scene: wake its components, then its active children.
        internal static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (!Live(go)) return;
                if (!c.destroyed) Wake(c);
            }
            foreach (var child in go.transformRef.children.ToArray())
                if (child.gameObject.activeSelfFlag && !child.gameObject.destroyed && Live(go)) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c.live) Disable(c);
                if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
            }
            foreach (var child in go.transformRef.children.ToArray())
                if (child.gameObject.activeSelfFlag) Deactivate(child.gameObject);
        }

        // Wakes every active scene object that has not been woken yet (after a scene builder ran).
        internal static void ActivateAll()
        {
            for (int i = 0; i < registry.Count; i++)
            {
                var go = registry[i];
                if (go is not null && !go.destroyed && go.transformRef.parentRef is null && go.activeSelfFlag) Activate(go);
            }
        }

        internal static void RunPendingStarts()
        {
            while (pendingStarts.Count > 0)
            {
                var list = pendingStarts;
                pendingStarts = new List<Component>();
                foreach (var c in list)
                {
                    c.startQueued = false;
                    if (c.destroyed || c.started || !c.live) continue;
                    c.started = true;
                    if (c.messages.Start is null) continue;
                    try
                    {
                        if (c.messages.Start(c) is System.Collections.IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
                    }
                    catch (Exception e) { Debug.LogException(e, c); }
                }
            }
        }

        internal static void RunUpdates(UpdateList list, Func<Messages, Func<object, object>> pick)
        {
            list.Compact();
            int n = list.Count;
            for (int i = 0; i < n; i++)
            {
                var c = list[i];
                if (c is null || !c.started || c.destroyed) continue;
                Call(c, pick(c.messages));
            }
        }

        internal static void Call(Component c, Func<object, object> m)
        {
            if (m is null) return;
            try { m(c); }
            catch (Exception e) { Debug.LogException(e, c); }
        }

        internal static void Call(Component c, MethodInfo m, object arg)
        {
            try { m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, c); }
            catch (Exception e) { Debug.LogException(e, c); }
        }

        // Sends a message with no parameter (or one bool) to every woken component of every active scene object.
        internal static void Broadcast(Func<Messages, Func<object, object>> pick)
        {
            foreach (var go in new List<GameObject>(SceneObjects()))
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray())
                    if (c.awakened && !c.destroyed) Call(c, pick(c.messages));
            }
        }

        // ---- destroy ----
        internal static void ProcessDestroys()
        {
            for (int guard = 0; guard < 100 && pendingDestroys.Count > 0; guard++)
            {
                double now = Time.timeAsDouble + 1e-6;
                var due = pendingDestroys.FindAll(p => p.due <= now);
                if (due.Count == 0) return;
                pendingDestroys.RemoveAll(p => p.due <= now);
                foreach (var p in due) DestroyNow(p.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    SendDisable(go);
                    SendDestroy(go);
                    if (go.destroyed) return;
                    go.transformRef.parentRef?.children.Remove(go.transformRef);
                    MarkDestroyed(go);
                    break;
                case Transform t:
                    Debug.LogError("Can't destroy Transform component of '" + t.name + "'. Destroy the GameObject instead.");
                    break;
                case Component c:
                    if (c.live) Disable(c);
                    if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
                    if (c.awakened) Call(c, c.messages.OnDestroy);
                    c.gameObject.components.Remove(c);
                    c.destroyed = true;
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        static void SendDisable(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c.live) Disable(c);
                if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
            }
            foreach (var child in go.transformRef.children.ToArray()) SendDisable(child.gameObject);
        }

        static void SendDestroy(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c.awakened && !c.destroyed) Call(c, c.messages.OnDestroy);
            foreach (var child in go.transformRef.children.ToArray()) SendDestroy(child.gameObject);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            Unregister(go);
            foreach (var c in go.components)
            {
                if (c.live) { c.live = false; Unlist(c); }
                c.destroyed = true;
            }
            foreach (var child in go.transformRef.children) MarkDestroyed(child.gameObject);
        }

        // Destroys every scene object (optionally keeping DontDestroyOnLoad ones), roots first in creation order.
        internal static void DestroyScene(bool keepDontDestroyOnLoad)
        {
            foreach (var go in new List<GameObject>(SceneObjects()))
                if (!go.destroyed && go.transformRef.parentRef is null && !(keepDontDestroyOnLoad && go.dontDestroyOnLoad))
                    DestroyNow(go);
        }

        internal static void Reset()
        {
            // OnDestroy handlers may make new objects: a few passes, then whatever is left goes without messages.
            for (int pass = 0; pass < 3 && registry.Count > registryHoles; pass++) DestroyScene(false);
            foreach (var go in new List<GameObject>(SceneObjects())) MarkDestroyed(go);
            registry.Clear();
            registryHoles = 0;
            deferDepth = 0;
            pendingDestroys.Clear();
            pendingStarts.Clear();
            updates.Clear(); lateUpdates.Clear(); fixedUpdates.Clear();
        }
    }

    // Ordered list of live behaviours with O(1) removal (holes are compacted before each pass).
    // Each component keeps its position in list number `slot` in Component.listIndex[slot].
    internal sealed class UpdateList
    {
        readonly List<Component> items = new List<Component>();
        readonly int slot;
        int holes;
        public UpdateList(int slot) { this.slot = slot; }
        public int Count => items.Count;
        public Component this[int i] => items[i];

        public void Add(Component c)
        {
            if (c.listIndex[slot] >= 0) return;
            c.listIndex[slot] = items.Count;
            items.Add(c);
        }

        public void Remove(Component c)
        {
            int i = c.listIndex[slot];
            if (i < 0) return;
            items[i] = null;
            c.listIndex[slot] = -1;
            holes++;
        }

        public void Compact()
        {
            if (holes == 0 || holes * 4 < items.Count) return;
            items.RemoveAll(c => c is null);
            holes = 0;
            for (int i = 0; i < items.Count; i++) items[i].listIndex[slot] = i;
        }

        public void Clear()
        {
            foreach (var c in items) if (c is not null) c.listIndex[slot] = -1;
            items.Clear();
            holes = 0;
        }
    }

    // The message methods of one component class, found by reflection (any access, inherited too) and compiled once.
    internal sealed class Messages
    {
        static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();
        static readonly Dictionary<(Type, string), MethodInfo[]> named = new Dictionary<(Type, string), MethodInfo[]>();

        /// <summary>
        /// This table holds only these lifecycle messages and OnApplicationFocus; Unity also sends
        /// others, such as OnApplicationPause, which nothing here looks up.
        /// </summary>
        public Func<object, object> Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnApplicationQuit;
        public Action<object, bool> OnApplicationFocus;

        public static Messages For(Type t)
        {
            if (cache.TryGetValue(t, out var m)) return m;
            m = new Messages
            {
                Awake = Compile(t, "Awake"), OnEnable = Compile(t, "OnEnable"), Start = Compile(t, "Start"),
                Update = Compile(t, "Update"), LateUpdate = Compile(t, "LateUpdate"), FixedUpdate = Compile(t, "FixedUpdate"),
                OnDisable = Compile(t, "OnDisable"), OnDestroy = Compile(t, "OnDestroy"),
                OnApplicationQuit = Compile(t, "OnApplicationQuit"),
            };
            var focus = FindMethod(t, "OnApplicationFocus", typeof(bool));
            if (focus is not null)
            {
                var p = Expression.Parameter(typeof(object));
                var b = Expression.Parameter(typeof(bool));
                m.OnApplicationFocus = Expression.Lambda<Action<object, bool>>(
                    Expression.Call(Expression.Convert(p, focus.DeclaringType), focus, b), p, b).Compile();
            }
            cache[t] = m;
            return m;
        }

        static Func<object, object> Compile(Type t, string name)
        {
            var mi = FindMethod(t, name, null);
            if (mi is null) return null;
            var p = Expression.Parameter(typeof(object));
            Expression call = Expression.Call(Expression.Convert(p, mi.DeclaringType), mi);
            call = mi.ReturnType == typeof(void)
                ? Expression.Block(call, Expression.Constant(null))
                : Expression.Convert(call, typeof(object));
            return Expression.Lambda<Func<object, object>>(call, p).Compile();
        }

        // The most derived instance method with that name and either no parameter or the one given.
        static MethodInfo FindMethod(Type t, string name, Type param)
        {
            for (var type = t; type is not null && type != typeof(Component); type = type.BaseType)
                foreach (var mi in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
                    var ps = mi.GetParameters();
                    if (param is null ? ps.Length == 0 : ps.Length == 1 && ps[0].ParameterType == param) return mi;
                }
            return null;
        }

        // For SendMessage and Invoke: a method taking no parameter, or one parameter that accepts the value.
        public static MethodInfo Find(Type t, string name, object value)
        {
            if (!named.TryGetValue((t, name), out var candidates))
            {
                var list = new List<MethodInfo>();
                for (var type = t; type is not null && type != typeof(Component); type = type.BaseType)
                    foreach (var mi in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length <= 1) list.Add(mi);
                named[(t, name)] = candidates = list.ToArray();
            }
            MethodInfo none = null;
            foreach (var mi in candidates)
            {
                var ps = mi.GetParameters();
                if (ps.Length == 0) { none ??= mi; continue; }
                var pt = ps[0].ParameterType;
                if (value is null ? !pt.IsValueType || Nullable.GetUnderlyingType(pt) is not null : pt.IsInstanceOfType(value)) return mi;
            }
            return none;
        }
    }
}
