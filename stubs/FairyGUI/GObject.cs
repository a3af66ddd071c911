// Stand-in for FairyGUI: GObject, the base of every UI object (position, size, visibility, events, casts).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    public class GObject : EventDispatcher
    {
        public string name = "";
        public object data;
        // Reachable by game code, as in the project's modified FairyGUI.
        public bool _disposed;

        internal GComponent _parent;
        internal string resourceURL;
        internal GGroup _group;
        internal GearDisplay _gearDisplay;
        internal bool _onStage;

        private float _x, _y, _width = 100, _height = 100;
        private float _pivotX, _pivotY;
        private bool _pivotAsAnchor;
        private float _scaleX = 1, _scaleY = 1;
        private float _rotation;
        private float _alpha = 1;
        private bool _visible = true;
        private bool _grayed;
        private bool _touchable = true;
        private string _tooltips;

        public GObject()
        {
            displayObject = CreateDisplayObject();
            displayObject.gOwner = this;
        }

        internal virtual DisplayObject CreateDisplayObject()
        {
            return new DisplayObject();
        }

        public DisplayObject displayObject { get; private set; }

        public GComponent parent => _parent;

        public bool isDisposed => _disposed;

        // ---- position and size ----

        public float x
        {
            get { return _x; }
            set { SetXY(value, _y); }
        }

        public float y
        {
            get { return _y; }
            set { SetXY(_x, value); }
        }

        public Vector2 xy
        {
            get { return new Vector2(_x, _y); }
            set { SetXY(value.x, value.y); }
        }

        public Vector3 position
        {
            get { return new Vector3(_x, _y, 0); }
            set { SetXY(value.x, value.y); }
        }

        public void SetXY(float xv, float yv)
        {
            // Only the fields change here, with no relations or gears updated and no position
            // event; FairyGUI also moves the display object and updates whatever depends on the
            // position.
            _x = xv;
            _y = yv;
        }

        public float width
        {
            get { return _width; }
            set { SetSize(value, _height); }
        }

        public float height
        {
            get { return _height; }
            set { SetSize(_width, value); }
        }

        public Vector2 size
        {
            get { return new Vector2(_width, _height); }
            set { SetSize(value.x, value.y); }
        }

        public void SetSize(float wv, float hv)
        {
            _width = Math.Max(0, wv);
            _height = Math.Max(0, hv);
            OnSizeChanged();
        }

        internal virtual void OnSizeChanged()
        {
        }

        public float pivotX => _pivotX;
        public float pivotY => _pivotY;

        public void SetPivot(float xv, float yv)
        {
            SetPivot(xv, yv, _pivotAsAnchor);
        }

        public void SetPivot(float xv, float yv, bool asAnchor)
        {
            _pivotX = xv;
            _pivotY = yv;
            _pivotAsAnchor = asAnchor;
        }

        public bool pivotAsAnchor
        {
            get { return _pivotAsAnchor; }
            set { _pivotAsAnchor = value; }
        }

        public float scaleX
        {
            get { return _scaleX; }
            set { SetScale(value, _scaleY); }
        }

        public float scaleY
        {
            get { return _scaleY; }
            set { SetScale(_scaleX, value); }
        }

        public Vector2 scale
        {
            get { return new Vector2(_scaleX, _scaleY); }
            set { SetScale(value.x, value.y); }
        }

        public void SetScale(float wv, float hv)
        {
            _scaleX = wv;
            // Scale, rotation, alpha and grayed are only stored in this stub, so nothing is drawn
            // differently; FairyGUI applies them to the display object.
            _scaleY = hv;
        }

        public float rotation
        {
            get { return _rotation; }
            set { _rotation = value; }
        }

        public float alpha
        {
            get { return _alpha; }
            set { _alpha = value; }
        }

        // ---- state ----

        public bool visible
        {
            get { return _visible; }
            set
            {
                if (_visible == value) return;
                _visible = value;
                HandleVisibleChanged();
            }
        }

        public virtual void HandleVisibleChanged()
        {
        }

        public bool grayed
        {
            get { return _grayed; }
            set { _grayed = value; }
        }

        public bool touchable
        {
            get { return _touchable; }
            set { _touchable = value; }
        }

        public bool enabled
        {
            get { return !_grayed && _touchable; }
            set
            {
                grayed = !value;
                touchable = value;
            }
        }

        public string tooltips
        {
            get { return _tooltips; }
            set { _tooltips = value; }
        }

        public virtual string text
        {
            get { return null; }
            set { }
        }

        public virtual string icon
        {
            get { return null; }
            set { }
        }

        // Visible, in a shown group and on a page its display gear allows (the object itself only).
        internal bool shownSelf
        {
            get
            {
                if (!_visible) return false;
                if (_group != null && !_group.shownSelf) return false;
                if (_gearDisplay != null && !_gearDisplay.Allows(this)) return false;
                return true;
            }
        }

        // ---- events ----

        public EventListener onClick => GetListener("onClick");
        public EventListener onRightClick => GetListener("onRightClick");
        public EventListener onRollOver => GetListener("onRollOver");
        public EventListener onRollOut => GetListener("onRollOut");
        public EventListener onTouchBegin => GetListener("onTouchBegin");
        public EventListener onTouchEnd => GetListener("onTouchEnd");
        public EventListener onTouchMove => GetListener("onTouchMove");
        public EventListener onAddedToStage => GetListener("onAddedToStage");
        public EventListener onRemovedFromStage => GetListener("onRemovedFromStage");

        // What the object itself does with an input event before its handlers run (a button toggles).
        internal virtual void OnSystemEvent(string type, EventContext context)
        {
        }

        // Dispatches an input event from target up to the root; a handler may stop it.
        internal static void BubbleEvent(GObject target, string type, object data)
        {
            var context = new EventContext { initiator = target.displayObject, type = type, data = data };
            for (GObject node = target; node != null; node = node._parent)
            {
                node.OnSystemEvent(type, context);
                if (node._parent is GList list) list.OnItemEvent(node, type);
                var listener = node.PeekListener(type);
                if (listener != null)
                {
                    context.sender = node;
                    listener.Invoke(context);
                }
                if (context._stopsPropagation) break;
            }
        }

        internal virtual void SetOnStage(bool value)
        {
            if (_onStage == value) return;
            _onStage = value;
            PeekListener(value ? "onAddedToStage" : "onRemovedFromStage")?.Call();
        }

        // ---- casts ----

        public GComponent asCom => this as GComponent;
        public GButton asButton => this as GButton;
        public GLabel asLabel => this as GLabel;
        public GProgressBar asProgress => this as GProgressBar;
        public GSlider asSlider => this as GSlider;
        public GComboBox asComboBox => this as GComboBox;
        public GTextField asTextField => this as GTextField;
        public GRichTextField asRichTextField => this as GRichTextField;
        public GTextInput asTextInput => this as GTextInput;
        public GLoader asLoader => this as GLoader;
        public GList asList => this as GList;
        public GImage asImage => this as GImage;
        public GGraph asGraph => this as GGraph;
        public GGroup asGroup => this as GGroup;

        // ---- coordinates (scale and pivot are applied; rotation is not) ----

        // From this object's local space to its parent's content space.
        private Vector2 LocalToParent(Vector2 pt)
        {
            float px = _pivotX * _width, py = _pivotY * _height;
            float left = _x - (_pivotAsAnchor ? px : 0);
            float top = _y - (_pivotAsAnchor ? py : 0);
            var r = new Vector2(left + px + (pt.x - px) * _scaleX, top + py + (pt.y - py) * _scaleY);
            var sp = _parent?._scrollPane;
            if (sp != null) r = new Vector2(r.x - sp.posX, r.y - sp.posY);
            return r;
        }

        private Vector2 ParentToLocal(Vector2 pt)
        {
            var sp = _parent?._scrollPane;
            if (sp != null) pt = new Vector2(pt.x + sp.posX, pt.y + sp.posY);
            float px = _pivotX * _width, py = _pivotY * _height;
            float left = _x - (_pivotAsAnchor ? px : 0);
            float top = _y - (_pivotAsAnchor ? py : 0);
            float sx = _scaleX == 0 ? 1 : _scaleX, sy = _scaleY == 0 ? 1 : _scaleY;
            return new Vector2((pt.x - left - px) / sx + px, (pt.y - top - py) / sy + py);
        }

        public Vector2 LocalToGlobal(Vector2 pt)
        {
            for (GObject o = this; o != null && !(o is GRoot); o = o._parent)
                pt = o.LocalToParent(pt);
            return pt;
        }

        public Vector2 GlobalToLocal(Vector2 pt)
        {
            if (this is GRoot) return pt;
            if (_parent != null) pt = _parent.GlobalToLocal(pt);
            return ParentToLocal(pt);
        }

        // ---- lifetime ----

        public void RemoveFromParent()
        {
            _parent?.RemoveChild(this);
        }

        public void InvalidateBatchingState()
        {
        }

        public GTweener TweenScale(Vector2 endValue, float duration)
        {
            float sx = _scaleX, sy = _scaleY;
            return GTween.Start(this, duration, t =>
                SetScale(sx + (endValue.x - sx) * t, sy + (endValue.y - sy) * t));
        }

        public virtual void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            RemoveFromParent();
            GTween.Kill(this);
            displayObject.Dispose();
            ClearAllListeners();
        }

        public override string ToString()
        {
            return GetType().Name + " " + name;
        }
    }

    // Display gear: the object is shown only on some pages of a controller of its parent
    // (and/or on some pages of a second controller: gearDisplay2).
    internal class GearDisplay
    {
        internal string controllerName;
        internal string[] pages;
        internal GearDisplay second;
        internal bool secondOr;

        internal bool Allows(GObject owner)
        {
            if (second == null) return AllowsSelf(owner);
            return secondOr ? AllowsSelf(owner) || second.AllowsSelf(owner) : AllowsSelf(owner) && second.AllowsSelf(owner);
        }

        private bool AllowsSelf(GObject owner)
        {
            var c = owner._parent?.GetController(controllerName);
            if (c == null) return true;
            foreach (var p in pages)
            {
                if (p == c.selectedPage) return true;
                if (int.TryParse(p, out int i) && i == c.selectedIndex) return true;
            }
            return false;
        }
    }
}
