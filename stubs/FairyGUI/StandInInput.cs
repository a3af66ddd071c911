// STAND-IN ONLY (not part of FairyGUI): what a player's mouse and keyboard do to the UI, for the Player
// and tests. Paths name objects from GRoot joined by '/' (a number picks a list item, or any child, by index).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

namespace FairyGUI
{
    public static class StandInInput
    {
        private static readonly List<GObject> _hovered = new List<GObject>();

        // ---- finding and looking ----

        // Null when nothing is at the path. A window is looked through to its content pane.
        public static GObject Find(string path)
        {
            GObject cur = GRoot.inst;
            foreach (var seg in (path ?? "").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!(cur is GComponent com)) return null;
                cur = FindChild(com, seg);
                if (cur == null) return null;
                if (cur is Window w && w.contentPane != null && w.contentPane._parent == w && w.contentPane.name == seg)
                    cur = w.contentPane;
            }
            return cur;
        }

        private static GObject FindChild(GComponent com, string seg)
        {
            bool isIndex = int.TryParse(seg, NumberStyles.None, CultureInfo.InvariantCulture, out int index);
            if (isIndex && com is GList && index < com.numChildren) return com.GetChildAt(index);
            GObject first = null;
            foreach (var c in com._children)
            {
                if (c.name != seg) continue;
                if (IsShownSelfChain(c, com)) return c;
                first ??= c;
            }
            if (first != null) return first;
            if (isIndex && index < com.numChildren) return com.GetChildAt(index);
            return null;
        }

        private static bool IsShownSelfChain(GObject obj, GComponent upTo)
        {
            for (var o = obj; o != null && o != upTo; o = o._parent)
                if (!o.shownSelf) return false;
            return true;
        }

        // Seen by a player: it and its ancestors are visible (groups and display gears included) under GRoot.
        public static bool IsShown(GObject obj)
        {
            for (var o = obj; o != null; o = o._parent)
            {
                if (o is GRoot) return true;
                if (o._disposed || !o.shownSelf) return false;
            }
            return false;
        }

        // Why a player could not click or set it (null if they could).
        public static string Problem(GObject obj)
        {
            if (obj == null) return "no such object";
            if (obj._disposed) return "disposed";
            if (!IsShown(obj)) return "not shown";
            for (var o = obj; o != null; o = o._parent)
                if (!o.touchable) return "not touchable" + (o == obj ? "" : " (" + o.name + ")");
            return null;
        }

        // ---- input ----

        // Touch begin, touch end and click, bubbling from the object up to GRoot as a real click does:
        // popups it is not in close first; a button toggles (Check/Radio) or switches its tab page;
        // a list item is selected and reported to the list's onClickItem; then the handlers run.
        public static bool Click(GObject obj)
        {
            if (Problem(obj) != null) return false;
            Touch(obj);
            Safe(() => GObject.BubbleEvent(obj, "onTouchBegin", null));
            Safe(() => GObject.BubbleEvent(obj, "onTouchEnd", null));
            Safe(() => GObject.BubbleEvent(obj, "onClick", null));
            return true;
        }

        public static bool RightClick(GObject obj)
        {
            if (Problem(obj) != null) return false;
            Touch(obj);
            Safe(() => GObject.BubbleEvent(obj, "onRightClick", null));
            return true;
        }

        private static void Touch(GObject obj)
        {
            var stage = Stage.inst;
            stage.touchTarget = obj.displayObject;
            stage.touchPosition = obj.LocalToGlobal(new Vector2(obj.width / 2, obj.height / 2));
            Safe(() => GRoot.inst.CheckPopups(obj));
        }

        // The pointer moves onto the object: roll-out/roll-over as the hovered chain changes, and its
        // tooltips (or the nearest ancestor's) are shown.
        public static bool RollOver(GObject obj)
        {
            if (obj == null || !IsShown(obj)) return false;
            var chain = new List<GObject>();
            for (var o = obj; o != null; o = o._parent) chain.Add(o);
            foreach (var o in _hovered.Where(h => !chain.Contains(h)).ToList())
                Safe(() => o.PeekListener("onRollOut")?.Call());
            var entered = chain.Where(c => !_hovered.Contains(c)).Reverse().ToList();
            _hovered.Clear();
            _hovered.AddRange(chain);
            var stage = Stage.inst;
            stage.touchTarget = obj.displayObject;
            stage.touchPosition = obj.LocalToGlobal(new Vector2(obj.width / 2, obj.height / 2));
            foreach (var o in entered)
                Safe(() => o.PeekListener("onRollOver")?.Call());
            var tipOwner = chain.FirstOrDefault(c => !string.IsNullOrEmpty(c.tooltips));
            Safe(() =>
            {
                if (tipOwner != null) GRoot.inst.ShowTooltips(tipOwner.tooltips);
                else GRoot.inst.HideTooltips();
            });
            return true;
        }

        // The pointer leaves the UI.
        public static void RollOut()
        {
            foreach (var o in _hovered.ToList())
                Safe(() => o.PeekListener("onRollOut")?.Call());
            _hovered.Clear();
            Stage.inst.touchTarget = null;
            Safe(() => GRoot.inst.HideTooltips());
        }

