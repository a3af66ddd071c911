// Stand-in for UniTask (Cysharp.Threading.Tasks): the promise behind a UniTask, the frame-polled waits
// (Delay, WaitUntil, Yield), the loop that polls them from UnityEngine.EngineLoop.Updating, and ToCoroutine's
// yield instruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    // A pending-then-finished operation: succeeded, faulted or canceled. Continuations run when it finishes.
    internal class UniTaskPromise
    {
        enum State { Pending, Succeeded, Faulted, Canceled }

        State m_State;
        ExceptionDispatchInfo m_Error;
        CancellationToken m_CancelToken;
        List<Action> m_Continuations;

        internal bool IsDone => m_State != State.Pending;

        internal static UniTask Canceled(CancellationToken ct)
        {
            var p = new UniTaskPromise();
            p.TrySetCanceled(ct);
            return new UniTask(p);
        }

        internal static UniTask Faulted(Exception e)
        {
            var p = new UniTaskPromise();
            p.TrySetException(e);
            return new UniTask(p);
        }

        internal bool TrySetResult() => Finish(State.Succeeded);

        internal bool TrySetCanceled(CancellationToken ct)
        {
            if (IsDone) return false;
            m_CancelToken = ct;
            return Finish(State.Canceled);
        }

        // An OperationCanceledException makes it canceled rather than faulted, as in UniTask.
        internal bool TrySetException(Exception e)
        {
            if (IsDone) return false;
            if (e is OperationCanceledException oce) return TrySetCanceled(oce.CancellationToken);
            m_Error = ExceptionDispatchInfo.Capture(e);
            return Finish(State.Faulted);
        }

        // Ends the same way as another (finished) promise.
        internal void TrySetFrom(UniTaskPromise other)
        {
            if (other == null || other.m_State == State.Succeeded) TrySetResult();
            else if (other.m_State == State.Canceled) TrySetCanceled(other.m_CancelToken);
            else if (other.m_State == State.Faulted)
            {
                if (IsDone) return;
                m_Error = other.m_Error;
                Finish(State.Faulted);
            }
        }

        // Throws what the operation ended with; nothing when it succeeded.
        internal void GetResult()
        {
            switch (m_State)
            {
                case State.Succeeded: return;
                case State.Faulted: m_Error.Throw(); return;
                case State.Canceled: throw new OperationCanceledException(m_CancelToken);
                default: throw new InvalidOperationException("UniTask is not completed yet; await it instead.");
            }
        }

        // The exception a failed or canceled operation ended with (null if it succeeded).
        internal Exception Error =>
            m_State == State.Faulted ? m_Error.SourceException :
            m_State == State.Canceled ? new OperationCanceledException(m_CancelToken) : null;

        internal void OnCompleted(Action continuation)
        {
            if (continuation == null) return;
            if (IsDone)
            {
                Run(continuation);
                return;
            }
            (m_Continuations ??= new List<Action>()).Add(continuation);
        }

        bool Finish(State state)
        {
            if (IsDone) return false;
            m_State = state;
            var list = m_Continuations;
            m_Continuations = null;
            if (list != null)
                foreach (var c in list) Run(c);
            return true;
        }

        static void Run(Action continuation)
        {
            try { continuation(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Forget(UniTaskPromise promise)
        {
            if (promise == null) return;
            promise.OnCompleted(() =>
            {
                if (promise.m_State == State.Faulted) Debug.LogException(promise.m_Error.SourceException);
            });
        }
    }

    // Something UniTaskLoop polls once a frame until it returns false.
    internal interface ILoopItem
    {
        bool MoveNext();
    }

    // Polls the waits once a frame from the frame loop. Anything added during a frame is first polled in a
    // later frame, so a wait never counts the frame it was started in.
    internal static class UniTaskLoop
    {
        static readonly List<(ILoopItem item, int frame)> s_Items = new List<(ILoopItem, int)>();
        static bool s_Hooked;

        internal static void Add(ILoopItem item)
        {
            // All waits are polled from the single EngineLoop.Updating event, at one point in each
            // frame, whereas UniTask runs its loop items at a chosen PlayerLoopTiming that it
            // injects into Unity's player loop.
            if (!s_Hooked)
            {
                s_Hooked = true;
                EngineLoop.Updating += Update;
            }
            s_Items.Add((item, Time.frameCount));
        }

        static void Update()
        {
            int frame = Time.frameCount;
            int count = s_Items.Count;
            var done = new bool[count];
            bool any = false;
            for (int i = 0; i < count; i++)
            {
                var (item, added) = s_Items[i];
                if (added == frame) continue;
                bool keep;
                try { keep = item.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    keep = false;
                }
                if (!keep) done[i] = any = true;
            }
            if (!any) return;
            // Items added while polling sit after index count and stay.
            int w = 0;
            for (int r = 0; r < s_Items.Count; r++)
                if (r >= count || !done[r]) s_Items[w++] = s_Items[r];
            s_Items.RemoveRange(w, s_Items.Count - w);
        }
    }

    // UniTask.Yield: the continuation runs in the next frame.
    internal sealed class NextFrameItem : ILoopItem
    {
        readonly Action m_Continuation;

        internal NextFrameItem(Action continuation) { m_Continuation = continuation; }

        public bool MoveNext()
        {
            m_Continuation();
            return false;
        }
    }

    // Base of the polled waits: honours the cancellation token (at the next poll, or at once with
    // cancelImmediately).
    internal abstract class PolledPromise : UniTaskPromise, ILoopItem
    {
        readonly CancellationToken m_Token;
        readonly CancellationTokenRegistration m_Registration;

        protected PolledPromise(CancellationToken ct, bool cancelImmediately)
        {
            m_Token = ct;
            if (cancelImmediately && ct.CanBeCanceled)
                m_Registration = ct.Register(() => TrySetCanceled(ct));
            UniTaskLoop.Add(this);
        }

        public bool MoveNext()
        {
            if (IsDone) return false;
            if (m_Token.IsCancellationRequested)
            {
                m_Registration.Dispose();
                TrySetCanceled(m_Token);
                return false;
            }
            bool finished;
            try { finished = Poll(); }
            catch (Exception e)
            {
                m_Registration.Dispose();
                TrySetException(e);
                return false;
            }
            if (!finished) return true;
            m_Registration.Dispose();
            TrySetResult();
            return false;
        }

        // True once the wait is over.
        protected abstract bool Poll();
    }

    internal sealed class DelayPromise : PolledPromise
    {
        readonly float m_Seconds;
        readonly DelayType m_Type;
        readonly double m_StartRealtime;
        float m_Elapsed;

        internal DelayPromise(float seconds, DelayType type, CancellationToken ct, bool cancelImmediately) : base(ct, cancelImmediately)
        {
            m_Seconds = seconds;
            m_Type = type;
            m_StartRealtime = Time.realtimeSinceStartupAsDouble;
        }

        protected override bool Poll()
        {
            switch (m_Type)
            {
                case DelayType.Realtime:
                    return Time.realtimeSinceStartupAsDouble - m_StartRealtime >= m_Seconds;
                case DelayType.UnscaledDeltaTime:
                    m_Elapsed += Time.unscaledDeltaTime;
                    return m_Elapsed >= m_Seconds;
                default:
                    m_Elapsed += Time.deltaTime;
                    return m_Elapsed >= m_Seconds;
            }
        }
    }

    internal sealed class WaitUntilPromise : PolledPromise
    {
        readonly Func<bool> m_Predicate;

        internal WaitUntilPromise(Func<bool> predicate, CancellationToken ct, bool cancelImmediately) : base(ct, cancelImmediately)
        {
            m_Predicate = predicate;
        }

        protected override bool Poll() => m_Predicate();
    }

    // UniTask.ToCoroutine: keeps the coroutine waiting until the task has finished.
    internal sealed class ToCoroutineInstruction : CustomYieldInstruction
    {
        readonly UniTask m_Task;
        readonly Action<Exception> m_ExceptionHandler;
        bool m_Reported;

        internal ToCoroutineInstruction(UniTask task, Action<Exception> exceptionHandler)
        {
            m_Task = task;
            m_ExceptionHandler = exceptionHandler;
        }

        public override bool keepWaiting
        {
            get
            {
                if (!m_Task.IsDone) return true;
                if (m_Reported) return false;
                m_Reported = true;
                var error = m_Task.promise?.Error;
                if (error == null) return false;
                if (m_ExceptionHandler != null)
                {
                    m_ExceptionHandler(error);
                    return false;
                }
                m_Task.promise.GetResult();   // throws into the coroutine
                return false;
            }
        }
    }
}
