/*
 * Wires the top-right buttons once SetMenu gives it the root component: help, settings, save and
 * exit, return to main, a store link and a bug report form. Each handler forwards to UIManager,
 * EventManager, GameDriver or the system browser.
 */
using FairyGUI;
using UnityEngine;

/// <summary>
///     右上角的多个按键
/// </summary>
public class RightOptionView : MonoBehaviour
{
    private GComponent _menu;

    public void SetMenu(GComponent com)
    {
        _menu = com;
        InitComponent();
    }

    private void InitComponent()
    {
        _menu.GetChild("Btn_Help").asButton.onClick.Add(ShowInfoWindow);
        _menu.GetChild("Btn_Setting").asButton.onClick.Add(ShowSettingWindow);
        _menu.GetChild("Btn_SaveAndExit").asButton.onClick.Add(SaveAndExit);
        _menu.GetChild("Btn_ReturnMain").asButton.onClick.Add(ReturnMain);
        _menu.GetChild("Btn_Steam").asButton.onClick.Add(OpenSteam);
        _menu.GetChild("Btn_Bug").asButton.onClick.Add(OpenBugReport);
    }

    private void ShowSettingWindow()
    {
        UIManager.Instance.ShowSettingWindow();
    }

    private void SaveAndExit()
    {
        // Without a GameDriver, the save and leave events are raised in that order. Otherwise
        // GameDriver handles saving and quitting.
        if (GameDriver.Instance == null)
        {
            // 兼容旧流程（如从标题界面直接进入点击退出）
            EventManager.Instance.InvokeEvent(EventType.SaveGame);
            EventManager.Instance.InvokeEvent(EventType.LeaveGame);
            return;
        }

        GameDriver.Instance.QuitAfterSave();
    }

    private void ReturnMain()
    {
        // SaveGame is raised before ReturnToMainScreen.
        Save();
        EventManager.Instance.InvokeEvent(EventType.ReturnToMainScreen);
    }
    private void Save()
    {
        EventManager.Instance.InvokeEvent(EventType.SaveGame);
    }

    private void ShowInfoWindow()
    {
        UIManager.Instance.ShowHelpView();
    }

    private void OpenSteam()
    {
        Application.OpenURL("https://store.steampowered.com/app/YOUR_STEAM_APP_ID?utm_source=Demo");
    }

    private void OpenBugReport()
    {
        var currentLanguage = LanguageManager.Instance.CurrentLanguage;
        // Simplified and Traditional Chinese open one survey link, and every other language opens
        // the other form.
        string url = currentLanguage switch
        {
            LanguageType.ZhS or LanguageType.ZhT => "https://wj.qq.com/s2/YOUR_SURVEY_ID/",
            _ => "https://docs.google.com/forms/d/e/YOUR_FORM_ID/viewform?usp=dialog"
        };
        Application.OpenURL(url);
    }
}