        // As a player types into an input (then submits), drags a slider, picks a combo item or
        // ticks a button: the value changes and the object's onChanged runs.
        public static bool Set(GObject obj, string value)
        {
            if (Problem(obj) != null) return false;
            Touch(obj);
            switch (obj)
            {
                case GTextInput input:
                    input.text = value;
                    Safe(() => input.PeekListener("onChanged")?.Call());
                    Safe(() => input.PeekListener("onSubmit")?.Call());
                    return true;
                case GSlider slider:
                {
                    if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double v)) return false;
                    v = Math.Max(slider.min, Math.Min(slider.max, v));
                    if (slider.wholeNumbers) v = Math.Round(v);
                    slider.value = v;
                    Safe(() => slider.PeekListener("onChanged")?.Call());
                    Safe(() => slider.PeekListener("onGripTouchEnd")?.Call());
                    return true;
                }
                case GProgressBar bar:
                {
                    if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double v)) return false;
                    bar.value = v;
                    return true;
                }
                case GComboBox combo:
                {
                    int i = Array.IndexOf(combo.items, value);
                    if (i < 0) i = Array.IndexOf(combo.values, value);
                    if (i < 0 && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int n)) i = n;
                    if (i < 0 || i >= combo.items.Length) return false;
                    combo.selectedIndex = i;
                    Safe(() => combo.PeekListener("onChanged")?.Call());
                    return true;
                }
                case GButton button:
                {
                    bool on;
                    if (value == "true" || value == "1" || value == "on") on = true;
                    else if (value == "false" || value == "0" || value == "off") on = false;
                    else return false;
                    if (button.selected != on)
                    {
                        button.selected = on;
                        Safe(() => button.PeekListener("onChanged")?.Call());
                    }
                    return true;
                }
            }
            return false;
        }

        private static void Safe(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // ---- printing ----

        // One line: name, kind, text and state (controller pages for components).
        public static string Describe(GObject obj)
        {
            var sb = new StringBuilder();
            sb.Append(string.IsNullOrEmpty(obj.name) ? "(unnamed)" : obj.name).Append(' ').Append(obj.GetType().Name);
            switch (obj)
            {
                case GTextField tf:
                    sb.Append(" \"").Append(tf.text).Append('"');
                    break;
                case GButton b:
                    // A title whose text child is hidden (by its gearDisplay) is not on the screen.
                    if (!string.IsNullOrEmpty(b.title) && (b.GetChild("title")?.shownSelf ?? true)) sb.Append(" \"").Append(b.title).Append('"');
                    if (b.selected) sb.Append(" selected");
                    if (!string.IsNullOrEmpty(b.icon)) sb.Append(" icon=").Append(b.icon);
                    break;
                case GLabel l:
                    if (!string.IsNullOrEmpty(l.title)) sb.Append(" \"").Append(l.title).Append('"');
                    if (!string.IsNullOrEmpty(l.icon)) sb.Append(" icon=").Append(l.icon);
                    break;
                case GComboBox cb:
                    sb.Append(" \"").Append(cb.title).Append("\" (").Append(cb.selectedIndex).Append(" of ").Append(cb.items.Length).Append(')');
                    break;
                case GSlider s:
                    sb.Append(" value=").Append(Num(s.value)).Append(" [").Append(Num(s.min)).Append("..").Append(Num(s.max)).Append(']');
                    break;
                case GProgressBar p:
                    sb.Append(" value=").Append(Num(p.value)).Append('/').Append(Num(p.max));
                    break;
                case GList list:
                    sb.Append(" items=").Append(list.numChildren);
                    if (list.selectedIndex >= 0) sb.Append(" selected=").Append(list.selectedIndex);
                    break;
                case GLoader ld:
                    if (!string.IsNullOrEmpty(ld.url)) sb.Append(" url=").Append(ld.url);
                    break;
                case GImage img:
                    if (img.fillAmount < 1) sb.Append(" fill=").Append(Num(img.fillAmount));
                    break;
            }
            if (obj.grayed) sb.Append(" grayed");
            if (obj is GComponent com && com._controllers.Count > 0)
            {
                sb.Append(" {");
                sb.Append(string.Join(", ", com._controllers.Select(c =>
                    c.name + "=" + (string.IsNullOrEmpty(c.selectedPage) ? c.selectedIndex.ToString(CultureInfo.InvariantCulture) : c.selectedPage))));
                sb.Append('}');
            }
            return sb.ToString();
        }

        // The tree under the object (GRoot if null), two spaces a level; hidden objects are left out
        // unless asked for. Windows are printed through to their content pane.
        public static string Dump(GObject root = null, bool shownOnly = true)
        {
            root ??= GRoot.inst;
            var sb = new StringBuilder();
            if (!(root is GRoot)) sb.Append(Describe(root)).Append('\n');
            if (root is GComponent com) DumpChildren(com, root is GRoot ? 0 : 1, shownOnly, sb);
            return sb.ToString();
        }

        private static void DumpChildren(GComponent com, int depth, bool shownOnly, StringBuilder sb)
        {
            foreach (var c in com._children)
            {
                if (shownOnly && !c.shownSelf) continue;
                // A button's or label's own title line already shows its title text.
                if (c.name == "title" && c is GTextField && (com is GButton || com is GLabel || com is GComboBox)) continue;
                if (c is Window w && w.contentPane != null && w.contentPane._parent == w)
                {
                    DumpChildren(w, depth, shownOnly, sb);
                    continue;
                }
                sb.Append(' ', depth * 2).Append(Describe(c)).Append('\n');
                if (c is GComponent cc) DumpChildren(cc, depth + 1, shownOnly, sb);
            }
        }

        private static string Num(double v)
        {
            return v.ToString("0.##", CultureInfo.InvariantCulture);
        }
    }
}
