// Stand-in for UniTask (Cysharp.Threading.Tasks): UniTask and UniTaskVoid as awaitables, Delay/WaitUntil/Yield,
// Forget, ToCoroutine, AttachExternalCancellation and UniTaskCompletionSource<T>. Everything is single-threaded:
// waits are polled by UniTaskLoop from UnityEngine.EngineLoop.Updating and measured in the simulated Time;
// a finished task runs its continuations at once, on the main thread, inside the frame loop.
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Threading;
using Cysharp.Threading.Tasks.CompilerServices;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public enum PlayerLoopTiming
    {
        Update
    }

    public enum DelayType
    {
        DeltaTime,          // scaled time
        UnscaledDeltaTime,  // unscaled time
        Realtime            // time since startup (simulated here, as everything else)
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        // null: already completed successfully.
        internal readonly UniTaskPromise promise;

        internal UniTask(UniTaskPromise promise) { this.promise = promise; }

        internal bool IsDone => promise == null || promise.IsDone;

        public Awaiter GetAwaiter() => new Awaiter(this);

        public static UniTask Delay(int millisecondsDelay, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false) =>
            Delay(TimeSpan.FromMilliseconds(millisecondsDelay), ignoreTimeScale ? DelayType.UnscaledDeltaTime : DelayType.DeltaTime,
                cancellationToken, cancelImmediately);

        public static UniTask Delay(int millisecondsDelay, DelayType delayType, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false) =>
            Delay(TimeSpan.FromMilliseconds(millisecondsDelay), delayType, cancellationToken, cancelImmediately);

        public static UniTask Delay(TimeSpan delayTimeSpan, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false) =>
            Delay(delayTimeSpan, ignoreTimeScale ? DelayType.UnscaledDeltaTime : DelayType.DeltaTime, cancellationToken, cancelImmediately);

        static UniTask Delay(TimeSpan delay, DelayType delayType, CancellationToken ct, bool cancelImmediately)
        {
            if (delay < TimeSpan.Zero) throw new ArgumentOutOfRangeException(nameof(delay), "Delay does not allow minus delayTimeSpan.");
            if (ct.IsCancellationRequested) return UniTaskPromise.Canceled(ct);
            return new UniTask(new DelayPromise((float)delay.TotalSeconds, delayType, ct, cancelImmediately));
        }

        // Completes in the first frame after this one in which predicate() is true (polled once a frame).
        public static UniTask WaitUntil(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update,
            CancellationToken cancellationToken = default, bool cancelImmediately = false)
        {
            if (predicate == null) throw new ArgumentNullException(nameof(predicate));
            if (cancellationToken.IsCancellationRequested) return UniTaskPromise.Canceled(cancellationToken);
            return new UniTask(new WaitUntilPromise(predicate, cancellationToken, cancelImmediately));
        }

        // Continues in the next frame.
        public static YieldAwaitable Yield() => default;

        // Runs it without awaiting: a failure is logged (cancellation is not).
        public void Forget() => UniTaskPromise.Forget(promise);

        // A coroutine step (a CustomYieldInstruction) that waits for the task. A failure goes to exceptionHandler,
        // or is thrown into the coroutine (which logs it) when there is none.
        public IEnumerator ToCoroutine(Action<Exception> exceptionHandler = null) => new ToCoroutineInstruction(this, exceptionHandler);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly UniTask m_Task;

            internal Awaiter(UniTask task) { m_Task = task; }

            public bool IsCompleted => m_Task.IsDone;

            public void GetResult() => m_Task.promise?.GetResult();

            public void OnCompleted(Action continuation) => UnsafeOnCompleted(continuation);

            public void UnsafeOnCompleted(Action continuation)
            {
                if (m_Task.promise == null) continuation();
                else m_Task.promise.OnCompleted(continuation);
            }
        }
    }

    // The result of an `async UniTaskVoid` method: fire and forget (its failures are logged by its builder).
    [AsyncMethodBuilder(typeof(AsyncUniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid
    {
        public void Forget() { }
    }

    public readonly struct YieldAwaitable
    {
        public Awaiter GetAwaiter() => default;

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            public bool IsCompleted => false;

            public void GetResult() { }

            public void OnCompleted(Action continuation) => UnsafeOnCompleted(continuation);

            public void UnsafeOnCompleted(Action continuation) => UniTaskLoop.Add(new NextFrameItem(continuation));
        }
    }

    public static class UniTaskExtensions
    {
        public static void Forget(this UniTask task) => task.Forget();

        // The returned task ends with the source, or as canceled the moment cancellationToken is canceled
        // (the source itself goes on).
        public static UniTask AttachExternalCancellation(this UniTask source, CancellationToken cancellationToken)
        {
            if (!cancellationToken.CanBeCanceled || source.IsDone) return source;
            if (cancellationToken.IsCancellationRequested) return UniTaskPromise.Canceled(cancellationToken);
            var result = new UniTaskPromise();
            var registration = cancellationToken.Register(() => result.TrySetCanceled(cancellationToken));
            source.promise.OnCompleted(() =>
            {
                registration.Dispose();
                result.TrySetFrom(source.promise);
            });
            return new UniTask(result);
        }
    }

    public class UniTaskCompletionSource<T>
    {
        readonly UniTaskPromise m_Promise = new UniTaskPromise();
        T m_Result;

        public bool TrySetResult(T result)
        {
            if (m_Promise.IsDone) return false;
            m_Result = result;
            return m_Promise.TrySetResult();
        }

        public bool TrySetCanceled(CancellationToken cancellationToken = default) => m_Promise.TrySetCanceled(cancellationToken);
    }
}
