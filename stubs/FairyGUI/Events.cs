// Stand-in for FairyGUI: EventDispatcher, EventListener, EventContext and the event callbacks.
using System;
using System.Collections.Generic;

namespace FairyGUI
{
    public delegate void EventCallback0();
    public delegate void EventCallback1(EventContext context);

    public class EventDispatcher
    {
        private Dictionary<string, EventListener> _listeners;

        internal EventListener GetListener(string type)
        {
            if (_listeners == null) _listeners = new Dictionary<string, EventListener>();
            if (!_listeners.TryGetValue(type, out var listener))
            {
                listener = new EventListener(this, type);
                _listeners[type] = listener;
            }
            return listener;
        }

        internal EventListener PeekListener(string type)
        {
            if (_listeners != null && _listeners.TryGetValue(type, out var listener)) return listener;
            return null;
        }

        internal void ClearAllListeners()
        {
            if (_listeners != null)
                foreach (var l in _listeners.Values) l.Clear();
        }
    }

    public class EventContext
    {
        internal bool _stopsPropagation;
        internal bool _defaultPrevented;

        public EventDispatcher sender { get; internal set; }
        public object initiator { get; internal set; }
        public string type { get; internal set; }
        public object data;

        public void StopPropagation()
        {
            _stopsPropagation = true;
        }

        public void PreventDefault()
        {
            _defaultPrevented = true;
        }

        public bool isDefaultPrevented => _defaultPrevented;
    }

    public class EventListener
    {
        // One ordered list for both callback kinds, so handlers run in the order they were added.
        private readonly List<Delegate> _callbacks = new List<Delegate>();
        private readonly EventDispatcher _owner;

        internal EventListener(EventDispatcher owner, string type)
        {
            _owner = owner;
            this.type = type;
        }

        public string type { get; }

        public bool isEmpty => _callbacks.Count == 0;

        // Adding a handler that is already there moves it to the end instead of adding it twice.
        public void Add(EventCallback0 callback)
        {
            if (callback == null) return;
            _callbacks.Remove(callback);
            _callbacks.Add(callback);
        }

        public void Add(EventCallback1 callback)
        {
            if (callback == null) return;
            _callbacks.Remove(callback);
            _callbacks.Add(callback);
        }

        public void Remove(EventCallback0 callback)
        {
            _callbacks.Remove(callback);
        }

        public void Remove(EventCallback1 callback)
        {
            _callbacks.Remove(callback);
        }

        public void Set(EventCallback0 callback)
        {
            _callbacks.Clear();
            Add(callback);
        }

        public void Set(EventCallback1 callback)
        {
            _callbacks.Clear();
            Add(callback);
        }

        public void Clear()
        {
            _callbacks.Clear();
        }

        public bool Call()
        {
            return Call(null);
        }

        // Runs this dispatcher's handlers only (no bubbling); true if a handler stopped propagation.
        public bool Call(object data)
        {
            var context = new EventContext { sender = _owner, initiator = _owner, type = type, data = data };
            Invoke(context);
            return context._stopsPropagation;
        }

        internal void Invoke(EventContext context)
        {
            if (_callbacks.Count == 0) return;
            context.sender = _owner;
            // Handlers run in the order they were added, whatever their kind. FairyGUI keeps the
            // two kinds apart and runs every context handler before the no-argument ones.
            foreach (var d in _callbacks.ToArray())
            {
                if (d is EventCallback1 c1) c1(context);
                else ((EventCallback0)d)();
            }
        }
    }
}
