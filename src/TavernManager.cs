/*
 * Runs the tavern's recruiting as a single persistent MonoBehaviour. It holds the list of recruit
 * candidates and seven per-class auto-recruit filters that decide which generated fighters may
 * join that list. It also keeps a refresh counter whose cost rises with each use and resets at
 * 120-minute play-time boundaries. Eight wine slots store a configured choice for tomorrow and an
 * active choice for today, and a table of talent rarity rates per tavern level is precomputed
 * once. Tavern-upgrade and new-day events drive seeding and the daily wine sync, and the Get/Load
 * pairs copy state to and from save data.
 */
using Cysharp.Threading.Tasks;
using QFramework;
using System.Collections.Generic;
using cfg.Fighter;
using System;
using System.Linq;
using cfg.Camp;
using UnityEngine;

/// <summary>
/// Instance and Awake together keep one live copy; Awake runs inside AddComponent, so an instance
/// created by the getter has its settings and rate table ready before the getter returns.
/// </summary>
public class TavernManager : MonoBehaviour
{
    /// <summary>
    /// Set either by the Instance getter or by Awake; a second component found later destroys its
    /// own GameObject in Awake.
    /// </summary>
    private static TavernManager _instance;
    /// <summary>
    /// One auto-recruit setting per class, with ClassType 1..7; the save and load loops index the
    /// settings list up to this count and rely on it holding exactly this many entries.
    /// </summary>
    private const int MaxRecruitSettings = 7;

