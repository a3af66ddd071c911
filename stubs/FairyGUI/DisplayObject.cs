// Stand-in for FairyGUI: DisplayObject, Container and Stage (the display side of each GObject).
using UnityEngine;

namespace FairyGUI
{
    public class DisplayObject : EventDispatcher
    {
        private GameObject _gameObject;
        private bool _disposed;
        private Vector2 _size;

        // The GObject this display object belongs to (null for the stage).
        public GObject gOwner;

        public bool isDisposed => _disposed;

        // Created on first use, so game code can add MonoBehaviours to a UI object.
        public GameObject gameObject
        {
            get
            {
                if (_gameObject == null && !_disposed)
                {
                    string n = gOwner != null && !string.IsNullOrEmpty(gOwner.name) ? gOwner.name : GetType().Name;
                    _gameObject = new GameObject(n);
                }
                return _gameObject;
            }
        }

        public bool touchable
        {
            get { return gOwner != null ? gOwner.touchable : _touchable; }
            set
            {
                if (gOwner != null) gOwner.touchable = value;
                else _touchable = value;
            }
        }
        private bool _touchable = true;

        public Vector2 size
        {
            get { return gOwner != null ? new Vector2(gOwner.width, gOwner.height) : _size; }
            set
            {
                if (gOwner != null) gOwner.SetSize(value.x, value.y);
                else _size = value;
            }
        }

        internal void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            if (_gameObject != null) UnityEngine.Object.Destroy(_gameObject);
        }
    }

    public class Container : DisplayObject
    {
    }

    public class Stage : Container
    {
        private static Stage _inst;

        public static Stage inst
        {
            get
            {
                if (_inst == null)
                {
                    _inst = new Stage();
                    _inst.size = new Vector2(GRoot.DesignWidth, GRoot.DesignHeight);
                }
                return _inst;
            }
        }

        // The display object under the pointer: set by the Player's clicks and hovers.
        public DisplayObject touchTarget { get; internal set; }

        internal Vector2 touchPosition;

        public float soundVolume { get; set; } = 1f;
    }
}
