// Stand-in for DOTween (DG.Tweening): Tween, Sequence, TweenerCore, the callback/getter/setter delegates and Ease.
// A tween captures its start value on its first update, then each frame sets getter-to-end interpolated on
// its eased progress; OnUpdate runs after every step and OnComplete once it reaches its end. The tweens are
// stepped by TweenRunner (DOTween.cs) in the frame loop.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        InQuad,
        OutQuad,
        InOutQuad,
        OutBounce,
        OutFlash
    }

    public abstract class Tween
    {
        internal object target;
        internal object id;
        internal Ease ease = Ease.OutQuad;          // DOTween's default ease
        internal bool autoKill = true;
        internal bool isIndependentUpdate;          // SetUpdate(true): unscaled time
        internal TweenCallback onComplete, onUpdate;
        internal float duration;
        internal float elapsed;
        internal bool active = true;                // false once killed
        internal bool completed;
        internal bool started;
        internal Sequence sequenceParent;           // set when appended: the sequence drives it from then on

        // First update: read start values.
        internal virtual void Startup() { }

        // Set the tweened value for eased progress e (0..1).
        internal virtual void Apply(float e) { }

        // Reached its end for the first time (before OnComplete).
        internal virtual void Finished() { }

        // A target that is a destroyed Unity object ends the tween (DOTween's safe mode).
        internal virtual bool TargetDestroyed() =>
            target is UnityEngine.Object uo && uo == null;

        // Advance by dt seconds.
        internal void Step(float dt)
        {
            if (!active || completed) return;
            elapsed += dt;
            Goto(elapsed);
        }

        // Move to local time t (clamped to the duration); fires OnUpdate and, at the end, OnComplete.
        internal virtual void Goto(float t)
        {
            if (!active || completed) return;
            if (!started)
            {
                started = true;
                Startup();
            }
            elapsed = Math.Min(t, duration);
            float p = duration <= 0f ? 1f : Math.Clamp(elapsed / duration, 0f, 1f);
            Apply(EaseCurves.Evaluate(ease, p));
            Invoke(onUpdate);
            if (p >= 1f)
            {
                completed = true;
                Finished();
                Invoke(onComplete);
                if (autoKill && sequenceParent == null) Deactivate();
            }
        }

        internal virtual void Deactivate() => active = false;

        // Kill: stops it where it is; with complete, it first jumps to its end (OnComplete runs).
        internal virtual void Kill(bool complete)
        {
            if (!active) return;
            if (complete && !completed) Goto(duration);
            Deactivate();
        }

        internal static void Invoke(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e) { UnityEngine.Debug.LogException(e); }
        }
    }

    // A timeline of appended tweens, one after another.
    public sealed class Sequence : Tween
    {
        readonly List<(float start, Tween tween)> m_Items = new List<(float, Tween)>();

        internal Sequence() { ease = Ease.Linear; }

        internal void Append(Tween t)
        {
            // A tween already running or nested elsewhere can't join; nor can anything once this has started.
            if (t == null || !t.active || t.started || t.sequenceParent != null || t == this || started) return;
            t.sequenceParent = this;
            m_Items.Add((duration, t));
            duration += t.duration;
        }

        internal override bool TargetDestroyed()
        {
            if (base.TargetDestroyed()) return true;
            foreach (var (_, tw) in m_Items)
                if (!tw.completed && tw.TargetDestroyed()) return true;
            return false;
        }

        // The sequence's own time runs linearly; each nested tween eases its own part.
        internal override void Apply(float e)
        {
            foreach (var (start, tw) in m_Items)
            {
                if (elapsed < start) break;
                if (!tw.completed) tw.Goto(elapsed - start);
            }
        }

        internal override void Deactivate()
        {
            active = false;
            foreach (var (_, tw) in m_Items) tw.active = false;
        }
    }

    // DOVirtual.DelayedCall: does nothing for its duration, then calls back.
    internal sealed class DelayedCallTween : Tween
    {
        readonly TweenCallback m_Callback;

        internal DelayedCallTween(float delay, TweenCallback callback)
        {
            duration = Math.Max(0f, delay);
            m_Callback = callback;
            ease = Ease.Linear;
        }

        internal override void Finished() => Invoke(m_Callback);
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    // A tween of one value through a getter and a setter, from the value at its start to endValue.
    public class TweenerCore<T1, T2, TPlugOptions> : DG.Tweening.Tween where TPlugOptions : struct
    {
        // (start, end, eased progress, getter of the current value) -> value to set
        internal delegate T1 Interpolator(T1 start, T2 end, float e, DOGetter<T1> current);

        internal readonly DOGetter<T1> getter;
        internal readonly DOSetter<T1> setter;
        internal readonly T2 endValue;
        internal T1 startValue;
        readonly Interpolator m_Interpolate;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, Interpolator interpolate)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = Math.Max(0f, duration);
            m_Interpolate = interpolate;
        }

        internal override void Startup() => startValue = getter();

        internal override void Apply(float e) => setter(m_Interpolate(startValue, endValue, e, getter));
    }
}

namespace DG.Tweening.Plugins.Options
{
    // The option kinds named by the TweenerCore types DOTween.To and the shortcuts return.
    public struct NoOptions { }

    public struct FloatOptions { }

    public struct VectorOptions { }
}
