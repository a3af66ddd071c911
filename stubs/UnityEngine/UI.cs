// Stand-in for Unity UI (uGUI) state holders: Canvas, CanvasGroup, RenderMode; UnityEngine.UI: Graphic, Image,
// CanvasScaler, GraphicRaycaster; UnityEngine.EventSystems: EventSystem. Nothing is drawn or hit-tested
// (the game's screens are FairyGUI): the pointer is never over a uGUI object.
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool overrideSorting { get; set; }
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100f;
        public float scaleFactor { get; set; } = 1f;
        public bool isRootCanvas => m_GameObject.m_Transform.m_Parent == null;
    }

    public sealed class CanvasGroup : Behaviour
    {
        float m_Alpha = 1f;
        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        Color m_Color = new Color(1f, 1f, 1f, 1f);
        bool m_RaycastTarget = true;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public virtual Material material { get; set; }
        public RectTransform rectTransform => m_GameObject.m_Transform as RectTransform;
    }

    public class Image : Graphic
    {
        float m_FillAmount = 1f;
        public Sprite sprite { get; set; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public bool preserveAspect { get; set; }
    }

    public class CanvasScaler : MonoBehaviour
    {
        public enum ScaleMode
        {
            ConstantPixelSize = 0,
            ScaleWithScreenSize = 1,
            ConstantPhysicalSize = 2
        }

        public enum ScreenMatchMode
        {
            MatchWidthOrHeight = 0,
            Expand = 1,
            Shrink = 2
        }

        /// <summary>
        /// Nothing in this stub reads these settings, so Canvas.scaleFactor keeps whatever value
        /// was set; Unity's CanvasScaler recomputes it from them.
        /// </summary>
        public ScaleMode uiScaleMode { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
        public ScreenMatchMode screenMatchMode { get; set; }
        public float matchWidthOrHeight { get; set; }
        public float scaleFactor { get; set; } = 1f;
    }

    public class GraphicRaycaster : MonoBehaviour
    {
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        public bool IsPointerOverGameObject() => false;
        public bool IsPointerOverGameObject(int pointerId) => false;

        void OnEnable()
        {
            if (current == null) current = this;
        }

        void OnDisable()
        {
            // Unity hands current to another enabled EventSystem if one exists; this stub leaves
            // current null until an EventSystem is enabled again.
            if (current == this) current = null;
        }
    }
}
