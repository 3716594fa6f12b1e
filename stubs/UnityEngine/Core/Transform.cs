// Stand-in for Unity's UnityEngine.Transform: the hierarchy (parent, children in sibling order, Find by path,
// enumeration over children) and local/world position, rotation and scale composed through the parents.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentRef;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPos;
        internal Quaternion localRot = Quaternion.identity;
        internal Vector3 localScl = new Vector3(1f, 1f, 1f);

        internal Transform() { }

        // ---- hierarchy ----
        public Transform parent
        {
            get => parentRef;
            // Setting parent on a RectTransform logs nothing here, while Unity logs a warning
            // suggesting SetParent with worldPositionStays false; both keep the world position,
            // rotation and scale.
            set => SetParent(value, true);
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentRef) || destroyed) return;
            for (var t = p; t is not null; t = t.parentRef)
                if (ReferenceEquals(t, this)) { Debug.LogError("Cannot make a transform a child of itself."); return; }
            var go = gameObject;
            bool wasLive = Engine.Live(go);
            Vector3 wp = default, ws = default; Quaternion wr = default;
            if (worldPositionStays) { wp = position; wr = rotation; ws = lossyScale; }
            var oldRoot = Root;
            parentRef?.children.Remove(this);
            parentRef = p;
            if (p is not null)
            {
                p.children.Add(this);
                if (p.gameObject.inScene != go.inScene) SetInScene(go, p.gameObject.inScene);
            }
            else go.dontDestroyOnLoad = oldRoot.gameObject.dontDestroyOnLoad;
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                var ps = p is null ? new Vector3(1f, 1f, 1f) : p.lossyScale;
                localScl = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            bool nowLive = Engine.Live(go);
            if (nowLive && !wasLive) Engine.Activate(go);
            else if (wasLive && !nowLive) Engine.Deactivate(go);
        }

        // Moves a subtree into the scene (registered, gets messages) or out of it (part of a prefab asset).
        internal static void SetInScene(GameObject go, bool inScene)
        {
            go.inScene = inScene;
            if (inScene) Engine.Register(go); else Engine.Unregister(go);
            foreach (var c in go.transformRef.children) SetInScene(c.gameObject, inScene);
        }

        internal Transform Root
        {
            get
            {
                var t = this;
                while (t.parentRef is not null) t = t.parentRef;
                return t;
            }
        }

        public int childCount => children.Count;

        /// <summary>
        /// An index outside 0 to childCount-1 throws the list's ArgumentOutOfRangeException here,
        /// where Unity throws UnityException ("Transform child out of bounds"), so a catch for one
        /// type misses the other.
        /// </summary>
        public Transform GetChild(int index) => children[index];

        // Finds a descendant by name or by path ("a/b/c"), inactive ones included.
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform found = null;
                foreach (var c in t.children)
                    if (c.name == part) { found = c; break; }
                if (found is null) return null;
                t = found;
            }
            return t;
        }

        public void SetSiblingIndex(int index)
        {
            // A root object's order is left unchanged here; in Unity SetSiblingIndex on a root
            // moves it among the scene's root objects.
            if (parentRef is null) return;
            var list = parentRef.children;
            list.Remove(this);
            list.Insert(Math.Clamp(index, 0, list.Count), this);
        }

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        // Unity's enumerator reads the live child list by index.
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++) yield return children[i];
        }

        // ---- local values ----
        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Quaternion localRotation { get => localRot; set => localRot = value; }
        public Vector3 localScale { get => localScl; set => localScl = value; }
        public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }

        // ---- world values ----
        public Vector3 position
        {
            get => parentRef is null ? localPos : parentRef.TransformPoint(localPos);
            set => localPos = parentRef is null ? value : parentRef.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentRef is null ? localRot : parentRef.rotation * localRot;
            set => localRot = parentRef is null ? value : Quaternion.Inverse(parentRef.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        internal Vector3 lossyScale
        {
            get
            {
                var s = localScl;
                // Scales are multiplied axis by axis, ignoring the parents' rotations; Unity
                // derives lossyScale from the world matrix, so under a rotated parent with
                // non-uniform scale the two results differ.
                for (var t = parentRef; t is not null; t = t.parentRef) s = Vector3.Scale(s, t.localScl);
                return s;
            }
        }

        public Vector3 forward
        {
            get => rotation * new Vector3(0f, 0f, 1f);
            set => rotation = LookRotation(value);
        }

        internal Vector3 TransformPoint(Vector3 p)
        {
            var v = localRot * Vector3.Scale(localScl, p) + localPos;
            return parentRef is null ? v : parentRef.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var v = parentRef is null ? p : parentRef.InverseTransformPoint(p);
            v = Quaternion.Inverse(localRot) * (v - localPos);
            return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
        }

        public Vector3 InverseTransformVector(Vector3 v)
        {
            var r = parentRef is null ? v : parentRef.InverseTransformVector(v);
            r = Quaternion.Inverse(localRot) * r;
            return new Vector3(Div(r.x, localScl.x), Div(r.y, localScl.y), Div(r.z, localScl.z));
        }

        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        // The rotation whose forward axis is f and whose up axis is as close to world up as possible.
        static Quaternion LookRotation(Vector3 f)
        {
            if (f.sqrMagnitude < 1e-12f) return Quaternion.identity;
            f = f.normalized;
            var r = new Vector3(f.z, 0f, -f.x);   // cross(up, f)
            if (r.sqrMagnitude < 1e-12f) r = new Vector3(1f, 0f, 0f);
            r = r.normalized;
            var u = new Vector3(f.y * r.z - f.z * r.y, f.z * r.x - f.x * r.z, f.x * r.y - f.y * r.x);
            // rotation matrix with columns r, u, f
            float m00 = r.x, m11 = u.y, m22 = f.z, trace = m00 + m11 + m22;
            if (trace > 0f)
            {
                float s = (float)Math.Sqrt(trace + 1f) * 2f;
                return new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, 0.25f * s);
            }
            if (m00 > m11 && m00 > m22)
            {
                float s = (float)Math.Sqrt(1f + m00 - m11 - m22) * 2f;
                return new Quaternion(0.25f * s, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
            }
            if (m11 > m22)
            {
                float s = (float)Math.Sqrt(1f + m11 - m00 - m22) * 2f;
                return new Quaternion((u.x + r.y) / s, 0.25f * s, (f.y + u.z) / s, (f.x - r.z) / s);
            }
            {
                float s = (float)Math.Sqrt(1f + m22 - m00 - m11) * 2f;
                return new Quaternion((f.x + r.z) / s, (f.y + u.z) / s, 0.25f * s, (r.y - u.x) / s);
            }
        }

        // AddComponent<RectTransform>(): the object's plain Transform is replaced, keeping its place and values.
        internal RectTransform ReplaceWithRect()
        {
            var rt = new RectTransform { gameObject = gameObject, parentRef = parentRef, localRot = localRot, localScl = localScl };
            rt.localPos = localPos;
            rt.children.AddRange(children);
            foreach (var c in children) c.parentRef = rt;
            if (parentRef is not null) parentRef.children[parentRef.children.IndexOf(this)] = rt;
            gameObject.components[gameObject.components.IndexOf(this)] = rt;
            gameObject.transformRef = rt;
            destroyed = true;
            return rt;
        }
    }
}
