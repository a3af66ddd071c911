// Stand-in for TextMesh Pro (TMPro): TMP_Text, TextMeshProUGUI and TMP_FontAsset.
// Nothing is drawn; the text and its last "mesh" build are kept.
using UnityEngine;

namespace TMPro
{
    public abstract class TMP_Text : MonoBehaviour
    {
        [SerializeField]
        protected string m_text = string.Empty;

        private bool m_havePropertiesChanged = true;
        private string m_renderedText = string.Empty;

        public virtual string text
        {
            get => m_text;
            set
            {
                if (m_text == value) return;
                m_text = value ?? string.Empty;
                m_havePropertiesChanged = true;
            }
        }

        // Rebuilds the (invisible) mesh at once from the current text, as TMP does before the next frame.
        public void ForceMeshUpdate()
        {
            m_renderedText = m_text ?? string.Empty;
            m_havePropertiesChanged = false;
        }

        internal string renderedText => m_havePropertiesChanged ? m_text : m_renderedText;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    // A font asset; Resources.Load hands back a placeholder of this type.
    public class TMP_FontAsset : Object
    {
    }
}
