// Stand-in for FairyGUI: builds UI objects from the view files (the stand-in's form of a package's components).
//
// A view is <Resources>/FGUI/<Package>/<Component>.xml. Its root tag is the object's kind: component, button,
// label, text, richtext, input, list, loader, image, graph, group, progress, slider, combo (unknown: component).
// Child elements, in order, are the children (GetChildAt order). Not children: <controller name= pages="a,b"
// selected=(index or page)/>, <transition name= duration=(s, default 0.25) autoPlay= times= delay=/>, and
// <gearDisplay controller= pages="a,b"/> inside an element (shown only on those pages of the parent's controller;
// a second <gearDisplay2 controller= pages= condition="and|or"/> joins another controller's pages to it).
// src="Comp" | "Package/Comp" builds a child from that view: it keeps its own name= and its kind is that view's
// root tag; its other attributes override the view's. <group> members are written inside it and become siblings
// in the parent; hiding the group hides them.
// Attributes: name x y width height visible touchable grayed enabled alpha scaleX scaleY rotation pivotX pivotY
// anchor tooltips data; text/title (a localization key; a button or label gets a "title" text child for it);
// icon; text: color(#RRGGBB) fontSize bold strikethrough, input: promptText maxLength; button: mode=Common|Check|
// Radio selected titleColor changeStateOnClick, controller= page= (a tab button: a click selects that page of
// the parent's controller; its selection follows the page); loader: url; image: fillAmount color;
// progress/slider: value min max (slider: wholeNumbers); combo: items="a,b" values="0,1" selectedIndex value;
// component: overflow="scroll" (a scroll pane; lists always have one); list: item= (the defaultItem view),
// count= (items made from it after the child elements; <item .../> is one item from item= with those
// attributes), layout=column|row|flow_h|flow_v columnGap lineGap columnCount lineCount
// selectionMode=single|multiple|none virtual=, controller= or selectionController= (the selected item picks
// that page of the parent's controller, and back).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using FairyGUI.Utils;
using UnityEngine;

namespace FairyGUI
{
    internal static class ViewBuilder
    {
        private const int MaxDepth = 64;

        internal static GObject Build(UIPackage pkg, string res, int depth)
        {
            if (depth > MaxDepth)
                throw new InvalidOperationException("FairyGUI stand-in: views nested too deep (a view including itself?) at " + pkg.URLOf(res));
            var root = pkg.LoadView(res);
            var obj = CreateByTag(root, pkg.URLOf(res));
            obj.name = res;
            obj.resourceURL = pkg.URLOf(res);
            Fill(obj, root, pkg, depth);
            return obj;
        }

        private static GObject CreateByTag(XElement el, string where)
        {
            switch (el.Name.LocalName)
            {
                case "component": return new GComponent();
                case "button": return new GButton();
                case "label": return new GLabel();
                case "text": return new GTextField();
                case "richtext": return new GRichTextField();
                case "input": return new GTextInput();
                case "list": return new GList();
                case "loader": return new GLoader();
                case "image": return new GImage();
                case "graph": return new GGraph();
                case "group": return new GGroup();
                case "progress": return new GProgressBar();
                case "slider": return new GSlider();
                case "combo": return new GComboBox();
                default:
                    Debug.LogWarning("FairyGUI stand-in: unknown tag <" + el.Name.LocalName + "> in " + where + Line(el) + "; built as a component");
                    return new GComponent();
            }
        }

        private static bool IsMeta(XElement e)
        {
            string n = e.Name.LocalName;
            return n == "controller" || n == "transition" || n == "gearDisplay" || n == "gearDisplay2";
        }

        // Contents (controllers, children, transitions) and then the element's attributes.
        private static void Fill(GObject obj, XElement el, UIPackage pkg, int depth)
        {
            if (obj is GComponent com)
            {
                foreach (var c in el.Elements("controller")) com.AddController(BuildController(c));
                if (obj is GList list)
                {
                    string item = Attr(el, "item");
                    if (item != null) list.defaultItem = ResolveURL(item, pkg);
                    foreach (var c in el.Elements().Where(e => !IsMeta(e)))
                    {
                        if (c.Name.LocalName == "item")
                        {
                            string src = Attr(c, "src");
                            var it = src != null ? list.GetFromPool(ResolveURL(src, pkg)) : list.GetFromPool(null);
                            ApplyElement(it, c, pkg);
                            list.AddChild(it);
                        }
                        else AddChildren(list, c, pkg, depth, null);
                    }
                    int count = IntAttr(el, "count", 0);
                    for (int i = 0; i < count; i++) list.AddItemFromPool();
                }
                else
                {
                    foreach (var c in el.Elements().Where(e => !IsMeta(e)))
                        AddChildren(com, c, pkg, depth, null);
                }
                foreach (var t in el.Elements("transition")) com.AddTransition(BuildTransition(t));
            }
            ApplyAttributes(obj, el);
            ApplyGear(obj, el);
            if (obj is GList l) l.Layout();
            if (obj is GComponent com2)
            {
                foreach (var c in com2._controllers) c.SyncButtons();
                // Auto-play transitions start here as soon as the view is built, shown or not,
                // whereas FairyGUI starts them when the owner is added to the stage.
                foreach (var t in com2._transitions)
                    if (t._autoPlay) t.Play(t._autoPlayTimes, t._autoPlayDelay, null);
            }
        }

