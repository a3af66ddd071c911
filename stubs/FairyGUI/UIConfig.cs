// Stand-in for FairyGUI: UIConfig, FontManager with BaseFont/TMPFont, and DragDropManager.
using System.Collections.Generic;
using TMPro;

namespace FairyGUI
{
    public class UIConfig
    {
        public static string defaultFont = "";
        // URL of the view shown for GObject.tooltips.
        public static string tooltipsWin;
    }

    public class BaseFont
    {
        public string name;
    }

    public class TMPFont : BaseFont
    {
        public TMP_FontAsset fontAsset { get; set; }
    }

    public class FontManager
    {
        internal static readonly Dictionary<string, BaseFont> fonts = new Dictionary<string, BaseFont>();

        public static void RegisterFont(BaseFont font, string alias = null)
        {
            if (font == null) return;
            // With an alias the font is stored only under that alias in this stub; FairyGUI's
            // FontManager registers it under font.name as well.
            fonts[alias ?? font.name ?? ""] = font;
        }

        internal static BaseFont GetFont(string name)
        {
            fonts.TryGetValue(name ?? "", out var f);
            return f;
        }
    }

    public class DragDropManager
    {
        private static DragDropManager _inst;
        private readonly GLoader _agent;

        private DragDropManager()
        {
            _agent = new GLoader { name = "DragDropAgent", touchable = false };
            _agent.SetSize(100, 100);
        }

        public static DragDropManager inst => _inst ??= new DragDropManager();

        public GLoader dragAgent => _agent;
    }
}
