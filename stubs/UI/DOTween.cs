// Stand-in for DOTween (DG.Tweening): a tween lands on its end value once its duration has passed on the simulated clock.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal UnityEngine.Object target;
        internal Action land;
        internal float endTime;
        internal TweenCallback onComplete;
    }

    public class Tweener : Tween { }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return TweenRunner.Add(target, duration, () => target.localScale = endValue);
        }

        // A punch shakes around the current scale and ends where it started.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            // vibrato and elasticity are ignored: the scale only jumps back to its starting value
            // once the duration passes, whereas DOTween shakes it in between.
            Vector3 start = target.localScale;
            return TweenRunner.Add(target, duration, () => target.localScale = start);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return TweenRunner.Add(target, duration, () => target.position = endValue);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return TweenRunner.Add(target, duration, () =>
            {
                Vector3 p = target.localPosition;
                p.x = endValue;
                target.localPosition = p;
            });
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return TweenRunner.Add(target, duration, () => target.alpha = endValue);
        }
    }

    // Keeps the running tweens and lands them from the Update of a hidden kept object "[DOTween]".
    internal class TweenRunner : MonoBehaviour
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static TweenRunner runner;

        static TweenRunner()
        {
            Engine.OnBoot += () => { tweens.Clear(); runner = null; };
        }

        internal static Tweener Add(UnityEngine.Object target, float duration, Action land)
        {
            if (!runner)
            {
                var go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                runner = go.AddComponent<TweenRunner>();
            }
            // Until endTime the target keeps its old value and then takes the end value at once;
            // DOTween instead changes it every frame along an ease.
            var t = new Tweener { target = target, land = land, endTime = Time.time + duration };
            tweens.Add(t);
            return t;
        }

        void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.target) { tweens.Remove(t); continue; }
                if (Time.time < t.endTime) continue;
                tweens.Remove(t);
                t.land();
                t.onComplete?.Invoke();
            }
        }
    }
}
