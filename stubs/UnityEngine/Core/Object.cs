// Stand-in for Unity's UnityEngine.Object: name, instance id, "destroyed objects compare equal to null",
// Instantiate (copies a hierarchy with its components and their field values, remapping references inside the copy),
// Destroy at the end of the frame (optionally delayed), DestroyImmediate, DontDestroyOnLoad and FindObjectOfType(s).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int instanceId = ++nextId;
        string objName = "";
        internal bool destroyed;

        public string name
        {
            get => this is Component c && c.gameObject is not null ? c.gameObject.objName : objName;
            set { if (this is Component c && c.gameObject is not null) c.gameObject.objName = value; else objName = value; }
        }

        public int GetInstanceID() => instanceId;

        public override string ToString() => destroyed ? "null" : name + " (" + GetType().FullName + ")";

        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => instanceId;

        static bool IsNull(Object o) => o is null || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        // ---- Instantiate ----
        public static T Instantiate<T>(T original) where T : Object => (T)Serializer.Instantiate(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            (T)Serializer.Instantiate(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object =>
            (T)Serializer.Instantiate(original, parent, instantiateInWorldSpace, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Serializer.Instantiate(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Serializer.Instantiate(original, parent, true, position, rotation);

        // ---- Destroy ----
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.pendingDestroys.Add((obj, Time.timeAsDouble + t));
        }

        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go is null) return;
            // For a component or object below the root, this stub marks the root as kept; Unity
            // keeps only root GameObjects (or components on them) and otherwise logs a warning
            // that DontDestroyOnLoad only works for root GameObjects and changes nothing.
            go.transformRef.Root.gameObject.dontDestroyOnLoad = true;
        }

        // ---- Find ----
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type)
        {
            foreach (var o in Engine.FindAll(type, false)) return o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            var list = new List<T>();
            foreach (var o in Engine.FindAll(typeof(T), includeInactive)) list.Add((T)o);
            return list.ToArray();
        }
    }
}
