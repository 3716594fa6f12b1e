// Stand-in for Unity's serialisation as the engine applies it to components: [RequireComponent], the defaults that
// deserialising gives a new component (empty arrays and lists, "" strings, new [Serializable] objects, and since
// there are no scene files a blank placeholder for a null field of an engine type), and Object.Instantiate's copy
// of a hierarchy with its serialized field values, references inside the copy remapped to the copy.
// Fields of the game's classes follow Unity's rules (public or [SerializeField], not static/readonly/[NonSerialized],
// of a serializable type); fields of the stand-ins' own classes are all copied except [NonSerialized] and delegates.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serializer
    {
        static readonly Assembly stubs = typeof(Object).Assembly;
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int MaxDepth = 10;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, Type> concreteCache = new Dictionary<Type, Type>();

        static bool IsStub(Type t) => t.Assembly == stubs;
        static bool IsCoreBase(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                                          || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(object);

        // ---- [RequireComponent] ----
        internal static void AddRequired(GameObject go, Type type)
        {
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req is not null && !req.IsAbstract && go.GetComponent(req) is null) go.AddComponent(req);
        }

        // ---- which fields ----
        // The fields that the engine serializes on an object of type t (see the header), most derived class first.
        static FieldInfo[] Fields(Type t)
        {
            if (fieldCache.TryGetValue(t, out var fields)) return fields;
            var list = new List<FieldInfo>();
            for (var type = t; type is not null && !IsCoreBase(type); type = type.BaseType)
            {
                if (type.Assembly == typeof(object).Assembly) continue;
                foreach (var f in type.GetFields(Declared))
                {
                    if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (IsStub(type) ? !IsDelegateLike(f.FieldType) : IsSerialized(f)) list.Add(f);
                }
            }
            return fieldCache[t] = list.ToArray();
        }

        static bool IsSerialized(FieldInfo f) =>
            !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializableType(f.FieldType, 0);

        static bool IsDelegateLike(Type t)
        {
            if (typeof(Delegate).IsAssignableFrom(t)) return true;
            var e = ElementType(t);
            return e is not null && typeof(Delegate).IsAssignableFrom(e);
        }

        static Type ElementType(Type t) =>
            t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        static bool IsSerializableType(Type t, int depth)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            var e = ElementType(t);
            if (e is not null) return depth == 0 && (!t.IsArray || t.GetArrayRank() == 1) && IsSerializableType(e, 1);
            if (t.IsValueType) return IsStub(t) || t.IsDefined(typeof(SerializableAttribute), false);
            return IsSerializableClass(t);
        }

        static bool IsSerializableClass(Type t) =>
            t.IsClass && !t.IsAbstract && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t)
            && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false);

        static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        // ---- defaults of a new component ----
        // While placeholders are held (a scene or prefab being built and wired), components added get their other
        // defaults at once and their placeholders only on release, for the fields that are still unset then.
        static int holdDepth;
        static readonly List<Component> held = new List<Component>();

        internal static void HoldPlaceholders() => holdDepth++;

        // Fields that a prefab description sets to null on purpose (None in the inspector) get no placeholder.
        static readonly ConditionalWeakTable<object, HashSet<string>> keptNull = new ConditionalWeakTable<object, HashSet<string>>();

        internal static void KeepNull(object target, string field) => keptNull.GetOrCreateValue(target).Add(field);

        internal static void ReleasePlaceholders()
        {
            if (--holdDepth > 0) return;
            var list = held.ToArray();
            held.Clear();
            foreach (var c in list)
                if (!c.destroyed) ApplyDefaults(c, c.gameObject, 0, true);
        }

        internal static void ApplyDefaults(Component c)
        {
            if (IsStub(c.GetType())) return;
            if (holdDepth > 0) held.Add(c);
            ApplyDefaults(c, c.gameObject, 0, holdDepth == 0);
        }

        internal static void Reset()
        {
            holdDepth = 0;
            held.Clear();
        }

        static void ApplyDefaults(object target, GameObject owner, int depth, bool placeholders)
        {
            foreach (var f in Fields(target.GetType()))
            {
                if (IsStub(f.DeclaringType)) continue;
                var ft = f.FieldType;
                var value = f.GetValue(target);
                if (value is null)
                {
                    if (ft == typeof(string)) value = "";
                    else if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ElementType(ft) is not null) value = Activator.CreateInstance(ft);
                    else if (typeof(Object).IsAssignableFrom(ft)) value = placeholders && IsStub(ft) && !(keptNull.TryGetValue(target, out var kept) && kept.Contains(f.Name)) ? Placeholder(ft, f.Name, owner) : null;
                    else if (IsSerializableClass(ft) && depth < MaxDepth)
                    {
                        value = New(ft);
                        ApplyDefaults(value, owner, depth + 1, placeholders);
                    }
                    if (value is not null) f.SetValue(target, value);
                }
                else if (!ft.IsValueType && IsSerializableClass(value.GetType()) && depth < MaxDepth)
                    ApplyDefaults(value, owner, depth + 1, placeholders);
            }
        }

        // A blank stand-in for an unset reference to an engine object: a child named after the field carrying the
        // component, or a blank asset named after the field.
        static Object Placeholder(Type type, string fieldName, GameObject owner)
        {
            var t = Concrete(type);
            if (t is null) return null;
            if (t == typeof(GameObject))
            {
                // under a UI object, a child is a UI object too (it has a RectTransform, as every UI object has)
                var go = new GameObject(fieldName, false, owner.transformRef);
                if (owner.transformRef is RectTransform) go.transformRef.ReplaceWithRect();
                return go;
            }
            if (typeof(Component).IsAssignableFrom(t))
            {
                var child = new GameObject(fieldName, false, owner.transformRef);
                return child.AddComponent(t);
            }
            Object asset;
            try { asset = (Object)Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return null; }
            asset.name = fieldName;
            return asset;
        }

        // The type itself, or for an abstract engine type the nearest concrete engine class deriving from it.
        static Type Concrete(Type type)
        {
            if (type == typeof(Object) || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)) return null;
            if (!type.IsAbstract) return type;
            if (concreteCache.TryGetValue(type, out var found)) return found;
            int best = int.MaxValue;
            foreach (var t in stubs.GetTypes())
            {
                if (t.IsAbstract || t.IsGenericTypeDefinition || !type.IsAssignableFrom(t) || t.GetConstructor(
                        BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) is null) continue;
                int depth = 0;
                for (var b = t; b != type; b = b.BaseType) depth++;
                if (depth < best || depth == best && string.CompareOrdinal(t.Name, found.Name) < 0) { best = depth; found = t; }
            }
            return concreteCache[type] = found;
        }

        // ---- Instantiate ----
        sealed class Copy
        {
            public readonly Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            public readonly List<(Component src, Component dst)> components = new List<(Component, Component)>();
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo is null) return CloneAsset(original);

            var copy = new Copy();
            var root = CopyTree(srcGo, null, copy);
            root.name = srcGo.name + "(Clone)";
            foreach (var (from, to) in copy.components) CopyFields(from, to, copy.map, 0);

            var src = srcGo.transformRef;
            var rt = root.transformRef;
            if (parent is not null)
            {
                rt.parentRef = parent;
                parent.children.Add(rt);
            }
            if (position.HasValue)
            {
                rt.position = position.Value;
                rt.rotation = rotation.Value;
            }
            else if (parent is null || worldSpace)
            {
                rt.position = src.position;
                rt.rotation = src.rotation;
                if (parent is not null)
                {
                    Vector3 ws = src.lossyScale, ps = parent.lossyScale;
                    rt.localScl = new Vector3(ps.x == 0f ? 0f : ws.x / ps.x, ps.y == 0f ? 0f : ws.y / ps.y, ps.z == 0f ? 0f : ws.z / ps.z);
                }
            }
            if (parent is null || parent.gameObject.inScene) Transform.SetInScene(root, true);
            if (Engine.Live(root)) Engine.Activate(root);
            return original is Component ? (Object)copy.map[original] : root;
        }

        // Objects and components of the copy, outside the scene and without messages; fields are set afterwards.
        static GameObject CopyTree(GameObject src, Transform parent, Copy copy)
        {
            var go = new GameObject(src.name, false, parent) { tag = src.tag, layer = src.layer };
            go.activeSelfFlag = src.activeSelfFlag;
            var st = src.transformRef;
            var t = st is RectTransform ? go.transformRef.ReplaceWithRect() : go.transformRef;
            t.localPos = st.localPos;
            t.localRot = st.localRot;
            t.localScl = st.localScl;
            copy.map[src] = go;
            copy.map[st] = t;
            copy.components.Add((st, t));
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)New(c.GetType());
                n.gameObject = go;
                if (c is Behaviour b) ((Behaviour)n).enabledFlag = b.enabledFlag;
                go.components.Add(n);
                copy.map[c] = n;
                copy.components.Add((c, n));
            }
            foreach (var child in src.transformRef.children)
                if (!child.gameObject.destroyed) CopyTree(child.gameObject, t, copy);
            return go;
        }

        static Object CloneAsset(Object original)
        {
            var copy = (Object)New(original.GetType());
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { [original] = copy };
            CopyFields(original, copy, map, 0);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            if (src is ISerializationCallbackReceiver before) before.OnBeforeSerialize();
            foreach (var f in Fields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
            if (dst is ISerializationCallbackReceiver after) after.OnAfterDeserialize();
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            // A null array, list, string or [Serializable] object is copied as null here; Unity's
            // serializer cannot store null for these, so its clone gets an empty array or list, an
            // empty string or a new object instead.
            if (v is null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is Delegate) return null;
            if (v is Array a)
            {
                var r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                return r;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var src = (IList)v;
                var r = (IList)Activator.CreateInstance(t, src.Count);
                foreach (var e in src) r.Add(CopyValue(e, map, depth));
                return r;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                var r = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in (IDictionary)v) r[CopyValue(e.Key, map, depth)] = CopyValue(e.Value, map, depth);
                return r;
            }
            if (depth >= MaxDepth || !(IsStub(t) || IsSerializableClass(t))) return v;
            var copy = New(t);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }
}