        // One child element: a group adds itself and then its members as siblings.
        private static void AddChildren(GComponent parent, XElement el, UIPackage pkg, int depth, GGroup group)
        {
            if (el.Name.LocalName == "group")
            {
                var g = new GGroup { name = Attr(el, "name") ?? "" };
                g._group = group;
                ApplyAttributes(g, el);
                ApplyGear(g, el);
                parent.AddChild(g);
                foreach (var c in el.Elements().Where(e => !IsMeta(e)))
                    AddChildren(parent, c, pkg, depth, g);
                return;
            }
            var child = BuildChild(el, pkg, depth);
            child._group = group;
            parent.AddChild(child);
        }

        private static GObject BuildChild(XElement el, UIPackage pkg, int depth)
        {
            string src = Attr(el, "src");
            GObject obj;
            if (src != null)
            {
                ResolveRef(src, pkg, out var p2, out string res);
                if (p2 != null && p2.HasView(res))
                {
                    obj = Build(p2, res, depth + 1);
                }
                else
                {
                    Debug.LogWarning("FairyGUI stand-in: src=\"" + src + "\" names no view (" + pkg.name + Line(el) + ")");
                    obj = CreateByTag(el, pkg.name);
                }
                ApplyElement(obj, el, pkg);
            }
            else
            {
                obj = CreateByTag(el, pkg.name);
                Fill(obj, el, pkg, depth + 1);
            }
            obj.name = Attr(el, "name") ?? "";
            return obj;
        }

        // The attributes (and display gear) of an element that refers to another view.
        private static void ApplyElement(GObject obj, XElement el, UIPackage pkg)
        {
            string n = Attr(el, "name");
            if (n != null) obj.name = n;
            ApplyAttributes(obj, el);
            ApplyGear(obj, el);
        }

        private static Controller BuildController(XElement el)
        {
            string pages = Attr(el, "pages");
            IEnumerable<string> names = pages != null
                ? pages.Split(',').Select(s => s.Trim())
                : Enumerable.Repeat("", IntAttr(el, "count", 0));
            var c = new Controller(Attr(el, "name") ?? "", names);
            string sel = Attr(el, "selected");
            if (sel != null)
            {
                int i = c.ResolvePage(sel);
                if (i >= 0) c.SetSelectedIndex(i);
            }
            return c;
        }

        private static Transition BuildTransition(XElement el)
        {
            var t = new Transition(Attr(el, "name") ?? "");
            t.duration = FloatAttr(el, "duration", Transition.DefaultDuration);
            t._autoPlay = BoolAttr(el, "autoPlay", false);
            t._autoPlayTimes = IntAttr(el, "times", 1);
            t._autoPlayDelay = FloatAttr(el, "delay", 0);
            return t;
        }

        private static void ApplyGear(GObject obj, XElement el)
        {
            var g = el.Element("gearDisplay");
            if (g == null) return;
            obj._gearDisplay = ReadGear(g);
            var g2 = el.Element("gearDisplay2");
            if (g2 == null) return;
            obj._gearDisplay.second = ReadGear(g2);
            obj._gearDisplay.secondOr = Attr(g2, "condition") == "or";
        }

        private static GearDisplay ReadGear(XElement g)
        {
            return new GearDisplay
            {
                controllerName = Attr(g, "controller") ?? "",
                pages = (Attr(g, "pages") ?? "").Split(',').Select(s => s.Trim()).ToArray()
            };
        }

