// Stand-in for UniTask (Cysharp.Threading.Tasks.CompilerServices): the async method builders that make
// `async UniTask` and `async UniTaskVoid` methods compile and run. The method runs synchronously up to its first
// pending await; from then on its state machine lives in a runner and resumes from the awaited task's
// continuation (on the main thread, in the frame loop).
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Cysharp.Threading.Tasks.CompilerServices
{
    // Holds a suspended async method and resumes it; it is also the promise of that method's UniTask.
    internal sealed class StateMachineRunner<TStateMachine> : UniTaskPromise where TStateMachine : IAsyncStateMachine
    {
        internal TStateMachine StateMachine;
        internal readonly Action MoveNext;

        internal StateMachineRunner() { MoveNext = Run; }

        void Run() => StateMachine.MoveNext();
    }

    public struct AsyncUniTaskMethodBuilder
    {
        UniTaskPromise m_Promise;      // created at the first pending await
        Action m_MoveNext;
        Exception m_SyncError;         // thrown before any await

        public static AsyncUniTaskMethodBuilder Create() => default;

        public UniTask Task
        {
            get
            {
                if (m_Promise != null) return new UniTask(m_Promise);
                if (m_SyncError != null) return UniTaskPromise.Faulted(m_SyncError);
                return default;        // finished without a pending await
            }
        }

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine =>
            stateMachine.MoveNext();

        public void SetStateMachine(IAsyncStateMachine stateMachine) { }

        public void SetResult()
        {
            m_Promise?.TrySetResult();
        }

        public void SetException(Exception exception)
        {
            if (m_Promise != null) m_Promise.TrySetException(exception);
            else m_SyncError = exception;
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine =>
            awaiter.OnCompleted(Resumer(ref stateMachine));

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine =>
            awaiter.UnsafeOnCompleted(Resumer(ref stateMachine));

        // This builder is a field of stateMachine: the runner is stored here first, so the copy of the state
        // machine kept in the runner carries it too.
        Action Resumer<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            if (m_MoveNext == null)
            {
                var runner = new StateMachineRunner<TStateMachine>();
                m_Promise = runner;
                m_MoveNext = runner.MoveNext;
                runner.StateMachine = stateMachine;
            }
            return m_MoveNext;
        }
    }

    public struct AsyncUniTaskVoidMethodBuilder
    {
        Action m_MoveNext;

        public static AsyncUniTaskVoidMethodBuilder Create() => default;

        public UniTaskVoid Task => default;

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine =>
            stateMachine.MoveNext();

        public void SetStateMachine(IAsyncStateMachine stateMachine) { }

        public void SetResult() { }

        // Nobody awaits a UniTaskVoid: its failure is logged here (a cancellation is not).
        public void SetException(Exception exception)
        {
            if (!(exception is OperationCanceledException)) Debug.LogException(exception);
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine =>
            awaiter.OnCompleted(Resumer(ref stateMachine));

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine =>
            awaiter.UnsafeOnCompleted(Resumer(ref stateMachine));

        Action Resumer<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            if (m_MoveNext == null)
            {
                var runner = new StateMachineRunner<TStateMachine>();
                m_MoveNext = runner.MoveNext;
                runner.StateMachine = stateMachine;
            }
            return m_MoveNext;
        }
    }
}
