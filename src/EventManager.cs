/*
 * Process-wide event bus: handlers are stored per EventType in registration order, and invoking an
 * event calls each stored handler whose delegate type fits the invoke overload used. All Register
 * and Remove overloads funnel into one list per event type, which is dropped once it becomes
 * empty. Each invocation works on a copy of the list and catches and logs exceptions per handler,
 * so one failing handler does not stop the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Listeners are keyed by EventType; a handler runs only from the InvokeEvent overload whose
/// delegate type it matches exactly, except an Action&lt;object&gt; handler, which runs from InvokeEvent&lt;T&gt; for any T.
/// </summary>
public class EventManager
{
    private static EventManager _instance;

    public static EventManager Instance => _instance ?? (_instance = new EventManager());

    /// <summary>
    /// A list may hold the same delegate more than once; a handler registered twice runs twice per
    /// invoke.
    /// </summary>
    private readonly Dictionary<EventType, List<Delegate>> _eventListenersDic = new Dictionary<EventType, List<Delegate>>();

    public delegate void EventDelegate();
    public delegate void EventDelegate<T>(T arg1);

    public void RegisterEvent(EventType eventType, Action<object> handler)
    {
        RegisterEventInternal(eventType, handler);
    }

    public void RegisterEvent(EventType eventType, EventDelegate handler)
    {
        RegisterEventInternal(eventType, handler);
    }

    public void RegisterEvent<T>(EventType eventType, EventDelegate<T> handler)
    {
        RegisterEventInternal(eventType, handler);
    }

    private void RegisterEventInternal(EventType eventType, Delegate handler)
    {
        if (!_eventListenersDic.ContainsKey(eventType))
        {
            _eventListenersDic[eventType] = new List<Delegate>();
        }
        _eventListenersDic[eventType].Add(handler);
    }

    public void RemoveEvent(EventType eventType, Action<object> handler)
    {
        RemoveEventInternal(eventType, handler);
    }

    public void RemoveEvent(EventType eventType, EventDelegate handler)
    {
        RemoveEventInternal(eventType, handler);
    }

    public void RemoveEvent<T>(EventType eventType, EventDelegate<T> handler)
    {
        RemoveEventInternal(eventType, handler);
    }

    private void RemoveEventInternal(EventType eventType, Delegate handler)
    {
        if (_eventListenersDic.ContainsKey(eventType))
        {
            // List.Remove drops only the first equal delegate, so a handler registered twice needs
            // two removals; delegates compare equal by target and method.
            _eventListenersDic[eventType].Remove(handler);
            if (_eventListenersDic[eventType].Count == 0)
            {
                // Dropping the emptied list means an event type with no handlers has no entry at
                // all.
                _eventListenersDic.Remove(eventType);
            }
        }
    }

    public void InvokeEvent(EventType eventType)
    {
        if (_eventListenersDic.TryGetValue(eventType, out List<Delegate> listeners))
        {
            // Iterating a snapshot lets handlers register or remove listeners during the call
            // without breaking the loop; changes apply from the next invoke, so a handler removed
            // mid-loop still runs this time.
            foreach (var listener in listeners.ToList())
            {
                // Action<object> and generic handlers on the same event type are skipped by this
                // parameterless overload.
                if (listener is EventDelegate eventDelegate)
                {
                    try
                    {
                        eventDelegate();
                    }
                    catch (Exception e)
                    {
                        var m = eventDelegate.Method;
                        Debug.LogError($"[EventManager] listener threw on {eventType} → {m?.DeclaringType?.FullName}.{m?.Name}: {e.GetType().Name} - {e.Message}\n{e.StackTrace}");
                    }
                }
            }
        }
    }

    public void InvokeEvent<T>(EventType eventType, T arg1)
    {
        if (_eventListenersDic.TryGetValue(eventType, out List<Delegate> listeners))
        {
            foreach (var listener in listeners.ToList())
            {
                // EventDelegate<T> declares no variance, so for example an EventDelegate<object>
                // handler is skipped by InvokeEvent<string>.
                if (listener is EventDelegate<T> typedDelegate)
                {
                    try
                    {
                        typedDelegate(arg1);
                    }
                    catch (Exception e)
                    {
                        var m = typedDelegate.Method;
                        Debug.LogError($"[EventManager] listener threw on {eventType}(T) → {m?.DeclaringType?.FullName}.{m?.Name}: {e.GetType().Name} - {e.Message}\n{e.StackTrace}");
                    }
                }
                else if (listener is Action<object> objectAction)
                {
                    try
                    {
                        // A value-type argument is boxed to pass it as object.
                        objectAction(arg1);
                    }
                    catch (Exception e)
                    {
                        var m = objectAction.Method;
                        Debug.LogError($"[EventManager] listener threw on {eventType}(object) → {m?.DeclaringType?.FullName}.{m?.Name}: {e.GetType().Name} - {e.Message}\n{e.StackTrace}");
                    }
                }
            }
        }
    }
}
