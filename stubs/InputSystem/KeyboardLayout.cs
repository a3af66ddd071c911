// Stand-in for the Unity Input System: the keyboard's keys (control names as in binding paths, display
// names) and their UnityEngine.KeyCode, plus binding path parsing ("<Keyboard>/e", "/Keyboard/leftShift",
// "<Keyboard>/shift", "<Keyboard>/**").
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    internal static class KeyboardLayout
    {
        internal struct Key
        {
            public KeyCode keyCode;
            public string controlName;
            public string displayName;
            public string shortDisplayName;
        }

        // Key code name, control name, display name, short display name (null = same).
        private static readonly string[,] s_Table = BuildTable();

        internal static readonly Key[] Keys = BuildKeys();

        // Controls that stand for several keys.
        private static readonly Dictionary<string, string[]> s_Synthetic =
            new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
            {
                { "shift", new[] { "leftShift", "rightShift" } },
                { "ctrl", new[] { "leftCtrl", "rightCtrl" } },
                { "alt", new[] { "leftAlt", "rightAlt" } },
            };

        private static readonly Dictionary<string, string[]> s_SyntheticDisplay =
            new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
            {
                { "shift", new[] { "Shift", "Shift" } },
                { "ctrl", new[] { "Control", "Ctrl" } },
                { "alt", new[] { "Alt", "Alt" } },
                { "anyKey", new[] { "Any Key", "Any Key" } },
            };

        private static readonly Dictionary<string, int[]> s_PathCache = new Dictionary<string, int[]>();

        private static string[,] BuildTable()
        {
            // Modifier keys come first: keys that change in the same frame are reported in table order,
            // so a modifier pressed together with another key counts as pressed first.
            var rows = new List<string[]>
            {
                new[] { "LeftShift", "leftShift", "Left Shift", "LShift" },
                new[] { "RightShift", "rightShift", "Right Shift", "RShift" },
                new[] { "LeftControl", "leftCtrl", "Left Control", "LCtrl" },
                new[] { "RightControl", "rightCtrl", "Right Control", "RCtrl" },
                new[] { "LeftAlt", "leftAlt", "Left Alt", "LAlt" },
                new[] { "RightAlt", "rightAlt", "Right Alt", "RAlt" },
            };
            for (char c = 'A'; c <= 'Z'; c++)
                rows.Add(new[] { c.ToString(), char.ToLowerInvariant(c).ToString(), c.ToString(), null });
            for (int d = 0; d <= 9; d++)
                rows.Add(new[] { "Alpha" + d, d.ToString(), d.ToString(), null });
            for (int f = 1; f <= 12; f++)
                rows.Add(new[] { "F" + f, "f" + f, "F" + f, null });
            for (int d = 0; d <= 9; d++)
                rows.Add(new[] { "Keypad" + d, "numpad" + d, "Numpad " + d, "Num " + d });
            string[][] others =
            {
                new[] { "Escape", "escape", "Escape", "Esc" },
                new[] { "Space", "space", "Space", null },
                new[] { "Return", "enter", "Enter", null },
                new[] { "Tab", "tab", "Tab", null },
                new[] { "Backspace", "backspace", "Backspace", null },
                new[] { "Delete", "delete", "Delete", "Del" },
                new[] { "Insert", "insert", "Insert", "Ins" },
                new[] { "Home", "home", "Home", null },
                new[] { "End", "end", "End", null },
                new[] { "PageUp", "pageUp", "Page Up", "PgUp" },
                new[] { "PageDown", "pageDown", "Page Down", "PgDn" },
                new[] { "UpArrow", "upArrow", "Up Arrow", "Up" },
                new[] { "DownArrow", "downArrow", "Down Arrow", "Down" },
                new[] { "LeftArrow", "leftArrow", "Left Arrow", "Left" },
                new[] { "RightArrow", "rightArrow", "Right Arrow", "Right" },
                new[] { "CapsLock", "capsLock", "Caps Lock", "Caps" },
                new[] { "BackQuote", "backquote", "`", null },
                new[] { "Minus", "minus", "-", null },
                new[] { "Equals", "equals", "=", null },
                new[] { "LeftBracket", "leftBracket", "[", null },
                new[] { "RightBracket", "rightBracket", "]", null },
                new[] { "Backslash", "backslash", "\\", null },
                new[] { "Semicolon", "semicolon", ";", null },
                new[] { "Quote", "quote", "'", null },
                new[] { "Comma", "comma", ",", null },
                new[] { "Period", "period", ".", null },
                new[] { "Slash", "slash", "/", null },
                new[] { "KeypadEnter", "numpadEnter", "Numpad Enter", "Num Enter" },
                new[] { "KeypadPlus", "numpadPlus", "Numpad +", "Num +" },
                new[] { "KeypadMinus", "numpadMinus", "Numpad -", "Num -" },
                new[] { "KeypadMultiply", "numpadMultiply", "Numpad *", "Num *" },
                new[] { "KeypadDivide", "numpadDivide", "Numpad /", "Num /" },
                new[] { "KeypadPeriod", "numpadPeriod", "Numpad .", "Num ." },
                new[] { "KeypadEquals", "numpadEquals", "Numpad =", "Num =" },
                new[] { "Numlock", "numLock", "Num Lock", null },
                new[] { "ScrollLock", "scrollLock", "Scroll Lock", null },
                new[] { "Pause", "pause", "Pause", null },
                new[] { "Print", "printScreen", "Print Screen", "PrtScr" },
                new[] { "Menu", "contextMenu", "Context Menu", "Menu" },
            };
            rows.AddRange(others);
            var table = new string[rows.Count, 4];
            for (int i = 0; i < rows.Count; i++)
                for (int j = 0; j < 4; j++)
                    table[i, j] = rows[i][j];
            return table;
        }

        // Only the keys whose KeyCode exists.
        private static Key[] BuildKeys()
        {
            var keys = new List<Key>();
            for (int i = 0; i < s_Table.GetLength(0); i++)
            {
                if (!Enum.TryParse(s_Table[i, 0], false, out KeyCode code)) continue;
                keys.Add(new Key
                {
                    keyCode = code,
                    controlName = s_Table[i, 1],
                    displayName = s_Table[i, 2],
                    shortDisplayName = s_Table[i, 3] ?? s_Table[i, 2],
                });
            }
            return keys.ToArray();
        }

        internal static int IndexOfControl(string controlName)
        {
            for (int i = 0; i < Keys.Length; i++)
                if (string.Equals(Keys[i].controlName, controlName, StringComparison.OrdinalIgnoreCase))
                    return i;
            return -1;
        }

        internal static bool IsKeyboard(string device) =>
            string.Equals(device, "Keyboard", StringComparison.OrdinalIgnoreCase);

        // "<Keyboard>/e", "/Keyboard/e" or "Keyboard/e" -> ("Keyboard", "e").
        internal static bool SplitPath(string path, out string device, out string control)
        {
            device = null;
            control = null;
            if (string.IsNullOrWhiteSpace(path)) return false;
            string p = path.Trim();
            if (p.StartsWith("<"))
            {
                int close = p.IndexOf('>');
                if (close < 0) return false;
                device = p.Substring(1, close - 1);
                p = p.Substring(close + 1);
            }
            else
            {
                p = p.TrimStart('/');
                int slash = p.IndexOf('/');
                device = slash < 0 ? p : p.Substring(0, slash);
                p = slash < 0 ? string.Empty : p.Substring(slash);
            }
            // Drop a usage/name qualifier such as "{...}" on the device part.
            int brace = device.IndexOf('{');
            if (brace >= 0) device = device.Substring(0, brace);
            control = p.TrimStart('/');
            return true;
        }

        internal static bool TryGetDisplayName(string controlName, bool shortName, out string display)
        {
            int i = IndexOfControl(controlName);
            if (i >= 0)
            {
                // Display names are fixed by the table in this stub; in the Input System a key's
                // display name follows the active keyboard layout of the system.
                display = shortName ? Keys[i].shortDisplayName : Keys[i].displayName;
                return true;
            }
            if (s_SyntheticDisplay.TryGetValue(controlName, out var names))
            {
                display = shortName ? names[1] : names[0];
                return true;
            }
            display = null;
            return false;
        }

        // The keyboard keys a binding path stands for (empty for other devices or unknown controls).
        internal static int[] Resolve(string path)
        {
            if (string.IsNullOrEmpty(path)) return Array.Empty<int>();
            if (s_PathCache.TryGetValue(path, out var cached)) return cached;

            var result = new List<int>();
            // Only keyboard paths resolve in this stub; a path naming any other device gives no
            // keys, where the Input System would bind to that device's control.
            if (SplitPath(path, out string device, out string control) && IsKeyboard(device))
            {
                // Both wildcards and anyKey give every key in the table here, whereas in the Input
                // System anyKey is one control of its own.
                if (control == "*" || control == "**" || string.Equals(control, "anyKey", StringComparison.OrdinalIgnoreCase))
                {
                    for (int i = 0; i < Keys.Length; i++) result.Add(i);
                }
                else if (s_Synthetic.TryGetValue(control, out var parts))
                {
                    // shift, ctrl and alt resolve to their left and right keys as two separate
                    // controls here, whereas the Input System's Keyboard has a single synthetic
                    // control for each.
                    foreach (var part in parts)
                    {
                        int i = IndexOfControl(part);
                        if (i >= 0) result.Add(i);
                    }
                }
                else
                {
                    int i = IndexOfControl(control);
                    if (i >= 0) result.Add(i);
                }
            }
            var array = result.ToArray();
            s_PathCache[path] = array;
            return array;
        }
    }
}
