// Stand-in for FairyGUI.Utils: ToolSet (HTML colour strings).
using System.Globalization;
using UnityEngine;

namespace FairyGUI.Utils
{
    public static class ToolSet
    {
        // "#RRGGBB" or "#AARRGGBB"; anything else gives black.
        public static Color ConvertFromHtmlColor(string str)
        {
            if (string.IsNullOrEmpty(str)) return Color.black;
            // A colour written without the leading # is accepted here, while FairyGUI's own
            // ToolSet gives black for it.
            string hex = str.StartsWith("#") ? str.Substring(1) : str;
            if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint v))
                return Color.black;
            float a = hex.Length == 8 ? ((v >> 24) & 0xFF) / 255f : 1f;
            float r = ((v >> 16) & 0xFF) / 255f;
            float g = ((v >> 8) & 0xFF) / 255f;
            float b = (v & 0xFF) / 255f;
            return new Color(r, g, b, a);
        }
    }
}
