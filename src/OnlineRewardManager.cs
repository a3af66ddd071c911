/*
 * Tracks two play-time reward tracks, online and daily, each adding real seconds into PlayerData
 * and letting a table row be claimed once the stored seconds reach that row's Duration in minutes.
 * EventManager broadcasts drive the timing: game start opens a session, SaveGame flushes the
 * running delta, and returning to the main screen flushes and closes it. Update flushes both
 * tracks about once a second and pushes the totals to the main-menu reward container. Claimed Ids
 * live in cached lists mirrored into PlayerData. The daily track resets once per Beijing calendar
 * day from hour 4 onward, clearing seconds, claims and in-memory equipment roll records before
 * broadcasting SaveGame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using cfg.Game;
using cfg.Item;
using cfg.Quest;

/// <summary>
/// 在线奖励 + 每日奖励统一管理器。
/// 两条时长通道：GlobalConfig.OnlineRewardEnabled 控制在线奖励；
/// GlobalConfig.DailyRewardEnabled 控制每日奖励。各自独立计时、独立存档。
/// </summary>
public class OnlineRewardManager : MonoBehaviour
{
    /// <summary>
    /// Assigned only by the Instance getter, so a component added to a scene some other way is not
    /// what Instance returns.
    /// </summary>
    private static OnlineRewardManager _instance;
    /// <summary>
    /// Set once Initialize has loaded the claim caches and subscribed; Update, focus, new-day
    /// handling, the time queries and CheckDailyReset all do nothing or return 0 until then.
    /// </summary>
    private bool _initialized = false;
    /// <summary>
    /// Keeps EventManager registrations from being added twice across OnEnable/OnDisable cycles.
    /// </summary>
    private bool _subscribed = false;

    // 已领取 Id 缓存（从 PlayerData 读取，避免每帧读取）
    private List<int> _claimedIds = new List<int>();
    /// <summary>
    /// Cleared by ResetDailyProgress and by a daily activity change; HasDailyRewardTodayUnclaimed
    /// compares its Count with the table size.
    /// </summary>
    private List<int> _claimedDailyIds = new List<int>();

    // 每日奖励装备 roll 记录（按 detailId）
    private Dictionary<int, DailyRollEnvelope> _dailyRollsByDetailId = new Dictionary<int, DailyRollEnvelope>();

    // 跨日检测
    private DateTime _lastDailyCheckTime = DateTime.MinValue;

    // 当前会话起点（用于计算会话内的累加增量）
    private double _lastTickTime;
    /// <summary>
    /// The online track needs this flag plus a start time; the daily track has no flag, and a
    /// non-null _dailySessionStartTime alone means its session is running.
    /// </summary>
    private bool _sessionActive;
    /// <summary>
    /// Each flush moves this forward to now, so every flush adds only the time since the previous
    /// one; null means no online session.
    /// </summary>
    private DateTime? _sessionStartTime;        // 在线 session
    private DateTime? _dailySessionStartTime;   // 每日 session

    /// <summary>
    /// Creates a hidden-in-code singleton on first access; AddComponent runs OnEnable at once,
    /// which calls Initialize.
    /// </summary>
    public static OnlineRewardManager Instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject("OnlineRewardManager");
                _instance = go.AddComponent<OnlineRewardManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Also re-registers events after a disable, through Initialize's early branch.
    /// </summary>
    void OnEnable()
    {
        Initialize();
    }

    /// <summary>
    /// Unregisters so EventManager stops calling back into a disabled component; clearing
    /// _subscribed lets the next OnEnable register again.
    /// </summary>
    void OnDisable()
    {
        if (_subscribed)
        {
            EventManager.Instance.RemoveEvent(EventType.OnStartGameComplete, OnStartGameComplete);
            EventManager.Instance.RemoveEvent(EventType.LoadGame, OnLoadGame);
            EventManager.Instance.RemoveEvent(EventType.ReturnToMainScreen, OnReturnToMainScreen);
            EventManager.Instance.RemoveEvent(EventType.SaveGame, OnSaveGame);
            EventManager.Instance.RemoveEvent(EventType.OnNewDay, OnNewDayGameTick);
            _subscribed = false;
        }
    }

    // ---------------------------------------------------------------
    // Tick
    // ---------------------------------------------------------------
    void Update()
    {
        if (!_initialized) return;
        // With neither session running (for example on the main menu), polling of the daily reset
        // pauses too.
        if (!_sessionActive && _dailySessionStartTime == null) return;

        // The unforced overload returns early unless 30 seconds have passed since the last check.
        CheckDailyReset();

        // 每秒固化一次会话增量并刷新 UI
        var now = Time.unscaledTimeAsDouble;
        if (now - _lastTickTime >= 1.0)
        {
            _lastTickTime = now;
            FlushSessionDelta();
            // Each flush returns early when its own start time is null, so one track can run
            // without the other.
            FlushDailySessionDelta();
            RefreshUI();
        }
    }

    void OnApplicationFocus(bool hasFocus)
    {
        // Start times are not touched when focus is lost, so time spent away is added at the next
        // flush.
        if (!hasFocus) return;
        if (!_initialized) return;
        if (!_sessionActive && _dailySessionStartTime == null) return;
        // Forced because a suspended app may have crossed Beijing hour 4 while the 30-second
        // throttle would still block the check.
        CheckDailyReset(force: true);
        RefreshUI();
    }

    // ---------------------------------------------------------------
    // 生命周期绑定
    // ---------------------------------------------------------------
    public void Initialize()
    {
        // An already initialized manager keeps its caches and running sessions and only restores
        // its event handlers.
        if (_initialized) { SubscribeEvents(); return; }
        // With both features off nothing subscribes and _initialized stays false, so this check
        // repeats on every later call.
        if (!GlobalConfig.OnlineRewardEnabled && !GlobalConfig.DailyRewardEnabled) return;

        // 缓存已领取的 Id（按 Id 记录，不随关卡进度变化）
        _claimedIds.Clear();
        // If PlayerDataManager or PlayerData is missing the cache stays empty; OnStartGameComplete
        // and OnLoadGame reload it later.
        var savedIds = PlayerDataManager.Instance?.PlayerData?.OnlineRewardClaimedIds;
        if (savedIds != null) _claimedIds.AddRange(savedIds);

        _claimedDailyIds.Clear();
        var savedDailyIds = PlayerDataManager.Instance?.PlayerData?.DailyRewardClaimedIds;
        if (savedDailyIds != null) _claimedDailyIds.AddRange(savedDailyIds);

        SubscribeEvents();

        // Sessions are not started here; they start only from OnStartGameComplete.
        _initialized = true;
        _sessionActive = false;
        _sessionStartTime = null;
        _dailySessionStartTime = null;
        // Seeds the tick clock so the first Update flush waits a full second.
        _lastTickTime = Time.unscaledTimeAsDouble;
    }

    private void SubscribeEvents()
    {
        if (!_subscribed)
        {
            EventManager.Instance.RegisterEvent(EventType.OnStartGameComplete, OnStartGameComplete);
            EventManager.Instance.RegisterEvent(EventType.LoadGame, OnLoadGame);
            EventManager.Instance.RegisterEvent(EventType.ReturnToMainScreen, OnReturnToMainScreen);
            EventManager.Instance.RegisterEvent(EventType.SaveGame, OnSaveGame);
            EventManager.Instance.RegisterEvent(EventType.OnNewDay, OnNewDayGameTick);
            _subscribed = true;
        }
    }

    /// <summary>
    /// 游戏开局结束。
    /// 重置会话，开始计时。
    /// </summary>
    private void OnStartGameComplete()
    {
        // 准入前先检查跨日重置，避免重置清空会导致误判。
        CheckDailyReset(force: true);
        // Runs after the forced reset check, so a reset that already set _dailySessionStartTime
        // makes the daily start return early.
        if (GlobalConfig.OnlineRewardEnabled) StartSessionIfNotActive();
        if (GlobalConfig.DailyRewardEnabled) StartDailySessionIfNotActive();
        // Reloads after the session starts because an activity change there may have cleared the
        // saved claim lists.
        _claimedIds.Clear();
        var savedIds = PlayerDataManager.Instance?.PlayerData?.OnlineRewardClaimedIds;
        if (savedIds != null) _claimedIds.AddRange(savedIds);
        _claimedDailyIds.Clear();
        var savedDailyIds = PlayerDataManager.Instance?.PlayerData?.DailyRewardClaimedIds;
        if (savedDailyIds != null) _claimedDailyIds.AddRange(savedDailyIds);
        RefreshUI();
    }

    /// <summary>
    /// 读档完成（LoadGame 广播）。
    /// 重新读取已领取缓存；旧存档没有每日结算日时以今天补上。
    /// </summary>
    private void OnLoadGame()
    {
        // Only refreshes caches; running sessions and their start times are left as they are.
        _claimedIds.Clear();
        var savedIds = PlayerDataManager.Instance?.PlayerData?.OnlineRewardClaimedIds;
        if (savedIds != null) _claimedIds.AddRange(savedIds);

        _claimedDailyIds.Clear();
        var savedDailyIds = PlayerDataManager.Instance?.PlayerData?.DailyRewardClaimedIds;
        if (savedDailyIds != null) _claimedDailyIds.AddRange(savedDailyIds);

        var data = PlayerDataManager.Instance?.PlayerData;
        // Zero marks an unset day. Filling in today's key D means CheckDailyReset will not reset
        // until a day key above D at hour 4 or later.
        if (data != null && data.DailyRewardLastClaimBeijingDay == 0)
        {
            int todayBeijingDay = GetBeijingDay(DateTime.Now);
            data.DailyRewardLastClaimBeijingDay = todayBeijingDay;
        }

        RefreshUI();
    }

    /// <summary>
    /// 返回主菜单。
    /// 保存当前 session 增量再结束会话。
    /// </summary>
    private void OnReturnToMainScreen()
    {
        // Each track is closed only when its feature is enabled, so a disabled track keeps any
        // start time it had.
        if (GlobalConfig.OnlineRewardEnabled) EndSessionAndPersist();
        if (GlobalConfig.DailyRewardEnabled) EndDailySession();
    }

    /// <summary>
    /// SaveGame 广播。
    /// 若 session 正在激活，把运行中的增量 flush 到 PlayerData；
    /// 序列化由存档方负责。
    /// </summary>
    private void OnSaveGame()
    {
        // Flushing moves the start time to now, so the seconds written for this save are not
        // counted again later.
        if (GlobalConfig.OnlineRewardEnabled && _sessionActive)
        {
            FlushSessionDelta();
        }
        if (GlobalConfig.DailyRewardEnabled && _dailySessionStartTime != null)
        {
            FlushDailySessionDelta();
        }
    }

    /// <summary>
    /// OnNewDay 事件处理：每跨一个游戏天调一次。
    /// 触发时会立即检查跨日重置，并刷新 UI。
    /// </summary>
    private void OnNewDayGameTick()
    {
        if (!_initialized) return;
        // Resets triggered by game days are skipped while neither the online nor the daily session
        // is running.
        if (!_sessionActive && _dailySessionStartTime == null) return; // session 中断期间不推进
        // Forced so the 30-second throttle cannot swallow a game-day boundary.
        CheckDailyReset(force: true);
        RefreshUI();
    }

    // ---------------------------------------------------------------
    // Session 管理
    // ---------------------------------------------------------------
    private void StartSessionIfNotActive()
    {
        // Needs both the flag and a start time; if either is missing a fresh start time is taken
        // below.
        if (_sessionActive && _sessionStartTime.HasValue) return; // 已经在计时

        var data = PlayerDataManager.Instance?.PlayerData;
        if (data == null) return;

        // 新活动 ID → 清档
        if (data.OnlineRewardActivityId != GlobalConfig.OnlineRewardActivityId)
        {
            data.OnlineRewardActivityId = GlobalConfig.OnlineRewardActivityId;
            data.OnlineRewardAccumulatedSeconds = 0;
            // A null saved list stays null; TryClaim creates it on demand.
            data.OnlineRewardClaimedIds?.Clear();
            _claimedIds.Clear();
        }

        // Time before this call is not counted toward the online track.
        _sessionStartTime = DateTime.Now;
        _sessionActive = true;
    }

    private void StartDailySessionIfNotActive()
    {
        if (_dailySessionStartTime != null) return;
        var data = PlayerDataManager.Instance?.PlayerData;
        if (data == null) return;
        // The daily track compares against the same GlobalConfig.OnlineRewardActivityId as the
        // online track.
        if (data.DailyRewardActivityId != GlobalConfig.OnlineRewardActivityId)
        {
            data.DailyRewardActivityId = GlobalConfig.OnlineRewardActivityId;
            data.DailyRewardClaimedIds?.Clear();
            _claimedDailyIds.Clear();
            _dailyRollsByDetailId.Clear();
            data.DailyRewardAccumulatedSeconds = 0;
            // Day 0 makes any real day key larger, so the next CheckDailyReset at Beijing hour 4
            // or later resets the daily track again.
            data.DailyRewardLastClaimBeijingDay = 0;
        }
        _dailySessionStartTime = DateTime.Now;
    }

    /// <summary>
    /// 当前 session 结束或保存时，将本次 session 产生的增量写入 PlayerData。
    /// 这样即使异常退出，最近一次保存之前的已完成时长也能被捕获。
    /// </summary>
    private void FlushSessionDelta()
    {
        // Example: start 10:00:00.0, now 10:00:01.2 adds 1.2 seconds and moves the start to
        // 10:00:01.2.
        if (_sessionStartTime == null) return;
        var data = PlayerDataManager.Instance?.PlayerData;
        if (data == null) return;

        var delta = (DateTime.Now - _sessionStartTime.Value).TotalSeconds;
        // A clock moved backward yields a negative span; clamping keeps the stored total from
        // shrinking.
        if (delta < 0) delta = 0;
        data.OnlineRewardAccumulatedSeconds += delta;

        _sessionStartTime = DateTime.Now;
    }

    private void FlushDailySessionDelta()
    {
        if (_dailySessionStartTime == null) return;
        var data = PlayerDataManager.Instance?.PlayerData;
        if (data == null) return;
        var delta = (DateTime.Now - _dailySessionStartTime.Value).TotalSeconds;
        if (delta < 0) delta = 0;
        data.DailyRewardAccumulatedSeconds += delta;
        _dailySessionStartTime = DateTime.Now;
    }

    private void EndSessionAndPersist()
    {
        // Returns only when neither the flag nor a start time is set, so a half-set state is still
        // flushed and cleared.
        if (!_sessionActive && _sessionStartTime == null) return;

        FlushSessionDelta();
        _sessionStartTime = null;
        _sessionActive = false;
    }

    private void EndDailySession()
    {
        // Safe to call with no daily session because the flush returns on a null start.
        FlushDailySessionDelta();
        _dailySessionStartTime = null;
    }

    // ---------------------------------------------------------------
    // 时间查询
    // ---------------------------------------------------------------
    /// <summary>
    /// 当前在线总秒数 = 存档中累计 + 本次 session 已运行部分。
    /// </summary>
    public double GetElapsedSeconds()
    {
        // Returns 0 before initialization even if PlayerData already holds saved seconds.
        if (!_initialized) return 0;
        var data = PlayerDataManager.Instance?.PlayerData;
        if (data == null) return 0;

        double saved = data.OnlineRewardAccumulatedSeconds;
        // Adds the live, unflushed part without writing it, so repeated calls do not inflate the
        // stored total.
        if (_sessionActive && _sessionStartTime.HasValue)
        {
            double sessionElapsed = (DateTime.Now - _sessionStartTime.Value).TotalSeconds;
            if (sessionElapsed < 0) sessionElapsed = 0;
            return saved + sessionElapsed;
        }
        return saved;
    }

    /// <summary>
    /// 每日奖励当前累计秒数 = 存档累计 + 当前 session 增量。
    /// </summary>
    public double GetElapsedDailySeconds()
    {
        if (!_initialized) return 0;
        var data = PlayerDataManager.Instance?.PlayerData;
        if (data == null) return 0;

        double saved = data.DailyRewardAccumulatedSeconds;
        if (_dailySessionStartTime.HasValue)
        {
            double sessionElapsed = (DateTime.Now - _dailySessionStartTime.Value).TotalSeconds;
            if (sessionElapsed < 0) sessionElapsed = 0;
            return saved + sessionElapsed;
        }
        return saved;
    }

    public bool IsReadyToClaim(OnlineRewardDetail detail)
    {
        if (detail == null) return false;
        // Duration is in minutes: 30 means 1800 seconds. Claim status is not checked here;
        // TryClaim checks it first.
        return GetElapsedSeconds() >= detail.Duration * 60d;
    }

    /// <summary>
    /// 返回未领取奖项，按 Duration 倒序（本期最高档在前）。
    /// </summary>
    public List<OnlineRewardDetail> GetSortedUnclaimedDetails()
    {
        var result = new List<OnlineRewardDetail>();
        if (LubanManager.Instance == null) return result;

        var table = LubanManager.Instance.GetOnlineRewardTable();
        if (table == null) return result;

        foreach (var kvp in table)
        {
            var detail = kvp.Value;
            if (detail == null) continue;
            if (IsClaimed(detail.Id)) continue;
            result.Add(detail);
        }

        // Descending by Duration, e.g. 5, 30, 10 becomes 30, 10, 5; List.Sort is unstable, so rows
        // with equal Duration have no fixed order.
        result.Sort((a, b) => b.Duration.CompareTo(a.Duration));
        return result;
    }

    public List<DailyRewardDetail> GetSortedUnclaimedDailyDetails()
    {
        var result = new List<DailyRewardDetail>();
        if (LubanManager.Instance == null) return result;
        var table = LubanManager.Instance.GetDailyRewardTable();
        if (table == null) return result;
        foreach (var kvp in table)
        {
            var detail = kvp.Value;
            if (detail == null) continue;
            if (IsDailyClaimed(detail.Id)) continue;
            result.Add(detail);
        }
        result.Sort((a, b) => b.Duration.CompareTo(a.Duration));
        return result;
    }

    public bool IsClaimed(int id) => _claimedIds != null && _claimedIds.Contains(id);
    public bool IsDailyClaimed(int id) => _claimedDailyIds != null && _claimedDailyIds.Contains(id);

    /// <summary>
    /// 检查在线奖励表中的所有条目是否都已领取。
    /// </summary>
    public bool IsAllFirstClaimed()
    {
        if (LubanManager.Instance == null) return false;
        var table = LubanManager.Instance.GetOnlineRewardTable();
        // An empty or missing table reports false, so "all claimed" needs at least one row; null
        // rows are ignored by the loop.
        if (table == null || table.Count == 0) return false;

        foreach (var kvp in table)
        {
            if (kvp.Value != null && !IsClaimed(kvp.Value.Id))
                return false;
        }

        return true;
    }

    /// <summary>
    /// 检查每日奖励表中的所有条目是否都已领取。
    /// </summary>
    public bool IsAllDailyClaimed()
    {
        if (LubanManager.Instance == null) return false;
        var table = LubanManager.Instance.GetDailyRewardTable();
        if (table == null || table.Count == 0) return false;

        foreach (var kvp in table)
        {
            if (kvp.Value != null && !IsDailyClaimed(kvp.Value.Id))
                return false;
        }

        return true;
    }

    // ---------------------------------------------------------------
    // 领取
    // ---------------------------------------------------------------
    public OnlineRewardDetail TryClaim(int rewardId)
    {
        // Null covers three cases (already claimed, unknown Id, not enough time) and callers
        // cannot tell them apart.
        if (_claimedIds.Contains(rewardId))
        {
            return null;
        }

        var detail = LubanManager.Instance.GetOnlineRewardDetail(rewardId);
        if (detail == null) return null;
        if (!IsReadyToClaim(detail)) return null;

        // 登记领取
        _claimedIds.Add(rewardId);
        var data = PlayerDataManager.Instance?.PlayerData;
        if (data != null)
        {
            data.OnlineRewardClaimedIds ??= new List<int>();
            if (!data.OnlineRewardClaimedIds.Contains(rewardId))
                data.OnlineRewardClaimedIds.Add(rewardId);
        }

        // Granted after the claim is recorded, so the same Id cannot pass the Contains check again
        // in this session.
        GrantReward(detail);

        // 通知 UI 刷新
        RefreshUI();

        // 领取后主动触发瞬时存档，确保 claimedIds 不丢失
        if (_sessionActive)
        {
            // This class's own OnSaveGame is among the SaveGame handlers, so the online delta is
            // flushed as part of this save.
            EventManager.Instance.InvokeEvent(EventType.SaveGame);
        }

        return detail;
    }

    public DailyRewardDetail TryDailyClaim(int rewardId)
    {
        if (_claimedDailyIds.Contains(rewardId))
        {
            return null;
        }
        var detail = LubanManager.Instance.GetDailyRewardDetail(rewardId);
        if (detail == null) return null;
        if (!IsDailyReadyToClaim(detail))
        {
            return null;
        }

        // Mirrors TryClaim for the daily track; the readiness check below already rejects claimed
        // Ids too.
        _claimedDailyIds.Add(rewardId);
        var pd = PlayerDataManager.Instance?.PlayerData;
        if (pd != null)
        {
            pd.DailyRewardClaimedIds ??= new List<int>();
            if (!pd.DailyRewardClaimedIds.Contains(rewardId))
                pd.DailyRewardClaimedIds.Add(rewardId);
        }

        GrantDailyReward(detail);

        RefreshUI();

        // 领取后主动触发瞬时存档，确保 PlayerData 变更不丢失
        if (_dailySessionStartTime != null)
        {
            EventManager.Instance.InvokeEvent(EventType.SaveGame);
        }

        return detail;
    }

    public bool IsDailyReadyToClaim(DailyRewardDetail detail)
    {
        if (detail == null) return false;
        // 游戏没初始化（主菜单/登录中）时累计时长不可信，按未就绪处理
        if (!_initialized) return false;
        // 已领取的不应再被发给玩家，按领取状态反短路：即便累计时长达标也视为"未就绪"
        if (IsDailyClaimed(detail.Id)) return false;
        // Same minutes-to-seconds rule as IsReadyToClaim, against the daily total.
        return GetElapsedDailySeconds() >= detail.Duration * 60d;
    }

    /// <summary>
    /// 是否有尚未领取的每日奖励。
    /// </summary>
    public bool HasDailyRewardTodayUnclaimed()
    {
        if (LubanManager.Instance == null) return false;
        var table = LubanManager.Instance.GetDailyRewardTable();
        if (table == null || table.Count == 0) return false;
        // Compares counts only: with 3 table rows and 2 cached claims this reports true.
        return _claimedDailyIds.Count < table.Count; // 今天还有未领取的
    }

    private void GrantReward(OnlineRewardDetail detail)
    {
        if (detail == null || detail.RewardList == null) return;

        // Each DataParam's Index selects the reward kind; Param values are floats cast to int, and
        // kinds other than those below are skipped.
        foreach (DataParam dp in detail.RewardList)
        {
            if (dp == null) continue;

            if (dp.Index == 301)
            {
                // Item（type=301 MiscItemTable）
                int itemId = (int)dp.Param["Index"];
                int count = (int)dp.Param["Amount"];
                ItemManager.Instance.AddItem(itemId, count, refresh: true);

            }
            else if (dp.Index == 302)
            {
                // Equip（MiscEquipTable）：多维实例（等级/品阶/主属性/词条）
                int eqId = (int)dp.Param["Index"];
                int eqLevel = (int)dp.Param["Level"];
                int eqRare = (int)dp.Param["Rare"];
                int passiveSkillId = 0;
                // Passive is optional and defaults to 0.
                if (dp.Param.TryGetValue("Passive", out float p)) passiveSkillId = (int)p;

                // 按装备表的 EqRarity 覆盖品阶：1 → 5，2 → 6
                cfg.Item.EquipmentDetail overrideEquip = LubanManager.Instance.GetEquipmentDetail(eqId);
                if (overrideEquip != null)
                {
                    // EqRarity 1 forces rare 5 and EqRarity 2 forces rare 6; any other EqRarity
                    // keeps the configured Rare.
                    if (overrideEquip.EqRarity == 1) eqRare = 5;
                    else if (overrideEquip.EqRarity == 2) eqRare = 6;
                }
                int forgeLevel = GetCurrentForgeLevel(eqId);
                // The level can only rise: configured 10 with forge level 25 gives 25; configured
                // 30 with forge 25 stays 30.
                if (forgeLevel > eqLevel) eqLevel = forgeLevel;
                EquipmentStat stat = EquipmentStat.GetFactoryStatWithLevelRareBonus(eqId, eqLevel, eqRare);
                EquipmentObject obj = new EquipmentObject(eqId, eqLevel, eqRare, stat, passiveSkillId, 0);
                ItemManager.Instance.AddEquipment(obj, refreshItem: true);

            }
            else if (dp.Index == 401)
            {
                // FighterObject（type=401 CharacterTable）：Param = Index Talent Passive，初始等级 1
                int chaIndex = (int)dp.Param["Index"];
                int talent = (int)dp.Param["Talent"];
                int passiveSkillId = 0;
                if (dp.Param.TryGetValue("Passive", out float p)) passiveSkillId = (int)p;

                // Each granted fighter gets a new Guid id and a random name for its type, at level
                // 1.
                FighterObject obj = new FighterObject
                {
                    id = Guid.NewGuid().ToString(),
                    Type = (cfg.Fighter.CharacterTypes)chaIndex,
                    Name = TextUtil.GenRandName(chaIndex),
                    Level = 1,
                    PassiveSkillConfigs = passiveSkillId,
                    TalentStat = FighterTalent.CreateStaticStat(talent)
                };

                FighterManager.Instance.AddFighter(obj);
            }
        }
    }

    private void GrantDailyReward(DailyRewardDetail detail)
    {
        if (detail == null || detail.RewardList == null) return;
        foreach (DataParam dp in detail.RewardList)
        {
            if (dp == null) continue;
            // Daily rewards use their own kind codes, 101 and 102, not the online codes.
            if (dp.Index == 101)
            {
                // type=101 DailyRewardItemTable：{Index:B=物品Id, Amount:B=数量}
                int itemId = (int)dp.Param["Index"];
                int count = (int)dp.Param["Amount"];
                ItemManager.Instance.AddItem(itemId, count, refresh: true);
            }
            else if (dp.Index == 102)
            {
                // type=102 DailyRewardEquipmentTable：{Rare:B, MaxStat:B(0/1)}
                int eqTargetRare = (int)dp.Param["Rare"]; // 6=Diamond, 5=Gold, 4=Blue, 其它=未定义筛选
                bool maxStat;
                if (dp.Param.TryGetValue("MaxStat", out float maxStatF))
                {
                    // Truncated before comparing: 1.0 gives true, 0.9 becomes 0 and gives false.
                    maxStat = ((int)maxStatF) == 1;
                }
                else
                {
                    maxStat = false;
                }
                // 品阶映射到装备表 EqRarity，等级按当前 Chapter 映射到候选池
                int forgeSlotType = eqTargetRare switch { 6 => 2, 5 => 1, 4 => 0, _ => -1 };
                // No player data means chapter 1; a missing chapter boss row gives base level 0.
                int currentChapter = PlayerDataManager.SafePlayerData?.StageProgress ?? 1;
                int baseLevel = LubanManager.Instance.GetChapterBossDetail(currentChapter)?.ChapLevel ?? 0;
                EquipmentObject eligible = RollRandomEquipment(forgeSlotType, eqTargetRare, baseLevel, maxStat);
                if (eligible != null)
                {
                    // One record per detail Id, so a second 102 entry in the same RewardList
                    // overwrites the first; these records live only in this component's memory.
                    _dailyRollsByDetailId[detail.Id] = new DailyRollEnvelope
                    {
                        EquipId = eligible.Id,
                        Rare = eqTargetRare,
                        Level = eligible.Level,
                        MaxStat = maxStat
                    };
                    ItemManager.Instance.AddEquipment(eligible, refreshItem: true);
                }
            }
        }
    }

    /// <summary>
    /// 从 EquipmentDetailTable 随机抽一件匹配 EqRarity 的装备。
    /// baseLevel = 当前 Chapter 的 ChapLevel，用表中 EqLevelRange 映射到候选池（baseLevel=150 → LevelRange=3），
    /// 保证同一把匹配 EqLevelRange 的装备里随机。
    /// </summary>
    private EquipmentObject RollRandomEquipment(int eqRarity, int displayRare, int baseLevel, bool maxStat = false)
    {
        // -1 is the "no matching rarity" value from the caller.
        if (eqRarity < 0) return null;
        var allEquips = LubanManager.Instance.GetAllEquipmentDetails();
        if (allEquips == null || allEquips.Count == 0) return null;

        var eligible = new List<EquipmentDetail>();
        foreach (var eq in allEquips)
        {
            if (eq == null) continue;
            if (eq.EqRarity == eqRarity) eligible.Add(eq);
        }
        if (eligible.Count == 0) return null;

        // 计算目标 EqLevelRange：baseLevel 以 50 为一档，向上取整，范围 1-5
        int levelRange = baseLevel > 0 ? Mathf.Clamp(Mathf.CeilToInt(baseLevel / 50f), 1, 5) : 1;
        var band = new List<EquipmentDetail>();
        foreach (var eq in eligible)
        {
            if (eq.EqLevelRange == levelRange)
            {
                band.Add(eq);
            }
        }

        // 表里该 LevelRange 没装备 → 退化到最高档（不超过 baseLevel）
        int finalLevel = baseLevel;
        if (band.Count == 0)
        {
            int around = 0;
            // Picks the highest range whose floor (range × 50) is at or below baseLevel. Example:
            // baseLevel 120 wants range 3; with only 1, 2 and 4 present it takes 2 and finalLevel
            // becomes min(120, 100) = 100.
            foreach (var eq in eligible) if (eq.EqLevelRange * 50 <= baseLevel && eq.EqLevelRange > around) around = eq.EqLevelRange;
            if (around > 0)
            {
                foreach (var eq in eligible) if (eq.EqLevelRange == around) band.Add(eq);
                finalLevel = Mathf.Min(baseLevel, around * 50);
            }
            else
            {
                // No range fits below baseLevel, so the lowest existing range is used. Example:
                // baseLevel 30 with ranges 2 and 3 takes 2 and finalLevel stays min(30, 100) = 30.
                int minRange = int.MaxValue;
                foreach (var eq in eligible) if (eq.EqLevelRange < minRange) minRange = eq.EqLevelRange;
                if (minRange == int.MaxValue) return null;
                foreach (var eq in eligible) if (eq.EqLevelRange == minRange) band.Add(eq);
                finalLevel = Mathf.Min(baseLevel, minRange * 50);
            }
        }

        // Unity's integer Random.Range excludes the upper bound, so each band entry is equally
        // likely.
        var chosen = band[UnityEngine.Random.Range(0, band.Count)];
        // The roll's stats use finalLevel and the requested display rare, not the equipment row's
        // own rarity; the passive skill is always 0.
        EquipmentStat stat = maxStat
            ? EquipmentStat.GetMaxBaseStatWithBuildExtras(chosen.IdEq, finalLevel, displayRare, -1)
            : new EquipmentStat(chosen.IdEq, finalLevel, displayRare);
        var obj = new EquipmentObject(chosen.IdEq, finalLevel, displayRare, stat, 0, 0);
        return obj;
    }

    /// <summary>
    /// 按 detailId 获取当日每日奖励 roll 记录。
    /// </summary>
    public DailyRollEnvelope GetDailyRoll(int detailId)
    {
        // Null when no equipment was rolled for that detail since the last daily reset.
        return _dailyRollsByDetailId.TryGetValue(detailId, out var v) ? v : null;
    }

    /// <summary>
    /// 遍历 _dailyRollsByDetailId，返回最后一条 roll 记录。
    /// </summary>
    public DailyRollEnvelope GetLastDailyRoll()
    {
        DailyRollEnvelope last = null;
        // Returns whatever Dictionary enumeration yields last; .NET does not promise that is the
        // most recently added roll.
        foreach (var v in _dailyRollsByDetailId.Values) last = v;
        return last;
    }

    public void RefreshUI()
    {
        // Without a main-menu controller nothing is refreshed; the elapsed totals are still
        // correct when it appears.
        var controller = UIManager.Instance?.GetMainMenuController();
        if (controller == null) return;

        var container = controller.GetOnlineRewardContainer();
        if (container != null)
        {
            container.Refresh();
            // Refresh runs before Tick so the container receives both totals after it rebuilds.
            container.Tick(GetElapsedSeconds(), GetElapsedDailySeconds());
        }
    }

    private int GetCurrentForgeLevel(int equipId)
    {
        int chapter = PlayerDataManager.SafePlayerData?.StageProgress ?? 1;
        // Missing player data falls back to chapter 1.
        return LubanManager.Instance.GetEquipForgeLevel(equipId, chapter);
    }

    /// <summary>
    /// 最近一次触发存档的时间（UTC）。跨日重置在其 3 秒内不再重复触发 SaveGame。
    /// </summary>
    public static DateTime LastCrossDaySaveUtc = DateTime.MinValue;

    // 跨日统一按北京时间 (UTC+8) 计算，不随玩家本地时区变化。
    // Windows 时区 ID 为 "China Standard Time"，其它平台为 "Asia/Shanghai"，两者依次尝试。
    private static DateTime ToBeijingTime(DateTime now)
    {
        TimeZoneInfo beijing;
        try { beijing = TimeZoneInfo.FindSystemTimeZoneById("China Standard Time"); }
        catch (TimeZoneNotFoundException)
        {
            try { beijing = TimeZoneInfo.FindSystemTimeZoneById("Asia/Shanghai"); }
            catch (TimeZoneNotFoundException) { return now; } // 降级：极端情况下退化为本地时间
        }
        // DateTime.Now has Local kind, so ConvertTime converts from the device's zone into the
        // found Beijing zone.
        return TimeZoneInfo.ConvertTime(now, beijing);
    }

    /// 当前北京时间 YYYYMMDD（全球统一，不随玩家本地时区漂移）
    public static int GetBeijingDay(DateTime now)
    {
        return BeijingDateKey(ToBeijingTime(now));
    }

    /// 当前北京时间小时（0-23）
    public static int GetBeijingHour(DateTime now)
    {
        return ToBeijingTime(now).Hour;
    }

    /// 将已是北京时间的日期转为 YYYYMMDD 键（内部用）
    private static int BeijingDateKey(DateTime d)
    {
        // Year × 10000 + Month × 100 + Day grows with calendar order, so plain comparison works
        // across years: key Y1231 is less than key (Y+1)0101.
        return d.Year * 10000 + d.Month * 100 + d.Day;
    }

    /// 检查并执行每日重置（每日 4 点自动刷新）。
    /// 触发时机：Update 轮询（30 秒节流）+ OnApplicationFocus + OnStartGameComplete + OnNewDay。
    /// 跨日判定统一用北京时间（GetBeijingDay/GetBeijingHour）。
    /// 结算时会标记 PlayerData.DailyRewardLastClaimBeijingDay 防止当天重复重置。
    public void CheckDailyReset() => CheckDailyReset(force: false);

    public void CheckDailyReset(bool force)
    {
        if (!_initialized) return;
        if (!GlobalConfig.DailyRewardEnabled) return;
        var data = PlayerDataManager.Instance?.PlayerData;
        if (data == null) return;

        var now = DateTime.Now;
        if (!force)
        {
            // _lastDailyCheckTime starts at MinValue, so the first unforced check always runs.
            if ((now - _lastDailyCheckTime).TotalSeconds < 30) return;
        }
        _lastDailyCheckTime = now;

        int beijingDay = GetBeijingDay(now);
        int beijingHour = GetBeijingHour(now);
        // Both conditions are required: a new Beijing day before hour 4 waits, and the first check
        // at hour 4 or later resets, even hours later.
        if (beijingDay > data.DailyRewardLastClaimBeijingDay
            && beijingHour >= 4)
        {
            ResetDailyProgress(beijingDay);
        }
    }

    /// <summary>
    /// 跨日后的每日奖励进度重置：清零 AccumulatedSeconds + ClaimedIds + _dailyRollsByDetailId，重新开始每日 session，
    /// 标记当天为已结算日，立即刷新 UI 并持久化存档。
    /// </summary>
    private void ResetDailyProgress(int todayBeijingDay)
    {
        _claimedDailyIds.Clear();
        // Restarts the daily clock even if no daily session was running, which also makes Update
        // and OnNewDay active again.
        _dailySessionStartTime = DateTime.Now;
        var data = PlayerDataManager.Instance?.PlayerData;
        if (data != null)
        {
            data.DailyRewardClaimedIds ??= new List<int>();
            data.DailyRewardClaimedIds.Clear();
            data.DailyRewardAccumulatedSeconds = 0;
            // Storing today's key blocks a second reset until the next Beijing day.
            data.DailyRewardLastClaimBeijingDay = todayBeijingDay;
        }
        _dailyRollsByDetailId.Clear();
        RefreshUI();
        // 跨日重置后主动触发瞬时存档，确保新的一天状态能被持久化
        // 去重：最近 3 秒内已触发过 SaveGame 时跳过，避免双写
        bool recentSave = LastCrossDaySaveUtc != DateTime.MinValue && (DateTime.UtcNow - LastCrossDaySaveUtc).TotalSeconds < 3.0;
        if (!recentSave)
        {
            // The broadcast reaches this class's OnSaveGame, which flushes the nearly zero daily
            // delta since the restart above.
            EventManager.Instance.InvokeEvent(EventType.SaveGame);
        }
    }

    /// <summary>
    /// 每日奖励装备的 roll 结果。
    /// </summary>
    public class DailyRollEnvelope
    {
        /// <summary>
        /// Copied from the rolled EquipmentObject's Id.
        /// </summary>
        public int EquipId;
        /// <summary>
        /// The requested display rare from the reward row, not the equipment row's EqRarity.
        /// </summary>
        public int Rare;
        /// <summary>
        /// The final level chosen by RollRandomEquipment, which may be lower than the chapter
        /// level.
        /// </summary>
        public int Level;
        /// <summary>
        /// Whether the maximum-stat helper built the roll.
        /// </summary>
        public bool MaxStat;
    }
}
