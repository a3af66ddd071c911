/*
 * Wraps Steamworks.NET for the game as a single persistent MonoBehaviour. It starts the Steam API
 * with one delayed retry, pumps its callbacks every frame, and shuts it down when the owning
 * object is destroyed or the interface is switched off. Static entry points for achievements,
 * stats, DLC ownership and user identity first check demo mode, the enabled flag, and the
 * instance's initialized and stats-ready fields; where they go through EnsureInstance they create
 * the instance on demand. Achievement conditions are read from PlayerData. Unlocks that cannot be
 * written are kept in PlayerData.PendingAchievementIds and retried by later scans until they
 * succeed or reach PendingRetryCap. Season and day values are derived from accumulated play time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using cfg.Combat;
using Steamworks;
using UnityEngine;
using UnityEngine.Serialization;

public class SteamManager : MonoBehaviour
{
    /// <summary>
    /// App id passed to RestartAppIfNecessary and compared with incoming UserStatsStored callbacks,
    /// so that results for other app ids are ignored.
    /// </summary>
    private const uint SteamAppId = 4282780;
    /// <summary>
    /// PlayerPrefs key holding the persisted enable choice as 1 or 0; in ApplyInitialEnableSetting
    /// it takes precedence over the inspector field.
    /// </summary>
    private const string SteamEnabledPrefsKey = "SteamManager.Enabled";

    /// <summary>
    /// The one live instance. Awake destroys any later copy, and OnDestroy clears this slot only
    /// when the object being destroyed is the one stored here.
    /// </summary>
    private static SteamManager s_instance;
    /// <summary>
    /// Resolved enable state, shared by all instances. It is null until ApplyInitialEnableSetting
    /// or SetInterfaceEnabled sets it, and InterfaceEnabled reads null as enabled.
    /// </summary>
    private static bool? s_runtimeEnabled;
    /// <summary>
    /// Season override set through ForceSeason; CurrentSeason is the only reader.
    /// </summary>
    private static SeasonType? s_forceSeason;

    /// <summary>
    /// True only after SteamAPI.Init succeeded and until ShutdownSteam runs; Update pumps callbacks
    /// only while it is set.
    /// </summary>
    private bool m_bInitialized;
    /// <summary>
    /// Set at the end of a successful InitializeSteam and cleared first thing in ShutdownSteam;
    /// stats calls are refused while it is false.
    /// </summary>
    private bool m_statsReady;
    /// <summary>
    /// Makes Initialized and StatsReady report true even when Steam is not up. The gates inside
    /// this class (CanUseStatsApi, UnlockAchievement and the getters) check m_bInitialized and
    /// m_statsReady directly instead.
    /// </summary>
    private bool m_debugOverrideActive;

    /// <summary>
    /// Held in a field so the delegate handed to native Steam code stays referenced while the hook
    /// is installed. A non-null value also makes SetupWarningHook return early.
    /// </summary>
    private SteamAPIWarningMessageHook_t m_steamApiWarningMessageHook;
    /// <summary>
    /// Handle for stats-store results. It is created once in RegisterCallbacks and is delivered
    /// only through SteamAPI.RunCallbacks in Update.
    /// </summary>
    private Callback<UserStatsStored_t> m_userStatsStored;

    /// <summary>
    /// Inspector default for the enable flag, used only when neither a runtime value nor a
    /// PlayerPrefs entry exists; SetInterfaceEnabled overwrites it on the live instance.
    /// </summary>
    [SerializeField] private bool _enableSteamInterface = true;

    /// <summary>
    /// A null runtime state counts as enabled, so static callers that run before any Awake see the
    /// interface as on.
    /// </summary>
    public static bool InterfaceEnabled => s_runtimeEnabled ?? true;

    public static bool Initialized =>
        s_instance != null && (s_instance.m_bInitialized || s_instance.m_debugOverrideActive);

    // Steam 初始化成功后 statsReady 置 true (调试覆盖时也视为可用).
    // SetAchievement → StoreStats 必须在 statsReady=true 后调用.
    public static bool StatsReady =>
        s_instance != null && (s_instance.m_statsReady || s_instance.m_debugOverrideActive);

    // Demo 模式下所有 Steam 操作 no-op.
    private static bool IsDemoMode => GlobalConfig.IsDemo;

    /// <summary>
    /// The first instance survives scene loads, resolves the enable setting and starts Steam,
    /// unless demo mode or a disabled setting stops it. Demo mode returns before
    /// ApplyInitialEnableSetting, so s_runtimeEnabled stays null in that case.
    /// </summary>
    private void Awake()
    {
        if (s_instance != null && s_instance != this)
        {
            // The whole duplicate GameObject is destroyed; its OnDestroy then sees s_instance !=
            // this and leaves the running Steam session alone.
            Destroy(gameObject);
            return;
        }

        s_instance = this;
        DontDestroyOnLoad(gameObject);

        if (IsDemoMode)
        {
            // Demo 模式: 不调 SteamAPI.Init.
            Debug.Log("[SteamManager] Demo mode enabled. Skipping Steam initialization.");
            return;
        }

        ApplyInitialEnableSetting();

        if (!InterfaceEnabled)
        {
            Debug.Log("[SteamManager] Steam interface disabled. Skipping Steam initialization.");
            return;
        }

        InitializeSteam();
    }

    /// <summary>
    /// Re-claims the singleton slot if it is empty, and reinstalls the warning hook after a
    /// disable/enable cycle; the hook's own null check makes repeated calls return early.
    /// </summary>
    private void OnEnable()
    {
        if (s_instance == null)
        {
            s_instance = this;
        }

        if (m_bInitialized)
        {
            SetupWarningHook();
        }
    }

    private void Update()
    {
        if (IsDemoMode) return;
        if (!m_bInitialized)
        {
            return;
        }

        // Steam callbacks, including UserStatsStored, are delivered only from this per-frame call,
        // so nothing is pumped while Steam is uninitialized or in demo mode.
        SteamAPI.RunCallbacks();
    }

    private void OnDestroy()
    {
        // Only the registered instance tears Steam down. In demo mode Steam was never started, so
        // only the static slot is cleared.
        if (s_instance != this)
        {
            return;
        }

        if (IsDemoMode)
        {
            s_instance = null;
            return;
        }

        ShutdownSteam();
        s_instance = null;
    }

    /// <summary>
    /// Precedence is an existing runtime value, then the PlayerPrefs entry, then the inspector
    /// field. For example, a stored 0 yields false even when _enableSteamInterface is true; the
    /// GetInt default is never reached because HasKey was checked first.
    /// </summary>
    private void ApplyInitialEnableSetting()
    {
        if (s_runtimeEnabled.HasValue)
        {
            return;
        }

        if (PlayerPrefs.HasKey(SteamEnabledPrefsKey))
        {
            s_runtimeEnabled = PlayerPrefs.GetInt(SteamEnabledPrefsKey, _enableSteamInterface ? 1 : 0) == 1;
            return;
        }

        s_runtimeEnabled = _enableSteamInterface;
    }

    /// <summary>
    /// Lazily creates the manager for static callers. AddComponent runs Awake at once, so the new
    /// object registers itself, survives scene loads and attempts Steam init before this returns.
    /// Returns null in demo mode or when disabled, and every caller treats null as not initialized.
    /// </summary>
    private static SteamManager EnsureInstance()
    {
        if (IsDemoMode) return null;
        if (!InterfaceEnabled) return null;

        if (s_instance == null)
        {
            s_instance = new GameObject("SteamManager").AddComponent<SteamManager>();
        }

        return s_instance;
    }

    /// <summary>
    /// Changes the enable flag at runtime and can persist it. Enabling with no instance creates one
    /// through EnsureInstance, and enabling an existing uninitialized instance calls
    /// InitializeSteam. Disabling shuts Steam down only if the interface was enabled before this
    /// call.
    /// </summary>
    public static void SetInterfaceEnabled(bool enabled, bool persist = true)
    {
        if (IsDemoMode)
        {
            Debug.Log("[SteamManager] Demo mode enabled. Cannot change Steam interface state.");
            return;
        }

        // Captured before s_runtimeEnabled is overwritten, because InterfaceEnabled reads that
        // field.
        var previousEnabled = InterfaceEnabled;
        s_runtimeEnabled = enabled;

        if (persist)
        {
            PlayerPrefs.SetInt(SteamEnabledPrefsKey, enabled ? 1 : 0);
            PlayerPrefs.Save();
        }

        if (s_instance == null)
        {
            if (enabled)
            {
                EnsureInstance();
            }

            return;
        }

        // Keeps the inspector field in step with the runtime choice on the live object.
        s_instance._enableSteamInterface = enabled;

        if (enabled)
        {
            if (!s_instance.m_bInitialized)
            {
                s_instance.InitializeSteam();
            }

            return;
        }

        if (previousEnabled)
        {
            s_instance.ShutdownSteam();
            Debug.Log("[SteamManager] Steam interface disabled.");
        }
    }

    /// <summary>
    /// Makes sure the manager exists and Steam init has been attempted before any stats or DLC
    /// query.
    /// </summary>
    public static void Bootstrap()
    {
        if (IsDemoMode) return;
        EnsureInstance();
    }

    /// <summary>
    /// Steps run in this order: the guard, the Steamworks.NET packing and DLL checks, a relaunch
    /// through Steam if required, SteamAPI.Init, and then the hook, the callbacks and the
    /// stats-ready flag. Any failed check returns with m_bInitialized false, and every Steam call
    /// in this class is then refused.
    /// </summary>
    private void InitializeSteam()
    {
        if (m_bInitialized || !InterfaceEnabled)
        {
            return;
        }

        if (!Packsize.Test())
        {
            Debug.LogError("[SteamManager] Packsize test failed. Check Steamworks.NET platform binaries.");
            return;
        }

        if (!DllCheck.Test())
        {
            Debug.LogError("[SteamManager] DLL check failed. Steamworks binaries may be missing or mismatched.");
            return;
        }

        try
        {
            // RestartAppIfNecessary returns true when the process must be relaunched by the Steam
            // client; this copy then quits without initializing.
            if (SteamAPI.RestartAppIfNecessary(new AppId_t(SteamAppId)))
            {
                Debug.Log("[SteamManager] Restarting app through Steam.");
                Application.Quit();
                return;
            }
        }
        catch (Exception ex)
        {
            Debug.LogError($"[SteamManager] Error during RestartAppIfNecessary: {ex.Message}");
            return;
        }

        // A failed Init schedules one delayed retry per instance, because _retryScheduled is never
        // cleared. After that retry also fails, Init is attempted again only by
        // SetInterfaceEnabled(true) or by a new instance.
        m_bInitialized = SteamAPI.Init();
        if (!m_bInitialized)
        {
            if (!_retryScheduled)
            {
                _retryScheduled = true;
                Debug.LogError("[SteamManager] SteamAPI.Init failed. Will retry once after 3s.");
                StartCoroutine(RetryInitializeSteamOnce(3f));
            }
            return;
        }

        Debug.Log("[SteamManager] SteamAPI initialized successfully.");

        SetupWarningHook();
        RegisterCallbacks();
        // Stats are marked ready only after the callback is registered, so results of the first
        // StoreStats can reach OnUserStatsStored.
        m_statsReady = true;

        // Latch all known DLC states once when Steam is up.
        DlcManager.TryLatchAll();
    }

    /// <summary>
    /// Guards the single Init retry; it is set before the coroutine starts.
    /// </summary>
    private bool _retryScheduled;
    /// <summary>
    /// Number of bumped failures after which a pending achievement is dropped from the queue.
    /// </summary>
    public const int PendingRetryCap = 5;

    /// <summary>
    /// Waits in unscaled real time, so a timeScale of zero does not hold back the retry. The retry
    /// is skipped if Init succeeded in the meantime.
    /// </summary>
    private System.Collections.IEnumerator RetryInitializeSteamOnce(float delaySeconds)
    {
        yield return new WaitForSecondsRealtime(delaySeconds);
        if (m_bInitialized) yield break;
        Debug.Log("[SteamManager] Retry SteamAPI.Init once.");
        InitializeSteam();
    }

    /// <summary>
    /// Clears stats readiness and DLC state even when Steam never came up, so a disable always
    /// resets them. SteamAPI.Shutdown runs only after a successful Init.
    /// </summary>
    private void ShutdownSteam()
    {
        m_statsReady = false;
        DlcManager.Reset();
        if (!m_bInitialized)
        {
            return;
        }

        SteamAPI.Shutdown();
        m_bInitialized = false;
    }

    /// <summary>
    /// Created once per instance; an InitializeSteam that runs after a shutdown reuses the existing
    /// handle.
    /// </summary>
    private void RegisterCallbacks()
    {
        if (m_userStatsStored == null)
        {
            m_userStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
        }
    }

    /// <summary>
    /// The game id is cast to uint before it is compared with SteamAppId. Only failed results are
    /// logged; a success produces no output.
    /// </summary>
    private void OnUserStatsStored(UserStatsStored_t callback)
    {
        if ((uint)callback.m_nGameID != SteamAppId)
        {
            return;
        }

        if (callback.m_eResult != EResult.k_EResultOK)
        {
            Debug.LogError($"[SteamManager] UserStatsStored failed: {callback.m_eResult}");
        }
    }

    /// <summary>
    /// Routes Steam client warnings to the Unity console; it is installed at most once per
    /// instance.
    /// </summary>
    private void SetupWarningHook()
    {
        if (m_steamApiWarningMessageHook != null)
        {
            return;
        }

        m_steamApiWarningMessageHook = SteamApiDebugTextHook;
        SteamClient.SetWarningMessageHook(m_steamApiWarningMessageHook);
    }

    /// <summary>
    /// Severity is ignored, and every message is logged as a warning.
    /// </summary>
    private static void SteamApiDebugTextHook(int severity, StringBuilder debugText)
    {
        Debug.LogWarning($"[Steam] {debugText}");
    }

    /// <summary>
    /// Returns 0 when Initialized is false; otherwise returns the app id Steam reports for the
    /// running process.
    /// </summary>
    private static uint GetResolvedAppId()
    {
        if (!Initialized)
        {
            return 0;
        }

        return SteamUtils.GetAppID().m_AppId;
    }

    /// <summary>
    /// Shared gate for stats calls, checked in this order: demo mode, disabled interface, an
    /// initialized instance (created through EnsureInstance if needed), and stats readiness. Each
    /// refusal logs actionName and returns false.
    /// </summary>
    private static bool CanUseStatsApi(string actionName)
    {
        if (IsDemoMode)
        {
            Debug.Log($"[SteamManager] Demo mode enabled. Skip {actionName}.");
            return false;
        }

        if (!InterfaceEnabled)
        {
            Debug.Log($"[SteamManager] Steam interface disabled. Skip {actionName}.");
            return false;
        }

        var instance = EnsureInstance();
        if (instance == null || !instance.m_bInitialized)
        {
            Debug.LogWarning($"[SteamManager] Cannot {actionName} because Steam is not initialized.");
            return false;
        }

        if (!instance.m_statsReady)
        {
            Debug.LogWarning($"[SteamManager] Cannot {actionName} because Steam stats are not ready yet.");
            return false;
        }

        return true;
    }

    /// <summary>
    /// DEBUG ONLY: Dry-run all listed achievements and report why each would (or wouldn't) unlock.
    /// No achievement is actually unlocked. Use this to diagnose why an achievement won't fire.
    /// </summary>
    public static List<AchievementCheckResult> CheckAllAchievementsDryRun()
    {
        // An empty list is returned when PlayerData is not loaded.
        var results = new List<AchievementCheckResult>();

        if (PlayerDataManager.Instance == null || PlayerDataManager.Instance.PlayerData == null)
        {
            Debug.LogWarning("[SteamManager] CheckAllAchievementsDryRun skipped: PlayerData not ready.");
            return results;
        }

        var pd = PlayerDataManager.Instance.PlayerData;
        // Evaluated once, so either every row queries Steam or every row leaves
        // AlreadyUnlockedOnSteam null.
        bool skipSilentCheck = !StatsReady;

        // Builds one row. The Steam unlock state is read without side effects, so the dry run
        // never unlocks anything.
        System.Func<string, string, string, string, bool, AchievementCheckResult> make = (id, desc, cur, thr, satisfied) =>
        {
            bool? unlock = skipSilentCheck ? (bool?)null : IsAchievementUnlockedSilently(id);
            return new AchievementCheckResult
            {
                AchievementId = id,
                Description = desc,
                Satisfied = satisfied,
                CurrentValue = cur,
                Threshold = thr,
                AlreadyUnlockedOnSteam = unlock
            };
        };

        // Ids, thresholds and rarity keys here mirror the cases in CheckAndUnlockOneAchievement; a
        // condition changed there needs the same change here for the dry run to report it
        // correctly.
        results.Add(make("ARH_EARN_GOLD_1", "金币累计 ≥ 1,000,000",
            pd.TotalGoldGain.ToString("N0"), "1,000,000",
            pd.TotalGoldGain >= 1000000));
        results.Add(make("ARH_EARN_GOLD_2", "金币累计 ≥ 100,000,000,000",
            pd.TotalGoldGain.ToString("N0"), "100,000,000,000",
            pd.TotalGoldGain >= 100000000000));
        results.Add(make("ARH_MAP_COMPLETE_1", "区域 5 全部 boss 完成",
            SafeBoolStr(PlayerDataManager.Instance.IsAreaAllBossCompleted(5)), "true",
            PlayerDataManager.Instance.IsAreaAllBossCompleted(5)));
        results.Add(make("ARH_MAP_COMPLETE_2", "区域 10 全部 boss 完成",
            SafeBoolStr(PlayerDataManager.Instance.IsAreaAllBossCompleted(10)), "true",
            PlayerDataManager.Instance.IsAreaAllBossCompleted(10)));
        results.Add(make("ARH_MAP_COMPLETE_3", "区域 15 全部 boss 完成",
            SafeBoolStr(PlayerDataManager.Instance.IsAreaAllBossCompleted(15)), "true",
            PlayerDataManager.Instance.IsAreaAllBossCompleted(15)));
        results.Add(make("ARH_TOWER_COMPLETE_1", "爬塔 ≥ 101 层",
            pd.TowerProgress.ToString(), "101", pd.TowerProgress >= 101));
        results.Add(make("ARH_TOWER_COMPLETE_2", "爬塔 ≥ 201 层",
            pd.TowerProgress.ToString(), "201", pd.TowerProgress >= 201));
        results.Add(make("ARH_TOWER_COMPLETE_3", "爬塔 ≥ 301 层",
            pd.TowerProgress.ToString(), "301", pd.TowerProgress >= 301));
        // A class counts as unlocked when its ClassUnlockState value is true; a null dictionary
        // counts as zero.
        int unlockCount = pd.ClassUnlockState != null ? pd.ClassUnlockState.Values.Count(x => x) : 0;
        results.Add(make("ARH_UNLOCK_CLASS", "解锁职业数 ≥ 10",
            unlockCount.ToString(), "10", unlockCount >= 10));
        // Shortfall against 91, clamped at 0. For example, 95 unlocked classes show a gap of 0
        // rather than -4.
        int missCount = 91 - unlockCount;
        if (missCount < 0) missCount = 0;
        results.Add(make("ARH_UNLOCK_ALL_CLASS", $"解锁全部职业（缺 {missCount}）",
            $"{unlockCount} / {91}", $"= {91}", unlockCount >= 91));
        // When the buff table is unavailable the total falls back to 16. The owned count is 0 when
        // LubanManager is missing, so in that case this row reads as unsatisfied.
        int total = GetTotalBattleBuffCount();
        int owned = GetOwnedBattleBuffRegionIdCount(pd);
        results.Add(make("ARH_UNLOCK_ALL_SKILL", "拥有全部战法 (regionID 0-15)",
            $"{owned} / {total}", $"= {total}", owned >= total));
        results.Add(make("ARH_START", "完成主线任务 10005",
            SafeBoolStr(PlayerDataManager.Instance.GetQuestCompleteState(10005)), "true",
            PlayerDataManager.Instance.GetQuestCompleteState(10005)));
        results.Add(make("ARH_TOWN_BUILDER", "完成主线任务 10117",
            SafeBoolStr(PlayerDataManager.Instance.GetQuestCompleteState(10117)), "true",
            PlayerDataManager.Instance.GetQuestCompleteState(10117)));

        // A missing rarity key leaves its count at 0; key 4 feeds the orange row and key 5 feeds
        // the red row.
        int orangeForged = 0, redForged = 0;
        if (pd.TotalEquipForgedRare != null)
        {
            pd.TotalEquipForgedRare.TryGetValue(4, out orangeForged);
            pd.TotalEquipForgedRare.TryGetValue(5, out redForged);
        }
        results.Add(make("ARH_BUILD_ORANGE_EQUIP_100", "锻造橙色装备 ≥ 100",
            orangeForged.ToString(), "100", orangeForged >= 100));
        results.Add(make("ARH_BUILD_RED_EQUIP_2", "锻造红色装备 ≥ 50",
            redForged.ToString(), "50", redForged >= 50));

        int redObtain = 0;
        // Unlike the forged counts, the obtained rows can be satisfied only when key 5 exists;
        // otherwise the displayed value falls back to "0".
        bool hasRedObtain = pd.TotalEquipObtainRare != null && pd.TotalEquipObtainRare.TryGetValue(5, out redObtain);
        results.Add(make("ARH_BUILD_RED_EQUIP_1", "获得红装 ≥ 1",
            hasRedObtain ? redObtain.ToString() : "0", "1",
            hasRedObtain && redObtain >= 1));
        results.Add(make("ARH_BUILD_RED_EQUIP_3", "获得红装 ≥ 63",
            hasRedObtain ? redObtain.ToString() : "0", "63",
            hasRedObtain && redObtain >= 63));
        results.Add(make("ARH_ENCHANT", "附魔次数 ≥ 500",
            pd.TotalEnchantCount.ToString(), "500", pd.TotalEnchantCount >= 500));
        results.Add(make("ARH_RECRUIT_FIGHTER_1", "招募角色 ≥ 10",
            pd.TotalFightersRecruited.ToString(), "10", pd.TotalFightersRecruited >= 10));
        results.Add(make("ARH_RECRUIT_FIGHTER_2", "招募角色 ≥ 100",
            pd.TotalFightersRecruited.ToString(), "100", pd.TotalFightersRecruited >= 100));

        int orangeFighter = 0, redFighter = 0;
        if (pd.TotalFightersRecruitedRare != null)
        {
            pd.TotalFightersRecruitedRare.TryGetValue(4, out orangeFighter);
            pd.TotalFightersRecruitedRare.TryGetValue(5, out redFighter);
        }
        results.Add(make("ARH_RECRUIT_FIGHTER_ORANGE", "招募橙色角色 ≥ 30",
            orangeFighter.ToString(), "30", orangeFighter >= 30));
        results.Add(make("ARH_RECRUIT_FIGHTER_RED", "招募红色角色 ≥ 30",
            redFighter.ToString(), "30", redFighter >= 30));

        // Adds the span since the last settlement to the stored PlayTime. DateTime.MinValue adds
        // nothing, and a settlement time later than now is clamped to zero. For example, 9.5 h
        // stored plus 45 minutes since settlement gives 10.25 h, which satisfies the 10 h row.
        var lastSettlement = pd.LastSettlementTime == DateTime.MinValue ? TimeSpan.Zero : DateTime.Now - pd.LastSettlementTime;
        if (lastSettlement < TimeSpan.Zero) lastSettlement = TimeSpan.Zero;
        var playTime = pd.PlayTime + lastSettlement;
        // The two idle-time rows are evaluated only here; EnumerateAchievementCheckOrder and
        // CheckAndUnlockOneAchievement have no entries for them.
        results.Add(make("ARH_IDLE_TIME_1", "累计游玩时长 ≥ 10h",
            $"{playTime.TotalHours:F2} h", "10 h", playTime.TotalHours >= 10));
        results.Add(make("ARH_IDLE_TIME_2", "累计游玩时长 ≥ 100h",
            $"{playTime.TotalHours:F2} h", "100 h", playTime.TotalHours >= 100));

        return results;
    }

    /// <summary>
    /// Renders the condition in lowercase to match the "true" threshold column.
    /// </summary>
    private static string SafeBoolStr(bool v) => v ? "true" : "false";

    /// <summary>
    /// 已拥有战法数: 取 PlayerData.PlayerSkillIds 的数量.
    /// </summary>
    private static int GetOwnedBattleBuffRegionIdCount(PlayerData data)
    {
        // Returns 0 for null data, a null or empty PlayerSkillIds, or a null
        // LubanManager.Instance; otherwise returns the number of entries in PlayerSkillIds.
        if (data == null) return 0;
        if (data.PlayerSkillIds == null || data.PlayerSkillIds.Count == 0) return 0;
        if (LubanManager.Instance == null) return 0;
        try
        {
            return data.PlayerSkillIds.Count;
        }
        catch (Exception ex)
        {
            // 防御式异常捕捉,避免 DryRun 整体崩溃
            Debug.LogWarning($"[SteamManager] GetOwnedBattleBuffRegionIdCount 异常,作为 0 处理继续: {ex.Message}");
            return 0;
        }
    }

    /// <summary>
    /// Total battle buff count = number of BattleBuffDetail rows; falls back to 16 when the table is unavailable.
    /// </summary>
    private static int GetTotalBattleBuffCount()
    {
        // A missing manager and a null or empty table both fall through to 16; an exception is
        // logged and also yields 16.
        try
        {
            var manager = LubanManager.Instance;
            if (manager != null)
            {
                var all = manager.GetAllBattleBuffDetails();
                if (all != null && all.Count > 0)
                {
                    return all.Count;
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogWarning($"[SteamManager] GetTotalBattleBuffCount 异常,使用回退值 16: {ex.Message}");
        }
        return 16;
    }

    /// <summary>
    /// DEBUG ONLY: Read the LOCAL Steam client's unlock state, with zero side effects.
    /// Returns null if stats not initialized (can't be sure).
    /// </summary>
    private static bool? IsAchievementUnlockedSilently(string achievementId)
    {
        // Reads s_instance directly rather than calling EnsureInstance, so this never creates the
        // manager. Demo mode, a disabled interface, an uninitialized instance, stats not ready, a
        // failed GetAchievement or an exception all give null rather than false.
        if (IsDemoMode || !InterfaceEnabled) return null;
        var instance = s_instance;
        if (instance == null || !instance.m_bInitialized) return null;
        if (string.IsNullOrEmpty(achievementId)) return null;
        try
        {
            if (!instance.m_statsReady) return null;
            if (!SteamUserStats.GetAchievement(achievementId, out bool unlocked)) return null;
            return unlocked;
        }
        catch { return null; }
    }

    /// <summary>
    /// Returns true only when this call newly set and stored the achievement. Already unlocked, not
    /// ready and failed writes all return false, so callers that count successes count only fresh
    /// unlocks.
    /// </summary>
    public static bool UnlockAchievement(string achievementId)
    {
        if (IsDemoMode) return false;
        if (string.IsNullOrWhiteSpace(achievementId))
        {
            Debug.LogWarning("[SteamManager] Achievement ID cannot be null or empty.");
            return false;
        }
        // Trimmed so the pending queue and Steam both see the same id.
        achievementId = achievementId.Trim();

        var instance = EnsureInstance();
        if (instance == null || !instance.m_bInitialized)
        {
            Debug.LogWarning($"[SteamManager] Cannot unlock achievement because Steam is not initialized: {achievementId}");
            // Queued without bumping the retry count, so time spent with Steam down never pushes
            // the id toward PendingRetryCap.
            EnqueuePendingAchievement(achievementId, bumpRetry: false);
            return false;
        }

        // A read error is logged and treated as not unlocked, so the unlock is still attempted.
        var alreadyUnlocked = false;
        try
        {
            if (instance.m_statsReady)
            {
                alreadyUnlocked = SteamUserStats.GetAchievement(achievementId, out bool unlocked) && unlocked;
            }
        }
        catch (Exception ex)
        {
            Debug.LogWarning($"[SteamManager] IsAchievementUnlocked({achievementId}) 异常,作为未解锁处理继续: {ex.Message}");
        }

        if (alreadyUnlocked)
        {
            // An id already unlocked on Steam clears any leftover pending entry together with its
            // retry count.
            RemovePendingAchievement(achievementId);
            return false;
        }

        // Checked after the lookup, because the lookup above is skipped while stats are not ready.
        if (!instance.m_statsReady)
        {
            Debug.LogWarning($"[SteamManager] Stats not ready, enqueue and retry on next scan: {achievementId}");
            EnqueuePendingAchievement(achievementId, bumpRetry: false);
            return false;
        }

        var setSuccess = false;
        var storeSuccess = false;
        try
        {
            // StoreStats runs even if SetAchievement failed, and each call's outcome is logged
            // separately.
            setSuccess = SteamUserStats.SetAchievement(achievementId);
            if (!setSuccess) Debug.LogWarning($"[SteamManager] Failed to mark achievement as unlocked: {achievementId}");

            storeSuccess = SteamUserStats.StoreStats();
            if (!storeSuccess) Debug.LogWarning($"[SteamManager] Failed to store stats after unlocking achievement: {achievementId}");
        }
        catch (Exception ex)
        {
            Debug.LogError($"[SteamManager] Exception while unlocking {achievementId}: {ex.Message}");
            EnqueuePendingAchievement(achievementId, bumpRetry: true);
            return false;
        }

        // Both calls must succeed for the id to be dequeued; any other outcome bumps its retry
        // count toward PendingRetryCap.
        var shouldDequeue = setSuccess && storeSuccess;
        if (shouldDequeue)
        {
            Debug.Log($"[SteamManager] Achievement unlocked: {achievementId}");
            RemovePendingAchievement(achievementId);
            return true;
        }

        EnqueuePendingAchievement(achievementId, bumpRetry: true);
        return false;
    }

    /// <summary>
    /// Adds the id to PendingAchievementIds once and, when bumpRetry is true, increments its
    /// failure count. On reaching PendingRetryCap both the id and its count are removed; with a cap
    /// of 5, the fifth bumped failure drops it. Does nothing while PlayerData is not loaded.
    /// </summary>
    private static void EnqueuePendingAchievement(string achievementId, bool bumpRetry)
    {
        if (string.IsNullOrWhiteSpace(achievementId)) return;
        achievementId = achievementId.Trim();
        var pd = PlayerDataManager.Instance?.PlayerData;
        if (pd == null) return;

        if (pd.PendingAchievementIds == null) pd.PendingAchievementIds = new List<string>();
        if (!pd.PendingAchievementIds.Contains(achievementId)) pd.PendingAchievementIds.Add(achievementId);

        if (bumpRetry)
        {
            if (pd.PendingAchievementRetryCount == null) pd.PendingAchievementRetryCount = new Dictionary<string, int>();
            // TryGetValue leaves count at 0 for a new id, so the first bump stores 1.
            pd.PendingAchievementRetryCount.TryGetValue(achievementId, out var count);
            count++;
            pd.PendingAchievementRetryCount[achievementId] = count;
            if (count >= PendingRetryCap)
            {
                Debug.LogWarning($"[SteamManager] Pending achievement '{achievementId}' dropped after {count} consecutive failures. " +
                                 $"Likely cause: achievement removed/renamed on Steamworks, or already unlocked server-side. Removing from pending queue.");
                pd.PendingAchievementIds.Remove(achievementId);
                pd.PendingAchievementRetryCount.Remove(achievementId);
            }
        }
    }

    /// <summary>
    /// Overload that always bumps the retry count.
    /// </summary>
    private static void EnqueuePendingAchievement(string achievementId) => EnqueuePendingAchievement(achievementId, bumpRetry: true);

    /// <summary>
    /// Removes both the queued id and its retry count; returns early when there is no pending list.
    /// </summary>
    private static void RemovePendingAchievement(string achievementId)
    {
        if (string.IsNullOrWhiteSpace(achievementId)) return;
        achievementId = achievementId.Trim();
        var pd = PlayerDataManager.Instance?.PlayerData;
        if (pd == null || pd.PendingAchievementIds == null) return;
        pd.PendingAchievementIds.Remove(achievementId);
        if (pd.PendingAchievementRetryCount != null) pd.PendingAchievementRetryCount.Remove(achievementId);
    }

    /// <summary>
    /// Retries every queued id through UnlockAchievement and returns how many were newly unlocked.
    /// It iterates a copy because UnlockAchievement adds to and removes from PendingAchievementIds,
    /// and changing the live list would break the foreach.
    /// </summary>
    public static int ConsumePendingAchievements()
    {
        if (!CanUseStatsApi("consume pending achievements")) return 0;
        var pd = PlayerDataManager.Instance?.PlayerData;
        if (pd == null || pd.PendingAchievementIds == null || pd.PendingAchievementIds.Count == 0) return 0;

        var successCount = 0;
        var snapshot = new List<string>(pd.PendingAchievementIds);
        foreach (var id in snapshot)
        {
            // Blank ids are removed here, because UnlockAchievement rejects them without
            // dequeuing.
            if (string.IsNullOrWhiteSpace(id)) { pd.PendingAchievementIds.Remove(id); continue; }
            bool result = false;
            try { result = UnlockAchievement(id); }
            catch (Exception ex) { Debug.LogError($"[SteamManager] UnlockAchievement({id}) 异常被捕获,跳过: {ex.Message}"); }
            if (result) successCount++;
        }
        return successCount;
    }

    /// <summary>
    /// Requires stats to be ready. Returns false both when the achievement is locked and when the
    /// lookup fails, so a false result does not tell the two apart.
    /// </summary>
    public static bool IsAchievementUnlocked(string achievementId)
    {
        if (IsDemoMode) return false;
        if (!CanUseStatsApi("check achievement")) return false;
        if (string.IsNullOrEmpty(achievementId))
        {
            Debug.LogWarning("[SteamManager] Achievement ID cannot be null or empty.");
            return false;
        }

        var isUnlocked = SteamUserStats.GetAchievement(achievementId, out var unlocked);
        return isUnlocked && unlocked;
    }

    public static bool IsDlcSubscribed(uint dlcAppId)
    {
        if (IsDemoMode) return false;
        if (!InterfaceEnabled)
        {
            Debug.Log("[SteamManager] Steam interface disabled. Skip DLC check.");
            return false;
        }

        var instance = EnsureInstance();
        if (instance == null || !instance.m_bInitialized)
        {
            Debug.LogWarning("[SteamManager] Cannot check DLC because Steam is not initialized.");
            return false;
        }

        // Reads both subscription and install state, and either one being true counts as owned; a
        // mismatch is only logged.
        var appId = new AppId_t(dlcAppId);
        var subscribed = SteamApps.BIsSubscribedApp(appId);
        var installed = SteamApps.BIsDlcInstalled(appId);

        if (subscribed != installed)
        {
            Debug.Log($"[SteamManager] DLC {dlcAppId} state mismatch: subscribed={subscribed}, installed={installed}. Using OR result.");
        }

        return subscribed || installed;
    }

    /// <summary>
    /// DLC app ids checked by the two Has...Dlc methods below.
    /// </summary>
    [FormerlySerializedAs("SupportPackDlcAppId")]
    private const uint BeginnerPackDlcAppId = 5083520;

    [FormerlySerializedAs("BackgroundPackDlcAppId")]
    private const uint SupportPackDlcAppId = 5083510;

    public static bool HasBeginnerPackDlc()
    {
        return IsDlcSubscribed(BeginnerPackDlcAppId);
    }

    public static bool HasSupportPackDlc()
    {
        return IsDlcSubscribed(SupportPackDlcAppId);
    }

    /// <summary>
    /// Exposes the debug snapshot in the component's inspector context menu; the snapshot only logs
    /// a warning.
    /// </summary>
    [ContextMenu("Debug: Force DLC Snapshot")]
    void DebugForceDlcSnapshotMenu() => DebugForceDlcSnapshot();

    public static void DebugForceDlcSnapshot()
    {
        UnityEngine.Debug.LogWarning("[SteamManager] DebugForceDlcSnapshot only available in Editor or Development Build.");
    }

    /// <summary>
    /// Always returns false: silently in demo mode, otherwise after logging a warning.
    /// </summary>
    public static bool ClearAchievement(string achievementId)
    {
        if (IsDemoMode) return false;
        UnityEngine.Debug.LogWarning("[SteamManager] ClearAchievement is only available in editor or development builds.");
        return false;
    }

    /// <summary>
    /// Logs every achievement API name by index from 0 to count-1, for comparison with the ids used
    /// in CheckAndUnlockOneAchievement.
    /// </summary>
    public static void LogAllAchievementNames()
    {
        if (IsDemoMode) return;
        if (!CanUseStatsApi("list achievements")) return;

        var count = SteamUserStats.GetNumAchievements();
        Debug.Log($"[SteamManager] Steam achievement count: {count}");

        for (uint i = 0; i < count; i++)
        {
            var achievementName = SteamUserStats.GetAchievementName(i);
            Debug.Log($"[SteamManager] Achievement[{i}] = '{achievementName}'");
        }
    }

    /// <summary>
    /// 依次评估 EnumerateAchievementCheckOrder 中的所有成就触发条件(全量扫描).
    /// 单条判定通过后调用 UnlockAchievement 解锁.
    /// 末尾调用 ConsumePendingAchievements 重试之前失败的入队项.
    /// </summary>
    public static bool CheckAndUnlockAllAchievements()
    {
        // The gate runs first, so no scan happens when writes would be refused; missing PlayerData
        // also returns false without scanning.
        if (!CanUseStatsApi("check all achievements")) return false;

        if (PlayerDataManager.Instance == null || PlayerDataManager.Instance.PlayerData == null)
        {
            Debug.LogWarning("[SteamManager] CheckAndUnlockAllAchievements skipped: PlayerData not ready.");
            return false;
        }

        if (PlayerDataManager.Instance.PlayerData == null)
        {
            Debug.LogWarning("[SteamManager] CheckAndUnlockAllAchievements skipped: PlayerData disposed.");
            return false;
        }

        // Each id is evaluated on its own; a failed write is queued with a bumped count inside
        // UnlockAchievement.
        foreach (var achievementId in EnumerateAchievementCheckOrder())
        {
            CheckAndUnlockOneAchievement(achievementId);
        }

        // Runs after the scan, so ids that just failed in the scan are retried at once; a single
        // failing write can therefore add two to its retry count in one call.
        int retried = ConsumePendingAchievements();
        if (retried > 0)
            Debug.Log($"[SteamManager] CheckAndUnlockAllAchievements consumed {retried} pending achievement(s).");
        return true;
    }

    /// <summary>
    /// 成就检查顺序.
    /// 全量扫描 CheckAndUnlockAllAchievements 遍历此序列依次调用 CheckAndUnlockOneAchievement.
    /// </summary>
    public static System.Collections.Generic.IEnumerable<string> EnumerateAchievementCheckOrder()
    {
        // Each id here needs a matching case in CheckAndUnlockOneAchievement, since unmatched ids
        // fall through to false.
        yield return "ARH_EARN_GOLD_1";
        yield return "ARH_EARN_GOLD_2";
        yield return "ARH_MAP_COMPLETE_1";
        yield return "ARH_MAP_COMPLETE_2";
        yield return "ARH_MAP_COMPLETE_3";
        yield return "ARH_TOWER_COMPLETE_1";
        yield return "ARH_TOWER_COMPLETE_2";
        yield return "ARH_TOWER_COMPLETE_3";
        yield return "ARH_UNLOCK_CLASS";
        yield return "ARH_UNLOCK_ALL_CLASS";
        yield return "ARH_UNLOCK_ALL_SKILL";
        yield return "ARH_START";
        yield return "ARH_TOWN_BUILDER";
        yield return "ARH_BUILD_ORANGE_EQUIP_100";
        yield return "ARH_BUILD_RED_EQUIP_2";
        yield return "ARH_BUILD_RED_EQUIP_1";
        yield return "ARH_BUILD_RED_EQUIP_3";
        yield return "ARH_ENCHANT";
        yield return "ARH_RECRUIT_FIGHTER_1";
        yield return "ARH_RECRUIT_FIGHTER_2";
        yield return "ARH_RECRUIT_FIGHTER_ORANGE";
        yield return "ARH_RECRUIT_FIGHTER_RED";
    }

    /// <summary>
    /// 单条成就评估并解锁.
    /// 条件满足返回 UnlockAchievement 结果,否则返回 false.
    /// 全量扫描 CheckAndUnlockAllAchievements 也调用此方法.
    /// </summary>
    public static bool CheckAndUnlockOneAchievement(string achievementId)
    {
        if (PlayerDataManager.Instance == null || PlayerDataManager.Instance.PlayerData == null)
        {
            return false;
        }

        var pd = PlayerDataManager.Instance.PlayerData;
        if (pd == null) return false;
        // Each case relies on && short-circuiting, so UnlockAchievement is called only when the
        // condition holds; unknown ids reach the final false.
        switch (achievementId)
        {
            case "ARH_EARN_GOLD_1":
                return pd.TotalGoldGain >= 1000000 && UnlockAchievement(achievementId);
            case "ARH_EARN_GOLD_2":
                return pd.TotalGoldGain >= 100000000000 && UnlockAchievement(achievementId);
            case "ARH_MAP_COMPLETE_1":
                return PlayerDataManager.Instance.IsAreaAllBossCompleted(5) && UnlockAchievement(achievementId);
            case "ARH_MAP_COMPLETE_2":
                return PlayerDataManager.Instance.IsAreaAllBossCompleted(10) && UnlockAchievement(achievementId);
            case "ARH_MAP_COMPLETE_3":
                return PlayerDataManager.Instance.IsAreaAllBossCompleted(15) && UnlockAchievement(achievementId);
            case "ARH_TOWER_COMPLETE_1":
                return pd.TowerProgress >= 101 && UnlockAchievement(achievementId);
            case "ARH_TOWER_COMPLETE_2":
                return pd.TowerProgress >= 201 && UnlockAchievement(achievementId);
            case "ARH_TOWER_COMPLETE_3":
                return pd.TowerProgress >= 301 && UnlockAchievement(achievementId);
            case "ARH_UNLOCK_CLASS":
                int unlockCount = pd.ClassUnlockState != null ? pd.ClassUnlockState.Values.Count(x => x) : 0;
                return unlockCount >= 10 && UnlockAchievement(achievementId);
            case "ARH_UNLOCK_ALL_CLASS":
                int allUnlockCount = pd.ClassUnlockState != null ? pd.ClassUnlockState.Values.Count(x => x) : 0;
                return allUnlockCount >= 91 && UnlockAchievement(achievementId);
            case "ARH_UNLOCK_ALL_SKILL":
                int ownedBuffCount = GetOwnedBattleBuffRegionIdCount(pd);
                int totalBuffCount = GetTotalBattleBuffCount();
                // Uses the same counts as the dry run, so 16 is the target when the table is
                // unavailable.
                return ownedBuffCount >= totalBuffCount && UnlockAchievement(achievementId);
            case "ARH_START":
                return PlayerDataManager.Instance.GetQuestCompleteState(10005) && UnlockAchievement(achievementId);
            case "ARH_TOWN_BUILDER":
                return PlayerDataManager.Instance.GetQuestCompleteState(10117) && UnlockAchievement(achievementId);
            case "ARH_BUILD_ORANGE_EQUIP_100":
                // A missing rarity key makes TryGetValue fail, so the achievement is not unlocked
                // however high the other counters are.
                return pd.TotalEquipForgedRare != null && pd.TotalEquipForgedRare.TryGetValue(4, out int orangeForged) && orangeForged >= 100 && UnlockAchievement(achievementId);
            case "ARH_BUILD_RED_EQUIP_2":
                return pd.TotalEquipForgedRare != null && pd.TotalEquipForgedRare.TryGetValue(5, out int redForged) && redForged >= 50 && UnlockAchievement(achievementId);
            case "ARH_BUILD_RED_EQUIP_1":
                return pd.TotalEquipObtainRare != null && pd.TotalEquipObtainRare.TryGetValue(5, out int redObtain) && redObtain >= 1 && UnlockAchievement(achievementId);
            case "ARH_BUILD_RED_EQUIP_3":
                return pd.TotalEquipObtainRare != null && pd.TotalEquipObtainRare.TryGetValue(5, out int redObtainMore) && redObtainMore >= 63 && UnlockAchievement(achievementId);
            case "ARH_ENCHANT":
                return pd.TotalEnchantCount >= 500 && UnlockAchievement(achievementId);
            case "ARH_RECRUIT_FIGHTER_1":
                return pd.TotalFightersRecruited >= 10 && UnlockAchievement(achievementId);
            case "ARH_RECRUIT_FIGHTER_2":
                return pd.TotalFightersRecruited >= 100 && UnlockAchievement(achievementId);
            case "ARH_RECRUIT_FIGHTER_ORANGE":
                return pd.TotalFightersRecruitedRare != null && pd.TotalFightersRecruitedRare.TryGetValue(4, out int orangeFighter) && orangeFighter >= 30 && UnlockAchievement(achievementId);
            case "ARH_RECRUIT_FIGHTER_RED":
                return pd.TotalFightersRecruitedRare != null && pd.TotalFightersRecruitedRare.TryGetValue(5, out int redFighter) && redFighter >= 30 && UnlockAchievement(achievementId);
        }
        return false;
    }

    /// <summary>
    /// 旧档计数器回填. 仅当 PlayerData.BackfillCountersDone == false 时执行一次:
    /// 按当前英雄列表回填招募总数与各稀有度招募数, 并从 PlayerSkillIds 回查 RegionID 填入 CollectedBattleBuffIds.
    /// </summary>
    public static void BackfillOldSaveCounters()
    {
        // Guarded by BackfillCountersDone, so it runs at most once per save. Counters are only
        // raised, never lowered.
        if (IsDemoMode) return;
        if (PlayerDataManager.Instance == null || PlayerDataManager.Instance.PlayerData == null) return;
        var s = PlayerDataManager.Instance.PlayerData;
        if (s == null) return;
        if (s.BackfillCountersDone) return;

        int totalFightersFromFighterDict = 0;
        var fm = FighterManager.Instance;
        if (fm != null)
        {
            var fighters = fm.GetAllFighters();
            if (fighters != null)
            {
                totalFightersFromFighterDict = fighters.Count;
                // Keeps the larger of the stored total and the current roster size; for example, a
                // stored 3 with 7 fighters becomes 7.
                if (s.TotalFightersRecruited < totalFightersFromFighterDict)
                    s.TotalFightersRecruited = totalFightersFromFighterDict;

                if (s.TotalFightersRecruitedRare == null)
                    s.TotalFightersRecruitedRare = new Dictionary<int, int>();

                // 按 Rare 分组回填(避免 TotalFightersRecruitedRare 旧档 Dictionary 为空或不全的情形)
                var fromFighters = new Dictionary<int, int>();
                // Groups the current roster by the rarity derived from each fighter's total
                // talent; null fighters are skipped.
                foreach (var kv in fighters)
                {
                    var fighter = kv.Value;
                    if (fighter == null) continue;
                    var tal = fighter.TalentStat;
                    int rare = FighterTalent.GetTalentRare(tal.TotalTalent);
                    if (!fromFighters.ContainsKey(rare)) fromFighters[rare] = 0;
                    fromFighters[rare]++;
                }
                // Each rarity is raised to the roster count when it is missing or lower. For
                // example, a stored {5: 2} with four rarity-5 fighters becomes {5: 4}, while a
                // stored 6 stays 6.
                foreach (var kv in fromFighters)
                {
                    int cur;
                    if (!s.TotalFightersRecruitedRare.TryGetValue(kv.Key, out cur) || cur < kv.Value)
                        s.TotalFightersRecruitedRare[kv.Key] = kv.Value;
                }
            }
        }

        // CollectedBattleBuffIds: 从 PlayerSkillIds 查每个战法的 RegionID, 去重后追加.
        if (s.CollectedBattleBuffIds == null) s.CollectedBattleBuffIds = new List<int>();
        var mgr = LubanManager.Instance;
        if (mgr != null && s.PlayerSkillIds != null && s.PlayerSkillIds.Count > 0)
        {
            // Seeded with the existing region ids, so entries already in CollectedBattleBuffIds
            // are not added again.
            var set = new HashSet<int>(s.CollectedBattleBuffIds);
            foreach (var skillId in s.PlayerSkillIds)
            {
                // Skill ids and region ids of 0 or below, and skills with no table row, are
                // skipped.
                if (skillId <= 0) continue;
                var detail = mgr.GetBattleBuffDetail(skillId);
                if (detail == null) continue;
                int regionId = detail.RegionID;
                if (regionId <= 0) continue;
                if (set.Add(regionId))
                    s.CollectedBattleBuffIds.Add(regionId);
            }
        }

        // Set even when FighterManager or LubanManager was absent, so those parts are not
        // attempted again on later calls.
        s.BackfillCountersDone = true;
        UnityEngine.Debug.Log($"[SteamManager] BackfillOldSaveCounters applied (old-save counter fields patched).");
    }

    /// <summary>
    /// Writes the stat and stores it at once; negative values are refused before Steam is touched.
    /// Returns true only when both SetStat and StoreStats succeed.
    /// </summary>
    public static bool SetStatInt(string statId, int value)
    {
        if (IsDemoMode) return false;
        if (!CanUseStatsApi("set int stat")) return false;

        if (string.IsNullOrEmpty(statId))
        {
            Debug.LogWarning("[SteamManager] Stat ID cannot be null or empty.");
            return false;
        }

        if (value < 0)
        {
            Debug.LogWarning($"[SteamManager] Invalid int stat value: {value}");
            return false;
        }

        try
        {
            var setSuccess = SteamUserStats.SetStat(statId, value);
            if (!setSuccess)
            {
                return false;
            }

            var storeSuccess = SteamUserStats.StoreStats();
            return storeSuccess;
        }
        catch (Exception ex)
        {
            Debug.LogError($"[SteamManager] Error setting int stat {statId}: {ex.Message}");
            return false;
        }
    }

    /// <summary>
    /// Same flow as SetStatInt, except that NaN and infinities are refused instead of negative
    /// values.
    /// </summary>
    public static bool SetStatFloat(string statId, float value)
    {
        if (IsDemoMode) return false;
        if (!CanUseStatsApi("set float stat")) return false;

        if (string.IsNullOrEmpty(statId))
        {
            Debug.LogWarning("[SteamManager] Stat ID cannot be null or empty.");
            return false;
        }

        if (float.IsNaN(value) || float.IsInfinity(value))
        {
            Debug.LogWarning($"[SteamManager] Invalid float stat value: {value}");
            return false;
        }

        try
        {
            var setSuccess = SteamUserStats.SetStat(statId, value);
            if (!setSuccess)
            {
                return false;
            }

            var storeSuccess = SteamUserStats.StoreStats();
            return storeSuccess;
        }
        catch (Exception ex)
        {
            Debug.LogError($"[SteamManager] Error setting float stat {statId}: {ex.Message}");
            return false;
        }
    }

    /// <summary>
    /// Returns 0 for any refusal or failed read, so a real 0 and an error look the same.
    /// </summary>
    public static int GetStatInt(string statId)
    {
        if (IsDemoMode) return 0;
        if (!CanUseStatsApi("get int stat")) return 0;

        if (string.IsNullOrEmpty(statId))
        {
            Debug.LogWarning("[SteamManager] Stat ID cannot be null or empty.");
            return 0;
        }

        if (!SteamUserStats.GetStat(statId, out int value))
        {
            return 0;
        }

        return value;
    }

    /// <summary>
    /// As with GetStatInt, 0 stands for both a refusal and a stored zero.
    /// </summary>
    public static float GetStatFloat(string statId)
    {
        if (IsDemoMode) return 0f;
        if (!CanUseStatsApi("get float stat")) return 0;

        if (string.IsNullOrEmpty(statId))
        {
            Debug.LogWarning("[SteamManager] Stat ID cannot be null or empty.");
            return 0;
        }

        if (!SteamUserStats.GetStat(statId, out float value))
        {
            return 0;
        }

        return value;
    }

    /// <summary>
    /// Returns CSteamID.Nil whenever Steam is off or not initialized, and creates the manager
    /// through EnsureInstance when needed.
    /// </summary>
    public static CSteamID GetSteamID()
    {
        if (IsDemoMode)
        {
            Debug.Log("[SteamManager] Demo mode enabled. Skip get SteamID.");
            return CSteamID.Nil;
        }
        if (!InterfaceEnabled)
        {
            Debug.Log("[SteamManager] Steam interface disabled. Skip get SteamID.");
            return CSteamID.Nil;
        }

        var instance = EnsureInstance();
        if (instance == null || !instance.m_bInitialized)
        {
            Debug.LogWarning("[SteamManager] Cannot get SteamID because Steam is not initialized.");
            return CSteamID.Nil;
        }

        return SteamUser.GetSteamID();
    }

    /// <summary>
    /// Falls back to "Unknown" in the same cases where GetSteamID returns Nil.
    /// </summary>
    public static string GetPersonaName()
    {
        if (IsDemoMode)
        {
            Debug.Log("[SteamManager] Demo mode enabled. Skip get persona name.");
            return "Unknown";
        }
        if (!InterfaceEnabled)
        {
            Debug.Log("[SteamManager] Steam interface disabled. Skip get persona name.");
            return "Unknown";
        }

        var instance = EnsureInstance();
        if (instance == null || !instance.m_bInitialized)
        {
            Debug.LogWarning("[SteamManager] Cannot get persona name because Steam is not initialized.");
            return "Unknown";
        }

        return SteamFriends.GetPersonaName();
    }

    /// <summary>
    /// Unlike the getters above, reads s_instance directly and so never creates the manager.
    /// </summary>
    public static bool IsSteamUserLoggedIn()
    {
        if (IsDemoMode) return false;
        if (!InterfaceEnabled)
        {
            return false;
        }

        var instance = s_instance;
        if (instance == null || !instance.m_bInitialized)
        {
            return false;
        }

        return SteamUser.BLoggedOn();
    }

    /// <summary>
    /// One in-game day passes per 10 minutes of play and each season lasts 30 days, cycling through
    /// four seasons. For example, 1000 minutes gives day 100, season index (100 / 30) % 4 = 3 and
    /// DayInSeason 100 % 30 = 10. A forced season wins, and Spring is returned when
    /// PlayerDataManager is missing.
    /// </summary>
    public static SeasonType CurrentSeason
    {
        get
        {
            if (s_forceSeason.HasValue) return s_forceSeason.Value;
            if (PlayerDataManager.Instance == null) return SeasonType.Spring;
            var totalMinutes = PlayerDataManager.Instance.PlayerData.PlayTime.TotalMinutes;
            var totalDays = (int)(totalMinutes / 10d);
            var seasonIndex = (totalDays / 30) % 4;
            return (SeasonType)seasonIndex;
        }
    }

    /// <summary>
    /// Uses the same day count as CurrentSeason but ignores ForceSeason, so it returns 0 to 29 from
    /// real play time even while a season is forced.
    /// </summary>
    public static int DayInSeason
    {
        get
        {
            if (PlayerDataManager.Instance == null) return 0;
            var totalMinutes = PlayerDataManager.Instance.PlayerData.PlayTime.TotalMinutes;
            var totalDays = (int)(totalMinutes / 10d);
            return totalDays % 30;
        }
    }

    /// <summary>
    /// Truncates toward zero, so 19 minutes of play gives 1 day.
    /// </summary>
    public static int TotalGameDays
    {
        get
        {
            if (PlayerDataManager.Instance == null) return 0;
            var totalMinutes = PlayerDataManager.Instance.PlayerData.PlayTime.TotalMinutes;
            return (int)(totalMinutes / 10d);
        }
    }

    /// <summary>
    /// Passing null clears the override.
    /// </summary>
    public static void ForceSeason(SeasonType? season)
    {
        s_forceSeason = season;
        if (season.HasValue)
            Debug.Log($"[SteamManager] Season forced to: {season.Value}");
        else
            Debug.Log("[SteamManager] Season force removed, using game-time based calculation.");
    }

    /// <summary>
    /// One dry-run row. CurrentValue and Threshold are preformatted display strings, and Satisfied
    /// reflects only local PlayerData, independent of Steam.
    /// </summary>
    public struct AchievementCheckResult
    {
        public string AchievementId;
        public string Description;
        public bool Satisfied;
        public string CurrentValue;
        public string Threshold;
        /// <summary>True=Steam已解锁, False=未解锁, null=Steam未初始化(无法确认)</summary>
        public bool? AlreadyUnlockedOnSteam;
    }
}
