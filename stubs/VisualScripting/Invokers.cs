// Stand-in for Unity.VisualScripting: the reflection invokers named by the generated AotStubs.
// An invoker calls a static method (an operator) through a delegate built from its MethodInfo.
using System;
using System.Reflection;

namespace Unity.VisualScripting
{
    /// <summary>
    /// Each subclass overrides only the Invoke overload matching its argument count; any other
    /// overload throws TargetParameterCountException. The first call builds a typed delegate from
    /// the MethodInfo and caches it; target is ignored.
    /// </summary>
    public abstract class InvokerBase
    {
        private protected readonly MethodInfo methodInfo;

        protected InvokerBase(MethodInfo methodInfo)
        {
            this.methodInfo = methodInfo;
        }

        private protected abstract int parameterCount { get; }

        public virtual object Invoke(object target) => throw ArityMismatch(0);
        public virtual object Invoke(object target, object arg0) => throw ArityMismatch(1);
        public virtual object Invoke(object target, object arg0, object arg1) => throw ArityMismatch(2);

        private protected TDelegate GetDelegate<TDelegate>(ref TDelegate cache) where TDelegate : Delegate
        {
            if (cache != null) return cache;
            if (methodInfo == null)
                throw new InvalidOperationException("The invoker has no method to call.");
            cache = (TDelegate)methodInfo.CreateDelegate(typeof(TDelegate));
            return cache;
        }

        private Exception ArityMismatch(int given) =>
            new TargetParameterCountException($"Expected {parameterCount} arguments, got {given}.");
    }

    public sealed class StaticFunctionInvoker<TParam0, TResult> : InvokerBase
    {
        private Func<TParam0, TResult> _invoke;

        public StaticFunctionInvoker(MethodInfo methodInfo) : base(methodInfo)
        {
        }

        private protected override int parameterCount => 1;

        public override object Invoke(object target, object arg0) =>
            GetDelegate(ref _invoke)((TParam0)arg0);
    }

    public sealed class StaticFunctionInvoker<TParam0, TParam1, TResult> : InvokerBase
    {
        private Func<TParam0, TParam1, TResult> _invoke;

        public StaticFunctionInvoker(MethodInfo methodInfo) : base(methodInfo)
        {
        }

        private protected override int parameterCount => 2;

        public override object Invoke(object target, object arg0, object arg1) =>
            GetDelegate(ref _invoke)((TParam0)arg0, (TParam1)arg1);
    }
}
