// Stand-in for FairyGUI: GTweener and EaseType (tweens of UI objects on unscaled time).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    public delegate void GTweenCallback();

    /// <summary>
    /// FairyGUI's EaseType also has Quart, Quint, Expo, Circ, Elastic, Back, Bounce and Custom
    /// curves; only these ten exist in this stub.
    /// </summary>
    public enum EaseType
    {
        Linear,
        SineIn,
        SineOut,
        SineInOut,
        QuadIn,
        QuadOut,
        QuadInOut,
        CubicIn,
        CubicOut,
        CubicInOut
    }

    /// <summary>
    /// Unlike FairyGUI's GTweener, this one has no delay, repeat, time scale or OnUpdate setting
    /// and is not pooled; a finished or killed tweener is simply dropped.
    /// </summary>
    public class GTweener
    {
        internal GObject _target;
        internal float _duration;
        internal float _elapsed;
        internal Action<float> _apply;
        internal EaseType _ease = EaseType.QuadOut;
        internal GTweenCallback _onComplete;
        internal bool _killed;

        public GTweener SetEase(EaseType value)
        {
            _ease = value;
            return this;
        }

        public GTweener OnComplete(GTweenCallback callback)
        {
            _onComplete = callback;
            return this;
        }

        public object target => _target;

        public void Kill(bool complete = false)
        {
            if (_killed) return;
            _killed = true;
            GTween.Remove(this);
            if (complete)
            {
                _apply?.Invoke(1);
                _onComplete?.Invoke();
            }
        }

        internal static float Evaluate(EaseType ease, float t)
        {
            switch (ease)
            {
                case EaseType.SineIn: return 1 - (float)Math.Cos(t * Math.PI / 2);
                case EaseType.SineOut: return (float)Math.Sin(t * Math.PI / 2);
                case EaseType.SineInOut: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1);
                case EaseType.QuadIn: return t * t;
                case EaseType.QuadOut: return t * (2 - t);
                case EaseType.QuadInOut: return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
                case EaseType.CubicIn: return t * t * t;
                case EaseType.CubicOut: { float f = t - 1; return f * f * f + 1; }
                case EaseType.CubicInOut: return t < 0.5f ? 4 * t * t * t : (t - 1) * (2 * t - 2) * (2 * t - 2) + 1;
                default: return t;
            }
        }
    }

    internal static class GTween
    {
        private static readonly List<GTweener> _active = new List<GTweener>();

        internal static GTweener Start(GObject target, float duration, Action<float> apply)
        {
            Ticker.Ensure();
            var t = new GTweener { _target = target, _duration = Math.Max(0, duration), _apply = apply };
            _active.Add(t);
            return t;
        }

        internal static void Remove(GTweener t)
        {
            _active.Remove(t);
        }

        internal static void Kill(GObject target)
        {
            foreach (var t in _active.ToArray())
                if (t._target == target) t.Kill();
        }

        internal static void Update(float dt)
        {
            if (_active.Count == 0) return;
            foreach (var t in _active.ToArray())
            {
                if (t._killed) continue;
                t._elapsed += dt;
                bool done = t._elapsed >= t._duration;
                float p = done ? 1 : GTweener.Evaluate(t._ease, t._elapsed / t._duration);
                try
                {
                    t._apply(p);
                    if (done)
                    {
                        t._killed = true;
                        _active.Remove(t);
                        t._onComplete?.Invoke();
                    }
                }
                catch (Exception e)
                {
                    t._killed = true;
                    _active.Remove(t);
                    Debug.LogException(e);
                }
            }
        }
    }
}
