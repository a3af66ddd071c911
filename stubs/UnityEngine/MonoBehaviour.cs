// Stand-in for UnityEngine: MonoBehaviour, coroutines (Coroutine, YieldInstruction, WaitForSeconds,
// WaitForSecondsRealtime, WaitForEndOfFrame, WaitForFixedUpdate, CustomYieldInstruction) and Invoke timers.
// A coroutine runs its first step inside StartCoroutine. It may yield: null or any unknown object (next frame,
// after Update), WaitForSeconds (scaled time), WaitForSecondsRealtime and any CustomYieldInstruction (polled each
// frame until keepWaiting is false), WaitForEndOfFrame, WaitForFixedUpdate, a nested IEnumerator (run inside
// this one) or a Coroutine (resumes as soon as that one ends). Coroutines stop when their object is deactivated
// or destroyed (not when the behaviour is only disabled); an exception ends the coroutine and is logged.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_AwakeCalled, m_StartCalled, m_StartQueued;
        [NonSerialized] internal long m_Seq;
        [NonSerialized] internal List<Coroutine> m_Coroutines;

        /// <summary>
        /// Only the IEnumerator form exists here; Unity also starts a coroutine from a method name
        /// given as a string.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: routine is null");
                return null;
            }
            if (m_Destroyed || m_GameObject == null || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            (m_Coroutines ??= new List<Coroutine>()).Add(c);
            CoroutineRunner.Add(c);
            c.Advance();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null || routine.m_Owner != this) return;
            routine.Stop();
        }

        public void StopCoroutine(IEnumerator routine)
        {
            if (routine == null || m_Coroutines == null) return;
            foreach (var c in m_Coroutines.ToArray())
                if (c.m_Root == routine) c.Stop();
        }

        public void StopAllCoroutines()
        {
            if (m_Coroutines == null) return;
            foreach (var c in m_Coroutines.ToArray()) c.Stop();
        }

        public void Invoke(string methodName, float time) => InvokeTimers.Add(this, methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            InvokeTimers.Add(this, methodName, time, repeatRate);

        public void CancelInvoke() => InvokeTimers.Cancel(this, null);

        public void CancelInvoke(string methodName) => InvokeTimers.Cancel(this, methodName);

        public bool IsInvoking() => InvokeTimers.IsInvoking(this, null);

        public bool IsInvoking(string methodName) => InvokeTimers.IsInvoking(this, methodName);
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    // Polled like a nested enumerator: MoveNext() is keepWaiting.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double m_WaitUntil = -1;

        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntil < 0) m_WaitUntil = Time.realtimeSinceStartupAsDouble + waitTime;
                bool wait = Time.realtimeSinceStartupAsDouble < m_WaitUntil;
                if (!wait) Reset();
                return wait;
            }
        }

        public override void Reset() => m_WaitUntil = -1;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Root;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal CoroutineRunner.Wait m_Wait;
        internal double m_Until;
        internal int m_ReadyFrame;
        List<Coroutine> m_Waiters;
        bool m_Running;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Root = routine;
            m_Stack.Push(routine);
        }

        internal void Stop()
        {
            if (m_Done) return;
            m_Done = true;
            m_Stack.Clear();
            m_Owner.m_Coroutines?.Remove(this);
            var waiters = m_Waiters;
            m_Waiters = null;
            if (waiters != null)
                foreach (var w in waiters)
                    if (!w.m_Done && w.m_Wait == CoroutineRunner.Wait.Coroutine) w.Advance();
        }

        // Runs the coroutine until its next yield (or its end).
        internal void Advance()
        {
            if (m_Done || m_Running) return;
            m_Running = true;
            try
            {
                while (!m_Done)
                {
                    if (m_Stack.Count == 0)
                    {
                        m_Running = false;
                        Stop();
                        return;
                    }
                    var top = m_Stack.Peek();
                    bool moved;
                    try { moved = top.MoveNext(); }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        m_Running = false;
                        Stop();
                        return;
                    }
                    if (m_Done) return;
                    if (!moved)
                    {
                        m_Stack.Pop();
                        continue;
                    }
                    object y = top.Current;
                    switch (y)
                    {
                        case WaitForSeconds w:
                            m_Wait = CoroutineRunner.Wait.NextFrame;
                            m_Until = Time.timeAsDouble + w.m_Seconds;
                            m_ReadyFrame = Time.frameCount + 1;
                            return;
                        case WaitForEndOfFrame _:
                            m_Wait = CoroutineRunner.Wait.EndOfFrame;
                            m_ReadyFrame = CoroutineRunner.InEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
                            return;
                        case WaitForFixedUpdate _:
                            m_Wait = CoroutineRunner.Wait.FixedUpdate;
                            m_ReadyFrame = 0;
                            return;
                        case Coroutine other:
                            if (other.m_Done || other == this) continue;
                            m_Wait = CoroutineRunner.Wait.Coroutine;
                            (other.m_Waiters ??= new List<Coroutine>()).Add(this);
                            return;
                        case IEnumerator nested:
                            m_Stack.Push(nested);
                            continue;
                        default:
                            m_Wait = CoroutineRunner.Wait.NextFrame;
                            m_Until = 0;
                            m_ReadyFrame = Time.frameCount + 1;
                            return;
                    }
                }
            }
            finally { m_Running = false; }
        }
    }

    internal static class CoroutineRunner
    {
        internal enum Wait { NextFrame, EndOfFrame, FixedUpdate, Coroutine }

        static readonly List<Coroutine> s_All = new List<Coroutine>();
        internal static bool InEndOfFrame;

        internal static void Add(Coroutine c) => s_All.Add(c);

        internal static void Resume(Wait kind)
        {
            s_All.RemoveAll(c => c.m_Done);
            foreach (var c in s_All.ToArray())
            {
                if (c.m_Done || c.m_Wait != kind) continue;
                if (kind == Wait.NextFrame && (Time.frameCount < c.m_ReadyFrame || Time.timeAsDouble < c.m_Until)) continue;
                if (kind == Wait.EndOfFrame && Time.frameCount < c.m_ReadyFrame) continue;
                c.Advance();
            }
        }

        internal static void EndOfFrame()
        {
            InEndOfFrame = true;
            try { Resume(Wait.EndOfFrame); }
            finally { InEndOfFrame = false; }
        }
    }

    // Invoke / InvokeRepeating: scaled time, run after Update with the coroutines.
    internal static class InvokeTimers
    {
        sealed class Timer
        {
            public MonoBehaviour Target;
            public string Method;
            public double Due;
            public float Repeat;
        }

        static readonly List<Timer> s_Timers = new List<Timer>();

        internal static void Add(MonoBehaviour target, string method, float time, float repeat) =>
            s_Timers.Add(new Timer { Target = target, Method = method, Due = Time.timeAsDouble + time, Repeat = repeat });

        internal static void Cancel(MonoBehaviour target, string method) =>
            s_Timers.RemoveAll(t => t.Target == (object)target && (method == null || t.Method == method));

        internal static bool IsInvoking(MonoBehaviour target, string method) =>
            s_Timers.Exists(t => t.Target == (object)target && (method == null || t.Method == method));

        internal static void Run()
        {
            foreach (var t in s_Timers.ToArray())
            {
                if (t.Due > Time.timeAsDouble + 1e-9) continue;
                var b = t.Target;
                if (b.m_Destroyed)
                {
                    s_Timers.Remove(t);
                    continue;
                }
                // A repeat rate of zero or less turns an InvokeRepeating timer into a one-shot
                // here, while Unity's InvokeRepeating refuses such a rate with an exception.
                if (t.Repeat > 0f) t.Due += t.Repeat;
                else s_Timers.Remove(t);
                if (!b.m_GameObject.activeInHierarchy) continue;
                var msg = Messages.ByName(b.GetType(), t.Method);
                if (msg == null) Debug.LogError($"Trying to Invoke method: {b.GetType().Name}.{t.Method} couldn't be called.");
                else Messages.Call(b, msg);
            }
        }
    }
}
