// Stand-in for FairyGUI: GList (items from a pool, item renderer, selection, layout and scrolling).
using System;
using System.Collections.Generic;

namespace FairyGUI
{
    public delegate void ListItemRenderer(int index, GObject item);

    internal enum ListLayout
    {
        Column,
        Row,
        FlowHorizontal,
        FlowVertical
    }

    internal enum ListSelectionMode
    {
        Single,
        Multiple,
        None
    }

    public class GList : GComponent
    {
        private readonly Dictionary<string, Queue<GObject>> _pool = new Dictionary<string, Queue<GObject>>();
        private bool _virtual;
        internal ListLayout _layout = ListLayout.Column;
        internal ListSelectionMode _selectionMode = ListSelectionMode.Single;
        internal int _columnCount;
        internal int _lineCount;
        // A controller of the parent that follows the selected item (item i selects page i), and back.
        internal string _selectionController;

        public ListItemRenderer itemRenderer;

        // The URL of the item view (ui://Package/Component) used when no URL is given.
        public string defaultItem { get; set; }

        public int columnGap { get; set; }
        public int lineGap { get; set; }

        public EventListener onClickItem => GetListener("onClickItem");
        public EventListener onRightClickItem => GetListener("onRightClickItem");

        public GList()
        {
            EnsureScrollPane();
        }

        public bool isVirtual => _virtual;

        // A virtual list here simply holds all its items.
        public void SetVirtual()
        {
            _virtual = true;
        }

        // Setting it adds items from the pool or returns the extra ones, then renders every item.
        public int numItems
        {
            get { return _children.Count; }
            set
            {
                if (value < 0) value = 0;
                int count = _children.Count;
                if (value > count)
                {
                    for (int i = count; i < value; i++) AddItemFromPool();
                }
                else if (value < count)
                {
                    RemoveChildrenToPool(value, count - 1);
                }
                RenderItems();
            }
        }

        public void RefreshVirtualList()
        {
            RenderItems();
        }

        private void RenderItems()
        {
            if (itemRenderer == null) return;
            int n = _children.Count;
            for (int i = 0; i < n && i < _children.Count; i++)
                itemRenderer(i, _children[i]);
        }

        public int ChildIndexToItemIndex(int index)
        {
            // Both index conversions return the index unchanged here, which is correct only
            // because a virtual list holds all its items; FairyGUI offsets them by the first shown
            // item of a virtual list.
            return index;
        }

        public int ItemIndexToChildIndex(int index)
        {
            return index;
        }

        // ---- pool ----

        public GObject GetFromPool(string url)
        {
            if (string.IsNullOrEmpty(url)) url = defaultItem;
            if (string.IsNullOrEmpty(url))
                throw new InvalidOperationException("FairyGUI stand-in: list '" + name + "' has no item view (set item= in its view)");
            if (_pool.TryGetValue(url, out var q) && q.Count > 0)
                return q.Dequeue();
            var obj = UIPackage.CreateObjectFromURL(url);
            if (obj == null)
                throw new InvalidOperationException("FairyGUI stand-in: list '" + name + "' cannot create item " + url + " (no such view)");
            return obj;
        }

        private void ReturnToPool(GObject obj)
        {
            string url = obj.resourceURL ?? defaultItem ?? "";
            if (!_pool.TryGetValue(url, out var q))
            {
                q = new Queue<GObject>();
                _pool[url] = q;
            }
            q.Enqueue(obj);
        }

        public GObject AddItemFromPool()
        {
            return AddChild(GetFromPool(null));
        }

        public GObject AddItemFromPool(string url)
        {
            return AddChild(GetFromPool(url));
        }

        public void RemoveChildToPool(GObject child)
        {
            RemoveChild(child);
            ReturnToPool(child);
        }

        public void RemoveChildToPoolAt(int index)
        {
            var child = RemoveChildAt(index);
            ReturnToPool(child);
        }

        public void RemoveChildrenToPool()
        {
            RemoveChildrenToPool(0, -1);
        }

        public void RemoveChildrenToPool(int beginIndex, int endIndex)
        {
            if (endIndex < 0 || endIndex >= _children.Count) endIndex = _children.Count - 1;
            for (int i = beginIndex; i <= endIndex; i++)
                RemoveChildToPoolAt(beginIndex);
        }

        // ---- selection (kept on the items, which are buttons) ----

        public int selectedIndex
        {
            get
            {
                for (int i = 0; i < _children.Count; i++)
                    if (_children[i] is GButton b && b.selected) return i;
                return -1;
            }
            set
            {
                if (value >= 0 && value < _children.Count)
                {
                    if (_selectionMode != ListSelectionMode.Single) ClearSelection();
                    AddSelection(value, false);
                }
                else
                {
                    ClearSelection();
                }
            }
        }

