// Stand-in for FairyGUI: GComponent (children, controllers, transitions) and ScrollPane.
using System;
using System.Collections.Generic;

namespace FairyGUI
{
    public class GComponent : GObject
    {
        internal readonly List<GObject> _children = new List<GObject>();
        internal readonly List<Controller> _controllers = new List<Controller>();
        internal readonly List<Transition> _transitions = new List<Transition>();
        internal ScrollPane _scrollPane;

        internal override DisplayObject CreateDisplayObject()
        {
            return new Container();
        }

        public int numChildren => _children.Count;

        // The component's controllers in view order (the Player prints their pages).
        public List<Controller> Controllers => _controllers;

        public ScrollPane scrollPane => _scrollPane;

        internal void EnsureScrollPane()
        {
            if (_scrollPane == null) _scrollPane = new ScrollPane(this);
        }

        public float viewWidth
        {
            get { return _scrollPane != null ? _scrollPane.viewWidth : width; }
            set
            {
                // The scroll pane keeps its own view size and leaves the component's width alone.
                // In FairyGUI, setting viewWidth resizes the component to fit that view, adding
                // margins and a scroll bar.
                if (_scrollPane != null) _scrollPane.viewWidth = value;
                else width = value;
            }
        }

        public float viewHeight
        {
            get { return _scrollPane != null ? _scrollPane.viewHeight : height; }
            set
            {
                if (_scrollPane != null) _scrollPane.viewHeight = value;
                else height = value;
            }
        }

        public GObject AddChild(GObject child)
        {
            return AddChildAt(child, _children.Count);
        }

        public virtual GObject AddChildAt(GObject child, int index)
        {
            if (child == null) throw new ArgumentNullException(nameof(child));
            if (index < 0 || index > _children.Count)
                throw new ArgumentOutOfRangeException(nameof(index), "Invalid child index: " + index + ">" + _children.Count);

            if (child._parent == this)
            {
                SetChildIndex(child, index);
                return child;
            }

            child.RemoveFromParent();
            _children.Insert(index, child);
            child._parent = this;
            OnChildrenChanged();
            if (_onStage) child.SetOnStage(true);
            return child;
        }

        public GObject RemoveChild(GObject child)
        {
            return RemoveChild(child, false);
        }

        public GObject RemoveChild(GObject child, bool dispose)
        {
            int i = _children.IndexOf(child);
            if (i >= 0) RemoveChildAt(i, dispose);
            return child;
        }

        public virtual GObject RemoveChildAt(int index, bool dispose = false)
        {
            if (index < 0 || index >= _children.Count)
                throw new ArgumentOutOfRangeException(nameof(index), "Invalid child index: " + index + ">" + _children.Count);
            var child = _children[index];
            _children.RemoveAt(index);
            child._parent = null;
            OnChildrenChanged();
            if (child._onStage) child.SetOnStage(false);
            if (dispose) child.Dispose();
            return child;
        }

        public void RemoveChildren()
        {
            RemoveChildren(0, -1, false);
        }

        public void RemoveChildren(int beginIndex, int endIndex, bool dispose)
        {
            if (endIndex < 0 || endIndex >= _children.Count) endIndex = _children.Count - 1;
            for (int i = beginIndex; i <= endIndex; i++)
                RemoveChildAt(beginIndex, dispose);
        }

        public GObject GetChildAt(int index)
        {
            if (index < 0 || index >= _children.Count)
                throw new ArgumentOutOfRangeException(nameof(index), "Invalid child index: " + index + ">" + _children.Count);
            return _children[index];
        }

        // The first child with that name, or null.
        public GObject GetChild(string name)
        {
            foreach (var c in _children)
                if (c.name == name) return c;
            return null;
        }

        public GObject[] GetChildren()
        {
            return _children.ToArray();
        }

        public int GetChildIndex(GObject child)
        {
            return _children.IndexOf(child);
        }

        public void SetChildIndex(GObject child, int index)
        {
            int old = _children.IndexOf(child);
            if (old < 0) throw new ArgumentException("Not a child of this container");
            if (index < 0) index = 0;
            if (index > _children.Count - 1) index = _children.Count - 1;
            if (old == index) return;
            _children.RemoveAt(old);
            _children.Insert(index, child);
            OnChildrenChanged();
        }

        public bool IsAncestorOf(GObject obj)
        {
            if (obj == null) return false;
            for (var p = obj._parent; p != null; p = p._parent)
                if (p == this) return true;
            return false;
        }

        public Controller GetController(string name)
        {
            foreach (var c in _controllers)
                if (c.name == name) return c;
            return null;
        }

        internal void AddController(Controller c)
        {
            c.parent = this;
            _controllers.Add(c);
        }