        private static void ApplyAttributes(GObject obj, XElement el)
        {
            string v;
            if (Attr(el, "x") != null || Attr(el, "y") != null)
                obj.SetXY(FloatAttr(el, "x", obj.x), FloatAttr(el, "y", obj.y));
            if (Attr(el, "width") != null || Attr(el, "height") != null)
                obj.SetSize(FloatAttr(el, "width", obj.width), FloatAttr(el, "height", obj.height));
            if (Attr(el, "pivotX") != null || Attr(el, "pivotY") != null)
                obj.SetPivot(FloatAttr(el, "pivotX", obj.pivotX), FloatAttr(el, "pivotY", obj.pivotY), BoolAttr(el, "anchor", obj.pivotAsAnchor));
            if (Attr(el, "scaleX") != null || Attr(el, "scaleY") != null)
                obj.SetScale(FloatAttr(el, "scaleX", obj.scaleX), FloatAttr(el, "scaleY", obj.scaleY));
            if ((v = Attr(el, "rotation")) != null) obj.rotation = ParseFloat(v, el);
            if ((v = Attr(el, "alpha")) != null) obj.alpha = ParseFloat(v, el);
            if ((v = Attr(el, "visible")) != null) obj.visible = ParseBool(v, el);
            if ((v = Attr(el, "touchable")) != null) obj.touchable = ParseBool(v, el);
            if ((v = Attr(el, "grayed")) != null) obj.grayed = ParseBool(v, el);
            if ((v = Attr(el, "enabled")) != null) obj.enabled = ParseBool(v, el);
            if ((v = Attr(el, "tooltips")) != null) obj.tooltips = v;
            if ((v = Attr(el, "data")) != null) obj.data = v;

            if (obj is GComponent com && !(obj is GList) && Attr(el, "overflow") == "scroll") com.EnsureScrollPane();

            switch (obj)
            {
                case GTextField tf:
                    if ((v = Attr(el, "fontSize")) != null) tf.fontSize = (int)ParseFloat(v, el);
                    if ((v = Attr(el, "color")) != null) tf.color = ToolSet.ConvertFromHtmlColor(v);
                    if ((v = Attr(el, "bold")) != null) tf.textFormat.bold = ParseBool(v, el);
                    if ((v = Attr(el, "strikethrough")) != null) tf.textFormat.strikethrough = ParseBool(v, el);
                    if (tf is GTextInput input)
                    {
                        if ((v = Attr(el, "promptText")) != null) input.promptText = v;
                        if ((v = Attr(el, "maxLength")) != null) input.maxLength = (int)ParseFloat(v, el);
                    }
                    if ((v = Attr(el, "text") ?? Attr(el, "title")) != null) tf.text = v;
                    break;
                case GButton b:
                    if ((v = Attr(el, "mode")) != null) b._mode = ParseEnum<ButtonMode>(v, el);
                    if ((v = Attr(el, "controller")) != null) b._relatedController = v;
                    if ((v = Attr(el, "page")) != null) b._relatedPage = v;
                    if ((v = Attr(el, "changeStateOnClick")) != null) b.changeStateOnClick = ParseBool(v, el);
                    if ((v = Attr(el, "title") ?? Attr(el, "text")) != null) b.title = WithTitleChild(b, v);
                    if ((v = Attr(el, "icon")) != null) b.icon = v;
                    if ((v = Attr(el, "titleColor")) != null) b.titleColor = ToolSet.ConvertFromHtmlColor(v);
                    if ((v = Attr(el, "selected")) != null) b.selected = ParseBool(v, el);
                    break;
                case GLabel l:
                    if ((v = Attr(el, "title") ?? Attr(el, "text")) != null) l.title = WithTitleChild(l, v);
                    if ((v = Attr(el, "icon")) != null) l.icon = v;
                    if ((v = Attr(el, "titleColor")) != null) l.titleColor = ToolSet.ConvertFromHtmlColor(v);
                    break;
                case GComboBox cb:
                    if ((v = Attr(el, "items")) != null) cb.items = SplitList(v);
                    if ((v = Attr(el, "values")) != null) cb.values = SplitList(v);
                    if ((v = Attr(el, "selectedIndex")) != null) cb.selectedIndex = (int)ParseFloat(v, el);
                    if ((v = Attr(el, "value")) != null) cb.value = v;
                    if (cb.items.Length == 0 && (v = Attr(el, "title") ?? Attr(el, "text")) != null) cb.title = v;
                    break;
                case GList list:
                    if ((v = Attr(el, "layout")) != null) list._layout = ParseLayout(v, el);
                    if ((v = Attr(el, "selectionMode")) != null) list._selectionMode = ParseEnum<ListSelectionMode>(v, el);
                    if ((v = Attr(el, "columnGap")) != null) list.columnGap = (int)ParseFloat(v, el);
                    if ((v = Attr(el, "lineGap")) != null) list.lineGap = (int)ParseFloat(v, el);
                    if ((v = Attr(el, "columnCount")) != null) list.columnCount = (int)ParseFloat(v, el);
                    if ((v = Attr(el, "lineCount")) != null) list.lineCount = (int)ParseFloat(v, el);
                    if ((v = Attr(el, "virtual")) != null && ParseBool(v, el)) list.SetVirtual();
                    if ((v = Attr(el, "controller") ?? Attr(el, "selectionController")) != null) list._selectionController = v;
                    break;
                case GLoader loader:
                    if ((v = Attr(el, "url") ?? Attr(el, "icon")) != null) loader.url = v;
                    break;
                case GImage img:
                    if ((v = Attr(el, "fillAmount")) != null) img.fillAmount = ParseFloat(v, el);
                    if ((v = Attr(el, "color")) != null) img.color = ToolSet.ConvertFromHtmlColor(v);
                    break;
                case GProgressBar pb:
                    if ((v = Attr(el, "min")) != null) pb.min = ParseDouble(v, el);
                    if ((v = Attr(el, "max")) != null) pb.max = ParseDouble(v, el);
                    if ((v = Attr(el, "value")) != null) pb.value = ParseDouble(v, el);
                    break;
                case GSlider sl:
                    if ((v = Attr(el, "min")) != null) sl.min = ParseDouble(v, el);
                    if ((v = Attr(el, "max")) != null) sl.max = ParseDouble(v, el);
                    if ((v = Attr(el, "value")) != null) sl.value = ParseDouble(v, el);
                    if ((v = Attr(el, "wholeNumbers")) != null) sl.wholeNumbers = ParseBool(v, el);
                    break;
            }
            if (obj is GComponent) ApplyComponentText(obj, el);
        }

