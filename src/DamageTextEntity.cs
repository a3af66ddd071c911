/*
 * Holds a damage label's text, canvas group and crit icon, and caches its RectTransform in Awake.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DamageTextEntity : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _text;

    [SerializeField]
    private CanvasGroup _canvasGroup;

    [SerializeField]
    private Image _critIcon;

    private RectTransform _rectTransform;

    private void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
    }

    public TextMeshProUGUI GetText()
    {
        return _text;
    }

    public CanvasGroup GetCanvasGroup()
    {
        return _canvasGroup;
    }
    
    public RectTransform GetRectTransform()
    {
        // Fetches the component on demand when called before Awake has cached it.
        if (_rectTransform == null)
        {
            _rectTransform = GetComponent<RectTransform>();
        }
        return _rectTransform;
    }

    public Image GetCritIcon()
    {
        return _critIcon;
    }
}
