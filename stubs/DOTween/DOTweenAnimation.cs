// Stand-in for DOTween Pro's DOTweenAnimation component (DG.Tweening): a tween of its own GameObject described by
// fields (type, end value, duration, delay, ease, loops, autoPlay, autoKill), addressed by id. The tween is made
// once the object is live, on Start or when first asked for (so fields set right after AddComponent count), with the
// GameObject as target; autoPlay starts it, and once killed `tween` is null, as in DOTween Pro. Its onComplete event
// (persistent calls from the prefab description, e.g. { "m_PersistentCalls": [ { "target": ".", "methodName": "DestroySelf" } ] })
// runs when the tween completes, unless code has set the tween's own OnComplete since.
using System;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
    public enum DOTweenAnimationType { None, Move, LocalMove, Rotate, LocalRotate, Scale, Color, Fade }
}

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public DOTweenAnimationType animationType;
        public string id = "";
        public float duration = 1f;
        public float delay;
        public Ease easeType = Ease.OutQuad;
        public int loops = 1;
        public LoopType loopType = LoopType.Restart;
        public bool isRelative;
        public bool autoPlay = true;
        public bool autoKill = true;
        public Vector3 endValueV3;
        public float endValueFloat;
        public Color endValueColor = new Color(1f, 1f, 1f, 1f);
        public UnityEvent onComplete = new UnityEvent();

        [NonSerialized] private Tween made;
        [NonSerialized] private bool live, created;

        public Tween tween
        {
            get { Create(); return made; }
        }

        private void Awake() => live = true;
        private void Start() => Create();

        private void OnDestroy()
        {
            if (made != null) made.DoKill();
            made = null;
        }

        public void DORestart(bool fromHere = false)
        {
            Tween t = tween;
            if (t == null) return;
            t.DoRewind(true);
            t.DoPlay(false);
        }

        private void Create()
        {
            if (created || !live) return;
            created = true;
            Transform tr = transform;
            Tweener t;
            switch (animationType)
            {
                case DOTweenAnimationType.Move: t = tr.DOMove(endValueV3, duration); break;
                case DOTweenAnimationType.LocalMove: t = tr.DOLocalMove(endValueV3, duration); break;
                case DOTweenAnimationType.Rotate:
                    t = ShortcutExtensions.To(tr, () => tr.eulerAngles, v => tr.eulerAngles = v, endValueV3, duration); break;
                case DOTweenAnimationType.LocalRotate:
                    t = ShortcutExtensions.To(tr, () => tr.localEulerAngles, v => tr.localEulerAngles = v, endValueV3, duration); break;
                case DOTweenAnimationType.Scale:
                    t = ShortcutExtensions.To(tr, () => tr.localScale, v => tr.localScale = v, endValueV3, duration); break;
                case DOTweenAnimationType.Color: t = ColorTween(false); break;
                case DOTweenAnimationType.Fade: t = ColorTween(true); break;
                default: return;
            }
            if (t == null) return;
            t.target = gameObject;
            t.delay = delay;
            t.ease = easeType;
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            t.relative = isRelative;
            t.autoKill = autoKill;
            t.playing = autoPlay;
            t.onKill = () => made = null;
            t.onComplete = onComplete.Invoke;
            made = t;
        }

        // Colour or alpha of the graphic, text or sprite on this object (a CanvasGroup's alpha for a fade).
        private Tweener ColorTween(bool fade)
        {
            Func<Color> get;
            Action<Color> set;
            var graphic = GetComponent<Graphic>();
            var sprite = GetComponent<SpriteRenderer>();
            var group = GetComponent<CanvasGroup>();
            if (fade && group != null)
                return ShortcutExtensions.To(gameObject, () => group.alpha, a => group.alpha = a, endValueFloat, duration);
            if (graphic != null) { get = () => graphic.color; set = c => graphic.color = c; }
            else if (sprite != null) { get = () => sprite.color; set = c => sprite.color = c; }
            else return null;
            if (!fade) return ShortcutExtensions.To(gameObject, get, set, endValueColor, duration);
            return ShortcutExtensions.To(gameObject, () => get().a, a => { Color c = get(); c.a = a; set(c); }, endValueFloat, duration);
        }
    }
}