        public Transition GetTransition(string name)
        {
            foreach (var t in _transitions)
                if (t.name == name) return t;
            return null;
        }

        internal void AddTransition(Transition t)
        {
            t.owner = this;
            _transitions.Add(t);
        }

        public void EnsureBoundsCorrect()
        {
        }

        internal virtual void OnChildrenChanged()
        {
        }

        internal override void SetOnStage(bool value)
        {
            if (_onStage == value) return;
            base.SetOnStage(value);
            foreach (var c in _children.ToArray()) c.SetOnStage(value);
        }

        // Extent of the children, in content coordinates.
        internal virtual void GetContentSize(out float w, out float h)
        {
            w = 0;
            h = 0;
            foreach (var c in _children)
            {
                w = Math.Max(w, c.x + c.width);
                h = Math.Max(h, c.y + c.height);
            }
        }

        public override void Dispose()
        {
            if (_disposed) return;
            // Leaving the stage first lets the whole subtree see onRemovedFromStage.
            RemoveFromParent();
            foreach (var t in _transitions) t.Stop();
            foreach (var c in _children.ToArray())
            {
                c._parent = null;
                c.Dispose();
            }
            _children.Clear();
            base.Dispose();
        }
    }

    public class ScrollPane : EventDispatcher
    {
        private readonly GComponent _owner;
        private float _posX, _posY;
        private float? _viewWidth, _viewHeight;

        internal ScrollPane(GComponent owner)
        {
            _owner = owner;
        }

        public GComponent owner => _owner;

        public EventListener onScroll => GetListener("onScroll");

        public float scrollStep { get; set; } = 25;
        public bool mouseWheelEnabled { get; set; } = true;
        public bool touchEffect { get; set; } = true;

        public float viewWidth
        {
            get { return _viewWidth ?? _owner.width; }
            // This stub stores an override that later reads return, and the owner's width stays as
            // it is. In FairyGUI the setter changes the owner's width to fit the new view.
            set { _viewWidth = value; }
        }

        public float viewHeight
        {
            get { return _viewHeight ?? _owner.height; }
            set { _viewHeight = value; }
        }

        public float contentWidth
        {
            get
            {
                _owner.GetContentSize(out float w, out _);
                return w;
            }
        }

        public float contentHeight
        {
            get
            {
                _owner.GetContentSize(out _, out float h);
                return h;
            }
        }

        private float overlapX => Math.Max(0, contentWidth - viewWidth);
        private float overlapY => Math.Max(0, contentHeight - viewHeight);

        public float posX
        {
            get { return _posX; }
            set { SetPosX(value, false); }
        }

        public float posY
        {
            get { return _posY; }
            set { SetPosY(value, false); }
        }

        // Scrolling is immediate: an animated scroll ends where it would end.
        public void SetPosX(float value, bool ani)
        {
            value = Clamp(value, 0, overlapX);
            if (value == _posX) return;
            _posX = value;
            PeekListener("onScroll")?.Call();
        }

        public void SetPosY(float value, bool ani)
        {
            value = Clamp(value, 0, overlapY);
            if (value == _posY) return;
            _posY = value;
            PeekListener("onScroll")?.Call();
        }

        public float scrollingPosX => _posX;
        public float scrollingPosY => _posY;

        public float percX
        {
            get { return overlapX == 0 ? 0 : _posX / overlapX; }
            set { SetPercX(value, false); }
        }

        public float percY
        {
            get { return overlapY == 0 ? 0 : _posY / overlapY; }
            set { SetPercY(value, false); }
        }

        public void SetPercX(float value, bool ani)
        {
            SetPosX(overlapX * Clamp(value, 0, 1), ani);
        }

        public void SetPercY(float value, bool ani)
        {
            SetPosY(overlapY * Clamp(value, 0, 1), ani);
        }

        public void ScrollTop(bool ani = false)
        {
            SetPercY(0, ani);
        }

        public void ScrollBottom(bool ani = false)
        {
            SetPercY(1, ani);
        }

        // Scrolls the least needed to show the rectangle (content coordinates).
        internal void ScrollToRect(float rx, float ry, float rw, float rh, bool setFirst)
        {
            float px = _posX, py = _posY;
            if (setFirst || ry < py) py = ry;
            else if (ry + rh > py + viewHeight) py = ry + rh - viewHeight;
            if (setFirst || rx < px) px = rx;
            else if (rx + rw > px + viewWidth) px = rx + rw - viewWidth;
            SetPosX(px, false);
            SetPosY(py, false);
        }

        private static float Clamp(float v, float min, float max)
        {
            return v < min ? min : (v > max ? max : v);
        }
    }
}
