using cfg;
using System;
using System.Collections.Generic;

/// <summary>
/// Field initializers are the new-save defaults, and a field absent from loaded JSON keeps its
/// initializer, so changing a default also changes old saves that lack the field.
/// </summary>
[Serializable]
public class PlayerData
{
    public int TitleLevel;

    /// <summary>
    /// Currencies are double so idle growth can pass int range; above 2^53 a sum is no longer
    /// exact.
    /// </summary>
    public double GoldCurrency;              // 金币
    public double ExperienceCurrency;            // 点数
    public double Follower;             // 粉丝数

    /// <summary>
    /// Starts at one team; this is a count limit, not an index.
    /// </summary>
    public int MaxTeamNumber = 1;           // 当前队伍最大数量
    public int TeamCost = 20;             // 每个队伍价格

    /// <summary>
    /// Stays DateTime.MinValue until assigned.
    /// </summary>
    public DateTime StartTime;

    // 成就相关
    public bool IdleAchievement10hUnlocked;                // 闲置商人 - 原始达成状态（独立于 claim）
    public bool IdleAchievement100hUnlocked;               // 获利之门 - 原始达成状态
    public TimeSpan PlayTime;               // 总游玩时间（用于成就检查 - 奖励离线时间由 UI 层显示）
    public DateTime LastSettlementTime;     // 上次结算时间（用于计算在线奖励）
    public DateTime LastSaveTime;           // 上次存档时间（用于区分离线和切换前台）

    // 建筑等级（新系统）
    public Dictionary<global::cfg.Camp.BuildingType, int> BuildingLevels = new()
    {
        { global::cfg.Camp.BuildingType.BoneFire, 0 },
        { global::cfg.Camp.BuildingType.Shop, -2 },
        { global::cfg.Camp.BuildingType.Tavern, -2 },
        { global::cfg.Camp.BuildingType.BlackSmith, -2 },
        { global::cfg.Camp.BuildingType.Training, -2 },
        { global::cfg.Camp.BuildingType.Explore, -2 },
    };

    // 建筑解锁记忆（建筑系统重构):达到过的总最大等级，只升不降。
    // 用途:玩家达到某 GateLevel 解锁后，建筑记忆等级容纳该等级；
    //       后续 GateLevel 被下调时，该建筑在 RecalculateGateAndBuildingLevels 保留之前记忆过的等级，
    //       不让它从已解锁建筑降回锁定。
    public Dictionary<global::cfg.Camp.BuildingType, int> BuildingMaxLevels = new()
    {
        { global::cfg.Camp.BuildingType.BoneFire, 0 },
        { global::cfg.Camp.BuildingType.Shop, 0 },
        { global::cfg.Camp.BuildingType.Tavern, 0 },
        { global::cfg.Camp.BuildingType.BlackSmith, 0 },
        { global::cfg.Camp.BuildingType.Training, 0 },
        { global::cfg.Camp.BuildingType.Explore, 0 },
    };

    public List<int> PlayerSkillIds = new();

    // 玩家在本次战斗中获得的战斗 Buff 永久收集记录
    // 任意 NPC 获得该 Buff 时都会 Add 进来。
    // 弃筑路径（OnFailRetreat / OnPartyWipedRetreat）优先还原：清空此列表
    // 兼容路径：清空参战武将自身 BattleBuff + 抹掉其拥有的装备上的 Buff（因为装备常驻特攻类 Buff）
    // 老档默认空列表。
    public List<int> CollectedBattleBuffIds = new();

    public int TotalFightersRecruited = 0;

    /// <summary>
    /// Counters keyed by rare value; an absent key stands for zero, and dict[key] += 1 throws until
    /// the key is added.
    /// </summary>
    public Dictionary<int, int> TotalFightersRecruitedRare = new();

    public Dictionary<int, int> TotalEquipForgedRare = new();

    public Dictionary<int, int> TotalEquipObtainRare = new();

    public int TotalEnchantCount = 0;

    public double TotalGoldGain = 0;

    /// <summary>
    /// Stage and tower progress start at 1, not 0.
    /// </summary>
    public int StageProgress = 1;

    public int TowerProgress = 1;

    public bool IsFirstEnterBattle = true; // 标记是否第一次进入战斗界面，决定是否弹出教程
    public bool IsFirstEnterStage2 = true; // 标记是否第一次进入第2阶段战斗界面
    public bool IsFirstEnterStage3 = true; // 标记是否第一次进入第3阶段战斗界面

    // 任务
    public Dictionary<int, bool> QuestCompleteState = new Dictionary<int, bool>();
    /// <summary>
    /// Kept apart from QuestCompleteState, so a quest id may be present in one dictionary and
    /// missing from the other.
    /// </summary>
    public Dictionary<int, DateTime> QuestCompleteTime = new Dictionary<int, DateTime>();

