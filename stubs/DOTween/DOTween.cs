// Stand-in for the DOTween package: tweens that really move their value over the engine's scaled
// time (default ease OutQuad), run once a frame by Host; a tween whose target is destroyed stops.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Tweens sit in one static list that Host's tween pass advances each frame on scaled time.
    /// Each tween reads its start value on its first update and leaves the list when it finishes,
    /// when it is killed or when its target is destroyed. Only two eases and two rotate modes exist
    /// here, where DOTween defines many more.
    /// </summary>
    public enum Ease { Linear, OutQuad }
    public enum RotateMode { Fast, FastBeyond360 }

    public class Tweener
    {
        static readonly List<Tweener> running = new List<Tweener>();
        readonly UnityEngine.Object target;
        readonly float duration;
        readonly Func<bool, Action<float>> setup;
        Action<float> apply;
        float elapsed;
        Ease ease = Ease.OutQuad;
        bool relative;
        Action onComplete;

        static Tweener()
        {
            Host.tweens += Update;
            Host.reset += running.Clear;
        }

        // setup reads the start value when the tween starts and returns what sets the value at a
        // given eased fraction; its argument says whether the end value is relative to the start.
        internal Tweener(UnityEngine.Object target, float duration, Func<bool, Action<float>> setup)
        {
            this.target = target; this.duration = duration; this.setup = setup;
            running.Add(this);
        }

        public Tweener SetEase(Ease e) { ease = e; return this; }
        public Tweener SetRelative() { relative = true; return this; }
        public Tweener OnComplete(Action action) { onComplete = action; return this; }
        /// <summary>
        /// Kill takes no complete argument here, unlike DOTween's Kill(bool complete = false), so
        /// it never jumps a tween to its end value.
        /// </summary>
        public void Kill() => running.Remove(this);
        internal static int Kill(UnityEngine.Object target) => running.RemoveAll(t => t.target == target);

        static void Update()
        {
            foreach (var t in running.ToArray())
            {
                if (!running.Contains(t)) continue;
                if (!t.target) { t.Kill(); continue; }
                t.apply ??= t.setup(t.relative);
                t.elapsed += Time.deltaTime;
                float f = t.duration <= 0 ? 1 : Mathf.Clamp01(t.elapsed / t.duration);
                t.apply(t.ease == Ease.Linear ? f : f * (2 - f));
                if (f < 1) continue;
                t.Kill();
                try { t.onComplete?.Invoke(); } catch (Exception e) { UnityEngine.Debug.LogException(e); }
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static int DOKill(this Component target) => Tweener.Kill(target);

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            new Tweener(target, duration, rel => { float a = target.alpha, b = rel ? a + endValue : endValue; return f => target.alpha = Mathf.Lerp(a, b, f); });

        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            new Tweener(target, duration, rel =>
            {
                float a = target.color.a, b = rel ? a + endValue : endValue;
                return f => { var c = target.color; c.a = Mathf.Lerp(a, b, f); target.color = c; };
            });

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) =>
            new Tweener(target, duration, rel =>
            {
                float a = target.localPosition.x, b = rel ? a + endValue : endValue;
                return f => { var p = target.localPosition; p.x = Mathf.Lerp(a, b, f); target.localPosition = p; };
            });

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            new Tweener(target, duration, rel => { var a = target.localPosition; var b = rel ? a + endValue : endValue; return f => target.localPosition = Vector3.Lerp(a, b, f); });

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration) =>
            new Tweener(target, duration, rel =>
            {
                Vector3 a = target.anchoredPosition, b = rel ? a + (Vector3)endValue : (Vector3)endValue;
                return f => target.anchoredPosition = Vector3.Lerp(a, b, f);
            });

        // Fast takes the shortest way to the end rotation; FastBeyond360 moves the Euler angles
        // themselves, so a relative 360 makes a full turn.
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            new Tweener(target, duration, rel =>
            {
                if (mode == RotateMode.FastBeyond360)
                {
                    var a = target.localEulerAngles; var b = rel ? a + endValue : endValue;
                    return f => target.localEulerAngles = Vector3.Lerp(a, b, f);
                }
                var qa = target.localRotation;
                var qb = rel ? qa * Quaternion.Euler(endValue) : Quaternion.Euler(endValue);
                return f => target.localRotation = Quaternion.Slerp(qa, qb, f);
            });

        public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration) =>
            new Tweener(target, duration, rel =>
            {
                var qa = target.rotation;
                var qb = Quaternion.LookRotation(towards - target.position);
                return f => target.rotation = Quaternion.Slerp(qa, qb, f);
            });
    }
}
