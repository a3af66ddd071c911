// Stand-in for FairyGUI: Controller (named pages of a component; onChanged fires only on a change).
using System;
using System.Collections.Generic;

namespace FairyGUI
{
    public class Controller : EventDispatcher
    {
        private readonly List<string> _pageNames = new List<string>();
        private int _selectedIndex = -1;
        private int _previousIndex = -1;

        public string name;

        public Controller()
        {
        }

        internal Controller(string name, IEnumerable<string> pages)
        {
            this.name = name;
            _pageNames.AddRange(pages);
            if (_pageNames.Count > 0) _selectedIndex = 0;
        }

        public GComponent parent { get; internal set; }

        public EventListener onChanged => GetListener("onChanged");

        public int pageCount => _pageNames.Count;

        public int previousIndex => _previousIndex;

        public int selectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                if (_selectedIndex == value) return;
                if (value < -1 || value > _pageNames.Count - 1)
                    throw new IndexOutOfRangeException("Invalid selected index: " + value + " (controller " + name + ", " + _pageNames.Count + " pages)");
                _previousIndex = _selectedIndex;
                _selectedIndex = value;
                SyncButtons();
                PeekListener("onChanged")?.Call();
            }
        }

        // Changes the page without firing onChanged.
        public void SetSelectedIndex(int value)
        {
            if (_selectedIndex == value) return;
            if (value < -1 || value > _pageNames.Count - 1)
                throw new IndexOutOfRangeException("Invalid selected index: " + value + " (controller " + name + ", " + _pageNames.Count + " pages)");
            _previousIndex = _selectedIndex;
            _selectedIndex = value;
            SyncButtons();
        }

        // A page name that doesn't exist selects the first page.
        public string selectedPage
        {
            get { return _selectedIndex >= 0 && _selectedIndex < _pageNames.Count ? _pageNames[_selectedIndex] : null; }
            set
            {
                int i = _pageNames.IndexOf(value);
                selectedIndex = i < 0 ? 0 : i;
            }
        }

        public void SetSelectedPage(string value)
        {
            int i = _pageNames.IndexOf(value);
            SetSelectedIndex(i < 0 ? 0 : i);
        }

        public string previousPage => _previousIndex >= 0 && _previousIndex < _pageNames.Count ? _pageNames[_previousIndex] : null;

        public string GetPageName(int index)
        {
            return _pageNames[index];
        }

        internal int IndexOfPage(string aName)
        {
            return _pageNames.IndexOf(aName);
        }

        // A page named by the view: its name, else its index.
        internal int ResolvePage(string key)
        {
            if (key == null) return -1;
            int i = _pageNames.IndexOf(key);
            if (i < 0 && int.TryParse(key, out int n) && n >= 0 && n < _pageNames.Count) i = n;
            return i;
        }

        internal bool MatchesPage(string key)
        {
            int i = ResolvePage(key);
            return i >= 0 && i == _selectedIndex;
        }

        internal void SelectPageByKey(string key, bool fire)
        {
            int i = ResolvePage(key);
            if (i < 0) return;
            if (fire) selectedIndex = i;
            else SetSelectedIndex(i);
        }

        // Tab buttons and lists tied to this controller follow its page.
        internal void SyncButtons()
        {
            // Only buttons and lists that name this controller follow a page change here. In
            // FairyGUI a change also applies the gears of every child in the parent, such as
            // visibility and position, and this stub never does that.
            if (parent == null) return;
            foreach (var c in parent._children)
            {
                if (c is GButton b && b._relatedController == name) b.SyncWithController(this);
                else if (c is GList l && l._selectionController == name) l.SyncWithController(this);
            }
        }
    }
}