    // 终身进度-地图-进入地图
    public Dictionary<int, bool> MapEnterState = new();

    // 终身进度-地图-清空地图
    public Dictionary<int, bool> MapClearState = new();

    // 终身进度-地图-击败进度
    public Dictionary<int, float> MapCompleteState = new();

    // 终身进度-地图-BOSS
    public Dictionary<int, bool> MapBossCompleteState = new();

    // 终身进度-地图-击败地狱
    public Dictionary<int, bool> MapHellCompleteState = new();

    // 终身进度-地图-解锁
    public Dictionary<int, bool> MapUnlockState = new();

    // 终身进度-转职进度
    // The rank-1 classes are unlocked from the start (TabClassChange.IsJobUnlocked); recruits and
    // passengers are drawn from unlocked classes.
    public Dictionary<int, bool> ClassUnlockState = new()        // 转职解锁表
    {
        { (int)global::cfg.Fighter.CharacterTypes.Warrior, true },
        { (int)global::cfg.Fighter.CharacterTypes.Mage, true },
        { (int)global::cfg.Fighter.CharacterTypes.Priest, true },
        { (int)global::cfg.Fighter.CharacterTypes.Archer, true },
        { (int)global::cfg.Fighter.CharacterTypes.Thief, true },
        { (int)global::cfg.Fighter.CharacterTypes.Orcish, true },
        { (int)global::cfg.Fighter.CharacterTypes.Elf, true },
    };

    // 终身进度-历史累计统计（永不归零）
    // key 含义与 ClassUnlockManager 一致：(rank×100+jobId) / (species×100+rank) / jobId(主职)
    public Dictionary<int, int> TotalJobChangeCount = new();       // 累计转职次数
    public Dictionary<int, int> TotalClassUnlockRankCount = new(); // 累计转阶次数
    public Dictionary<int, int> TotalMainClassUnlockCount = new(); // 累计转主职次数
    public int TotalAuctionPurchases = 0;                           // 累计房源购买次数（买/换地点计入）
    /// <summary>
    /// An int used as a switch, 1 by default.
    /// </summary>
    public int AutoToBag = 1;                  // 自动装备合成开关（持久化）
    public List<int> AutoSellRares = new();    // 自动出售品质列表
    public List<int> AutoSalvageRares = new(); // 自动回收品质列表

    // 传奇装备开关（key = EquipId，是否允许 AI 出该装备）
    public Dictionary<int, bool> LegendEquipUnlocked = new();

    public List<int> OnlineRewardClaimedIds = new List<int>();
    public List<string> PendingAchievementIds = new List<string>();
    /// <summary>
    /// Keyed by the same string ids as PendingAchievementIds.
    /// </summary>
    public Dictionary<string, int> PendingAchievementRetryCount = new Dictionary<string, int>();
    public bool BackfillCountersDone = false;
    /// <summary>
    /// Activity id 0 is the new-save value, before any activity is recorded.
    /// </summary>
    public int OnlineRewardActivityId = 0;
    public double OnlineRewardAccumulatedSeconds = 0;
    /// <summary>
    /// DateTime.MinValue marks an activity start that has not been recorded yet.
    /// </summary>
    public DateTime OnlineRewardActivityStartTime = DateTime.MinValue;
    public double DailyRewardAccumulatedSeconds = 0;
    public List<int> DailyRewardClaimedIds = new List<int>();
    /// <summary>
    /// An int day number; 0 is the new-save value, before any claim.
    /// </summary>
    public int DailyRewardLastClaimBeijingDay = 0;
    public int DailyRewardActivityId = 0;

    // 转会存档标志:第二次导入时让玩家走开局,事后再导入当前存档数据
    public bool TransferSave = false;

    // ========== 新手礼包首领战前置 ==========
    // HasClaimedBeginerPack:礼包是否已领（首次导入触发 ApplyBeginerPack 后为 true）
    //   字段名沿用旧名（历史存档兼容）
    public bool HasClaimedBeginerPack = false;
    
    // HasEnsuredBeginerPackFighter:礼包员工是否已确保（防止重复添加）
    //   字段名沿用旧名（历史存档兼容）
    public bool HasEnsuredBeginerPackFighter = false;

    // ========== 挂机战斗存档 ==========
    // 单列表追加，最多 4 条（与全局并行度对齐）。
    // 生命周期：领奖结算时进新 → 登录时剔除本队活跃条目 + append 新条目；
    //          新礼包录入时统一清空。仅 RoleType.Fighters 类型战斗进入。
    // StateJson 持有 ActiveBattleSaveData 的 JSON（单层 Json.NET 序列化保留 List 结构）
    public List<ActiveBattleSaveData> ActiveBattles = new List<ActiveBattleSaveData>();
}
