using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// 被动/技能触发链的重入保护（按调用点 + 实例区分）。
/// Every caller does: if (!Enter(site, id)) return; try { ... } finally { Exit(); }
/// Enter refuses when the same site is already running for the same id further up the stack (a
/// passive re-triggering itself), when the chain is deeper than MaxDepth, or when the thread's
/// stack is nearly full. A refused Enter takes no level, so the caller must not call Exit for it.
/// Like CombatRecursionGuard, it is one static stack for the whole battle.
/// </summary>
public static class RecursionGuard
{
    /// <summary>允许的最大嵌套层数。</summary>
    public const int MaxDepth = 64;

    private static readonly List<(string site, int id)> _stack = new List<(string, int)>();
    private static int _lastLogFrame = -1;

    /// <summary>当前嵌套层数。</summary>
    public static int Depth => _stack.Count;

    /// <summary>因同一调用点同一实例重入而被拒绝的次数。</summary>
    public static int BlockedCount { get; private set; }

    /// <summary>因超过 MaxDepth 而被拒绝的次数。</summary>
    public static int OverLimitCount { get; private set; }

    /// <summary>因线程栈空间不足而被拒绝的次数。</summary>
    public static int StackGuardBlockedCount { get; private set; }

    /// <summary>
    /// 尝试进入一层。返回 false 表示本次调用应直接中止（且不要调用 Exit）。
    /// </summary>
    public static bool Enter(string site, int instanceId)
    {
        for (int i = 0; i < _stack.Count; i++)
        {
            if (_stack[i].id == instanceId && _stack[i].site == site)
            {
                BlockedCount++;
                return false;
            }
        }

        if (_stack.Count >= MaxDepth)
        {
            OverLimitCount++;
            LogTrip($"[RecursionGuard] depth over {MaxDepth} at {site} (id={instanceId})");
            return false;
        }

        if (!RuntimeHelpers.TryEnsureSufficientExecutionStack())
        {
            StackGuardBlockedCount++;
            LogTrip($"[RecursionGuard] stack nearly full at {site} (id={instanceId}, depth={_stack.Count})");
            return false;
        }

        _stack.Add((site, instanceId));
        return true;
    }

    /// <summary>退出最近进入的一层。</summary>
    public static void Exit()
    {
        // An extra Exit cannot make the depth negative.
        if (_stack.Count > 0) _stack.RemoveAt(_stack.Count - 1);
    }

    private static void LogTrip(string message)
    {
        // At most one report per frame, so a storm of trips does not flood the log.
        if (_lastLogFrame == Time.frameCount) return;
        _lastLogFrame = Time.frameCount;
        Debug.LogWarning(message);
    }
}