        // A title given by the view is shown by a "title" text child (added if the view has none), so
        // LanguageManager.UpdateObjectText translates it like any text.
        private static string WithTitleChild(GComponent owner, string title)
        {
            // FairyGUI's GButton and GLabel never add children, so without a title child in the
            // view their title is only stored; this stub adds the child instead.
            if (owner.GetChild("title") == null) owner.AddChild(new GTextField { name = "title" });
            return title;
        }

        // A plain component's title child (if any) takes text=/title=.
        private static void ApplyComponentText(GObject obj, XElement el)
        {
            if (obj is GButton || obj is GLabel || obj is GComboBox || obj is GList) return;
            string v = Attr(el, "title") ?? Attr(el, "text");
            if (v == null) return;
            var t = ((GComponent)obj).GetChild("title");
            if (t != null) t.text = v;
        }

        // ---- references ----

        internal static string ResolveURL(string reference, UIPackage current)
        {
            if (reference.StartsWith("ui://")) return reference;
            ResolveRef(reference, current, out var pkg, out string res);
            return "ui://" + (pkg != null ? pkg.name : reference.Split('/')[0]) + "/" + res;
        }

        private static void ResolveRef(string reference, UIPackage current, out UIPackage pkg, out string res)
        {
            if (reference.StartsWith("ui://")) reference = reference.Substring(5);
            int slash = reference.IndexOf('/');
            if (slash > 0)
            {
                pkg = UIPackage.GetByName(reference.Substring(0, slash));
                res = reference.Substring(slash + 1);
            }
            else
            {
                pkg = current;
                res = reference;
            }
        }

        // ---- attribute parsing ----

        private static string Attr(XElement el, string name)
        {
            return el.Attribute(name)?.Value;
        }

        private static string Line(XElement el)
        {
            var li = (IXmlLineInfo)el;
            return li.HasLineInfo() ? " line " + li.LineNumber : "";
        }

        private static Exception Bad(string v, XElement el)
        {
            return new FormatException("FairyGUI stand-in: bad value '" + v + "' in <" + el.Name.LocalName + " name=\"" + Attr(el, "name") + "\">" + Line(el));
        }

        private static float ParseFloat(string v, XElement el)
        {
            if (float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) return f;
            throw Bad(v, el);
        }

        private static double ParseDouble(string v, XElement el)
        {
            if (double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) return d;
            throw Bad(v, el);
        }

        private static bool ParseBool(string v, XElement el)
        {
            if (v == "true" || v == "1") return true;
            if (v == "false" || v == "0") return false;
            throw Bad(v, el);
        }

        private static T ParseEnum<T>(string v, XElement el) where T : struct
        {
            if (Enum.TryParse(v, true, out T r)) return r;
            throw Bad(v, el);
        }

        private static ListLayout ParseLayout(string v, XElement el)
        {
            switch (v.ToLowerInvariant())
            {
                case "column": return ListLayout.Column;
                case "row": return ListLayout.Row;
                case "flow_h": return ListLayout.FlowHorizontal;
                case "flow_v": return ListLayout.FlowVertical;
                default: throw Bad(v, el);
            }
        }

        private static float FloatAttr(XElement el, string name, float def)
        {
            string v = Attr(el, name);
            return v != null ? ParseFloat(v, el) : def;
        }

        private static int IntAttr(XElement el, string name, int def)
        {
            string v = Attr(el, name);
            return v != null ? (int)ParseFloat(v, el) : def;
        }

        private static bool BoolAttr(XElement el, string name, bool def)
        {
            string v = Attr(el, name);
            return v != null ? ParseBool(v, el) : def;
        }

        private static string[] SplitList(string v)
        {
            return v.Length == 0 ? new string[0] : v.Split(',');
        }
    }
}
