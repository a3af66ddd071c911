/*
 * Builds and drives a FairyGUI settings panel: the constructor centres the supplied component and
 * wires each child control it looks up to a handler, then LoadSetting copies persisted PlayerPrefs
 * values into the controls. Most handlers write a PlayerPrefs key, then either call a manager
 * singleton directly (audio, input, UI) or raise an EventManager event so other code applies the
 * change, as with display switching, scale and season. Window-level behaviour goes through user32
 * P/Invoke: a handle captured once at build time is used for topmost ordering, and monitor
 * enumeration bounds the display index. Language changes and turning transparency on take effect
 * only after a restart, so they show a hint whose close action quits or leaves the game.
 */
using FairyGUI;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

public class SettingWindow : Window
{
    public delegate void DisplayIndexChangedHandler(int newDisplayIndex);
    /// <summary>
    /// Raised only by UpdateDisplayIndexFromExternal, and it carries the index after clamping to
    /// the monitor range.
    /// </summary>
    public static event DisplayIndexChangedHandler OnDisplayIndexChanged;
    public GComponent menu;
    GComboBox _languageComboBox;
    GComboBox _seasonComboBox;
    GComponent _seasonSettingCom;
    /// <summary>
    /// PlayerPrefs key and default for the season choice; stored values outside 1–6 are read back
    /// as this default.
    /// </summary>
    const string SeasonSettingTypeKey = "SeasonSettingType";
    const int DefaultSeasonSettingType = 1;
    public const string TopmostKey = "Topmost";
    GButton _hideBtn;
    GTextField _hideBtnText;
    /// <summary>
    /// Zero-based monitor index, kept within 0..monitorCount-1 by SwitchToDisplay's range check and
    /// by the clamp in UpdateDisplayIndexFromExternal; it decides which switch buttons are greyed.
    /// </summary>
    int _currentDisplayIndex = 0;
    Controller _topMostController;
    Controller _transparencyModeController;
    GButton _switchScreenLeftBtn;
    GButton _switchScreenRightBtn;
    GButton _retryTransparencyBtn; //点击按钮以重置背景

    GSlider _mainVolumeSlider;
    GSlider _musicVolumeSlider;
    GSlider _sfxVolumeSlider;

    float _scaleStep = 0.01f; // 每次调整的步长（例如 1%）
    float _minScale = 0.5f;   // 最小比例
    float _maxScale = 1f;     // 最大比例
    float _currentScale = 1f; // 当前比例（初始为 1）
    GSlider _scaleSlider;     // 滑动条控件
    Controller _creditController;  //致谢页面相关
    /// <summary>
    /// Win32 handle used for topmost ordering; it stays zero when no window of this process was
    /// found, and each SetWindowPos call is then skipped.
    /// </summary>
    nint _windowHandle;
    [DllImport("user32.dll")]
    static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

    // 获取当前『前台窗口』（最可靠的窗口句柄获取方式）
    [DllImport("user32.dll")]
    static extern IntPtr GetForegroundWindow();

    [DllImport("user32.dll")]
    static extern IntPtr GetActiveWindow();

