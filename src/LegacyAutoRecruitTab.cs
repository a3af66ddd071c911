/*
 * Keeps one LegacyRecruitConWindow for each item in the recruit list, each bound to a
 * RecruitSetting taken from TavernManager's saved settings. Those settings are padded to at least
 * seven entries. The windows are built at init and rebuilt in full on RefreshRecruitSettings.
 * Building level changes only refresh each window's talent cap. ShowTab and HideTab toggle
 * visibility and start or stop each window's passive-list auto-scroll.
 */
using FairyGUI;
using System;
using System.Collections.Generic;
using System.Linq;
using static EventManager;

public class LegacyAutoRecruitTab : TabBase
{
    private GList _recruitList;

    //招募配置界面
    private readonly List<LegacyRecruitConWindow> _recruitConWindows = new List<LegacyRecruitConWindow>();

    /// <summary>
    /// Can be the same list object TavernManager passed in, so the padding in LoadSettings appends
    /// to that list.
    /// </summary>
    public List<RecruitSetting> Settings { get; private set; } = new List<RecruitSetting>();

    public LegacyAutoRecruitTab(GComponent panel)
    {
        _menu = panel;
        InitComponent();
    }

    private void InitComponent()
    {
        _recruitList = _menu.GetChild("List_RecuritSetting").asList;

        LoadSettings(TavernManager.Instance.AutoRecruitSettings);

        for (int i = 0; i < _recruitList.numItems; i++)
        {
            GComponent conWindow = _recruitList.GetChildAt(i).asCom;
            // An item beyond Settings.Count gets a fresh setting that is not stored in Settings.
            // Item i uses class type i + 1, so item 0 is class 1.
            RecruitSetting setting = i < Settings.Count ? Settings[i] : new RecruitSetting();
            LegacyRecruitConWindow recruitWindow = new LegacyRecruitConWindow(conWindow, setting, i + 1);
            _recruitConWindows.Add(recruitWindow);
            recruitWindow.SetClassType(i + 1);
        }
    }

    public void LoadSettings(List<RecruitSetting> savedSettings)
    {
        // A null or empty list is replaced by a new list, which is then padded with defaults.
        Settings = savedSettings != null && savedSettings.Count > 0
            ? savedSettings
            : new List<RecruitSetting>();

        // With five saved entries, two default settings are appended.
        while (Settings.Count < 7)
        {
            Settings.Add(new RecruitSetting());
        }
    }

    protected override void RegisterListener()
    {
        EventManager.Instance.RegisterEvent(EventType.RefreshRecruitSettings, RefreshRecruitCons);
        EventManager.Instance.RegisterEvent(EventType.UpdateBuildingLevel, OnBuildingLevelChanged);
    }

    protected override void UnRegisterListener()
    {
        EventManager.Instance.RemoveEvent(EventType.RefreshRecruitSettings, RefreshRecruitCons);
        EventManager.Instance.RemoveEvent(EventType.UpdateBuildingLevel, OnBuildingLevelChanged);
    }

    private void OnBuildingLevelChanged()
    {
        RefreshAllTalentCaps();
    }

    public void RefreshAllTalentCaps()
    {
        for (int i = 0; i < _recruitConWindows.Count; i++)
        {
            _recruitConWindows[i].RefreshTalentCap();
        }
    }

    public void ShowTab()
    {
        _menu.visible = true;

        for (int i = 0; i < _recruitConWindows.Count; i++)
        {
            // Each window's scroll is reset before auto-scroll starts, and its talent cap is
            // reread.
            _recruitConWindows[i].ResetPassiveListScroll();
            _recruitConWindows[i].StartPassiveListAutoScrollIfNeeded();
            _recruitConWindows[i].RefreshTalentCap();
        }
    }

    public void HideTab()
    {
        _menu.visible = false;
        // Puts every list item's PassSelect controller back on page 0.
        HidePassiveSelect();
        for (int i = 0; i < _recruitConWindows.Count; i++)
        {
            _recruitConWindows[i].StopAutoScroll();
        }
    }

    private void HidePassiveSelect()
    {
        for (int i = 0; i < _recruitList.numItems; i++)
        {
            GComponent conWindow = _recruitList.GetChildAt(i).asCom;
            conWindow.GetController("PassSelect").selectedIndex = 0;
        }
    }

    // 全量刷新所有职业的招募配置
    public void RefreshRecruitCons()
    {
        // Each refresh replaces the old windows with a new one per list item.
        LoadSettings(TavernManager.Instance.AutoRecruitSettings);

        // The old windows stop scrolling before they are discarded.
        for (int i = 0; i < _recruitConWindows.Count; i++)
        {
            _recruitConWindows[i].StopAutoScroll();
        }
        _recruitConWindows.Clear();

        for (int i = 0; i < _recruitList.numItems; i++)
        {
            GComponent conWindow = _recruitList.GetChildAt(i).asCom;
            RecruitSetting setting = i < Settings.Count ? Settings[i] : new RecruitSetting();
            LegacyRecruitConWindow recruitWindow = new LegacyRecruitConWindow(conWindow, setting, i + 1);
            _recruitConWindows.Add(recruitWindow);
            recruitWindow.SetClassType(i + 1);
            // Auto-scroll starts here only while the tab is visible; otherwise ShowTab starts it.
            if (_menu.visible)
            {
                recruitWindow.StartPassiveListAutoScrollIfNeeded();
            }
        }
    }

}
