// Stand-in for the DOTween plug-in (DG.Tweening): tweens on frame time that move their target's value from its start
// to the end value over the duration (linearly), end exactly on the end value and call OnComplete; punches end where they began.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        Unset,
        Linear,
        InOutQuad,
        OutBack,
        OutElastic,
        OutBounce
    }

    public enum RotateMode
    {
        Fast,
        WorldAxisAdd
    }

    public delegate void TweenCallback();

    public class Tween
    {
        internal float duration;
        internal float elapsed;
        internal bool started;
        internal bool active = true;
        internal bool relative;
        internal UnityEngine.Object target;
        internal Action<bool> start;
        internal Action<float> apply;
        internal TweenCallback onComplete;

        // Moves the tween to the given time from its start; true once it is complete.
        internal virtual bool Goto(float time)
        {
            if (!started)
            {
                started = true;
                start?.Invoke(relative);
            }
            elapsed = Math.Min(time, duration);
            apply?.Invoke(duration <= 0 ? 1f : elapsed / duration);
            return elapsed >= duration;
        }

        internal void Complete()
        {
            active = false;
            onComplete?.Invoke();
        }
    }

    public class Tweener : Tween
    {
    }

    public class Sequence : Tween
    {
        private readonly List<(float at, Tween tween)> children = new List<(float, Tween)>();

        public Sequence Append(Tween tween)
        {
            return Insert(duration, tween);
        }

        public Sequence Insert(float atPosition, Tween tween)
        {
            DOTween.tweens.Remove(tween);
            children.Add((atPosition, tween));
            duration = Math.Max(duration, atPosition + tween.duration);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        internal override bool Goto(float time)
        {
            elapsed = Math.Min(time, duration);
            foreach ((float at, Tween tween) in children)
            {
                if (elapsed >= at && tween.active && (ReferenceEquals(tween.target, null) || tween.target != null))
                {
                    if (tween.Goto(elapsed - at))
                    {
                        tween.Complete();
                    }
                }
            }
            return elapsed >= duration;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        public static Sequence Sequence()
        {
            Sequence sequence = new Sequence();
            tweens.Add(sequence);
            return sequence;
        }

        internal static T Play<T>(T tween) where T : Tween
        {
            tweens.Add(tween);
            return tween;
        }

        internal static void Update(float deltaTime)
        {
            foreach (Tween tween in tweens.ToList())
            {
                if (!tween.active)
                {
                    tweens.Remove(tween);
                    continue;
                }
                if (!ReferenceEquals(tween.target, null) && tween.target == null)
                {
                    tween.active = false;
                    tweens.Remove(tween);
                    continue;
                }
                if (tween.Goto(tween.elapsed + deltaTime))
                {
                    tweens.Remove(tween);
                    tween.Complete();
                }
            }
        }

        // For the host: drops every tween.
        public static void KillAll()
        {
            // DOTween's KillAll takes a complete flag and returns how many tweens were killed;
            // this stub takes no flag and returns nothing.
            foreach (Tween tween in tweens)
            {
                tween.active = false;
            }
            tweens.Clear();
        }
    }

    public static class TweenExtensions
    {
        public static bool IsActive(this Tween tween)
        {
            return tween.active;
        }

        public static bool IsPlaying(this Tween tween)
        {
            return tween.active;
        }

        public static void Kill(this Tween tween, bool complete = false)
        {
            if (!tween.active)
            {
                return;
            }
            DOTween.tweens.Remove(tween);
            if (complete)
            {
                tween.Goto(tween.duration);
                tween.Complete();
            }
            tween.active = false;
        }
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// The ease is ignored here, so every tween stays linear; DOTween applies the ease and uses
        /// OutQuad when none is set.
        /// </summary>
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            return tween;
        }

        /// <summary>
        /// Ignored here; in DOTween, true runs the tween on unscaled time, unaffected by
        /// Time.timeScale.
        /// </summary>
        public static T SetUpdate<T>(this T tween, bool isIndependentUpdate) where T : Tween
        {
            return tween;
        }

        public static T SetRelative<T>(this T tween, bool isRelative = true) where T : Tween
        {
            tween.relative = isRelative;
            return tween;
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        private static Tweener To(UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            Vector3 from = default;
            Vector3 to = endValue;
            Tweener tween = new Tweener { target = target, duration = duration };
            tween.start = relative =>
            {
                from = getter();
                to = relative ? from + endValue : endValue;
            };
            tween.apply = t => setter(Vector3.Lerp(from, to, t));
            return DOTween.Play(tween);
        }

        private static Tweener Punch(UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 punch, float duration)
        {
            Vector3 from = default;
            Tweener tween = new Tweener { target = target, duration = duration };
            tween.start = relative => from = getter();
            tween.apply = t => setter(t >= 1f ? from : from + punch * ((float)Math.Sin(Math.PI * t) * (1f - t)));
            return DOTween.Play(tween);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, Vector3.one * endValue, duration);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, () => target.position, v => target.position = v, endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return To(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return To(target, () => new Vector3(target.localPosition.x, 0, 0), v => target.localPosition = new Vector3(v.x, target.localPosition.y, target.localPosition.z), new Vector3(endValue, 0, 0), duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return To(target, () => new Vector3(0, target.localPosition.y, 0), v => target.localPosition = new Vector3(target.localPosition.x, v.y, target.localPosition.z), new Vector3(0, endValue, 0), duration);
        }

        /// <summary>
        /// Tweens localEulerAngles here, whereas DOTween's DORotate tweens the world rotation;
        /// WorldAxisAdd here only adds the end value to the starting angles.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Tweener tween = To(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration);
            tween.relative = mode == RotateMode.WorldAxisAdd;
            return tween;
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return DORotate(target, endValue, duration, mode);
        }

        /// <summary>
        /// Vibrato and elasticity are ignored; this stub applies one damped sine swing, while
        /// DOTween shapes the shake with them.
        /// </summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return Punch(target, () => target.localScale, v => target.localScale = v, punch, duration);
        }

        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false)
        {
            return Punch(target, () => target.localPosition, v => target.localPosition = v, punch, duration);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return To(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration);
        }

        public static Tweener DOAnchorPos3D(this RectTransform target, Vector3 endValue, float duration)
        {
            return To(target, () => target.anchoredPosition3D, v => target.anchoredPosition3D = v, endValue, duration);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return To(target, () => new Vector3(target.alpha, 0, 0), v => target.alpha = v.x, new Vector3(endValue, 0, 0), duration);
        }
    }
}
