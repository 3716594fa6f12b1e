// Stand-in for DOTween's core (DG.Tweening): Tween, Tweener, TweenCallback, LoopType and Ease. A tween waits out its
// delay, takes its start value when it starts, then interpolates to its end value over its duration with its ease,
// looping as set; when done it fires OnComplete and kills itself (firing OnKill) unless autoKill is off. A tween whose
// target object is destroyed is killed. Tweens are advanced each frame by the runner in TweenRunner.cs.
using System;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType { Restart, Yoyo, Incremental }

    /// <summary>
    /// The members match DOTween's Ease from Unset through InOutBounce. DOTween also has Flash,
    /// InFlash, OutFlash, InOutFlash and internal members after these, and none of them exist here.
    /// </summary>
    public enum Ease
    {
        Unset, Linear,
        InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce
    }

    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, position, delayElapsed;
        internal int loops = 1, completedLoops;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool active = true, playing = true, backwards, started, completed, delayDone, autoKill = true, relative;
        /// <summary>
        /// Only completion and kill callbacks are kept here. DOTween tweens also have OnStart,
        /// OnPlay, OnPause, OnRewind, OnUpdate and OnStepComplete.
        /// </summary>
        internal TweenCallback onComplete, onKill;

        protected abstract void Startup();            // takes the start value
        protected abstract void Apply(float eased);   // 0 = start value, 1 = end value
        protected virtual void NextIncrement() { }    // LoopType.Incremental: shift start and end by one change

        internal Tween() => TweenRunner.Add(this);

        internal static void Fire(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e) { UnityEngine.Debug.LogException(e); }
        }

        private void EnsureStarted()
        {
            if (started) return;
            started = true;
            Startup();
        }

        private void Render()
        {
            float p = duration > 0f ? position / duration : 1f;
            if (loopType == LoopType.Yoyo && completedLoops % 2 == 1) p = 1f - p;
            Apply(Easing.Evaluate(ease, p));
        }

        private bool TargetGone() => target is UnityEngine.Object o && o == null;

        /// <summary>
        /// Every tween advances by whatever dt it is handed. This stub has no per-tween timeScale
        /// and no equivalent of DOTween's SetUpdate, which can run a tween on unscaled time or in
        /// another update loop.
        /// </summary>
        internal void Step(float dt)
        {
            if (!active || !playing) return;
            if (TargetGone()) { DoKill(); return; }
            if (backwards)
            {
                if (!started) { playing = false; return; }
                completed = false;
                position -= dt;
                while (position < 0f && completedLoops > 0) { completedLoops--; position += duration; }
                if (position <= 0f) { position = 0f; playing = false; }
                Render();
                return;
            }
            if (!delayDone)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
                delayDone = true;
            }
            EnsureStarted();
            position += dt;
            while (position >= duration)
            {
                if ((loops >= 0 && completedLoops + 1 >= loops) || duration <= 0f) { Finish(); return; }
                position -= duration;
                completedLoops++;
                if (loopType == LoopType.Incremental) NextIncrement();
            }
            Render();
        }

        private void Finish()
        {
            position = duration;
            delayDone = true;
            Render();
            playing = false;
            completed = true;
            Fire(onComplete);
            if (autoKill) DoKill();
        }

        internal void DoComplete()
        {
            if (!active || completed || loops < 0) return;
            EnsureStarted();
            completedLoops = Math.Max(0, loops - 1);
            backwards = false;
            Finish();
        }

        internal void DoRewind(bool includeDelay)
        {
            if (!active) return;
            playing = false;
            backwards = false;
            completed = false;
            completedLoops = 0;
            position = 0f;
            if (includeDelay) { delayElapsed = 0f; delayDone = false; }
            if (started) Render();
        }

        internal void DoPlay(bool? goBackwards)
        {
            if (!active) return;
            if (goBackwards.HasValue) backwards = goBackwards.Value;
            if (!backwards && completed) return;
            playing = true;
        }

        internal void DoKill()
        {
            if (!active) return;
            active = false;
            playing = false;
            Fire(onKill);
        }
    }

    public abstract class Tweener : Tween { }

    // A tweener over a value reached through a getter and a setter (what DOMove, DOFade and the like create).
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly Func<T> getter;
        private readonly Action<T> setter;
        private readonly Func<T, T, float, T> lerp;
        private readonly Func<T, T, T> add;
        private readonly T endValue;
        private T from, to;

        internal ValueTweener(Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            this.getter = getter; this.setter = setter; this.endValue = endValue; this.duration = duration;
            this.lerp = lerp; this.add = add;
        }

        protected override void Startup()
        {
            from = getter();
            to = relative ? add(from, endValue) : endValue;
        }

        protected override void Apply(float eased) => setter(lerp(from, to, eased));

        protected override void NextIncrement()
        {
            T next = lerp(from, to, 2f);   // to + (to - from)
            from = to;
            to = next;
        }
    }

    internal static class Easing
    {
        // Penner's curves: each family's "in" form f; out(t) = 1 - f(1 - t); in-out joins the two halves.
        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            if (ease == Ease.Linear || ease == Ease.Unset) return t;
            int family = ((int)ease - (int)Ease.InSine) / 3, kind = ((int)ease - (int)Ease.InSine) % 3;
            Func<float, float> f = family switch
            {
                0 => x => 1f - MathF.Cos(x * MathF.PI / 2f),
                1 => x => x * x,
                2 => x => x * x * x,
                3 => x => x * x * x * x,
                4 => x => x * x * x * x * x,
                5 => x => x <= 0f ? 0f : MathF.Pow(2f, 10f * (x - 1f)),
                6 => x => 1f - MathF.Sqrt(1f - x * x),
                7 => x => x <= 0f || x >= 1f ? x : -MathF.Pow(2f, 10f * (x - 1f)) * MathF.Sin((x - 1.075f) * 2f * MathF.PI / 0.3f),
                8 => x => x * x * (2.70158f * x - 1.70158f),
                _ => x => 1f - OutBounce(1f - x),
            };
            return kind switch
            {
                0 => f(t),
                1 => 1f - f(1f - t),
                _ => t < 0.5f ? f(2f * t) / 2f : 1f - f(2f - 2f * t) / 2f,
            };
        }

        private static float OutBounce(float x)
        {
            if (x < 1f / 2.75f) return 7.5625f * x * x;
            if (x < 2f / 2.75f) { x -= 1.5f / 2.75f; return 7.5625f * x * x + 0.75f; }
            if (x < 2.5f / 2.75f) { x -= 2.25f / 2.75f; return 7.5625f * x * x + 0.9375f; }
            x -= 2.625f / 2.75f;
            return 7.5625f * x * x + 0.984375f;
        }
    }
}
