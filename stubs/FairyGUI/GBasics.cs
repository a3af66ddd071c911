// Stand-in for FairyGUI: GLoader, GImage, GGraph, GGroup, GProgressBar and GSlider.
using UnityEngine;

namespace FairyGUI
{
    public enum AlignType
    {
        Left,
        Center,
        Right
    }

    public enum FillType
    {
        None,
        Scale,
        ScaleMatchHeight,
        ScaleMatchWidth,
        ScaleFree,
        ScaleNoBorder
    }

    public class GLoader : GObject
    {
        private string _url;
        private GComponent _component;

        public AlignType align { get; set; }
        public FillType fill { get; set; }
        public Color color { get; set; } = Color.white;

        // A ui:// URL naming a view loads that component; anything else is art (nothing to build).
        public string url
        {
            get { return _url; }
            set
            {
                if (_url == value) return;
                _url = value;
                if (_component != null)
                {
                    _component.Dispose();
                    _component = null;
                }
                if (!string.IsNullOrEmpty(value) && value.StartsWith("ui://") && UIPackage.ViewExists(value))
                    _component = UIPackage.CreateObjectFromURL(value) as GComponent;
            }
        }

        public override string icon
        {
            get { return url; }
            set { url = value; }
        }

        public GComponent component => _component;

        public override void Dispose()
        {
            if (_disposed) return;
            _component?.Dispose();
            _component = null;
            base.Dispose();
        }
    }

    public class GImage : GObject
    {
        public float fillAmount { get; set; } = 1;
        public Color color { get; set; } = Color.white;
    }

    public class GGraph : GObject
    {
        public Color color { get; set; } = Color.white;
    }

    // Its members are siblings in the parent; hiding the group hides them.
    public class GGroup : GObject
    {
        /// <summary>
        /// This stub leaves it empty. In FairyGUI it recomputes the group's bounds from its
        /// members.
        /// </summary>
        public void EnsureBoundsCorrect()
        {
        }
    }

    public class GProgressBar : GComponent
    {
        private double _value;
        private double _min;
        private double _max = 100;

        public double value
        {
            get { return _value; }
            // This stub only stores the number, without clamping it to min and max. In FairyGUI
            // the setter also redraws the bar and its title for the new value.
            set { _value = value; }
        }

        public double min
        {
            get { return _min; }
            set { _min = value; }
        }

        public double max
        {
            get { return _max; }
            set { _max = value; }
        }

        public GTweener TweenValue(double value, float duration)
        {
            double start = _value;
            return GTween.Start(this, duration, t => _value = start + (value - start) * t);
        }
    }

    public class GSlider : GComponent
    {
        private double _value;
        private double _min;
        private double _max = 100;

        public bool wholeNumbers { get; set; }

        public EventListener onChanged => GetListener("onChanged");
        public EventListener onGripTouchEnd => GetListener("onGripTouchEnd");

        public double value
        {
            get { return _value; }
            // This stub only stores the number, without clamping or rounding. In FairyGUI the
            // setter also moves the grip and updates the title.
            set { _value = value; }
        }

        public double min
        {
            get { return _min; }
            set { _min = value; }
        }

        public double max
        {
            get { return _max; }
            set { _max = value; }
        }
    }
}
