// Stand-in for FairyGUI: Window, as the project's modified copy declares it (RegisterListener/UnRegisterListener).
namespace FairyGUI
{
    public class Window : GComponent
    {
        private GComponent _contentPane;
        private GObject _closeButton;
        private bool _inited;

        // The views subscribe their events in RegisterListener: the window does it when it is
        // constructed and undoes it (UnRegisterListener) when it is disposed.
        public Window()
        {
            RegisterListener();
        }

        protected virtual void RegisterListener()
        {
        }

        protected virtual void UnRegisterListener()
        {
        }

        // Setting it moves the component into the window; its optional "frame" child supplies
        // closeButton, dragArea and contentArea.
        public GComponent contentPane
        {
            get { return _contentPane; }
            set
            {
                if (_contentPane == value) return;
                if (_contentPane != null && _contentPane._parent == this) RemoveChild(_contentPane);
                _contentPane = value;
                frame = null;
                closeButton = null;
                dragArea = null;
                contentArea = null;
                if (_contentPane == null) return;
                AddChild(_contentPane);
                SetSize(_contentPane.width, _contentPane.height);
                if (string.IsNullOrEmpty(name)) name = _contentPane.name;
                frame = _contentPane.GetChild("frame") as GComponent;
                if (frame != null)
                {
                    closeButton = frame.GetChild("closeButton");
                    dragArea = frame.GetChild("dragArea");
                    contentArea = frame.GetChild("contentArea");
                }
            }
        }

        public GComponent frame { get; private set; }

        public GObject closeButton
        {
            get { return _closeButton; }
            set
            {
                _closeButton?.onClick.Remove(CloseEventHandler);
                _closeButton = value;
                _closeButton?.onClick.Add(CloseEventHandler);
            }
        }

        /// <summary>
        /// A plain property in this stub; in FairyGUI, setting dragArea also makes that object
        /// draggable and hooks its drag start so dragging it moves the window, while here nothing
        /// is attached.
        /// </summary>
        public GObject dragArea { get; set; }
        public GObject contentArea { get; set; }

        public bool modal { get; set; }

        public bool isShowing => _parent != null;

        public void Show()
        {
            GRoot.inst.ShowWindow(this);
        }

        /// <summary>
        /// Hides at once here, unlike FairyGUI, whose Hide goes through the overridable
        /// DoHideAnimation before the window is removed.
        /// </summary>
        public void Hide()
        {
            if (isShowing) HideImmediately();
        }

        public void HideImmediately()
        {
            if (_parent == GRoot.inst) GRoot.inst.HideWindowImmediately(this);
            else _parent?.RemoveChild(this);
        }

        public void BringToFront()
        {
            if (_parent != null) _parent.SetChildIndex(this, _parent.numChildren - 1);
        }

        public void Center()
        {
            var root = GRoot.inst;
            SetXY((root.width - width) / 2, (root.height - height) / 2);
        }

        protected virtual void OnInit()
        {
        }

        protected virtual void OnShown()
        {
        }

        protected virtual void OnHide()
        {
        }

        private void CloseEventHandler()
        {
            Hide();
        }

        // Shown when it reaches the stage (OnInit the first time, then OnShown); OnHide when it leaves.
        internal override void SetOnStage(bool value)
        {
            if (_onStage == value) return;
            base.SetOnStage(value);
            if (value)
            {
                if (!_inited)
                {
                    _inited = true;
                    OnInit();
                }
                OnShown();
            }
            else
            {
                OnHide();
            }
        }

        public override void Dispose()
        {
            if (_disposed) return;
            UnRegisterListener();
            base.Dispose();
        }
    }
}
