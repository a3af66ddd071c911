// Stand-in for FairyGUI: UIPanel, the scene component that shows one view under GRoot.
using UnityEngine;

namespace FairyGUI
{
    public class UIPanel : MonoBehaviour
    {
        public string packageName;
        public string componentName;
        // Panels with a higher order are drawn above (placed later under GRoot).
        public int sortingOrder;

        private GComponent _ui;
        private bool _created;

        // Built on first use (or at Start) once the names are set and the package is added, or by CreateUI.
        public GComponent ui
        {
            get
            {
                if (CanCreate) CreateUI();
                return _ui;
            }
        }

        private bool CanCreate => !_created && !string.IsNullOrEmpty(packageName) && !string.IsNullOrEmpty(componentName)
                                  && UIPackage.GetByName(packageName) != null;

        public void CreateUI()
        {
            if (_ui != null)
            {
                GRoot.inst.ForgetPanelUI(_ui);
                _ui.Dispose();
                _ui = null;
            }
            _created = true;
            var obj = UIPackage.CreateObject(packageName, componentName);
            _ui = obj as GComponent;
            if (_ui == null)
            {
                Debug.LogError("FairyGUI: UIPanel cannot create " + packageName + "/" + componentName);
                obj?.Dispose();
                return;
            }
            GRoot.inst.AddPanelUI(_ui, sortingOrder);
        }

        private void Start()
        {
            if (CanCreate) CreateUI();
        }

        private void OnDestroy()
        {
            if (_ui != null)
            {
                GRoot.inst.ForgetPanelUI(_ui);
                _ui.Dispose();
                _ui = null;
            }
        }
    }
}
