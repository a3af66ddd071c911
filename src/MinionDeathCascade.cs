/*
 * Runs chained deaths iteratively instead of recursively. Queued nodes are moved onto one static
 * stack, and Drain pops and kills them until the stack is empty, including nodes that kill
 * callbacks enqueue while it runs. Each closed type T has its own stack, seen-set and running
 * flag. A node is accepted only once per cascade, and the seen-set empties only when Drain
 * finishes.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 召唤物死亡连锁：先收集待处理节点，再逐个处理，避免递归触发连锁死亡
/// </summary>
public static class MinionDeathCascade<T> where T : class
{
    private static readonly List<T> _stack = new List<T>();
    private static readonly HashSet<T> _seen = new HashSet<T>();
    private static bool _running;

    public static bool IsRunning => _running;
    public static int PendingCount => _stack.Count;

    /// <summary>
    /// 取出队列中的有效节点压入待处理栈（同一节点只收一次）
    /// </summary>
    public static void Enqueue(Queue<T> source, Func<T, bool> isValid = null)
    {
        if (source == null || source.Count == 0) return;

        var batch = new List<T>(source.Count);
        while (source.Count > 0)
        {
            var node = source.Dequeue();
            // Invalid nodes are not added to the seen-set, so they can still be enqueued later.
            if (IsNodeValid(node, isValid) && _seen.Add(node))
                batch.Add(node);
        }

        // 逆序压栈，出栈时保持入队顺序
        for (int i = batch.Count - 1; i >= 0; i--)
            _stack.Add(batch[i]);
    }

    /// <summary>
    /// 依次处理待处理节点；处理期间新入栈的节点也会被处理
    /// </summary>
    public static void Drain(Action<T> kill, Func<T, bool> isValid = null)
    {
        // A nested Drain from inside kill returns at once, and the outer loop picks up whatever
        // the nested caller enqueued.
        if (_running) return;
        if (kill == null) return;

        _running = true;
        try
        {
            while (_stack.Count > 0)
            {
                int last = _stack.Count - 1;
                var node = _stack[last];
                _stack.RemoveAt(last);
                // Validity is checked again at pop time, since an earlier kill may have changed
                // the node.
                if (IsNodeValid(node, isValid))
                    kill(node);
            }
        }
        finally
        {
            // This runs even when kill throws, so a failed cascade leaves no pending nodes or seen
            // entries behind.
            _running = false;
            _stack.Clear();
            _seen.Clear();
        }
    }

    private static bool IsNodeValid(T node, Func<T, bool> isValid)
    {
        if (node == null) return false;
        if (isValid == null) return true;

        // A throwing predicate counts as invalid rather than aborting the cascade.
        try
        {
            return isValid(node);
        }
        catch
        {
            return false;
        }
    }
}
