// Stand-in for FairyGUI: Timers (callbacks on unscaled time, driven by the engine's frame loop).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    public delegate void TimerCallback(object param);

    public class Timers
    {
        private class Item
        {
            public float interval;
            public int repeat;
            public TimerCallback callback;
            public object param;
            public float elapsed;
            public bool deleted;
        }

        private static Timers _inst;
        private readonly List<Item> _items = new List<Item>();

        public static Timers inst
        {
            get
            {
                if (_inst == null)
                {
                    _inst = new Timers();
                    Ticker.Ensure();
                }
                return _inst;
            }
        }

        public void Add(float interval, int repeat, TimerCallback callback)
        {
            Add(interval, repeat, callback, null);
        }

        // repeat 0 runs forever; adding a callback that is already there updates it.
        public void Add(float interval, int repeat, TimerCallback callback, object callbackParam)
        {
            if (callback == null) return;
            var item = Find(callback);
            if (item == null)
            {
                item = new Item { callback = callback };
                _items.Add(item);
            }
            item.interval = interval;
            item.repeat = repeat;
            item.param = callbackParam;
            item.elapsed = 0;
        }

        public void CallLater(TimerCallback callback)
        {
            Add(0, 1, callback);
        }

        public bool Exists(TimerCallback callback)
        {
            return Find(callback) != null;
        }

        public void Remove(TimerCallback callback)
        {
            var item = Find(callback);
            if (item == null) return;
            item.deleted = true;
            _items.Remove(item);
        }

        private Item Find(TimerCallback callback)
        {
            foreach (var i in _items)
                if (i.callback == callback) return i;
            return null;
        }

        internal void Update(float dt)
        {
            if (_items.Count == 0) return;
            foreach (var item in _items.ToArray())
            {
                if (item.deleted) continue;
                item.elapsed += dt;
                if (item.elapsed < item.interval) continue;
                item.elapsed -= item.interval;
                if (item.elapsed < 0 || item.elapsed > item.interval) item.elapsed = 0;
                if (item.repeat > 0)
                {
                    item.repeat--;
                    if (item.repeat == 0)
                    {
                        item.deleted = true;
                        _items.Remove(item);
                    }
                }
                try
                {
                    item.callback(item.param);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    // Hooks FairyGUI's per-frame work (timers, tweens) into the engine's frame loop once.
    internal static class Ticker
    {
        private static bool _hooked;

        internal static void Ensure()
        {
            if (_hooked) return;
            _hooked = true;
            EngineLoop.Updating += Tick;
        }

        private static void Tick()
        {
            float dt = Time.unscaledDeltaTime;
            Timers.inst.Update(dt);
            GTween.Update(dt);
        }
    }
}
