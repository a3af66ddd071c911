/*
 * Keeps idle instances in a FIFO queue for reuse: Get dequeues one or builds a new one through the
 * factory, and Return resets an object before queuing it again.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 对象池，减少频繁内存分配与释放带来的性能开销
/// </summary>
/// <typeparam name="T"></typeparam>
public class ObjectPool<T> where T : class
{
    private readonly Queue<T> _idleObjects = new();
    private readonly Func<T> _createFunc;
    private readonly Action<T> _resetAction;

    public ObjectPool(Func<T> createFunc, Action<T> resetAction = null)
    {
        _createFunc = createFunc ?? throw new ArgumentNullException(nameof(createFunc));
        _resetAction = resetAction;
    }

    public T Get()
    {
        return _idleObjects.Count > 0 ? _idleObjects.Dequeue() : _createFunc();
    }

    public void Return(T obj)
    {
        // A null object is ignored, so the queue never holds null and Get never hands one out.
        if (obj == null) return;
        _resetAction?.Invoke(obj);
        _idleObjects.Enqueue(obj);
    }
}
