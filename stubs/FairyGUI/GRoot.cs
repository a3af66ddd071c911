// Stand-in for FairyGUI: GRoot (the root of the UI: windows, popups and tooltips) and PopupDirection.
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    public enum PopupDirection
    {
        Auto,
        Up,
        Down
    }

    public class GRoot : GComponent
    {
        // The object under the touch (the owner of the stage's touch target).
        public GObject touchTarget => Stage.inst.touchTarget?.gOwner;

        internal const float DesignWidth = 1920;
        internal const float DesignHeight = 1080;

        private static GRoot _inst;
        private readonly List<GObject> _popupStack = new List<GObject>();
        private readonly Dictionary<GObject, int> _panelOrders = new Dictionary<GObject, int>();
        private GObject _tooltipWin;

        public static GRoot inst
        {
            get
            {
                if (_inst == null)
                {
                    _inst = new GRoot();
                    _inst.name = "GRoot";
                    // The root keeps the fixed design size of 1920 by 1080 here; FairyGUI sizes
                    // GRoot from the screen and its content scale.
                    _inst.SetSize(DesignWidth, DesignHeight);
                    _inst._onStage = true;
                }
                return _inst;
            }
        }

        // ---- UIPanel layers: kept below windows and popups, in sorting order ----

        internal void AddPanelUI(GObject ui, int sortingOrder)
        {
            int index = 0;
            for (int i = 0; i < _children.Count; i++)
                if (_panelOrders.TryGetValue(_children[i], out int order) && order <= sortingOrder)
                    index = i + 1;
            _panelOrders[ui] = sortingOrder;
            AddChildAt(ui, index);
        }

        internal void ForgetPanelUI(GObject ui)
        {
            _panelOrders.Remove(ui);
        }

        // ---- windows ----

        public void ShowWindow(Window win)
        {
            AddChild(win);
        }

        public void HideWindow(Window win)
        {
            win.Hide();
        }

        public void HideWindowImmediately(Window win)
        {
            if (win._parent == this) RemoveChild(win);
        }

        // ---- popups: on top of everything; a click outside them closes them ----

        public void ShowPopup(GObject popup)
        {
            ShowPopup(popup, null, PopupDirection.Auto);
        }

        public void ShowPopup(GObject popup, GObject target)
        {
            ShowPopup(popup, target, PopupDirection.Auto);
        }

        public void ShowPopup(GObject popup, GObject target, PopupDirection dir)
        {
            if (popup == null) return;
            _popupStack.Remove(popup);
            AddChild(popup);
            _popupStack.Add(popup);

            Vector2 pos;
            if (target != null)
            {
                var tl = target.LocalToGlobal(new Vector2(0, 0));
                var br = target.LocalToGlobal(new Vector2(target.width, target.height));
                float yDown = br.y;
                float yUp = tl.y - popup.height;
                bool up = dir == PopupDirection.Up || (dir == PopupDirection.Auto && yDown + popup.height > height && yUp >= 0);
                pos = new Vector2(tl.x, up ? yUp : yDown);
            }
            else
            {
                pos = Stage.inst.touchPosition;
            }
            if (pos.x + popup.width > width) pos.x = width - popup.width;
            if (pos.y + popup.height > height) pos.y = height - popup.height;
            popup.SetXY(Mathf.Max(0, pos.x), Mathf.Max(0, pos.y));
        }

        public void HidePopup()
        {
            foreach (var p in _popupStack.ToArray()) ClosePopup(p);
            _popupStack.Clear();
        }

        public void HidePopup(GObject popup)
        {
            if (popup == null)
            {
                HidePopup();
                return;
            }
            // Closes it and every popup opened after it.
            int k = _popupStack.IndexOf(popup);
            if (k < 0) return;
            for (int i = _popupStack.Count - 1; i >= k; i--)
            {
                var p = _popupStack[i];
                _popupStack.RemoveAt(i);
                ClosePopup(p);
            }
        }

        public bool hasAnyPopup => _popupStack.Count > 0;

        private void ClosePopup(GObject popup)
        {
            if (popup is Window w) w.Hide();
            else if (popup._parent == this) RemoveChild(popup);
        }

        // A touch closes every popup above the one it lands in (all of them if it is in none).
        internal void CheckPopups(GObject touched)
        {
            if (_popupStack.Count == 0) return;
            int keep = -1;
            for (int i = _popupStack.Count - 1; i >= 0; i--)
            {
                var p = _popupStack[i];
                if (p == touched || (p is GComponent pc && pc.IsAncestorOf(touched)))
                {
                    keep = i;
                    break;
                }
            }
            for (int i = _popupStack.Count - 1; i > keep; i--)
            {
                var p = _popupStack[i];
                _popupStack.RemoveAt(i);
                ClosePopup(p);
            }
        }

        // ---- tooltips: the view named by UIConfig.tooltipsWin, with its text set ----

        public void ShowTooltips(string msg)
        {
            if (string.IsNullOrEmpty(UIConfig.tooltipsWin)) return;
            if (_tooltipWin == null || _tooltipWin._disposed)
            {
                _tooltipWin = UIPackage.CreateObjectFromURL(UIConfig.tooltipsWin);
                if (_tooltipWin == null)
                {
                    Debug.LogWarning("FairyGUI: tooltips window not found: " + UIConfig.tooltipsWin);
                    return;
                }
                _tooltipWin.touchable = false;
            }
            _tooltipWin.text = msg;
            if (!(_tooltipWin is GLabel || _tooltipWin is GButton) && _tooltipWin is GComponent tc)
            {
                var title = tc.GetChild("title");
                if (title != null) title.text = msg;
            }
            var pos = Stage.inst.touchPosition;
            AddChild(_tooltipWin);
            _tooltipWin.SetXY(Mathf.Min(pos.x + 10, width - _tooltipWin.width), Mathf.Min(pos.y + 20, height - _tooltipWin.height));
        }

        public void HideTooltips()
        {
            if (_tooltipWin != null && _tooltipWin._parent == this) RemoveChild(_tooltipWin);
        }

        internal GObject tooltipWin => _tooltipWin;
    }
}
