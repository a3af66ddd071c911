/*
 * Shows HP and MP as fill fractions on two serialized Images and toggles the whole panel's
 * visibility.
 */
using UnityEngine;
using UnityEngine.UI;

public class Panel_CharacterTop : MonoBehaviour
{
    [SerializeField]
    private Image _hpBar;

    [SerializeField]
    private Image _mpBar;

    public void SetHpBar(float num)
    {
        // Unity clamps fillAmount to 0 to 1, so passing 1.5 shows a full bar.
        _hpBar.fillAmount = num;
    }
    
    public void SetMpBar(float num)
    {
        _mpBar.fillAmount = num;
    }
    
    public void SetPanelActive(bool active)
    {
        this.gameObject.SetActive(active);
    }
}
