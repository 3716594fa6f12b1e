// Stand-in for DOTween's extension methods (DG.Tweening): the tween controls (TweenExtensions), the chained settings
// (TweenSettingsExtensions) and the DO* shortcuts (ShortcutExtensions, and DOTween Pro's TMP_Text fade) that the game
// calls. A shortcut tweens its target's value from where it is when the tween starts.
using System;
using TMPro;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// DOTween's class has many more shortcuts, such as DOScale and DORotate. Here only DOMove,
    /// DOLocalMove and the TMP_Text DOFade are public.
    /// </summary>
    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (complete) t.DoComplete();
            t.DoKill();
        }

        public static void Complete(this Tween t) => t.DoComplete();
        public static void Rewind(this Tween t, bool includeDelay = true) => t.DoRewind(includeDelay);
        public static T Play<T>(this T t) where T : Tween { t.DoPlay(null); return t; }
        public static void PlayForward(this Tween t) => t.DoPlay(false);
        public static void PlayBackwards(this Tween t) => t.DoPlay(true);
        public static bool IsActive(this Tween t) => t.active;
        public static float Delay(this Tween t) => t.delay;
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        internal static readonly Func<Vector3, Vector3, float, Vector3> LerpV3 = (a, b, k) => a + (b - a) * k;
        internal static readonly Func<Vector3, Vector3, Vector3> AddV3 = (a, b) => a + b;
        internal static readonly Func<float, float, float, float> LerpF = (a, b, k) => a + (b - a) * k;
        internal static readonly Func<float, float, float> AddF = (a, b) => a + b;
        internal static readonly Func<Color, Color, float, Color> LerpC = (a, b, k) =>
            new Color(a.r + (b.r - a.r) * k, a.g + (b.g - a.g) * k, a.b + (b.b - a.b) * k, a.a + (b.a - a.a) * k);
        internal static readonly Func<Color, Color, Color> AddC = (a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);

        internal static Tweener To(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration)
            => new ValueTweener<Vector3>(get, set, end, duration, LerpV3, AddV3) { target = target };

        internal static Tweener To(object target, Func<float> get, Action<float> set, float end, float duration)
            => new ValueTweener<float>(get, set, end, duration, LerpF, AddF) { target = target };

        internal static Tweener To(object target, Func<Color> get, Action<Color> set, Color end, float duration)
            => new ValueTweener<Color>(get, set, end, duration, LerpC, AddC) { target = target };

        private static Vector3 Snap(Vector3 v, bool snapping) =>
            snapping ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : v;

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => To(target, () => target.position, v => target.position = Snap(v, snapping), endValue, duration);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => To(target, () => target.localPosition, v => target.localPosition = Snap(v, snapping), endValue, duration);

        // DOTween Pro's TMP_Text shortcut: fades the text's colour alpha.
        public static Tweener DOFade(this TMP_Text target, float endValue, float duration)
            => To(target, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration);

        // Completes every tween whose target is this component; returns how many.
        public static int DOComplete(this Component target, bool withCallbacks = false)
        {
            int n = 0;
            // withCallbacks is not read here. In DOTween it affects only the internal callbacks of
            // sequences.
            foreach (var t in TweenRunner.tweens.ToArray())
                if (t.active && !t.completed && ReferenceEquals(t.target, target) && t.loops >= 0) { t.DoComplete(); n++; }
            return n;
        }
    }
}