    [DllImport("user32.dll")]
    static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);
    // 窗口位置与样式常量
    static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
    /// <summary>
    /// The Win32 insert-after values that SetWindowPos uses to place a window in or out of the
    /// topmost band.
    /// </summary>
    static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);
    /// <summary>
    /// With NOSIZE and NOMOVE the position and size arguments are ignored, and NOACTIVATE leaves
    /// focus where it is, so only the Z-order changes.
    /// </summary>
    const uint SWP_NOSIZE = 0x0001;
    const uint SWP_NOMOVE = 0x0002;
    const uint SWP_NOACTIVATE = 0x0010;
    /// <summary>
    /// A stored 1 means transparent mode is on; LoadSetting treats a missing key as on.
    /// </summary>
    const string TransparentModeAlphaKey = "TransparentModeAlpha";

    public static bool GetTopmostEnabled()
    {
        // Returns false when the key was never written, because the default read is 0.
        return PlayerPrefs.GetInt(TopmostKey, 0) == 1;
    }
    public static void SetTopmostEnabled(bool enabled)
    {
        PlayerPrefs.SetInt(TopmostKey, enabled ? 1 : 0);
        PlayerPrefs.Save();
    }
    
    public SettingWindow(GComponent com)
    {
        menu = com;
        contentPane = com;
        contentPane.SetPivot(0.5f, 0.5f);
        // Centres the panel on (960, 490); for example, an 800x600 panel gets x = 960 - 400 = 560
        // and y = 490 - 300 = 190.
        contentPane.SetXY(960 - 0.5f * contentPane.width, 490 - 0.5f * contentPane.height);
        // InitComponent needs menu and contentPane already set, because it looks up every child
        // from menu.
        InitComponent();
    }
    void InitComponent()
    {
        GButton btnClose = menu.GetChild("Btn_Close").asButton; //返回主界面
        btnClose.onClick.Add(OnClickClose);
        void OnClickClose()
        {
            // Ends any pending Hide-key capture before hiding, so the label does not stay on the
            // waiting prompt.
            CancelHideRebind();
            UIManager.Instance.HideSettingWindow();
        }

        GButton btnDiscord = menu.GetChild("Btn_Discord").asButton;
        btnDiscord.onClick.Add(OpenDiscord);

        GButton btnQQ = menu.GetChild("Btn_QQ").asButton;
        btnQQ.onClick.Add(OpenQQ);

        GComponent settingComp = menu.GetChild("SettingComp").asCom;
        settingComp.onTouchMove.Add(OnScrollStart);

        GComponent creditBugCom = settingComp.GetChild("Btn_CreditBug").asCom;
        GButton creditButton = creditBugCom.GetChild("Btn_Credit").asButton;
        creditButton.onClick.Add(ShowCredit);
        GButton bugReportButton = creditBugCom.GetChild("Btn_BugReport").asButton;
        bugReportButton.onClick.Add(ShowBugReport);

        _creditController = menu.GetController("Credit");

        GComponent btnMainAudio = settingComp.GetChild("Btn_MainAudio").asCom;
        _mainVolumeSlider = btnMainAudio.GetChild("Slider_Volume").asSlider;
        // AudioManager volumes run 0–1 while the slider runs 0–100, hence the *100 here and the
        // /100 in GetSliderValue.
        _mainVolumeSlider.value = AudioManager.Instance.GetMasterVolume()* 100;
        _mainVolumeSlider.onChanged.Add(SetMainVolume);
        void SetMainVolume(EventContext context)
        {
            AudioManager.Instance.SetMasterVolume(GetSliderValue(_mainVolumeSlider));
        }

        GComponent btnMusic = settingComp.GetChild("Btn_Music").asCom;
        _musicVolumeSlider = btnMusic.GetChild("Slider_Volume").asSlider;
        _musicVolumeSlider.value = AudioManager.Instance.GetMusicVolume() * 100;
        _musicVolumeSlider.onChanged.Add(SetMusicVolume);
        void SetMusicVolume(EventContext context)
        {
            AudioManager.Instance.SetMusicVolume(GetSliderValue(_musicVolumeSlider));
        }

        GComponent btnEffect = settingComp.GetChild("Btn_Effect").asCom;
        _sfxVolumeSlider = btnEffect.GetChild("Slider_Volume").asSlider;
        _sfxVolumeSlider.value = AudioManager.Instance.GetSFXVolume() * 100;
        _sfxVolumeSlider.onChanged.Add(SetSFXVolume);
        void SetSFXVolume(EventContext context)
        {
            AudioManager.Instance.SetSFXVolume(GetSliderValue(_sfxVolumeSlider));
        }

        GComponent btnHideBgCom = settingComp.GetChild("Btn_Hide").asCom;
        _hideBtn = btnHideBgCom.GetChild("Btn_SetKey").asButton;
        _hideBtn.onClick.Add(OnRebindHideBtn);
        _hideBtnText = btnHideBgCom.GetChild("Text_KeyBind").asTextField;

        GComponent btnSwitch = settingComp.GetChild("Btn_Switch").asCom;
        // Btn_Right is wired to SwitchToNextScreen, which lowers the index, and Btn_Left to
        // SwitchToPreviousScreen, which raises it; RefreshButtonState greys each one at its
        // matching bound.
        _switchScreenLeftBtn = btnSwitch.GetChild("Btn_Right").asButton;
        _switchScreenLeftBtn.onClick.Add(SwitchToNextScreen);
        _switchScreenRightBtn = btnSwitch.GetChild("Btn_Left").asButton;
        _switchScreenRightBtn.onClick.Add(SwitchToPreviousScreen);
        // Runs before LoadSetting restores the saved display index, so this first pass uses index
        // 0.
        RefreshButtonState();

        GComponent sizeComp = settingComp.GetChild("Btn_Size").asCom;
        _scaleSlider = sizeComp.GetChild("Slider_Scale").asSlider;
        // The slider's 0–100 range maps to scale 0.5–1 through value = (scale - 0.5) * 200, so
        // scale 1 gives 100 and 0.75 gives 50.
        _scaleSlider.value = (_currentScale - 0.5f) * 200;
        _scaleSlider.onChanged.Add(OnScaleSliderChanged);
        // The onChanged handler only updates _currentScale while dragging; the grip-release
        // handler persists and applies it, so SetDisplaySize is raised once per drag.
        _scaleSlider.onGripTouchEnd.Add(OnScaleSliderEndDrag);


        GComponent toggleTopCom = settingComp.GetChild("Toggle_AlwaysTop").asCom;
        GButton toggleTopButton = toggleTopCom.GetChild("Toggle").asButton;
        toggleTopButton.onClick.Add(ToggleTopmost);
        _topMostController = toggleTopCom.GetController("Toggle");
        // The handle is taken once, when the window is built: the foreground or active window,
        // only if it belongs to this process. Topmost updates do nothing while it is zero.
        try
        {
            _windowHandle = GetGameWindowHandle();
        }
        catch (Exception e)
        {
            Debug.LogWarning($"[SettingWindow] GetGameWindowHandle failed: {e.Message}");
        }

        GComponent toggleTransparencyCom = settingComp.GetChild("Toggle_TranMode").asCom;
        GButton toggleTransparencybutton = toggleTransparencyCom.GetChild("Toggle").asButton;
        toggleTransparencybutton.onClick.Add(ToggleTransparencyMode);
        toggleTransparencyCom.tooltips = LanguageManager.Instance.GetText("Setting/FocusTip");
        _transparencyModeController = toggleTransparencyCom.GetController("Toggle");

        GComponent resetCom = settingComp.GetChild("Btn_Reset").asCom;
        GButton resetButton = resetCom.GetChild("Btn_Reset").asButton;
        resetButton.onClick.Add(LoadDefaultSetting);

        _retryTransparencyBtn = resetCom.GetChild("Btn_ResetWindow").asButton; //刷新界面按钮
        _retryTransparencyBtn.onClick.Add(OnRefreshWindowClicked);

        // This window is itself registered for SwitchDisplayScreen, so an index it raises in
        // SwitchToDisplay also reaches OnDisplaySwitched; the finalizer removes this handler.
        EventManager.Instance.RegisterEvent<int>(EventType.SwitchDisplayScreen, OnDisplaySwitched);

        GComponent languageCom = settingComp.GetChild("Btn_Language").asCom;
        _languageComboBox = languageCom.GetChild("Combo_Language").asComboBox;
        // items and values are parallel arrays: index i shows LanguageNames[i] and stores the
        // LanguageType number of the same language, with 31 entries in each.
        _languageComboBox.items = LanguageNames;
        _languageComboBox.values = GetAllLanguageTypeValues();
        _languageComboBox.onChanged.Add(OnLanguageChanged);
        SyncLanguageComboBoxSelection();

        // Season background setting (visible only when the SupportPack is available).
        _seasonSettingCom = settingComp.GetChild("Btn_Season")?.asCom;
        // When there is no Btn_Season child, the whole season row is skipped and _seasonComboBox
        // stays null, which the season handlers check for.
        if (_seasonSettingCom != null)
        {
            RefreshSupportPackVisibility();

            // A settings row with "title" text on the left and a ComboBox on the right.
            string label = LanguageManager.Instance.GetText("Setting/Season");
            // An empty result, or the key echoed back, is treated as a missing translation.
            if (string.IsNullOrEmpty(label) || label == "Setting/Season")
                label = "Season Background";

            GTextField title = _seasonSettingCom.GetChild("title").asTextField;
            if (title != null)
                title.text = label;

            // asLabel is null unless the row itself is a label, so the text goes to the title
            // child and also to the label when there is one.
            GLabel seasonLabel = _seasonSettingCom.asLabel;
            if (seasonLabel != null)
                seasonLabel.text = label;

            _seasonComboBox = _seasonSettingCom.GetChild("Combo").asComboBox;
            _seasonComboBox.items = GetSeasonSettingLabels();

            // Values hold the season numbers as strings, aligned with the labels; for example,
            // index 2 holds "3".
            string[] seasonValues = new string[SeasonSettingValues.Length];
            for (int i = 0; i < SeasonSettingValues.Length; i++)
                seasonValues[i] = SeasonSettingValues[i].ToString();
            _seasonComboBox.values = seasonValues;

            _seasonComboBox.onChanged.Add(OnSeasonSettingChanged);
            SyncSeasonComboBoxSelection();
        }

        // Runs last, so every control and controller it writes to has already been looked up.
        LoadSetting();
    }
    public void Show()
    {
        menu.visible = true;
        GComponent g = UIManager.Instance.FrontMainMenu;
        // Moving the menu to the last child index draws it above its siblings in FrontMainMenu.
        g.SetChildIndex(menu,g.numChildren-1);
    }
    public void Hide()
    {
        UIManager.Instance.HideErrorWindow();
    }
    void OnScrollStart(EventContext context)
    {
    }
    void ShowCredit()
    {
        _creditController.selectedIndex = 1;
    }
    void ShowBugReport()
    {
        var languageType = LanguageManager.Instance.CurrentLanguage;
        // ZhS or ZhT opens the Chinese feedback page; every other language gets the English one.
        bool chinese = languageType == LanguageType.ZhS ||
                        languageType == LanguageType.ZhT ;
        Application.OpenURL(chinese ? "https://feedback.example/zh": "https://feedback.example/en");
    }
    float GetSliderValue(GSlider slider)
    {
        // Converts the 0–100 slider to the 0–1 volume range; for example, 75 becomes 0.75.
        return (float)slider.value / 100f;
    }
    void OnRebindHideBtn()
    {
        // Keeps the button selected while waiting for a key; each exit path below clears it again.
        _hideBtn.selected = true;

        var im = InputManager.Instance;
        if (im == null)
        {
            Debug.LogWarning("[SettingWindow] InputManager is not ready, skip rebind.");
            _hideBtn.selected = false;
            return;
        }

        im.StartRebind("Hide", key =>
        {
            // An empty key makes the label fall back to the current binding's display name instead
            // of showing blank.
            _hideBtnText.text = string.IsNullOrEmpty(key)
                ? im.GetActionBindingDisplayName("Hide")
                : key;
            _hideBtn.selected = false;
        });

        // The prompt stays until the rebind callback replaces it with the key name.
        _hideBtnText.text = LanguageManager.Instance.GetText("Setting/WaitingForInput");
    }
    void SwitchToDisplay(int displayIndex)
    {
        int monitorCount = GetMonitorCount(); // 使用系统返回的数量
        // An out-of-range index is only logged; nothing is stored or raised.
        if (displayIndex >= 0 && displayIndex < monitorCount)
        {
            _currentDisplayIndex = displayIndex;
            EventManager.Instance.InvokeEvent<int>(EventType.SwitchDisplayScreen, displayIndex);
            RefreshButtonState();
            UpdateWindowTopmostState();
        }
        else
        {
            UnityEngine.Debug.Log($"Attempted to switch to invalid display index {displayIndex}. Monitor count={monitorCount}");
        }
    }
    void RefreshButtonState()
    {
        int monitorCount = GetMonitorCount(); // 同步使用系统数量
        // For example, with 3 monitors index 0 greys the left button, index 2 greys the right one
        // and index 1 enables both; with one monitor both are greyed.
        bool isSingleScreen = monitorCount <= 1;

        // 更新左侧按钮状态
        _switchScreenLeftBtn.grayed = isSingleScreen || _currentDisplayIndex <= 0;
        _switchScreenLeftBtn.touchable = !_switchScreenLeftBtn.grayed;

        // 更新右侧按钮状态
        _switchScreenRightBtn.grayed = isSingleScreen || _currentDisplayIndex >= monitorCount - 1;
        _switchScreenRightBtn.touchable = !_switchScreenRightBtn.grayed;
    }
    void SwitchToNextScreen()
    {
        int monitorCount = GetMonitorCount();
        if (monitorCount <= 1)
            return;

        // Lowers the index and stops at 0; from 0 it stays at 0, and SwitchToDisplay still raises
        // the switch event.
        int nextIndex = Math.Max(_currentDisplayIndex - 1, 0);
        SwitchToDisplay(nextIndex);
        PlayerPrefs.SetInt("DisplayScreen", nextIndex);
        PlayerPrefs.Save();

    }
    void SwitchToPreviousScreen()
    {
        int monitorCount = GetMonitorCount();
        if (monitorCount <= 1)
            return;

        // Raises the index and stops at the last monitor; with 2 monitors and index 1 it stays at
        // 1.
        int nextIndex = Math.Min(_currentDisplayIndex + 1, monitorCount - 1);
        SwitchToDisplay(nextIndex);
        PlayerPrefs.SetInt("DisplayScreen", nextIndex);
        PlayerPrefs.Save();
    }
    public void ScaleUp()
    {
        // Adds one 0.01 step and clamps at 1, so 0.995 gives 1 rather than 1.005.
        _currentScale = Mathf.Min(_currentScale + _scaleStep, _maxScale);
        PlayerPrefs.SetFloat("ScaleSetting", _currentScale);
        ApplyScale();  // 应用新比例
    }
    public void ScaleDown()
    {
        _currentScale = Mathf.Max(_currentScale - _scaleStep, _minScale);
        PlayerPrefs.SetFloat("ScaleSetting", _currentScale);
        ApplyScale();  // 应用新比例
    }
    void OnScaleSliderChanged(EventContext context)
    {
        float sliderValue = (float)_scaleSlider.value;
        // Inverse of the slider mapping: 50 gives 0.5 + 0.5 * 0.5 = 0.75.
        _currentScale = 0.5f + (sliderValue / 100f) * 0.5f;
    }
    void OnScaleSliderEndDrag(EventContext context)
    {
        float sliderValue = (float)_scaleSlider.value;
        _currentScale = 0.5f + (sliderValue / 100f) * 0.5f;
        PlayerPrefs.SetFloat("ScaleSetting", _currentScale);
        PlayerPrefs.Save();
        ApplyScale();
    }
    public void ResetScale()
    {
        _currentScale = 1f;
        // Scale 1 puts the slider back at 100.
        _scaleSlider.value = (_currentScale - 0.5f) * 200;
        PlayerPrefs.SetFloat("ScaleSetting", _currentScale);
        PlayerPrefs.Save();
        ApplyScale();
    }
    void ApplyScale()
    {
        // Only raises SetDisplaySize; the resizing itself is done by whatever handles that event.
        EventManager.Instance.InvokeEvent<float>(EventType.SetDisplaySize, _currentScale);
    }
    //使用PInvoke函数调用Win32API来获取屏幕数量
    [DllImport("user32.dll")]
    static extern bool EnumDisplayMonitors(IntPtr hdc, IntPtr lprcClip, MonitorEnumProc lpfnEnum, IntPtr dwData);
    delegate bool MonitorEnumProc(IntPtr hMonitor, IntPtr hdcMonitor, ref RECT lprcMonitor, IntPtr dwData);
    struct RECT { public int left, top, right, bottom; }

    int GetMonitorCount()
    {
        // Incremented once for each monitor the callback is called for.
        int count = 0;
        try
        {
            // The lambda returns true so enumeration continues; an exception, for example when
            // user32 cannot be loaded, leaves count at zero and triggers the fallback.
            EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero,
                (IntPtr hMonitor, IntPtr hdc, ref RECT r, IntPtr data) => { count++; return true; }, IntPtr.Zero);
        }
        catch (Exception e)
        {
            Debug.LogWarning($"[SettingWindow] EnumDisplayMonitors failed: {e.Message}");
        }

        // 返回实际检测到的显示器数量，最小为1
        return count > 0 ? count : Mathf.Max(Display.displays.Length, 1);
    }

    void ToggleTopmost()
    {
        // Reads the controller after the toggle has changed it, so index 1 means topmost is on.
        SetTopmostEnabled(_topMostController.selectedIndex == 1);  // 保存设置
        UpdateWindowTopmostState();
        // Listeners for SyncAlwaysTopState receive the same 0/1 index; SyncTopmostController
        // accepts such an index without raising this event again.
        EventManager.Instance.InvokeEvent<int>(EventType.SyncAlwaysTopState, _topMostController.selectedIndex);
    }
    void UpdateWindowTopmostState()
    {
        // Without a handle, SetWindowPos is not called; the choice is still kept in PlayerPrefs.
        if (_windowHandle == IntPtr.Zero) return;
        IntPtr insertAfter = (_topMostController.selectedIndex == 1) ? HWND_TOPMOST : HWND_NOTOPMOST;
        // 应用窗口属性设置
        SetWindowPos(_windowHandle, insertAfter, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_NOACTIVATE);
    }
    void ToggleTransparencyMode() //开/关透明显示模式
    {
        if (_transparencyModeController == null)
            return;
        ApplyTransparencyModeSetting();
    }
    void ApplyTransparencyModeSetting()
    {
        if (_transparencyModeController == null)
            return;

        bool enableTransparentMode = _transparencyModeController.selectedIndex == 1;

        PlayerPrefs.SetInt(TransparentModeAlphaKey, enableTransparentMode ? 1 : 0);
        PlayerPrefs.Save();

        // Turning transparency on shows a restart hint whose close action raises LeaveGame;
        // turning it off applies at once by reapplying topmost and retrying the transparent
        // window.
        if (enableTransparentMode)
        {
            string content = LanguageManager.Instance.GetText("Hint/NeedToRestart");
            // 显示需要重启的提示
            UIManager.Instance.ShowErrorWindowSysText(content, LanguageManager.Instance.CurrentLanguage, QuitGameAfterRestartHintClosed);
        }
        else
        {
            UpdateWindowTopmostState();

            // 重新应用背景设置
            UIManager.Instance.RetryTransparentWindow();
        }

    }
    void OnRefreshWindowClicked()
    {
        // 强制更新背景
        RetryTransparentWindow();
        // After the background reset, it also asks listeners to reapply the window offset.
        EventManager.Instance.InvokeEvent(EventType.ReApplyWindowOffset);
    }
    void RetryTransparentWindow()
    {
        UIManager.Instance.RetryTransparentWindow();  // 重置背景
    }
    void LoadSetting()
    {
        InputManager im = InputManager.Instance;
        // With no InputManager yet, the label is left blank.
        _hideBtnText.text = im != null
            ? im.GetActionBindingDisplayName("Hide")
            : string.Empty;

        // 加载显示屏幕设置
        _currentDisplayIndex = PlayerPrefs.GetInt("DisplayScreen", 0);

        // 加载比例设置
        _currentScale = PlayerPrefs.GetFloat("ScaleSetting", 1f); 
        // Puts the stored scale on the slider without raising SetDisplaySize.
        if (_scaleSlider != null) _scaleSlider.value = (_currentScale - 0.5f) * 200;

        // 加载置顶状态
        if (PlayerPrefs.HasKey(TopmostKey))
        {
            _topMostController.selectedIndex = GetTopmostEnabled() ? 1 : 0;
        }
        else
        {
            _topMostController.selectedIndex = 0;
        }

        // 加载透明模式状态
        if (_transparencyModeController != null)
        {
            // A missing key reads as 1, so transparency starts on until the user turns it off.
            _transparencyModeController.selectedIndex = PlayerPrefs.GetInt(TransparentModeAlphaKey, 1) == 1 ? 1 : 0;
        }
    }
    /// <summary>
    /// 恢复默认设置
    /// </summary>
    void LoadDefaultSetting()
    {
        // Each volume returns to full: slider at 100 and AudioManager at 1.
        _mainVolumeSlider.value = 100;
        AudioManager.Instance.SetMasterVolume(1f);
        _musicVolumeSlider.value = 100;
        AudioManager.Instance.SetMusicVolume(1f);
        _sfxVolumeSlider.value = 100;
        AudioManager.Instance.SetSFXVolume(1f);

        var im = InputManager.Instance;
        // Resetting the input defaults before reading the display name makes the label show the
        // default Hide key.
        im?.ResetToDefaults();
        _hideBtnText.text = im != null
            ? im.GetActionBindingDisplayName("Hide")
            : string.Empty;
        _hideBtn.selected = false;

        // 重置显示屏幕
        SwitchToDisplay(0);
        _currentDisplayIndex = 0;

        // 重置比例
        ResetScale();
        EventManager.Instance.InvokeEvent(EventType.ReApplyWindowOffset);

        // 置顶设置
        _topMostController.selectedIndex = 0;
        SetTopmostEnabled(false); // 直接设置，避免调用ToggleTopmost可能产生的事件
        UpdateWindowTopmostState();

        // 透明模式设置
        if (_transparencyModeController != null)
        {
            // Only the controller and PlayerPrefs are set here; ApplyTransparencyModeSetting is
            // not called, so no restart hint appears.
            _transparencyModeController.selectedIndex = 1; // 设置为开启透明模式
            PlayerPrefs.SetInt(TransparentModeAlphaKey, 1);
            PlayerPrefs.Save();
        }
    }
    void QuitGameAfterRestartHintClosed()
    {
        // Used as the close action of the restart hint that is shown when transparency is turned
        // on.
        EventManager.Instance.InvokeEvent(EventType.LeaveGame);
    }
    public void ResetBinding()
    {
        var im = InputManager.Instance;
        _hideBtnText.text = im != null
            ? im.GetActionBindingDisplayName("Hide")
            : string.Empty;
        _hideBtn.selected = false;
    }
    void CancelHideRebind()
    {
        // The ?. makes the cancel a no-op when there is no InputManager; ResetBinding then
        // restores the label and deselects the button.
        InputManager.Instance?.CancelRebind();
        ResetBinding();
    }
    /// <summary>
    /// 外部更新显示器索引
    /// </summary>
    void OnDisplaySwitched(int displayIndex)
    {
        UpdateDisplayIndexFromExternal(displayIndex);
    }
    /// <summary>
    /// At build time _windowHandle is still zero, so only the foreground and active windows are
    /// tried; later calls could also reuse a stored handle that still belongs to this process.
    /// </summary>
    nint GetGameWindowHandle()
    {
        // 首选：动态获取前台窗口
        nint handle = GetForegroundWindow();
        if (IsSelfProcessWindow(handle)) return handle;
        // 备选：检查之前保存的_windowHandle是否有效
        if (_windowHandle != IntPtr.Zero && IsSelfProcessWindow(_windowHandle))
            return _windowHandle;
        // 最后手段：尝试获取活动窗口
        handle = GetActiveWindow();
        if (IsSelfProcessWindow(handle)) return handle;
        return IntPtr.Zero;
    }

    bool IsSelfProcessWindow(nint hwnd)
    {
        // Zero is rejected first; otherwise the window's owning process id is compared with this
        // process, so a window of another application in front is not used.
        if (hwnd == IntPtr.Zero) return false;
        // 获取窗口所属进程
        GetWindowThreadProcessId(hwnd, out uint processId);
        // 比较当前进程和窗口进程是否一致
        return (int)processId == System.Diagnostics.Process.GetCurrentProcess().Id;
    }
    /// <summary>
    /// 从外部更新显示器索引
    /// </summary>
    public void UpdateDisplayIndexFromExternal(int displayIndex)
    {
        // Clamps to the monitor range; with 2 monitors an index of 5 becomes 1 and -1 becomes 0.
        // The log line below prints the unclamped input.
        _currentDisplayIndex = Mathf.Clamp(displayIndex, 0, GetMonitorCount() - 1);
        RefreshButtonState();
        UpdateWindowTopmostState();
        OnDisplayIndexChanged?.Invoke(_currentDisplayIndex);
        Debug.Log($"SettingWindow display index updated to {displayIndex} from external source");
    }
    /// <summary>
    /// 同步置顶控制器状态
    /// </summary>
    public void SyncTopmostController(int index)
    {
        // Sets the controller, the preference and the window Z-order, but raises no
        // SyncAlwaysTopState, unlike ToggleTopmost.
        if (_topMostController != null)
        {
            _topMostController.selectedIndex = index;
            SetTopmostEnabled(index == 1);
            UpdateWindowTopmostState();
        }
    }
    void OpenDiscord()
    {
        Application.OpenURL("https://community.example/discord");
    }
    void OpenQQ()
    {
        Application.OpenURL("https://community.example/qq");
    }

    ~SettingWindow()
    {
        // Runs when the object is collected and removes the SwitchDisplayScreen handler registered
        // in InitComponent.
        if (EventManager.Instance != null)
            EventManager.Instance.RemoveEvent<int>(EventType.SwitchDisplayScreen, OnDisplaySwitched);
    }
    /// <summary>
    /// Order must match GetAllLanguageTypeValues entry by entry, because the combo box pairs them
    /// by index.
    /// </summary>
    static readonly string[] LanguageNames = new string[31]
{
"简体中文", "繁體中文", "English", "日本語", "한국어",
"Español (ES)", "Español (LA)", "Français", "Русский",
"Português (PT)", "Português (BR)", "Deutsch", "Tiếng Việt",
"Italiano", "ภาษาไทย", "Polski", "Türk", "Nederlands",
"العربية", "Bahasa Indonesia", "Čeština", "Magyar",
"Română", "Svenska", "Suomi", "Dansk", "Norsk",
"Українська", "Български", "Ελληνικά", "Bahasa Melayu",
    };

    string[] GetAllLanguageTypeValues()
    {
        // Each value is a LanguageType cast to int and written as a string;
        // SyncLanguageComboBoxSelection and OnLanguageChanged parse it back.
        List<string> list = new List<string>
{
    ((int)LanguageType.ZhS).ToString(),
    ((int)LanguageType.ZhT).ToString(),
    ((int)LanguageType.En).ToString(),
    ((int)LanguageType.Ja).ToString(),
    ((int)LanguageType.Ko).ToString(),
    ((int)LanguageType.EsEs).ToString(),
    ((int)LanguageType.EsLa).ToString(),
    ((int)LanguageType.Fr).ToString(),
    ((int)LanguageType.Ru).ToString(),
    ((int)LanguageType.PtPt).ToString(),
    ((int)LanguageType.PtBr).ToString(),
    ((int)LanguageType.De).ToString(),
    ((int)LanguageType.Vi).ToString(),
    ((int)LanguageType.It).ToString(),
    ((int)LanguageType.Th).ToString(),
    ((int)LanguageType.pl).ToString(),
    ((int)LanguageType.Tr).ToString(),
    ((int)LanguageType.nl).ToString(),
    ((int)LanguageType.ar).ToString(),
    ((int)LanguageType.id).ToString(),
    ((int)LanguageType.cs).ToString(),
    ((int)LanguageType.hu).ToString(),
    ((int)LanguageType.ro).ToString(),
    ((int)LanguageType.sv).ToString(),
    ((int)LanguageType.fi).ToString(),
    ((int)LanguageType.da).ToString(),
    ((int)LanguageType.no).ToString(),
    ((int)LanguageType.uk).ToString(),
    ((int)LanguageType.bg).ToString(),
    ((int)LanguageType.el).ToString(),
    ((int)LanguageType.ms).ToString()
};

        return list.ToArray();
    }
    void SyncLanguageComboBoxSelection()
    {
        if (_languageComboBox == null)
            return;

        int currentLanguageValue = (int)LanguageManager.Instance.CurrentLanguage;
        // Finds the entry whose parsed value equals the current language.
        for (int i = 0; i < _languageComboBox.values.Length; i++)
        {
            if (int.TryParse(_languageComboBox.values[i], out int value) &&
                value == currentLanguageValue)
            {
                _languageComboBox.selectedIndex = i;
                return;
            }
        }

        // Falls back to index 2, the English entry, when no value matches.
        _languageComboBox.selectedIndex = 2;
    }
    void OnLanguageChanged()
    {
        if (_languageComboBox == null || _languageComboBox.selectedIndex < 0)
            return;

        if (!int.TryParse(_languageComboBox.values[_languageComboBox.selectedIndex], out int languageValue))
            return;

        LanguageType newLanguage = (LanguageType)languageValue;
        // The hint text is fetched in the newly chosen language, so it reads in the language just
        // picked.
        string content = LanguageManager.Instance.GetTextFor(newLanguage, "Hint/NeedToRestart");

        // Stores the choice under Language and quits when the hint is closed; the language is not
        // switched at runtime here.
        PlayerPrefs.SetInt("Language", (int)newLanguage);
        PlayerPrefs.Save();
        
        UIManager.Instance.ShowErrorWindowSysText(content, newLanguage, () => Application.Quit());
    }
    
    // ---------- Season background setting ----------
    static readonly int[] SeasonSettingValues = { 1, 2, 3, 4, 5, 6 };

    /// <summary>Returns the display labels for the season-setting ComboBox (by SeasonSettingType value).</summary>
    private string[] GetSeasonSettingLabels()
    {
        // Fallback English labels used if the language keys are missing.
        string[] fallback = { "Auto (by date)", "Don't use DLC background", "Spring", "Summer", "Autumn", "Winter" };

        string[] labels = new string[SeasonSettingValues.Length];
        for (int i = 0; i < SeasonSettingValues.Length; i++)
        {
            // The key is built from the season value, so value 3 gives the key ending in 3; a
            // missing translation uses fallback[i], which lines up with value i+1.
            string key = string.Format("Setting/SeaonSettingType{0}", SeasonSettingValues[i]);
            string text = LanguageManager.Instance.GetText(key);
            labels[i] = !string.IsNullOrEmpty(text) && text != key ? text : fallback[i];
        }

        return labels;
    }

    /// <summary>Syncs the ComboBox selection with the currently saved season setting type.</summary>
    private void SyncSeasonComboBoxSelection()
    {
        if (_seasonComboBox == null)
            return;

        // Matches the saved type against the parsed values; with values 1–6, a saved 4 selects
        // index 3.
        int currentValue = GetSavedSeasonSettingType();
        for (int i = 0; i < _seasonComboBox.values.Length; i++)
        {
            if (int.TryParse(_seasonComboBox.values[i], out int value) && value == currentValue)
            {
                _seasonComboBox.selectedIndex = i;
                return;
            }
        }

        // With no match, the first entry (value 1) is selected.
        _seasonComboBox.selectedIndex = 0;
    }

    /// <summary>Handles season-setting changes: persists to PlayerPrefs and raises the change event.</summary>
    private void OnSeasonSettingChanged()
    {
        if (_seasonComboBox == null || _seasonComboBox.selectedIndex < 0)
            return;

        if (!int.TryParse(_seasonComboBox.values[_seasonComboBox.selectedIndex], out int newValue))
            return;

        // The clamp keeps the stored value within the range GetSavedSeasonSettingType accepts.
        newValue = Mathf.Clamp(newValue, 1, 6);
        PlayerPrefs.SetInt(SeasonSettingTypeKey, newValue);
        PlayerPrefs.Save();
        Debug.Log($"[SettingWindow] SeasonSettingType changed to {newValue}");

        // Notify listeners of the new season setting.
        EventManager.Instance.InvokeEvent<int>(EventType.SettingSeasonChanged, newValue);
    }

    /// <summary>Returns the currently persisted season setting type (1-6).</summary>
    public static int GetSavedSeasonSettingType()
    {
        // A stored 9 or 0 reads back as 1, and so does a missing key.
        int value = PlayerPrefs.GetInt(SeasonSettingTypeKey, DefaultSeasonSettingType);
        if (value < 1 || value > 6)
            value = DefaultSeasonSettingType;
        return value;
    }

    // --- DLC / SupportPack visibility ---

    private void RefreshSupportPackVisibility()
    {
        if (_seasonSettingCom == null)
            return;
        // The row is shown only while DlcManager reports the support pack.
        _seasonSettingCom.visible = DlcManager.HasSupportPack;
    }

    protected override void OnShown()
    {
        base.OnShown();
        // Re-reads the support pack state on every show, not only when the window is built.
        RefreshSupportPackVisibility();
    }
}
