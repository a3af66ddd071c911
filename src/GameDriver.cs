/*
 * Boots the game and holds the loaded save slot. Awake keeps a single instance, starts audio,
 * input, Steam and the saved language, builds the three orthographic team cameras and applies the
 * saved always-on-top setting. The handlers registered in OnEnable load a slot on StartGame, write
 * it on SaveGame or LeaveGame, and forget it on ReturnToMainScreen. A _currentSlot of -1 means no
 * slot is loaded, which turns off both play-time counting and saving. Update folds real time into
 * the loaded save's play time, raises OnNewDay when the day count grows, and reports
 * portrait/landscape changes, while the window methods call user32 and only log on failure.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// Boot root of the scene: starts the explicit-init singletons, turns StartGame into a loaded
/// slot, keeps the play-time fields, writes saves, quits, and owns the per-team battle cameras and
/// the window calls.
/// </summary>
public class GameDriver : MonoBehaviour
{
    public static GameDriver Instance { get; private set; }

    /// <summary>Raised with true when the window turns portrait, false when it turns landscape.</summary>
    public static event Action<bool> OnOrientationChanged;

    // Fighters of show team i stand at y = 200 * i (SpawnFighterManager), so each team has a camera there.
    private const int SHOW_TEAM_COUNT = 3;
    private const float SHOW_TEAM_Y_OFFSET = 200f;
    /// <summary>
    /// Minutes of play time per in-game day: 25 minutes of PlayTime is day (int)(25 / 10) = 2.
    /// </summary>
    private const float MINUTES_PER_DAY = 10f;

    /// <summary>
    /// Camera i belongs to show team i; ApplyCameraLayout decides which of them draw and where.
    /// </summary>
    private readonly Camera[] _teamCameras = new Camera[SHOW_TEAM_COUNT];
    /// <summary>
    /// -1 while no slot is loaded; UpdatePlayTime and SaveGame do nothing then.
    /// </summary>
    private int _currentSlot = -1;
    private int _displayTeamIndex;
    private bool _isExtendView;
    /// <summary>
    /// Nullable, so the first Update always differs from it and raises OnOrientationChanged with
    /// the starting orientation.
    /// </summary>
    private bool? _isPortrait;
    /// <summary>
    /// The last day OnNewDay was raised for; StartGame sets it to the loaded day, so loading a save
    /// does not raise the event.
    /// </summary>
    private int _lastDay = -1;

    /// <summary>
    /// Win32 values for ShowWindow and SetWindowPos; the SWP flags tell SetWindowPos which of its
    /// arguments to ignore.
    /// </summary>
    private const int SW_MINIMIZE = 6;
    private static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
    private static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);
    private const uint SWP_NOSIZE = 0x0001;
    private const uint SWP_NOMOVE = 0x0002;
    private const uint SWP_NOZORDER = 0x0004;

    /// <summary>
    /// Sequential layout, so the fields line up with the four ints GetWindowRect writes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct RECT { public int Left, Top, Right, Bottom; }

    /// <summary>
    /// GetActiveWindow returns the active window attached to the calling thread's message queue;
    /// every window method below acts on that handle.
    /// </summary>
    [DllImport("user32.dll")] private static extern IntPtr GetActiveWindow();
    [DllImport("user32.dll")] private static extern bool GetWindowRect(IntPtr hWnd, out RECT rect);
    [DllImport("user32.dll")] private static extern bool SetWindowPos(IntPtr hWnd, IntPtr after, int x, int y, int cx, int cy, uint flags);
    [DllImport("user32.dll")] private static extern bool ShowWindow(IntPtr hWnd, int cmd);

    private void Awake()
    {
        // A second driver destroys its own GameObject and starts nothing, so the singletons are
        // started only once.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;

        AudioManager.Init();
        gameObject.AddComponent<InputManager>().Init();
        SteamManager.Bootstrap();
        // The chosen language, before the start panel shows it (InitializeMainMenu loads its texts again).
        LanguageManager.Instance.LoadLanguage((LanguageType)PlayerPrefs.GetInt("Language", (int)LanguageType.En));

        // Camera i sits at y = 200 * i, where SpawnFighterManager places show team i.
        for (int i = 0; i < SHOW_TEAM_COUNT; i++)
        {
            var cameraObject = new GameObject("TeamCamera" + i);
            cameraObject.transform.SetParent(transform);
            cameraObject.transform.position = new Vector3(0f, SHOW_TEAM_Y_OFFSET * i, -10f);
            _teamCameras[i] = cameraObject.AddComponent<Camera>();
            _teamCameras[i].orthographic = true;
        }
        // Nothing has set the view yet, so this is the collapsed layout with team 0's camera only.
        ApplyCameraLayout();
        // The saved always-on-top setting, once at start (later changes come from the settings' clicks).
        ApplyTopmostState(SettingWindow.GetTopmostEnabled());
    }

    private void OnEnable()
    {
        EventManager.Instance.RegisterEvent<int>(EventType.StartGame, StartGame);
        EventManager.Instance.RegisterEvent(EventType.SaveGame, SaveGame);
        EventManager.Instance.RegisterEvent(EventType.LeaveGame, LeaveGame);
        EventManager.Instance.RegisterEvent(EventType.ReturnToMainScreen, OnReturnToMainScreen);
        EventManager.Instance.RegisterEvent<float>(EventType.SetGameSpeed, SetGameSpeed);
        EventManager.Instance.RegisterEvent<float>(EventType.SetDisplaySize, SetDisplaySize);
        EventManager.Instance.RegisterEvent(EventType.ReApplyWindowOffset, RetryTransparentWindow);
    }

    private void OnDisable()
    {
        // The same handlers as in OnEnable, so a disabled driver no longer loads, saves or quits
        // on these events.
        EventManager.Instance.RemoveEvent<int>(EventType.StartGame, StartGame);
        EventManager.Instance.RemoveEvent(EventType.SaveGame, SaveGame);
        EventManager.Instance.RemoveEvent(EventType.LeaveGame, LeaveGame);
        EventManager.Instance.RemoveEvent(EventType.ReturnToMainScreen, OnReturnToMainScreen);
        EventManager.Instance.RemoveEvent<float>(EventType.SetGameSpeed, SetGameSpeed);
        EventManager.Instance.RemoveEvent<float>(EventType.SetDisplaySize, SetDisplaySize);
        EventManager.Instance.RemoveEvent(EventType.ReApplyWindowOffset, RetryTransparentWindow);
    }

    private void Update()
    {
        UpdatePlayTime();

        // A square window counts as landscape.
        bool isPortrait = Screen.height > Screen.width;
        if (_isPortrait != isPortrait)
        {
            _isPortrait = isPortrait;
            OnOrientationChanged?.Invoke(isPortrait);
        }
    }

    private void UpdatePlayTime()
    {
        if (_currentSlot < 0)
        {
            return;
        }

        // The UI reads play time as PlayTime + (Now - StartTime), so the frame's time is folded
        // into PlayTime and StartTime moves to now; a day is 10 minutes of play.
        var playerData = PlayerDataManager.Instance.PlayerData;
        // Unscaled time, so the speed set by SetGameSpeed does not change how fast play time
        // grows.
        playerData.PlayTime += TimeSpan.FromSeconds(Time.unscaledDeltaTime);
        playerData.StartTime = DateTime.Now;
        int day = (int)(playerData.PlayTime.TotalMinutes / MINUTES_PER_DAY);
        // If several days pass in one frame, only one OnNewDay is raised and _lastDay jumps to the
        // newest day.
        if (day > _lastDay)
        {
            _lastDay = day;
            EventManager.Instance.InvokeEvent(EventType.OnNewDay);
        }
    }

    private void StartGame(int slot)
    {
        // Set first, so play time starts counting on the next Update.
        _currentSlot = slot;
        var saveManager = new SaveManager();
        saveManager.LoadData(slot);
        // Loading the forge queue does not start it.
        ForgeManager.Instance.StartForging();

        var playerData = PlayerDataManager.Instance.PlayerData;
        playerData.StartTime = DateTime.Now;
        // A save loaded at 35 minutes starts on day 3, so the next OnNewDay comes at 40 minutes.
        _lastDay = (int)(playerData.PlayTime.TotalMinutes / MINUTES_PER_DAY);

        // The pending battles live on the SaveManager that loaded them.
        GlobalStageManager.Instance.RestoreBattleResumeData(saveManager.ConsumePendingBattleResumeDatas());
        // Raised last, once the data, forge and pending battles are all in place.
        EventManager.Instance.InvokeEvent(EventType.OnStartGameComplete);
    }

    private void SaveGame()
    {
        if (_currentSlot < 0)
        {
            return;
        }
        // Set before SaveData, so the written save carries this save time.
        PlayerDataManager.Instance.SafeSetLastSaveTime(DateTime.Now);
        new SaveManager().SaveData(_currentSlot);
    }

    private void OnReturnToMainScreen()
    {
        // Only the slot is forgotten, which stops play-time counting and saving; the loaded data
        // is left as it is.
        _currentSlot = -1;
    }

    private void LeaveGame()
    {
        // Saves first; with no slot loaded nothing is written and the game still quits.
        SaveGame();
        Application.Quit();
    }

    public void QuitAfterSave()
    {
        LeaveGame();
    }

    /// <summary>Writes the slot before battles are force-ended, so their state is in the save.</summary>
    public void SaveBeforeForceEnd()
    {
        SaveGame();
    }

    private void SetGameSpeed(float speed)
    {
        // 0 freezes scaled time; play time keeps counting because it reads unscaled time.
        Time.timeScale = speed;
    }

    private void SetDisplaySize(float scale)
    {
        // Scales the monitor's current resolution, not the window: 0.5 on a 1920x1080 monitor
        // gives 960x540, with the full-screen state unchanged.
        Screen.SetResolution(Mathf.RoundToInt(Screen.currentResolution.width * scale), Mathf.RoundToInt(Screen.currentResolution.height * scale), Screen.fullScreen);
    }

    public Camera GetCameraForShowTeam(int showTeamIndex)
    {
        // Clamped: -1 gets camera 0 and 5 gets camera 2.
        return _teamCameras[Mathf.Clamp(showTeamIndex, 0, SHOW_TEAM_COUNT - 1)];
    }

    public void SetDisplayTeamIndex(int teamIndex)
    {
        // Not clamped: an index outside 0 to 2 leaves every camera disabled in the collapsed view.
        _displayTeamIndex = teamIndex;
        ApplyCameraLayout();
    }

    public void ToggleExtendView(bool extend)
    {
        _isExtendView = extend;
        ApplyCameraLayout();
    }

    public void RefreshExtendLayout()
    {
        ApplyCameraLayout();
    }

    /// <summary>Collapsed: only the shown team's camera draws, full screen. Extended: the three strips stack.</summary>
    private void ApplyCameraLayout()
    {
        for (int i = 0; i < SHOW_TEAM_COUNT; i++)
        {
            var teamCamera = _teamCameras[i];
            // Skips a camera whose object has been destroyed.
            if (teamCamera == null)
            {
                continue;
            }
            teamCamera.enabled = _isExtendView || i == _displayTeamIndex;
            // Viewport y runs up from the bottom, so team 0 takes the bottom third and camera 1
            // gets y = 1/3, height 1/3.
            teamCamera.rect = _isExtendView ? new Rect(0f, i / (float)SHOW_TEAM_COUNT, 1f, 1f / SHOW_TEAM_COUNT) : new Rect(0f, 0f, 1f, 1f);
        }
    }

    public void RetryTransparentWindow()
    {
        // Searched for on each call; without a TransparentWindow in the scene nothing happens.
        var transparentWindow = FindObjectOfType<TransparentWindow>();
        if (transparentWindow != null)
        {
            transparentWindow.ReapplyTransparency();
        }
    }

    public bool TryGetWindowRect(out Vector2Int position, out Vector2Int size)
    {
        // Set before the call, so a failure still returns a zero position and the screen size.
        position = Vector2Int.zero;
        size = new Vector2Int(Screen.width, Screen.height);
        try
        {
            if (!GetWindowRect(GetActiveWindow(), out RECT rect))
            {
                return false;
            }
            position = new Vector2Int(rect.Left, rect.Top);
            // Win32 gives edges, not sizes: Left 100 and Right 1380 give a width of 1280.
            size = new Vector2Int(rect.Right - rect.Left, rect.Bottom - rect.Top);
            return true;
        }
        catch (Exception e)
        {
            // For example when user32.dll cannot be loaded.
            Debug.LogWarning($"[GameDriver] TryGetWindowRect failed: {e.Message}");
            return false;
        }
    }

    public void MoveWindowToPosition(int x, int y)
    {
        // With SWP_NOSIZE and SWP_NOZORDER the zero size and zero insert-after handle are ignored,
        // so the window only moves.
        CallWindowApi(nameof(MoveWindowToPosition), () => SetWindowPos(GetActiveWindow(), IntPtr.Zero, x, y, 0, 0, SWP_NOSIZE | SWP_NOZORDER));
    }

    public void MinimizeWindow()
    {
        CallWindowApi(nameof(MinimizeWindow), () => ShowWindow(GetActiveWindow(), SW_MINIMIZE));
    }

    public void ApplyTopmostState(bool topmost)
    {
        // With SWP_NOMOVE and SWP_NOSIZE only the z-order changes, to or from always-on-top.
        CallWindowApi(nameof(ApplyTopmostState), () => SetWindowPos(GetActiveWindow(), topmost ? HWND_TOPMOST : HWND_NOTOPMOST, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE));
    }

    /// <summary>
    /// A false return or any exception becomes a warning, so a window call never throws into its
    /// caller.
    /// </summary>
    private static void CallWindowApi(string name, Func<bool> call)
    {
        try
        {
            if (!call())
            {
                Debug.LogWarning($"[GameDriver] {name} failed.");
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning($"[GameDriver] {name} failed: {e.Message}");
        }
    }
}
