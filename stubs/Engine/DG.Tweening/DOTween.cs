// Stand-in for DOTween: each tween moves its value linearly to the end value over its duration in the frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Unset, Linear, InQuad, OutQuad, InOutQuad, InBack, OutBack, InOutBack }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public class Tween
    {
        internal Action<float> apply;
        internal float duration, elapsed;
        internal UnityEngine.Object target;
        internal Action onComplete;
        public bool IsActive() => !done;
        internal bool done;
        public void Kill() => done = true;
    }
    public class Tweener : Tween { }

    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// The ease is ignored, so every tween here moves linearly; DOTween itself applies the
        /// chosen ease.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;
        public static T OnComplete<T>(this T t, Action action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class DOTween
    {
        static readonly List<Tween> running = new List<Tween>();
        static bool hooked;

        internal static Tweener Start(UnityEngine.Object target, float duration, Action<float> apply)
        {
            if (!hooked) { hooked = true; Runtime.LateFrame += Update; }
            var t = new Tweener { apply = apply, duration = duration, target = target };
            if (duration <= 0) { apply(1f); t.done = true; return t; }
            apply(0f);
            running.Add(t);
            return t;
        }

        static void Update()
        {
            foreach (var t in running.ToArray())
            {
                if (t.done || t.target == null) { running.Remove(t); continue; }
                t.elapsed += Time.deltaTime;
                float k = Math.Min(1f, t.elapsed / t.duration);
                t.apply(k);
                if (k >= 1f) { t.done = true; running.Remove(t); t.onComplete?.Invoke(); }
            }
        }

        /// <summary>
        /// Tweens dropped here keep IsActive true, whereas DOTween reports killed tweens as
        /// inactive.
        /// </summary>
        public static int KillAll() { int n = running.Count; running.Clear(); return n; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform t, Vector3 end, float duration)
        {
            Vector3 from = t.localScale;
            return DOTween.Start(t, duration, k => t.localScale = Vector3.Lerp(from, end, k));
        }
        public static Tweener DOScale(this Transform t, float end, float duration) => t.DOScale(new Vector3(end, end, end), duration);
        public static Tweener DOLocalMove(this Transform t, Vector3 end, float duration)
        {
            Vector3 from = t.localPosition;
            return DOTween.Start(t, duration, k => t.localPosition = Vector3.Lerp(from, end, k));
        }
        /// <summary>
        /// The mode is ignored and angles blend component by component; DOTween's Fast mode takes
        /// the shortest way round.
        /// </summary>
        public static Tweener DORotate(this Transform t, Vector3 end, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 from = t.eulerAngles;
            return DOTween.Start(t, duration, k => t.eulerAngles = k >= 1f ? end : from + (end - from) * k);
        }
        public static Tweener DOFade(this UnityEngine.UI.Graphic g, float end, float duration)
        {
            float from = g.color.a;
            return DOTween.Start(g, duration, k => g.color = new Color(g.color.r, g.color.g, g.color.b, from + (end - from) * k));
        }
    }
}
