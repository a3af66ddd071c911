// Stand-in for DOTween (DG.Tweening): DOTween.To/Sequence/Kill, DOVirtual.DelayedCall, the shortcut, settings
// and control extensions the game calls, the ease curves, and TweenRunner, which steps every running tween
// once a frame from UnityEngine.EngineLoop.Updating: on scaled time (Time.deltaTime), or on unscaled time
// after SetUpdate(true). Tweens are not recycled; a killed one stays dead.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static TweenerCore<double, double, NoOptions> To(DOGetter<double> getter, DOSetter<double> setter, double endValue, float duration) =>
            TweenRunner.Add(new TweenerCore<double, double, NoOptions>(getter, setter, endValue, duration,
                (s, e, p, _) => s + (e - s) * p));

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            TweenRunner.Add(new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration,
                (s, e, p, _) => s + (e - s) * p));

        public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) =>
            TweenRunner.Add(new TweenerCore<Vector2, Vector2, VectorOptions>(getter, setter, endValue, duration,
                (s, e, p, _) => TweenMath.Lerp(s, e, p)));

        public static Sequence Sequence() => TweenRunner.Add(new Sequence());

        // Kills every running tween whose target or id is targetOrId; returns how many. Tweens nested in a
        // Sequence are the sequence's business and aren't matched on their own.
        public static int Kill(object targetOrId, bool complete = false) => TweenRunner.Kill(targetOrId, complete, true);
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var t = TweenRunner.Add(new DelayedCallTween(delay, callback));
            t.isIndependentUpdate = ignoreTimeScale;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Targeted(target, new TweenerCore<Vector3, Vector3, VectorOptions>(() => target.position, v => target.position = v,
                endValue, duration, (s, e, p, _) => TweenMath.Snap(TweenMath.Lerp(s, e, p), snapping)));

        // One axis: the other two keep whatever the position is at each step.
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            Targeted(target, new TweenerCore<Vector3, Vector3, VectorOptions>(() => target.position, v => target.position = v,
                new Vector3(endValue, 0f, 0f), duration, (s, e, p, cur) =>
                {
                    var v = cur();
                    v.x = TweenMath.Snap(s.x + (e.x - s.x) * p, snapping);
                    return v;
                }));

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            Targeted(target, new TweenerCore<Vector3, Vector3, VectorOptions>(() => target.position, v => target.position = v,
                new Vector3(0f, endValue, 0f), duration, (s, e, p, cur) =>
                {
                    var v = cur();
                    v.y = TweenMath.Snap(s.y + (e.y - s.y) * p, snapping);
                    return v;
                }));

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration) =>
            Targeted(target, new TweenerCore<Vector3, Vector3, VectorOptions>(() => target.localScale, v => target.localScale = v,
                endValue, duration, (s, e, p, _) => TweenMath.Lerp(s, e, p)));

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            Targeted(target, new TweenerCore<Vector2, Vector2, VectorOptions>(() => target.anchoredPosition, v => target.anchoredPosition = v,
                endValue, duration, (s, e, p, _) => TweenMath.Snap(TweenMath.Lerp(s, e, p), snapping)));

        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration) =>
            Targeted(target, new TweenerCore<float, float, FloatOptions>(() => target.alpha, v => target.alpha = v,
                endValue, duration, (s, e, p, _) => s + (e - s) * p));

        // Kills the tweens whose target is this component (not ones that merely use it as an id).
        public static int DOKill(this Component target, bool complete = false) => TweenRunner.Kill(target, complete, false);

        static T Targeted<T>(Component target, T t) where T : Tween
        {
            t.target = target;
            return TweenRunner.Add(t);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s != null && s.active) s.Append(t);
            return s;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onComplete = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onUpdate = action;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
        {
            if (t != null && t.active) t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null && t.active) t.ease = ease;
            return t;
        }

        public static T SetId<T>(this T t, object objectId) where T : Tween
        {
            if (t != null && t.active) t.id = objectId;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            if (t != null && t.active) t.target = target;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            if (t != null && t.active) t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }
    }

    public static class TweenExtensions
    {
        // Kill(false) stops the tween where it is and OnComplete never runs; Kill(true) completes it first.
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active) return;
            if (t.sequenceParent != null)
            {
                Debug.LogWarning("DOTween: a tween nested in a Sequence can't be killed on its own; kill the Sequence.");
                return;
            }
            t.Kill(complete);
        }

        // Yields (in a coroutine) until the tween has completed or been killed.
        public static CustomYieldInstruction WaitForCompletion(this Tween t) => new WaitForTweenCompletion(t);
    }

    internal sealed class WaitForTweenCompletion : CustomYieldInstruction
    {
        readonly Tween m_Tween;

        internal WaitForTweenCompletion(Tween t) { m_Tween = t; }

        public override bool keepWaiting => m_Tween != null && m_Tween.active && !m_Tween.completed;
    }

    // The running tweens, stepped once a frame in the frame loop.
    internal static class TweenRunner
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();
        static bool s_Hooked;

        internal static T Add<T>(T t) where T : Tween
        {
            if (!s_Hooked)
            {
                s_Hooked = true;
                EngineLoop.Updating += Update;
            }
            s_Tweens.Add(t);
            return t;
        }

        static bool Running(Tween t) => t.active && t.sequenceParent == null;

        // Tweens created while this runs wait for the next frame.
        static void Update()
        {
            int count = s_Tweens.Count;
            for (int i = 0; i < count; i++)
            {
                var t = s_Tweens[i];
                if (!Running(t) || t.completed) continue;
                if (t.TargetDestroyed())
                {
                    t.Deactivate();
                    continue;
                }
                try
                {
                    t.Step(t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
                }
                catch (Exception e)
                {
                    // A getter or setter failed (its object is gone): that tween ends, the others go on.
                    Debug.LogWarning("DOTween: a tween was killed because it threw: " + e.Message);
                    t.Deactivate();
                }
            }
            s_Tweens.RemoveAll(t => !Running(t));
        }

        internal static int Kill(object targetOrId, bool complete, bool matchId)
        {
            if (targetOrId == null) return 0;
            int killed = 0;
            foreach (var t in s_Tweens.ToArray())
            {
                if (!Running(t)) continue;
                bool match = Equals(t.target, targetOrId) || (matchId && Equals(t.id, targetOrId));
                if (!match) continue;
                t.Kill(complete);
                killed++;
            }
            return killed;
        }
    }

    internal static class TweenMath
    {
        internal static Vector2 Lerp(Vector2 a, Vector2 b, float p) => new Vector2(a.x + (b.x - a.x) * p, a.y + (b.y - a.y) * p);

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float p) =>
            new Vector3(a.x + (b.x - a.x) * p, a.y + (b.y - a.y) * p, a.z + (b.z - a.z) * p);

        internal static float Snap(float v, bool snapping) => snapping ? (float)Math.Round(v) : v;

        internal static Vector2 Snap(Vector2 v, bool snapping) => snapping ? new Vector2(Snap(v.x, true), Snap(v.y, true)) : v;

        internal static Vector3 Snap(Vector3 v, bool snapping) =>
            snapping ? new Vector3(Snap(v.x, true), Snap(v.y, true), Snap(v.z, true)) : v;
    }

    // The ease curves: progress p (0..1) to eased progress.
    internal static class EaseCurves
    {
        /// <summary>
        /// A fixed two flashes. DOTween takes the flash count from the overshoot argument of
        /// SetEase, an overload this stub does not have.
        /// </summary>
        const int FlashCount = 2;

        internal static float Evaluate(Ease ease, float p)
        {
            switch (ease)
            {
                case Ease.Linear: return p;
                case Ease.InQuad: return p * p;
                case Ease.OutQuad: return p * (2f - p);
                case Ease.InOutQuad: return p < 0.5f ? 2f * p * p : 1f - 2f * (1f - p) * (1f - p);
                case Ease.OutBounce: return OutBounce(p);
                case Ease.OutFlash:
                {
                    // Flashes to the end and back FlashCount times while closing in on it, fast first.
                    float rest = 1f - p;
                    return 1f - rest * rest * Math.Abs((float)Math.Cos(Math.PI * FlashCount * p));
                }
                default: return p;
            }
        }

        static float OutBounce(float p)
        {
            const float n = 7.5625f, d = 2.75f;
            if (p < 1f / d) return n * p * p;
            if (p < 2f / d) { p -= 1.5f / d; return n * p * p + 0.75f; }
            if (p < 2.5f / d) { p -= 2.25f / d; return n * p * p + 0.9375f; }
            p -= 2.625f / d;
            return n * p * p + 0.984375f;
        }
    }
}
