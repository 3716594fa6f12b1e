// Stand-in for DOTween's tween manager and its hidden DOTween GameObject: keeps the live tweens and advances them
// each frame from a DontDestroyOnLoad runner (made when the first tween is made, and made again after the host's
// Player.Reset destroys it, which also drops the old tweens), with the scaled Time.deltaTime.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    internal sealed class TweenRunner : MonoBehaviour
    {
        private static TweenRunner instance;
        internal static readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween t)
        {
            if (instance == null)
            {
                tweens.Clear();
                var go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                instance = go.AddComponent<TweenRunner>();
            }
            tweens.Add(t);
        }

        private void Update()
        {
            foreach (var t in tweens.ToArray()) t.Step(Time.deltaTime);
            tweens.RemoveAll(t => !t.active);
        }

        private void OnDestroy()
        {
            if (instance == this) { instance = null; tweens.Clear(); }
        }
    }
}