    /// <summary>
    /// Looks for an existing component in the scene first and only creates a new GameObject when
    /// none exists; the created object survives scene loads.
    /// </summary>
    public static TavernManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<TavernManager>();
                if (_instance == null)
                {
                    var go = new GameObject("TavernManager");
                    _instance = go.AddComponent<TavernManager>();
                    DontDestroyOnLoad(go);
                }
            }
            return _instance;
        }
    }
    // 酒水基础售价（对应 wineIndex）
    [SerializeField] private int[] _wineBasePrices = new int[WineSlotCount] { 50, 100, 100, 100, 100, 100, 100, 100 };
    // 酒水槽槽位描述键（如 "Recruit/Wine1"）
    [SerializeField] private string[] _wineDescKeys = new string[WineSlotCount]
    {
        "Recruit/Wine1", "Recruit/Wine2", "Recruit/Wine3", "Recruit/Wine4",
        "Recruit/Wine5", "Recruit/Wine6", "Recruit/Wine7", "Recruit/Wine8"
    };
    /// <summary>
    /// Candidates shown for recruiting; AddRecruitCandidate keeps it within GetMaxRecruitNum, while
    /// LoadFromSave replaces it wholesale without applying that cap.
    /// </summary>
    public List<FighterObject> CurrentRecruitList { get; private set; } = new List<FighterObject>();
    
    /// <summary>
    /// Replaced by a new list on every InitAutoRecruitSettings call, so a reference taken from
    /// AutoRecruitSettings before a load keeps pointing at the old list.
    /// </summary>
    private List<RecruitSetting> _autoRecruitSettings = new List<RecruitSetting>();
    public List<RecruitSetting> AutoRecruitSettings => _autoRecruitSettings;

    #region 酒水槽（8 个）

    /// <summary>
    /// Slot index i maps to item ID WineItemIdStart + i, so slot 0 is plain water (700) and slot 7
    /// is item 707.
    /// </summary>
    public const int WineSlotCount = 8;

    /// <summary>
    /// 配置的酒（永久）：第 1 格（索引 0）是白开水，始终可用；
    /// 其余格子需要仓库中有对应的酒。
    /// </summary>
    private bool[] _configuredWines = new bool[WineSlotCount];

    /// <summary>
    /// 今日激活：旅客只喝这些。OnNewDay 时把 ConfiguredWines 同步过来，
    /// 如果配置指向一个空槽（仓库里那格歸 0 了），就回退到白开水。
    /// </summary>
    private bool[] _activeWines = new bool[WineSlotCount];

    /// <summary>酒水对应的酒道具 ID（可按真实游戏事实调整）</summary>
    public const int WineItemIdStart = 700; // 700~707

    /// <summary>
    /// Builds a fresh list of seven settings whose ClassType is the slot index plus one; it runs in
    /// Awake and again at the start of every LoadAutoRecruitSettings so the load starts from clean
    /// slots.
    /// </summary>
    private void InitAutoRecruitSettings()
    {
        _autoRecruitSettings = new List<RecruitSetting>();
        for (int i = 0; i < MaxRecruitSettings; i++)
        {
            var setting = new RecruitSetting();
            setting.ClassType = i + 1;
            _autoRecruitSettings.Add(setting);
        }
    }

    #endregion

    /// <summary>
    /// The first instance claims the singleton; a duplicate destroys itself and returns before
    /// initializing anything.
    /// </summary>
    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (_instance != this)
        {
            Destroy(gameObject);
            return;
        }
        InitAutoRecruitSettings();
        PrecomputeTalentRareRates();
    }

    #region 刷新次数（招募立即刷新消耗）

    /// <summary>
    /// Paid refreshes used in the current window; each one raises the next refresh cost by
    /// RefreshCostStep.
    /// </summary>
    private int _refreshCount = 0;
    /// <summary>
    /// Game-time minute at which the count resets; a value of zero or less means "not set yet" and
    /// makes the next check reset the count and compute a boundary.
    /// </summary>
    private double _nextResetMinutes = DefaultLastRefreshMinutes;

    /// <summary>
    /// Cost of the next refresh is 10000 + count × 1000, so with three refreshes already used it
    /// costs 13000.
    /// </summary>
    public const int RefreshBaseCost = 10000;
    public const int RefreshCostStep = 1000;
    public const double RefreshResetIntervalMinutes = 120.0;

    private static readonly double DefaultLastRefreshMinutes = 0.0;

    public int GetRefreshCount()
    {
        return _refreshCount;
    }

    public int GetRefreshCost()
    {
        CheckAndResetIfExpired();
        return RefreshBaseCost + (_refreshCount * RefreshCostStep);
    }

    /// <summary>
    /// Sums the costs of the next `times` refreshes without changing the count, accumulating in
    /// long and capping at int.MaxValue. With count 2 and times 3 it adds 12000 + 13000 + 14000 =
    /// 39000.
    /// </summary>
    public int GetRefreshCostTimes(int times)
    {
        if (times <= 0) return 0;
        CheckAndResetIfExpired();
        int baseCount = _refreshCount;
        long total = 0;
        for (int i = 0; i < times; i++)
        {
            total += RefreshBaseCost + (baseCount + i) * (long)RefreshCostStep;
        }
        return (int)Math.Min(total, int.MaxValue);
    }

    /// <summary>
    /// 刷新招募（成功+1）
    /// </summary>
    public void IncreaseRefreshCount()
    {
        CheckAndResetIfExpired();
        _refreshCount++;
    }

    /// <summary>
    /// Negative counts are raised to 0; the stored boundary is taken as given and checked only on
    /// the next CheckAndResetIfExpired.
    /// </summary>
    public void LoadRefreshCount(int count, double nextResetMinutes)
    {
        _refreshCount = Mathf.Max(0, count);
        _nextResetMinutes = nextResetMinutes;
    }

    /// <summary>
    /// Clears the counter and then immediately computes a new boundary from the current game time,
    /// so the timer is never left unset.
    /// </summary>
    public void ResetRefreshCount()
    {
        _refreshCount = 0;
        _nextResetMinutes = DefaultLastRefreshMinutes;
        EnsureTimerInitialized();
    }

    /// <summary>
    /// Fills in a boundary only when none is set and leaves the refresh count untouched.
    /// </summary>
    private void EnsureTimerInitialized()
    {
        if (_nextResetMinutes <= DefaultLastRefreshMinutes)
        {
            _nextResetMinutes = GetNextResetBoundaryMinutes(GetCurrentGameMinutes());
        }
    }

    /// <summary>
    /// Returns the next multiple of 120 minutes that lies strictly after the current time. For 130
    /// it gives ceil(1.08) × 120 = 240, and for exactly 240 it first gets 240 and then bumps to
    /// 360; zero or negative time gives 120.
    /// </summary>
    private static double GetNextResetBoundaryMinutes(double currentMinutes)
    {
        if (currentMinutes <= 0f)
        {
            return RefreshResetIntervalMinutes;
        }
        double next = Math.Ceiling(currentMinutes / RefreshResetIntervalMinutes) * RefreshResetIntervalMinutes;
        if (next <= currentMinutes)
        {
            next += RefreshResetIntervalMinutes;
        }
        return next;
    }

    /// <summary>
    /// Resets the count when the boundary is unset or already reached. It also resets when the
    /// boundary lies more than one interval ahead, since GetNextResetBoundaryMinutes never produces
    /// such a value for the current time, so it is recomputed.
    /// </summary>
    private void CheckAndResetIfExpired()
    {
        double currentRuntimeMinutes = GetCurrentGameMinutes();
        if (_nextResetMinutes <= DefaultLastRefreshMinutes)
        {
            _refreshCount = 0;
            _nextResetMinutes = GetNextResetBoundaryMinutes(currentRuntimeMinutes);
            return;
        }

        if ((_nextResetMinutes - currentRuntimeMinutes) > RefreshResetIntervalMinutes ||
            currentRuntimeMinutes >= _nextResetMinutes)
        {
            _refreshCount = 0;
            _nextResetMinutes = GetNextResetBoundaryMinutes(currentRuntimeMinutes);
        }
    }

    /// <summary>
    /// Game time is the saved PlayTime plus the wall-clock time since StartTime. A StartTime of
    /// DateTime.MinValue adds nothing, a clock set backwards is treated as zero elapsed, and
    /// missing player data returns 0.
    /// </summary>
    private double GetCurrentGameMinutes()
    {
        var pd = PlayerDataManager.Instance.PlayerData;
        if (pd == null) return 0f;
        TimeSpan runtimeElapsed = pd.StartTime == DateTime.MinValue ? TimeSpan.Zero : (DateTime.Now - pd.StartTime);
        if (runtimeElapsed < TimeSpan.Zero)
            runtimeElapsed = TimeSpan.Zero;
        return (pd.PlayTime + runtimeElapsed).TotalMinutes;
    }

    /// <summary>
    /// Runs the expiry check first so an elapsed window rolls over before the remaining time is
    /// measured; the result never goes below zero.
    /// </summary>
    public System.TimeSpan GetRemainingTimeForReset()
    {
        CheckAndResetIfExpired();
        double currentMinutes = GetCurrentGameMinutes();
        var remaining = TimeSpan.FromMinutes(_nextResetMinutes - currentMinutes);
        return remaining > System.TimeSpan.Zero ? remaining : System.TimeSpan.Zero;
    }

    /// <summary>
    /// Only fills in an unset boundary and does not run the expiry check, so it can return a
    /// boundary that has already passed until another method checks it.
    /// </summary>
    public double GetNextResetMinutes()
    {
        EnsureTimerInitialized();
        return _nextResetMinutes;
    }
    #endregion

    /// <summary>
    /// OnDisable removes exactly the handlers registered here, so a disabled manager stops reacting
    /// to upgrades and new days.
    /// </summary>
    private void OnEnable()
    {
        EventManager.Instance.RegisterEvent<(BuildingType, int)>(EventType.UpgradeBuildingLevel, OnBuildingLevelUpdated);
        EventManager.Instance.RegisterEvent(EventType.OnNewDay, OnNewDayStarted);
    }
    private void OnDisable()
    {
        EventManager.Instance.RemoveEvent<(BuildingType, int)>(EventType.UpgradeBuildingLevel, OnBuildingLevelUpdated);
        EventManager.Instance.RemoveEvent(EventType.OnNewDay, OnNewDayStarted);
    }
    /// <summary>
    /// Level 0 is treated as the first build. It shows dialog 300, force-adds one Priest, Archer,
    /// Warrior and Mage past the filters, and spawns two batches of passengers. After that, every
    /// tavern level change raises RefreshRecruitList.
    /// </summary>
    private void OnBuildingLevelUpdated((BuildingType type, int level) args)
    {
        var (type, level) = args;
        if (type == BuildingType.Tavern && level == 0)
        {
            // 第一次建造酒馆
            PauseDialogManager.Instance.ShowPauseDialogByKey(300);
            AddClassToRecruitList(CharacterTypes.Priest, true);
            AddClassToRecruitList(CharacterTypes.Archer, true);
            AddClassToRecruitList(CharacterTypes.Warrior, true);
            AddClassToRecruitList(CharacterTypes.Mage, true);
            //招募界面生成2-4名路人
            int pCount = UnityEngine.Random.Range(2, 5);
            if(PassengerManager.Instance != null)
                PassengerManager.Instance.SpawnPassengersForRecruit(pCount);
            pCount = UnityEngine.Random.Range(2, 5);
            if(PassengerManager.Instance != null)
                PassengerManager.Instance.SpawnPassengersForRecruit(pCount);
            
        }

        if (type == BuildingType.Tavern)
        {
            EventManager.Instance.InvokeEvent(EventType.RefreshRecruitList);
        }
    }

    //日常刷新
    private void OnNewDayStarted()
    {
        SyncActiveWinesFromConfigured();
        CheckAndResetIfExpired(); // 每天自动检查周期刷新
    }

    /// <summary>
    /// 日常刷新时：今日酒水激活槽同步自配置槽；
    /// 若配置指向一个仓库没酒的格子，安全回退到白开水（索引 0）。
    /// </summary>
    private void SyncActiveWinesFromConfigured()
    {
        if (_configuredWines == null || _activeWines == null) return;

        // 配置的把空槽的话，安全回退到白开水（索引 0）
        int configuredIndex = EnsureValidConfiguredWine();

        for (int i = 0; i < WineSlotCount; i++)
        {
            // Both arrays end up with exactly one true entry at the same index, so today's and
            // tomorrow's choices agree right after the new day.
            bool active = (i == configuredIndex);
            _activeWines[i] = active;
            _configuredWines[i] = active;
        }

        // 配置的酒饮用后从仓库扣除一瓶
        if (configuredIndex >= 0)
        {
            int consumedItemId = GetWineItemId(configuredIndex);
            // Only slots 1..7 use stock; water's item ID equals WineItemIdStart and is skipped. A
            // slot keeps being served day after day until its stock reaches zero, and the next day
            // then falls back to water.
            if (consumedItemId > WineItemIdStart) // 白开水（WineItemIdStart）不消耗
            {
                ItemManager.Instance.RemoveItem(consumedItemId, 1d, true);
            }
        }
    }

    #region 熟客删除时限制生成对应职业

    /// <summary>
    /// 尝试为某职业生成并添加一个招募角色。
    /// 若启用自动招募开关且角色被过滤器拒绝，则不会加入列表。
    /// </summary>
    /// <param name="types">职业类型</param>
    /// <param name="forceJoin">是否强制加入（绕过自动招募过滤）</param>
    /// <returns>是否成功加入列表</returns>
    public bool AddClassToRecruitList(CharacterTypes types, bool forceJoin = false)
    {
        // A null fighter from the generator returns false. A true result means the fighter passed
        // the filters; AddRecruitCandidate can still drop a non-forced fighter when the list is
        // full.
        var fighter = RandomFighterGenerator.GenerateFighterStat(types);
        if (fighter == null) return false;

        if (!forceJoin && !ShouldAddToRecruitList(fighter))
        {
            return false;
        }

        AddRecruitCandidate(fighter, forceJoin);
        return true;
    }

    // ---- 自动招募核心逻辑 ----

    /// <summary>
    /// 只有该职业的自动招募设置处于激活状态且角色满足该设置时，
    /// 角色才会出现在招募池中。
    /// </summary>
    private bool ShouldAddToRecruitList(FighterObject fighter)
    {
        // true: 有至少一个设置处于激活状态 → 需要按规则过滤
        // false: 一个也没有激活 → 不加入
        if (!HasAnyActiveRecruitSetting())
        {
            return false;
        }

        var setting = GetActiveRecruitSettingForFighter(fighter);
        if (setting == null)
        {
            return false;
        }

        return MatchesSetting(fighter, setting);
    }

    /// <summary>
    /// 进入真正的招募池时统一处理数量上限。
    /// 普通路人按上限拒绝；强制加入会挤掉最早那名候补。
    /// </summary>
    private void AddRecruitCandidate(FighterObject fighter, bool forceJoin)
    {
        // Forced joins evict the oldest entry (index 0) when the list is full. For example, with a
        // cap of 4 and 4 entries, the first one is removed and the new fighter becomes the fourth.
        // Non-forced joins at the cap return without raising the refresh event.
        int max = GetMaxRecruitNum();
        if (forceJoin)
        {
            if (CurrentRecruitList.Count >= max)
            {
                CurrentRecruitList.RemoveAt(0);
            }
        }
        else if (CurrentRecruitList.Count >= max)
        {
            return;
        }

        CurrentRecruitList.Add(fighter);
        EventManager.Instance.InvokeEvent(EventType.RefreshRecruitList);
    }

    /// <summary>是否有任何职业设置被激活</summary>
    private bool HasAnyActiveRecruitSetting()
    {
        // Null entries are skipped, so only a real setting with IsActive set counts.
        foreach (var setting in _autoRecruitSettings)
        {
            if (setting != null && setting.IsActive)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 查找处理该职业候选角色时应使用的设置（按职业索引取，未激活则返回 null）。
    /// </summary>
    private RecruitSetting GetActiveRecruitSettingForFighter(FighterObject fighter)
    {
        // 按当前角色的职业索引优先匹配，避免列表顺序变化导致漏判
        int expectedIndex = LubanManager.Instance.GetCharacterDetail(fighter.Type).Role - 1;
        if (expectedIndex >= 0 && expectedIndex < _autoRecruitSettings.Count)
        {
            var byIndex = _autoRecruitSettings[expectedIndex];
            if (byIndex != null && byIndex.IsActive)
            {
                return byIndex;
            }
        }
        return null;
    }

    /// <summary>
    /// 判断角色是否满足职业设置中的自动招募条件。
    /// 返回 true=符合设置，false=不符合(如果开启了自动招募则过滤掉该候选)
    /// </summary>
    private bool MatchesSetting(FighterObject fighter, RecruitSetting setting)
    {
        if (LubanManager.Instance.GetCharacterDetail(fighter.Type).Role != setting.ClassType) return false;
        // 被动技能过滤：若设置了被动列表，候选角色的被动必须在列表中
        if (setting.PassiveFilters.Count > 0 && !setting.PassiveFilters.Contains(fighter.PassiveSkillConfigs))
        {
            return false;
        }

        // 总评级要求
        if (setting.MinTotalRare > 0 && FighterTalent.GetTalentRare(fighter.TalentStat.TotalTalent) < setting.MinTotalRare)
        {
            return false;
        }

        // 职业类型过滤：若设置了职业列表，角色必须是其中一种
        if (setting.ClassFilters.Count > 0 && !setting.ClassFilters.Contains((int)fighter.Type))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 判断角色的某个天赋档位是否满足设置中的最低要求
    /// </summary>
    private bool ValidateTalentAgainstSetting(FighterObject fighter, RecruitSetting setting)
    {
        int lvl = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Tavern);
        if (lvl < 0) return false;

        var recruitDetail = LubanManager.Instance.GetRecruitDetail(lvl);
        var buildingDetail = LubanManager.Instance.GetBuildingUpgradeDetail(lvl);

        // 计算维度天赋上限（受酒馆等级的天赋上限约束）
        int dimLevelLimit = TranslateTalentLevel(buildingDetail.TTalentCap);
        // The letter cap from the building table is turned into 0..6 and never exceeds 6 (S).
        dimLevelLimit = Mathf.Min(dimLevelLimit, 6);

        // 计算总天赋上限
        int totalTalentLimit;
        // A missing or empty recruit value list leaves the total talent unlimited.
        if (recruitDetail != null && recruitDetail.Value?.Count > 0)
        {
            totalTalentLimit = recruitDetail.Value.Max();
        }
        else
        {
            totalTalentLimit = int.MaxValue;
        }

        var talent = fighter.TalentStat;
        TalentLevel[] talents = { talent.Strength, talent.Knowledge, talent.Stamina,
                                  talent.Agility, talent.Spirit, talent.Luck };

        // A setting with fewer than six minimum levels is rejected, because the loop below reads
        // six of them.
        if (setting.MinTalentLevels.Count < 6) return false;

        // 逐维度比较：值越大 = 天赋越好 = 评级越高
        for (int i = 0; i < 6; i++)
        {
            if ((int)talents[i] > dimLevelLimit) return false;
            if ((int)talents[i] < setting.MinTalentLevels[i]) return false;
        }

        if (talent.TotalTalent > totalTalentLimit)
        {
            return false;
        }

        return true;
    }

    /// <summary>将字符串等级(如 "C")转换为数值(F=0~S=6)，与 TalentLevel 枚举对齐</summary>
    private int TranslateTalentLevel(string level)
    {
        switch (level)
        {
            case "F": return 0;
            case "E": return 1;
            case "D": return 2;
            case "C": return 3;
            case "B": return 4;
            case "A": return 5;
            case "S": return 6;
            default: return 0;
        }
    }
    
    #endregion
    // 移除角色
    public void RemoveRecruitCharacter(FighterObject obj)
    {
        if (obj == null || !CurrentRecruitList.Contains(obj)) return;
        CurrentRecruitList.Remove(obj);
        EventManager.Instance.InvokeEvent(EventType.RefreshRecruitList);
    }

    #region 酒水槽核心方法

    /// <returns>指定格子对应的酒道具 ID（越界返回 -1）</returns>
    public int GetWineItemId(int index)
    {
        if (index < 0 || index >= WineSlotCount) return -1;
        return WineItemIdStart + index;
    }

    /// <summary>第 1 格（索引 0）"白开水" 永远可用；其余格子需仓库中有对应的酒。</summary>
    public bool IsWineSlotAvailable(int index)
    {
        if (index < 0 || index >= WineSlotCount) return false;
        int itemId = GetWineItemId(index);
        if (itemId == WineItemIdStart) return true; // 白开水
        return ItemManager.Instance.GetMaterialQuantity(itemId) > 0;
    }

    /// <summary>当前已配置酒的索引（-1 = 无）</summary>
    public int GetCurrentConfiguredWineIndex()
    {
        if (_configuredWines == null || _configuredWines.Length != WineSlotCount) return -1;
        for (int i = 0; i < WineSlotCount; i++)
        {
            if (_configuredWines[i]) return i;
        }
        return -1;
    }

    /// <summary>
    /// 保证配置一定落在"可用"格子上：若当前配置无效或不可用，
    /// 就把配置切回第 1 格（白开水）。返回最终被配置的索引。
    /// </summary>
    public int EnsureValidConfiguredWine()
    {
        if (_configuredWines == null || _configuredWines.Length != WineSlotCount)
            _configuredWines = new bool[WineSlotCount];

        int curr = GetCurrentConfiguredWineIndex();
        if (curr >= 0 && IsWineSlotAvailable(curr)) return curr;

        // 回退到 第1格（索引 0）
        curr = 0;
        for (int i = 0; i < WineSlotCount; i++)
            _configuredWines[i] = (i == curr);
        return curr;
    }
    #endregion

    // 获取序列化数据列表
    public List<FighterObject> GetSaveData()
    {
        return new List<FighterObject>(CurrentRecruitList);
    }
    
    /// <summary>
    /// 保存所有职业招募设置
    /// </summary>
    public List<RecruitSettingSaveData> GetAutoRecruitSettingsSaveData()
    {
        var result = new List<RecruitSettingSaveData>();
        for (int i = 0; i < MaxRecruitSettings; i++)
        {
            var setting = _autoRecruitSettings[i];
            var saveData = new RecruitSettingSaveData
            {
                IsActive = setting.IsActive,
                ClassType = i + 1,  // 显式保存 ClassType
                PassiveFilters = setting.PassiveFilters != null ? new List<int>(setting.PassiveFilters) : new List<int>(),
                ClassFilters = setting.ClassFilters != null ? new List<int>(setting.ClassFilters) : new List<int>()
            };

            // 始终产出一个长度为 6 的数组
            var source = setting.MinTalentLevels;
            // MinTalentLevels is always saved as six values: longer lists keep their last six
            // (length 8 gives offset 2, so elements 2..7), and shorter ones are padded with zeros.
            var talents = new int[6];
            if (source != null)
            {
                if (source.Count == 6)
                {
                    for (int t = 0; t < 6; t++) talents[t] = source[t];
                }
                else if (source.Count > 6)
                {
                    int offset = source.Count - 6;
                    for (int t = 0; t < 6; t++) talents[t] = source[offset + t];
                }
                else
                {
                    for (int t = 0; t < source.Count && t < 6; t++) talents[t] = source[t];
                }
            }
            saveData.MinTalentLevels = talents;
            saveData.MinTotalRare = setting.MinTotalRare;
            result.Add(saveData);
        }
        return result;
    }

    /// <summary>
    /// 返回配置酒槽与今日激活酒槽的副本；长度不为 8 的数组返回 null。
    /// </summary>
    public (bool[], bool[]) GetWineSaveData()
    {
        bool[] configured = null;
        bool[] active = null;
        if (_configuredWines != null && _configuredWines.Length == WineSlotCount)
            configured = (bool[])_configuredWines.Clone();
        if (_activeWines != null && _activeWines.Length == WineSlotCount)
            active = (bool[])_activeWines.Clone();
        return (configured, active);
    }

    /// <summary>
    /// Load wine configuration data from save.
    /// </summary>
    public void LoadWineSaveData(bool[] configuredWines, bool[] activeWines)
    {
        if (configuredWines != null && configuredWines.Length == WineSlotCount)
        {
            _configuredWines = (bool[])configuredWines.Clone();
        }
        else
        {
            _configuredWines = new bool[WineSlotCount];
            EnsureValidConfiguredWine();
        }

        // A valid active array is cloned as stored; an invalid one is rebuilt as a one-hot copy of
        // the configured slot.
        if (activeWines != null && activeWines.Length == WineSlotCount)
        {
            _activeWines = (bool[])activeWines.Clone();
        }
        else
        {
            _activeWines = new bool[WineSlotCount];
            // Default: sync active from configured
            int curr = GetCurrentConfiguredWineIndex();
            // The configured slot can be -1 when a valid saved array has no true entry;
            // EnsureValidConfiguredWine then selects water.
            if (curr < 0) curr = EnsureValidConfiguredWine();
            for (int i = 0; i < WineSlotCount; i++)
                _activeWines[i] = (i == curr);
        }
    }

    /// <summary>
    /// Used when there is no saved data. It activates every class, allows all fighter IDs listed in
    /// that class's upgrade table, and allows every passive in GlobalConfig.FighterRandPassiveList.
    /// </summary>
    private void ApplyDefaultAutoRecruitSelection()
    {
        for (int i = 0; i < _autoRecruitSettings.Count; i++)
        {
            var setting = _autoRecruitSettings[i];
            setting.ClassType = i + 1;
            setting.IsActive = true;

            var info = LubanManager.Instance.GetClassUpgradeDetail(setting.ClassType);
            setting.ClassFilters = info?.UpgradeInfo != null
                ? info.UpgradeInfo.Select(u => u.FighterId).ToList()
                : new List<int>();

            setting.PassiveFilters = new List<int>(GlobalConfig.FighterRandPassiveList);
        }
    }

    /// <summary>
    /// 加载所有职业招募设置
    /// </summary>
    /// <param name="savedSettings">保存的设置列表</param>
    public void LoadAutoRecruitSettings(List<RecruitSettingSaveData> savedSettings)
    {
        if (savedSettings == null || savedSettings.Count == 0)
        {
            InitAutoRecruitSettings();
            ApplyDefaultAutoRecruitSelection();
            EventManager.Instance.InvokeEvent(EventType.RefreshRecruitSettings);
            return;
        }
        InitAutoRecruitSettings(); // 先确保槽位存在并设置 ClassType
        
        // Only the first seven saved entries are read; null or missing entries keep the fresh
        // defaults from InitAutoRecruitSettings.
        for (int i = 0; i < Mathf.Min(savedSettings.Count, MaxRecruitSettings); i++)
        {
            var savedSetting = savedSettings[i];
            if (savedSetting != null)
            {
                var setting = _autoRecruitSettings[i];
                // 设置职业类型
                setting.ClassType = i + 1;
                // 设置激活状态
                setting.IsActive = savedSetting.IsActive;

                setting.PassiveFilters = savedSetting.PassiveFilters != null ? 
                    new List<int>(savedSetting.PassiveFilters) : new List<int>();
    
                setting.ClassFilters = savedSetting.ClassFilters != null ? 
                    new List<int>(savedSetting.ClassFilters) : new List<int>();
                
                // 天赋等级偏好（兼容长度不为 6 的旧数据）
                int[] talents = new int[6];
                // Uses the same six-value rule as saving: a longer array keeps its tail and a
                // shorter one is padded with zeros.
                if (savedSetting.MinTalentLevels != null)
                {
                    // 只有长度严格为 6 才原样使用；否则按下面的规则截取或补 0
                    // 不要因为旧存档/损坏数据就让读取失败
                    if (savedSetting.MinTalentLevels.Length == 6)
                    {
                        for (int t = 0; t < 6; t++)
                            talents[t] = savedSetting.MinTalentLevels[t];
                    }
                    else if (savedSetting.MinTalentLevels.Length > 6)
                    {
                        // 防御：超过 6 维天赋时只取尾部 6 个
                        int offset = savedSetting.MinTalentLevels.Length - 6;
                        for (int t = 0; t < 6; t++)
                            talents[t] = savedSetting.MinTalentLevels[offset + t];
                    }
                    else
                    {
                        // 长度小于 6：可用的填值，剩余的保留为 0
                        for (int t = 0; t < savedSetting.MinTalentLevels.Length && t < 6; t++)
                            talents[t] = savedSetting.MinTalentLevels[t];
                    }
                }
                setting.MinTalentLevels = new List<int> { talents[0], talents[1], talents[2], talents[3], talents[4], talents[5] };

                setting.MinTotalRare = savedSetting.MinTotalRare;
                // 防御：旧数据或配置漂移导致 MinTotalRare 不在 0~5 范围内，强制回落到 0
                if (setting.MinTotalRare < 0 || setting.MinTotalRare > 5)
                    setting.MinTotalRare = 0;

                // --- 与配置表交叉校验：移除配置表中已不存在的条目 (ID 偏移) ---
                if (setting.PassiveFilters != null)
                    setting.PassiveFilters = setting.PassiveFilters.Where(
                        id => LubanManager.Instance.GetPassiveDetail(id) != null).ToList();

                if (setting.ClassFilters != null)
                    setting.ClassFilters = setting.ClassFilters.Where(
                        id => LubanManager.Instance.GetCharacterDetail(id) != null).ToList();

                // -------------------------------------------------------------
                // 防御：配置漂移后筛掉非法条目可能导致被动数量不足 1 个，统一清理
                if (setting.PassiveFilters != null && setting.PassiveFilters.Count > 0 && setting.PassiveFilters.Count < 1)
                    setting.PassiveFilters.Clear();

                // -------------------------------------------------------------
                // 最终校验：天赋等级范围 0~5 ；总评级范围 0~5
                for (int k = 0; k < setting.MinTalentLevels.Count; k++)
                {
                    // Each minimum talent level outside 0..5 is reset to 0, the level that places
                    // no limit.
                    if (setting.MinTalentLevels[k] < 0 || setting.MinTalentLevels[k] > 5)
                        setting.MinTalentLevels[k] = 0;
                }
                if (setting.MinTotalRare < 0 || setting.MinTotalRare > 5)
                    setting.MinTotalRare = 0;

                // 所有过滤条件均为 0/空 → 该职业无任何配置，自动停用
                bool hasRare = setting.MinTotalRare != 0;
                bool hasPassive = setting.PassiveFilters != null && setting.PassiveFilters.Count > 0;
                bool hasClass = setting.ClassFilters != null && setting.ClassFilters.Count > 0;
                if (!hasRare && !hasPassive && !hasClass)
                {
                    setting.IsActive = false;
                }

                _autoRecruitSettings[i] = setting;
            }
        }

        // 为激活但过滤条件为空的条目补上默认过滤条件
        for (int i = 0; i < MaxRecruitSettings; i++)
        {
            var s = _autoRecruitSettings[i];
            if (s.IsActive && (s.ClassFilters == null || s.ClassFilters.Count == 0))
            {
                var info = LubanManager.Instance.GetClassUpgradeDetail(s.ClassType);
                if (info?.UpgradeInfo != null)
                {
                    s.ClassFilters = info.UpgradeInfo.Select(u => u.FighterId).ToList();
                }
            }
            if (s.IsActive && (s.PassiveFilters == null || s.PassiveFilters.Count == 0))
            {
                s.PassiveFilters = new List<int>(GlobalConfig.FighterRandPassiveList);
            }
        }

        // 激活条目的职业过滤仍为空时，再次按职业升级表补全
        for (int i = 0; i < MaxRecruitSettings; i++)
        {
            var s = _autoRecruitSettings[i];
            if (!s.IsActive) continue;
            if ((s.ClassFilters == null || s.ClassFilters.Count == 0))
            {
                var info = LubanManager.Instance.GetClassUpgradeDetail(s.ClassType);
                if (info?.UpgradeInfo != null)
                {
                    s.ClassFilters = info.UpgradeInfo.Select(u => u.FighterId).ToList();
                }
            }
        }
        EventManager.Instance.InvokeEvent(EventType.RefreshRecruitSettings);
    }


    /// <summary>
    /// Changes only tomorrow's configured slot. Toggling the selected slot falls back to water, and
    /// any other slot becomes the only selection (configured 3, toggle 3 gives 0; toggle 5 gives
    /// 5). Stock is not checked here and is enforced at the next new day.
    /// </summary>
    public void ToggleWineConfig(int index)
    {
        if (index < 0 || index >= WineSlotCount) return;

        // 再次点击已选中的格子则回退到第 1 格（白开水），否则选中该格
        bool isAlreadySelected = _configuredWines != null && _configuredWines[index];

        if (_configuredWines == null || _configuredWines.Length != WineSlotCount)
            _configuredWines = new bool[WineSlotCount];

        if (isAlreadySelected)
        {
            for (int i = 0; i < WineSlotCount; i++) _configuredWines[i] = (i == 0);
        }
        else
        {
            for (int i = 0; i < WineSlotCount; i++) _configuredWines[i] = (i == index);
        }
    }

    /// <summary>
    /// Reports tomorrow's configured choice, not what is active today.
    /// </summary>
    public bool IsWineConfigured(int index)
    {
        if (index < 0 || index >= WineSlotCount) return false;
        return _configuredWines[index];
    }

    public bool HasAnyActiveWineToday()
    {
        if (_activeWines == null) return false;
        for (int i = 0; i < _activeWines.Length; i++)
        {
            if (_activeWines[i])
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 今日激活酒索引（0~7；0=白开水）；-1 表示今日没有酒可以给顾客。
    /// </summary>
    public int GetActiveWineIndexToday()
    {
        if (_activeWines == null) return -1;
        for (int i = 0; i < _activeWines.Length; i++)
        {
            if (_activeWines[i]) return i;
        }
        return -1;
    }
    
    /// <summary>
    /// 今日激活酒是否属于指定槽位（wineIndex）
    /// </summary>
    public bool IsWineActiveToday(int index)
    {
        if (_activeWines == null || index < 0 || index >= _activeWines.Length) return false;
        return _activeWines[index];
    }

    /// <summary>
    /// Maps today's slot index to a role number: water gives 0, and slot 3 (item 703) gives role 3.
    /// Slots 1..7 therefore line up with the setting ClassType values 1..7.
    /// </summary>
    public int GetActiveWinePreferredRole()
    {
        if (_activeWines == null || _activeWines.Length == 0) return 0;

        int activeIdx = -1;
        for (int i = 0; i < _activeWines.Length; i++)
        {
            if (_activeWines[i]) { activeIdx = i; break; }
        }
        if (activeIdx < 0) return 0;

        int itemId = GetWineItemId(activeIdx);
        if (itemId <= WineItemIdStart) return 0; // 白开水

        int role = itemId - WineItemIdStart;
        return (role > 0) ? role : 0;
    }

    /// <summary>酒馆等级最大招募数（= TavernQuota）</summary>
    public int GetMaxRecruitNum()
    {
        int lvl = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Tavern);
        if (lvl < 0) return 0;
        var d = LubanManager.Instance.GetBuildingUpgradeDetail(lvl);
        if (d == null) return 0;
        return d.TavernQuota;
    }

    /// <summary>
    /// 当前酒槽位的详细描述（"Recruit/Wine1" 等键）
    /// </summary>
    public string GetWineDescKey(int index)
    {
        if (_wineDescKeys == null || index < 0 || index >= _wineDescKeys.Length) return null;
        return _wineDescKeys[index];
    }

    #region 售卖测试接口

    /// <summary>
    /// Picks a random active slot and charges base × (1 + 0.2 × tavern level), rounded and at least
    /// 1, then adds it as gold. Base 100 at level 3 gives 160; water at base 50 and level 0 gives
    /// 50. With no active wine it returns 0 and adds nothing.
    /// </summary>
    public int SellDrinkToPassenger()
    {
        if (!HasAnyActiveWineToday()) return 0;

        List<int> available = new List<int>();
        for (int i = 0; i < WineSlotCount; i++)
        {
            if (_activeWines[i]) available.Add(i);
        }
        if (available.Count == 0) return 0;

        int sampleIdx = UnityEngine.Random.Range(0, available.Count);
        int sampleIndex = available[sampleIdx];

        int basePrice = 0;
        // A slot beyond the price table gets a base of 0, so the price falls to the minimum of 1.
        if (_wineBasePrices != null && sampleIndex < _wineBasePrices.Length)
            basePrice = Mathf.Max(0, _wineBasePrices[sampleIndex]);

        int tavernLevel = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Tavern);
        float multiplier = 1.0f + ((Mathf.Max(0, tavernLevel)) * 0.2f);

        float rawPrice = basePrice * multiplier;
        int finalPrice = Mathf.Max(1, Mathf.RoundToInt(rawPrice));
        PlayerDataManager.Instance.AddGold(finalPrice);

        return finalPrice;
    }
#endregion
    #region 天赋稀有度预计算
    // 缓存：按酒馆等级（0~15）预先计算，每档 5 个稀有度的概率
    private List<float> _cachedTalentRareRate;

    /// <summary>在 Awake 时一次性计算所有酒馆等级的稀有度概率表</summary>
    private void PrecomputeTalentRareRates()
    {
        _cachedTalentRareRate = new List<float>(16 * 5);

        for (int maxLvl = 0; maxLvl <= 15; maxLvl++)
        {
            int dimLimit = FighterTalent.GetDimensionLimit(maxLvl);
            float total = Mathf.Pow(dimLimit + 1, 6);

            int[] counts = new int[5]; // 稀有度 1~5 对应下标 0~4
            for (int s = 0; s <= dimLimit; s++)
            for (int k = 0; k <= dimLimit; k++)
            for (int w = 0; w <= dimLimit; w++)
            for (int d = 0; d <= dimLimit; d++)
            for (int sp = 0; sp <= dimLimit; sp++)
            for (int l = 0; l <= dimLimit; l++)
            {
                int talentSum = s + k + w + d + sp + l;
                int rare = FighterTalent.GetTalentRare(talentSum); // 1~5
                // GetTalentRare must return 1..5 here, since counts has exactly five slots.
                counts[rare - 1]++;
            }

            for (int i = 0; i < 5; i++)
            {
                // A share of 0.1234 becomes 12 and then 0.12.
                _cachedTalentRareRate.Add(Mathf.RoundToInt(counts[i] / total * 100f) / 100.0f);
            }
        }
    }

    /// <summary>
    /// 从缓存中取出当前酒馆等级的稀有度概率表，不再做循环计算
    /// </summary>
    public List<float> GetTalentRareRate()
    {
        // An unbuilt tavern returns -1, which the overload clamps to level 0.
        int lvl = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Tavern);
        return GetTalentRareRate(lvl);
    }

    /// <summary>
    /// 根据指定等级获取概率表（快速查询缓存）
    /// </summary>
    public List<float> GetTalentRareRate(int tavernLevel)
    {
        // Levels are clamped to 0..15; GetRange returns a new list, so callers cannot change the
        // cache.
        int startIdx = Mathf.Clamp(tavernLevel, 0, 15) * 5;
        return _cachedTalentRareRate.GetRange(startIdx, 5);
    }
    #endregion
    
    /// <summary>
    /// Copies the saved list without applying the recruit cap, then raises RefreshRecruitList so
    /// the UI reloads.
    /// </summary>
    public void LoadFromSave(List<FighterObject> recruitList)
    {
        CurrentRecruitList = recruitList != null ? 
            new List<FighterObject>(recruitList) : new List<FighterObject>();
        EventManager.Instance.InvokeEvent(EventType.RefreshRecruitList);
    }
}
