// Stand-in for Unity's coroutine scheduler and yield instructions: Coroutine, YieldInstruction, WaitForSeconds
// (scaled time), WaitForSecondsRealtime, WaitForEndOfFrame, CustomYieldInstruction, WaitUntil and WaitWhile.
// A coroutine runs to its first yield at once; `yield return null` resumes after the next frame's Update;
// a nested IEnumerator or Coroutine is waited for and the caller resumes as soon as it ends.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly double until;
        public WaitForSecondsRealtime(float time) { until = Time.unscaledTimeD + time; }
        public override bool keepWaiting => Time.unscaledTimeD + 1e-6 < until;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        internal double until;          // resume when scaled time reaches this (waits on null / WaitForSeconds)
        internal int frame;             // ... and not in the frame in which it yielded
        internal readonly List<Coroutine> waiters = new List<Coroutine>();

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }
    }

    internal static class Coroutines
    {
        static List<Coroutine> waiting = new List<Coroutine>();
        static List<Coroutine> endOfFrame = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            owner.coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                bool more;
                try { more = co.routine.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, co.owner); more = false; }
                if (co.done) return;   // stopped from inside its own step
                if (!more) { Finish(co); return; }
                switch (co.routine.Current)
                {
                    case IEnumerator nested:
                        var child = Start(co.owner, nested);
                        if (child.done) continue;
                        child.waiters.Add(co);
                        return;
                    case Coroutine other when !other.done:
                        other.waiters.Add(co);
                        return;
                    case WaitForSeconds w:
                        Wait(co, Time.timeAsDouble + w.seconds);
                        return;
                    case WaitForEndOfFrame:
                        endOfFrame.Add(co);
                        return;
                    default:
                        Wait(co, double.NegativeInfinity);
                        return;
                }
            }
        }

        static void Wait(Coroutine co, double until)
        {
            co.until = until;
            co.frame = Time.frameCount;
            waiting.Add(co);
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            co.owner.coroutines.Remove(co);
            foreach (var w in co.waiters.ToArray())
                if (!w.done) Step(w);
            co.waiters.Clear();
        }

        internal static void Stop(Coroutine co)
        {
            if (!co.done) Finish(co);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            if (owner.coroutines.Count == 0) return;
            foreach (var co in owner.coroutines.ToArray()) { co.done = true; co.waiters.Clear(); }
            owner.coroutines.Clear();
        }

        // After Update: resume the coroutines whose wait (null, WaitForSeconds) is over.
        internal static void RunWaiting()
        {
            if (waiting.Count == 0) return;
            var list = waiting;
            waiting = new List<Coroutine>();
            double now = Time.timeAsDouble + 1e-6;
            int frame = Time.frameCount;
            foreach (var co in list)
            {
                if (co.done) continue;
                if (co.frame < frame && co.until <= now) Step(co);
                else waiting.Add(co);
            }
        }

        internal static void RunEndOfFrame()
        {
            if (endOfFrame.Count == 0) return;
            var list = endOfFrame;
            endOfFrame = new List<Coroutine>();
            foreach (var co in list)
                if (!co.done) Step(co);
        }

        internal static void Reset()
        {
            waiting.Clear();
            endOfFrame.Clear();
        }
    }
}
