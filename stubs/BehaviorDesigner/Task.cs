// Stand-in for Behavior Designer's BehaviorDesigner.Runtime.Tasks.Task: the base of every task. The Behavior that
// runs it sets Owner, gameObject and transform and binds its shared variables when the tree starts, then calls
// OnAwake once, OnStart when the task begins, OnUpdate each frame until it returns Success or Failure, then OnEnd.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    public abstract class Task
    {
        protected GameObject gameObject;
        protected Transform transform;
        public Behavior Owner { get; set; }
        internal bool IsRunning;

        public virtual void OnAwake() { }
        public virtual void OnStart() { }
        public virtual TaskStatus OnUpdate() { return TaskStatus.Success; }
        public virtual void OnEnd() { }
        public virtual void OnPause(bool paused) { }
        public virtual void OnBehaviorRestart() { }
        public virtual void OnBehaviorComplete() { }
        public virtual void OnReset() { }

        protected Coroutine StartCoroutine(IEnumerator routine) { return Owner.StartCoroutine(routine); }
        protected T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
        protected GameObject GetDefaultGameObject(GameObject go) { return go == null ? gameObject : go; }

        // One frame of this task: OnStart when it begins, OnUpdate, OnEnd once it is no longer Running.
        internal TaskStatus Tick()
        {
            if (!IsRunning) { IsRunning = true; OnStart(); }
            var status = Run();
            if (status != TaskStatus.Running) Stop();
            return status;
        }

        internal virtual TaskStatus Run() { return OnUpdate(); }
        internal virtual void Stop() { if (IsRunning) { IsRunning = false; OnEnd(); } }

        // Attaches the task to its Behavior: the serialized shared variable fields that are null get an instance (as
        // Behavior Designer's deserialisation gives them); a named one is pointed at the Behavior's variable of that
        // name, or becomes that variable when the Behavior has none.
        internal void Init(Behavior owner)
        {
            Owner = owner;
            gameObject = owner.gameObject;
            transform = owner.transform;
            for (var type = GetType(); type != typeof(Task); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!typeof(SharedVariable).IsAssignableFrom(f.FieldType) || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                    var v = (SharedVariable)f.GetValue(this);
                    if (v == null && !f.FieldType.IsAbstract) f.SetValue(this, v = (SharedVariable)Activator.CreateInstance(f.FieldType));
                    if (v == null || string.IsNullOrEmpty(v.Name)) continue;
                    var bound = owner.GetVariable(v.Name);
                    if (bound == null) owner.SetVariable(v.Name, v);
                    else if (f.FieldType.IsInstanceOfType(bound)) f.SetValue(this, bound);
                }
        }

        internal static void Walk(List<Task> tasks, System.Action<Task> act)
        {
            foreach (var t in tasks) { act(t); if (t is ParentTask p) Walk(p.Children, act); }
        }

        // Copies a task graph for another Behavior: tasks and shared variables reached through fields, arrays and
        // lists are copied (each once, so references between them stay), everything else is kept.
        internal static Task Clone(Task task, Dictionary<object, object> map)
        {
            if (task == null) return null;
            if (map.TryGetValue(task, out var done)) return (Task)done;
            var copy = (Task)task.MemberwiseClone();
            map[task] = copy;
            copy.IsRunning = false;
            for (var type = copy.GetType(); type != typeof(object); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsTreeType(f.FieldType) || typeof(IList).IsAssignableFrom(f.FieldType)) f.SetValue(copy, CloneValue(f.GetValue(copy), map));
            return copy;
        }

        static object CloneValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case Task t: return Clone(t, map);
                case SharedVariable s: return s.Clone(map);
                case Array a when IsTreeType(a.GetType().GetElementType()):
                    var array = (Array)a.Clone();
                    for (int i = 0; i < a.Length; i++) array.SetValue(CloneValue(a.GetValue(i), map), i);
                    return array;
                case IList l when l.GetType().IsGenericType && IsTreeType(l.GetType().GetGenericArguments()[0]):
                    var list = (IList)Activator.CreateInstance(l.GetType());
                    foreach (var item in l) list.Add(CloneValue(item, map));
                    return list;
                default: return value;
            }
        }

        static bool IsTreeType(Type t) { return typeof(Task).IsAssignableFrom(t) || typeof(SharedVariable).IsAssignableFrom(t); }
    }
}
