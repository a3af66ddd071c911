// Stand-in for FairyGUI: GTextField, GRichTextField, GTextInput and TextFormat.
using System.Text.RegularExpressions;
using UnityEngine;

namespace FairyGUI
{
    public class TextFormat
    {
        public int size = 12;
        public string font;
        public Color color = Color.black;
        public bool bold;
        public bool italic;
        public bool underline;
        public bool strikethrough;

        internal TextFormat Clone()
        {
            return (TextFormat)MemberwiseClone();
        }
    }

    public class GTextField : GObject
    {
        private string _text = "";
        private TextFormat _textFormat = new TextFormat();

        public GTextField()
        {
            SetSize(100, 20);
        }

        public override string text
        {
            get { return _text; }
            set { _text = value ?? ""; }
        }

        public TextFormat textFormat
        {
            get { return _textFormat; }
            set { _textFormat = value ?? new TextFormat(); }
        }

        public Color color
        {
            get { return _textFormat.color; }
            set { _textFormat.color = value; }
        }

        public int fontSize
        {
            get { return _textFormat.size; }
            set { _textFormat.size = value; }
        }

        // Estimated from the visible characters: about 0.6 em per Latin letter, 1 em per wide one.
        public float textWidth
        {
            get
            {
                // FairyGUI's own textWidth comes from laying the text out in its font, so this
                // estimate can differ from what the library reports for the same text.
                string plain = Regex.Replace(_text ?? "", "<[^>]*>|\\[[^\\]]*\\]", "");
                float w = 0;
                foreach (char ch in plain)
                    w += ch > 0x2E7F ? 1f : 0.6f;
                return w * _textFormat.size;
            }
        }
    }

    public class GRichTextField : GTextField
    {
    }

    public class GTextInput : GTextField
    {
        public string promptText { get; set; }
        public int maxLength { get; set; }

        public EventListener onChanged => GetListener("onChanged");
        public EventListener onSubmit => GetListener("onSubmit");

        public override string text
        {
            get { return base.text; }
            set
            {
                string v = value ?? "";
                if (maxLength > 0 && v.Length > maxLength) v = v.Substring(0, maxLength);
                base.text = v;
            }
        }
    }
}