        public List<int> GetSelection()
        {
            var result = new List<int>();
            for (int i = 0; i < _children.Count; i++)
                if (_children[i] is GButton b && b.selected) result.Add(i);
            return result;
        }

        public void AddSelection(int index, bool scrollItToView)
        {
            if (_selectionMode == ListSelectionMode.None) return;
            if (_selectionMode == ListSelectionMode.Single) ClearSelectionExcept(index);
            if (scrollItToView) ScrollToView(index);
            if (index >= 0 && index < _children.Count && _children[index] is GButton b) b.selected = true;
            UpdateSelectionController(index);
        }

        private void UpdateSelectionController(int index)
        {
            var c = _selectionController != null ? _parent?.GetController(_selectionController) : null;
            if (c != null && index >= 0 && index < c.pageCount) c.selectedIndex = index;
        }

        public void RemoveSelection(int index)
        {
            if (index >= 0 && index < _children.Count && _children[index] is GButton b) b.selected = false;
        }

        public void ClearSelection()
        {
            ClearSelectionExcept(-1);
        }

        private void ClearSelectionExcept(int keep)
        {
            for (int i = 0; i < _children.Count; i++)
                if (i != keep && _children[i] is GButton b) b.selected = false;
        }

        internal void SyncWithController(Controller c)
        {
            int i = c.selectedIndex;
            ClearSelectionExcept(i);
            if (i >= 0 && i < _children.Count && _children[i] is GButton b) b.selected = true;
        }

        // A click (or right click) on an item: the list selects it, then reports it.
        internal void OnItemEvent(GObject item, string type)
        {
            if (type == "onClick")
            {
                int index = _children.IndexOf(item);
                if (item is GButton b && index >= 0)
                {
                    if (_selectionMode == ListSelectionMode.Single)
                    {
                        ClearSelectionExcept(index);
                        b.selected = true;
                        UpdateSelectionController(index);
                    }
                    else if (_selectionMode == ListSelectionMode.Multiple)
                    {
                        b.selected = !b.selected;
                    }
                }
                PeekListener("onClickItem")?.Call(item);
            }
            else if (type == "onRightClick")
            {
                PeekListener("onRightClickItem")?.Call(item);
            }
        }

        // ---- layout and scrolling ----

        public int columnCount
        {
            get { return _columnCount; }
            set { _columnCount = value; Layout(); }
        }

        public int lineCount
        {
            get { return _lineCount; }
            set { _lineCount = value; Layout(); }
        }

        internal override void OnChildrenChanged()
        {
            Layout();
        }

        internal override void OnSizeChanged()
        {
            Layout();
        }

        internal void Layout()
        {
            float cx = 0, cy = 0, lineSize = 0;
            int inLine = 0;
            foreach (var c in _children)
            {
                switch (_layout)
                {
                    case ListLayout.Row:
                        c.SetXY(cx, 0);
                        cx += c.width + columnGap;
                        break;
                    case ListLayout.FlowHorizontal:
                        if (inLine > 0 && (_columnCount > 0 ? inLine >= _columnCount : cx + c.width > width))
                        {
                            cx = 0;
                            cy += lineSize + lineGap;
                            lineSize = 0;
                            inLine = 0;
                        }
                        c.SetXY(cx, cy);
                        cx += c.width + columnGap;
                        lineSize = Math.Max(lineSize, c.height);
                        inLine++;
                        break;
                    case ListLayout.FlowVertical:
                        if (inLine > 0 && (_lineCount > 0 ? inLine >= _lineCount : cy + c.height > height))
                        {
                            cy = 0;
                            cx += lineSize + columnGap;
                            lineSize = 0;
                            inLine = 0;
                        }
                        c.SetXY(cx, cy);
                        cy += c.height + lineGap;
                        lineSize = Math.Max(lineSize, c.width);
                        inLine++;
                        break;
                    default:
                        c.SetXY(0, cy);
                        cy += c.height + lineGap;
                        break;
                }
            }
        }

        public void ScrollToView(int index, bool animate = false, bool setFirst = false)
        {
            if (_scrollPane == null || index < 0 || index >= _children.Count) return;
            var c = _children[index];
            // The animate argument is ignored and the pane jumps straight to the item; FairyGUI
            // can tween the scroll when animate is true.
            _scrollPane.ScrollToRect(c.x, c.y, c.width, c.height, setFirst);
        }

        // Sizes the list to show all its items.
        public void ResizeToFit()
        {
            ResizeToFit(int.MaxValue);
        }

        public void ResizeToFit(int itemCount)
        {
            // The itemCount argument is ignored, so the list always fits every item; FairyGUI
            // sizes the list to show only the first itemCount items.
            GetContentSize(out float w, out float h);
            if (_layout == ListLayout.Row || _layout == ListLayout.FlowVertical) SetSize(w, height);
            else SetSize(width, h);
        }
    }
}
