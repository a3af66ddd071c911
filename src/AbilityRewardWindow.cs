/*
 * Shows a popup with the icon and localized name of one battle buff. ShowWindow fills it from
 * config by buff id, and a click anywhere on the panel asks the UI manager to hide it.
 */
using cfg.Combat;
using cfg.Fighter;
using FairyGUI;
using FairyGUI.Utils;
using TMPro;
using UnityEngine;
using DG.Tweening;

public class AbilityRewardWindow : Window
{
    public GComponent menu;
    private GLoader _icon;
    private GTextField _abilityText;
    
    public AbilityRewardWindow(GComponent com)
    {
        menu = com;
        contentPane = com;
        contentPane.SetPivot(0.5f,0.5f);
        // The panel is centered on a 1920 by 980 layout by subtracting half its own size; for
        // example, a 600-wide panel lands at x = 960 - 300 = 660.
        contentPane.SetXY(1920f / 2 - 0.5f * contentPane.width, 980f / 2 - 0.5f * contentPane.height);
        InitComponent();
    }
    
    private void InitComponent()
    {
        _icon = menu.GetChild("Comp_Icon").asCom.GetChild("icon").asLoader;
        _abilityText = menu.GetChild("Text_Name").asTextField;
        menu.onClick.Add(OnHitComp);
    }

    public void ShowWindow(int id)
    {
        BattleBuffDetail detail = LubanManager.Instance.GetBattleBuffDetail(id);
        _icon.url = UIPackage.GetItemURL("MainPackage",detail.IconPath);
        _abilityText.text = LanguageManager.Instance.GetText(detail.NameKey);
    }

    private void OnHitComp()
    {
        UIManager.Instance.HideAbilityRewardWindow();
    }
}
