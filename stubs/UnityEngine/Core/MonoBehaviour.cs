// Stand-in for Unity's UnityEngine.MonoBehaviour: coroutines (StartCoroutine / StopCoroutine / StopAllCoroutines)
// and Invoke / InvokeRepeating / CancelInvoke on scaled time. The lifecycle messages are found by reflection (Engine).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.inScene || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }

        /// <summary>
        /// This stub has only this overload; Unity's MonoBehaviour also has StopCoroutine(string)
        /// and StopCoroutine(IEnumerator).
        /// </summary>
        public void StopCoroutine(Coroutine routine)
        {
            if (routine is not null) Coroutines.Stop(routine);
        }

        public void StopAllCoroutines() => Coroutines.StopAll(this);

        public void Invoke(string methodName, float time) => Invokes.Add(this, methodName, time);

        public void CancelInvoke() => Invokes.Cancel(this, null);

        public void CancelInvoke(string methodName) => Invokes.Cancel(this, methodName);
    }

    // Pending Invoke calls, run after Update when their (scaled) time has come.
    internal static class Invokes
    {
        sealed class Entry { public MonoBehaviour target; public string method; public double due; public bool cancelled; }

        static readonly List<Entry> entries = new List<Entry>();

        internal static void Add(MonoBehaviour target, string method, float time) =>
            entries.Add(new Entry { target = target, method = method, due = Time.timeAsDouble + time });

        internal static void Cancel(MonoBehaviour target, string method)
        {
            foreach (var e in entries)
                if (ReferenceEquals(e.target, target) && (method is null || e.method == method)) e.cancelled = true;
            entries.RemoveAll(e => e.cancelled);
        }

        internal static void Run()
        {
            if (entries.Count == 0) return;
            double now = Time.timeAsDouble + 1e-6;
            foreach (var e in entries.ToArray())
            {
                if (e.cancelled || e.due > now) continue;
                if (e.target.destroyed) { e.cancelled = true; continue; }
                e.cancelled = true;
                var m = Messages.Find(e.target.GetType(), e.method, null);
                if (m is null || m.GetParameters().Length != 0)
                {
                    Debug.LogError("Trying to Invoke method: " + e.target.GetType().Name + "." + e.method + " couldn't be called.");
                    continue;
                }
                Engine.Call(e.target, m, null);
            }
            entries.RemoveAll(e => e.cancelled);
        }

        internal static void Reset() => entries.Clear();
    }
}
