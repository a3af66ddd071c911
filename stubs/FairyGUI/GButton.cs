// Stand-in for FairyGUI: GButton, GLabel and GComboBox (components with a title and an icon).
using System;
using UnityEngine;

namespace FairyGUI
{
    public enum ButtonMode
    {
        Common,
        Check,
        Radio
    }

    // Title and icon go to the children named "title" and "icon" when the view has them.
    internal static class TitleParts
    {
        internal static void SetTitle(GComponent owner, string value)
        {
            var t = owner.GetChild("title");
            if (t != null) t.text = value;
        }

        internal static void SetIcon(GComponent owner, string value)
        {
            var i = owner.GetChild("icon");
            if (i != null) i.icon = value;
        }

        internal static void SetColor(GComponent owner, Color value)
        {
            var t = owner.GetChild("title");
            if (t is GTextField tf) tf.color = value;
            else if (t is GButton b) b.titleColor = value;
            else if (t is GLabel l) l.titleColor = value;
        }
    }

    public class GButton : GComponent
    {
        private string _title;
        private string _icon;
        private bool _selected;
        private Color _titleColor = Color.black;
        internal ButtonMode _mode = ButtonMode.Common;
        // The parent's controller this button switches (a tab button) and the page it selects.
        internal string _relatedController;
        internal string _relatedPage;

        public bool changeStateOnClick = true;

        // Check toggles and Radio selects on a click; Common does neither.
        public ButtonMode mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        public EventListener onChanged => GetListener("onChanged");

        public string title
        {
            get
            {
                var t = GetChild("title");
                return t != null ? t.text : _title;
            }
            set
            {
                _title = value;
                TitleParts.SetTitle(this, value);
            }
        }

        public override string text
        {
            get { return title; }
            set { title = value; }
        }

        public override string icon
        {
            get { return _icon; }
            set
            {
                _icon = value;
                TitleParts.SetIcon(this, value);
            }
        }

        public Color titleColor
        {
            get { return _titleColor; }
            set
            {
                _titleColor = value;
                TitleParts.SetColor(this, value);
            }
        }

        public bool selected
        {
            get { return _selected; }
            set
            {
                if (_selected == value) return;
                _selected = value;
                UpdateStateController();
                var rc = relatedController;
                if (rc == null) return;
                if (value) rc.SelectPageByKey(_relatedPage, true);
                // A check button tied to a two-page controller switches it back when unticked.
                else if (_mode == ButtonMode.Check && rc.pageCount == 2 && rc.MatchesPage(_relatedPage))
                    rc.selectedIndex = 1 - rc.selectedIndex;
            }
        }

        internal Controller relatedController =>
            _relatedController != null ? _parent?.GetController(_relatedController) : null;

        // Keeps the selection in step with the related controller, without switching it back.
        internal void SyncWithController(Controller c)
        {
            bool on = c.MatchesPage(_relatedPage);
            if (_selected == on) return;
            _selected = on;
            UpdateStateController();
        }

        // The "button" controller shows the state: page "down" (or 1) when selected, "up" (or 0) otherwise.
        private void UpdateStateController()
        {
            var c = GetController("button");
            if (c == null || c.pageCount < 2) return;
            int index = c.IndexOfPage(_selected ? "down" : "up");
            // If the "down" page is missing, a selected button falls back to page 1 here. FairyGUI
            // sets the button controller through selectedPage, and an unknown page name there
            // gives page 0.
            if (index < 0) index = _selected ? 1 : 0;
            c.selectedIndex = index;
        }

        internal override void OnSystemEvent(string type, EventContext context)
        {
            // Setting changeStateOnClick to false also stops a Common button from switching its
            // related controller here. In FairyGUI that flag only guards Check and Radio toggling.
            if (type != "onClick" || !changeStateOnClick || _parent is GList) return;
            if (_mode == ButtonMode.Check)
            {
                selected = !_selected;
                PeekListener("onChanged")?.Call();
            }
            else if (_mode == ButtonMode.Radio)
            {
                if (!_selected)
                {
                    selected = true;
                    PeekListener("onChanged")?.Call();
                }
            }
            else
            {
                relatedController?.SelectPageByKey(_relatedPage, true);
            }
        }
    }

    public class GLabel : GComponent
    {
        private string _title;
        private string _icon;
        private Color _titleColor = Color.black;

        public string title
        {
            get
            {
                var t = GetChild("title");
                return t != null ? t.text : _title;
            }
            set
            {
                _title = value;
                TitleParts.SetTitle(this, value);
            }
        }

        public override string text
        {
            get { return title; }
            set { title = value; }
        }

        public override string icon
        {
            get { return _icon; }
            set
            {
                _icon = value;
                TitleParts.SetIcon(this, value);
            }
        }

        public Color titleColor
        {
            get { return _titleColor; }
            set
            {
                _titleColor = value;
                TitleParts.SetColor(this, value);
            }
        }
    }

    public class GComboBox : GComponent
    {
        private string[] _items = new string[0];
        private string[] _values = new string[0];
        private int _selectedIndex = -1;
        private string _title;

        public EventListener onChanged => GetListener("onChanged");

        public string title
        {
            get
            {
                var t = GetChild("title");
                return t != null ? t.text : _title;
            }
            set
            {
                _title = value;
                TitleParts.SetTitle(this, value);
            }
        }

        public override string text
        {
            get { return title; }
            set { title = value; }
        }

        public string[] items
        {
            get { return _items; }
            set
            {
                _items = value ?? new string[0];
                if (_items.Length > 0)
                {
                    if (_selectedIndex >= _items.Length) _selectedIndex = _items.Length - 1;
                    else if (_selectedIndex == -1) _selectedIndex = 0;
                    title = _items[_selectedIndex];
                }
                else
                {
                    _selectedIndex = -1;
                    title = "";
                }
            }
        }

        public string[] values
        {
            get { return _values; }
            set { _values = value ?? new string[0]; }
        }

        // Set by code without firing onChanged; a player's pick fires it.
        public int selectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                if (_selectedIndex == value) return;
                _selectedIndex = value;
                title = value >= 0 && value < _items.Length ? _items[value] : "";
            }
        }

        public string value
        {
            get { return _selectedIndex >= 0 && _selectedIndex < _values.Length ? _values[_selectedIndex] : null; }
            set { selectedIndex = Array.IndexOf(_values, value); }
        }
    }
}
