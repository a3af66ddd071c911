/*
 * Keeps one lazily created PlayerData record and is the single place the game reads and changes
 * it: building levels, gold, experience, map and boss progress, followers, tower, classes and
 * skills. Many writes also fire EventManager events so listeners refresh, and some check counters
 * to unlock Steam achievements. Limits come from GlobalConfig: demo builds cap buildings and
 * titles at 3, and MAX_CHAPTER bounds chapter progress. Chapter, building and character rows come
 * from LubanManager. The Safe* members read the static instance and never create data, so before a
 * save is loaded they return null, false or do nothing.
 */
using cfg.Camp;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using cfg.Fighter;
using Unity.Mathematics;
using cfg.Building;
using cfg.Facility;

public class PlayerDataManager : MonoBehaviour
{
    /// <summary>
    /// UnlockMap appends each newly unlocked map index here; nothing in this class removes entries.
    /// </summary>
    public List<int> UnlockStageWaitingList = new List<int>();

    /// <summary>
    /// Set only by the lazy Instance getter in this class.
    /// </summary>
    private static PlayerDataManager _instance;
    /// <summary>
    /// Null until the PlayerData property, its setter or SafePlayerDataForWrite fills it.
    /// </summary>
    private PlayerData _playerData;

    /// <summary>
    /// 获取单例实例
    /// </summary>
    public static PlayerDataManager Instance
    {
        get
        {
            // On first access with no instance, a new GameObject is created and the component
            // attached, so Instance itself never returns null.
            if (_instance == null)
            {
                // 自动创建单例实例
                GameObject managerGO = new GameObject("PlayerDataManager");
                _instance = managerGO.AddComponent<PlayerDataManager>();
            }

            return _instance;
        }
    }

    /// <summary>
    /// 数据访问属性
    /// </summary>
    public PlayerData PlayerData
    {
        // Any member that goes through this property creates a blank PlayerData when none is
        // loaded, so plain getters such as GetBuildingLevel can also create data.
        get => _playerData ??= new PlayerData();
        set => _playerData = value;
    }

    /// <summary>
    /// 【只读、无副作用】在存档加载前使用。
    /// 实例未创建时返回 null，调用方必须判空。
    /// </summary>
    public static PlayerData SafePlayerData =>
        _instance != null ? _instance._playerData : null;

    /// <summary>
    /// 【带副作用】实例存在时返回 PlayerData，若尚未创建则创建空白 PlayerData。
    /// 实例未创建时返回 null，调用方必须判空。
    /// </summary>
    public static PlayerData SafePlayerDataForWrite
    {
        get
        {
            if (_instance == null) return null;
            // Unlike SafePlayerData, this creates blank data when the instance exists but has no
            // record yet; it still returns null with no instance.
            return _instance._playerData ??= new PlayerData();
        }
    }

    /// <summary>
    /// 【带副作用】store 页面外部直接赋值 PlayerData.LastSaveTime 时
    /// 必须改用此方法，SafePlayerData 为只读属性
    /// </summary>
    public void SafeSetLastSaveTime(System.DateTime time)
    {
        // Checks the field rather than the PlayerData property, so with no loaded data the write
        // is dropped instead of creating a blank record. The other Safe setters below follow the
        // same pattern.
        if (_instance == null) return;
        if (_playerData == null) return;
        _playerData.LastSaveTime = time;
    }

    public void SafeSetStageProgress(int progress)
    {
        if (_instance == null) return;
        if (_playerData == null) return;
        _playerData.StageProgress = progress;
    }

    public bool SafeGetHasClaimedBeginerPack()
    {
        // Returns false both when the flag is false and when there is no data, so callers cannot
        // tell the two apart.
        if (_instance == null || _playerData == null)
            return false;
        return _playerData.HasClaimedBeginerPack;
    }

    public void SafeSetHasClaimedBeginerPack(bool value)
    {
        if (_instance == null) return;
        if (_playerData == null) return;
        _playerData.HasClaimedBeginerPack = value;
    }

    public bool SafeGetHasEnsuredBeginerPackFighter()
    {
        if (_instance == null || _playerData == null)
            return false;
        return _playerData.HasEnsuredBeginerPackFighter;
    }

    public void SafeSetHasEnsuredBeginerPackFighter(bool value)
    {
        if (_instance == null) return;
        if (_playerData == null) return;
        _playerData.HasEnsuredBeginerPackFighter = value;
    }

    /// <summary>
    /// 【带副作用】PlayerData.TotalEnchantCount 自增，达到 500 次时解锁 Steam 成就。
    /// 对 _playerData 为空做判空保护
    /// </summary>
    public void SafeIncTotalEnchantCount()
    {
        // The achievement fires only on the increment that lands exactly on 500; a counter already
        // past 500 never calls it again.
        if (_instance == null || _playerData == null) return;

        _playerData.TotalEnchantCount += 1;
        if (_playerData.TotalEnchantCount == 500)
        {
            SteamManager.UnlockAchievement("ARH_ENCHANT");
        }
    }

    /// <summary>
    /// 刷新所有相关信息
    /// </summary>
    public void RefreshAllData()
    {
        // Broadcasts 17 refresh-style events with no payload, in this order, so every listener
        // rereads its data.
        EventManager.Instance.InvokeEvent(EventType.RefreshTitle);
        EventManager.Instance.InvokeEvent(EventType.UpdateBuildingLevel);
        EventManager.Instance.InvokeEvent(EventType.RefreshGoldCurrency);
        EventManager.Instance.InvokeEvent(EventType.RefreshExpCurrency);
        EventManager.Instance.InvokeEvent(EventType.RefreshTeamNum);
        EventManager.Instance.InvokeEvent(EventType.RefreshFollower);
        EventManager.Instance.InvokeEvent(EventType.RefreshCharacter);
        EventManager.Instance.InvokeEvent(EventType.RefreshCharacterBaseInfo);
        EventManager.Instance.InvokeEvent(EventType.RefreshTeam);
        EventManager.Instance.InvokeEvent(EventType.RefreshRecruitList);
        EventManager.Instance.InvokeEvent(EventType.RefreshMaterial);
        EventManager.Instance.InvokeEvent(EventType.RefreshEquipment);
        EventManager.Instance.InvokeEvent(EventType.RefreshTempStorageWindow);
        EventManager.Instance.InvokeEvent(EventType.RefreshShopBuyStock);
        EventManager.Instance.InvokeEvent(EventType.RefreshQuest);
        EventManager.Instance.InvokeEvent(EventType.RefreshTask);
        EventManager.Instance.InvokeEvent(EventType.ResetMapMist);
    }


    /// <summary>
    /// 获取建筑当前等级，若无记录则返回 0（超出硬上限时自动修正存档值）
    /// </summary>
    public int GetBuildingLevel(cfg.Camp.BuildingType building)
    {
        // A missing entry reads as level 0. A stored value above the hard maximum is written back
        // clamped, so this getter can change the save. For example, stored 12 with a hard max of
        // 10 stores 10 and returns 10.
        if (PlayerData.BuildingLevels.TryGetValue(building, out int level))
        {
            int hardMax = GlobalConfig.GetBuildingHardMaxLevel();
            if (level > hardMax)
            {
                Debug.LogWarning($"[PlayerDataManager] GetBuildingLevel 发现非法存档值 {building}:{level}，上限 {hardMax}，已自动修正");
                PlayerData.BuildingLevels[building] = hardMax;
                return hardMax;
            }

            return level;
        }
        return 0;
    }

    /// <summary>
    /// 设置建筑等级，并触发更新事件（带 demo 上限保护 + 硬上限）
    /// </summary>
    public void SetBuildingLevel(cfg.Camp.BuildingType building, int level)
    {
        // demo 版建筑最高只能升到 3 级，在最前面拦截非法写入
        if (GlobalConfig.IsDemo && level > 3)
        {
            // A rejected demo write returns silently, with no event and no log.
            return;
        }

        int hardMax = GlobalConfig.GetBuildingHardMaxLevel();
        // Only upper bounds are checked, so zero or negative levels are stored as given.
        if (level > hardMax)
        {
            Debug.LogWarning($"[PlayerDataManager] SetBuildingLevel 收到非法等级 {building}:{level}，上限 {hardMax}，已拒绝");
            return;
        }

        PlayerData.BuildingLevels[building] = level;
        // The event fires only after a write that passed both limits.
        EventManager.Instance.InvokeEvent(EventType.UpdateBuildingLevel);
    }

    /// <summary>
    /// 获取建筑最大等级上限（档珠只提高此值，不自动升级建筑）
    /// </summary>
    public int GetBuildingMaxLevel(cfg.Camp.BuildingType building)
    {
        // A missing entry reads as 0. CheckBuildingPassLevelCap requires the next level to be at
        // or below this value, so a building with no entry cannot pass that check.
        return PlayerData.BuildingMaxLevels.GetValueOrDefault(building, 0);
    }

    /// <summary>
    /// 设置建筑最大等级上限（使用档珠时调用）
    /// </summary>
    public void SetBuildingMaxLevel(cfg.Camp.BuildingType building, int maxLevel)
    {
        // demo 版建筑最高只能到 3 级
        if (GlobalConfig.IsDemo && maxLevel > 3)
        {
            return;
        }

        // Unlike SetBuildingLevel, there is no hard-max check and no event.
        PlayerData.BuildingMaxLevels[building] = maxLevel;
    }

    /// <summary>
    /// 检查建筑是否可以升级（通关检查 + 材料检查）
    /// </summary>
    public bool CanBuildingUpgrade(cfg.Camp.BuildingType building)
    {
        // The level-cap check runs first, and the materials check is skipped when it fails.
        return CheckBuildingPassLevelCap(building) && CheckBuildingUpgradeHasMaterials(building);
    }

    /// <summary>
    /// 检查建筑是否通关（纯判断，无副作用）
    /// </summary>
    public bool CheckBuildingPassLevelCap(cfg.Camp.BuildingType building)
    {
        if (GlobalConfig.IsDemo && GetBuildingLevel(building) >= 3)
        {
            return false;
        }

        // The upgrade row is looked up by the next level alone, so every building type reads the
        // same row for a given level. For example, level 2 with max 3 looks up row 3, and 3 ≤ 3
        // passes; with max 2 it fails.
        BuildingUpgradeDetail buildingDetail = LubanManager.Instance.GetBuildingUpgradeDetail(GetBuildingLevel(building) + 1);
        // A null row means the table has no next level, which blocks the upgrade.
        if (buildingDetail == null || buildingDetail.Level > GetBuildingMaxLevel(building)) return false;
        return true;
    }

    /// <summary>
    /// 检查建筑升级材料（纯判断，无副作用）
    /// </summary>
    public bool CheckBuildingUpgradeHasMaterials(cfg.Camp.BuildingType building)
    {
        // Uses the same next-level row as CheckBuildingPassLevelCap. It only compares costs and
        // deducts nothing.
        BuildingUpgradeDetail buildingDetail = LubanManager.Instance.GetBuildingUpgradeDetail(GetBuildingLevel(building) + 1);
        if (buildingDetail == null) return false;

        // Wood and stone are compared against the row's wood and stone costs respectively.
        if (ItemManager.Instance.GetMaterialQuantity((int)ThinginType.Wood) < buildingDetail.WoodCost) return false;
        if (ItemManager.Instance.GetMaterialQuantity((int)ThinginType.Rock) < buildingDetail.StoneCost) return false;
        // Compares against the gold balance through the GoldCurrency property.
        if (GoldCurrency < buildingDetail.GoldCost) return false;
        // Each extra material must be held in at least its listed number. The first shortage
        // returns false.
        foreach (UpgradeMaterial material in buildingDetail.ExtraCost)
        {
            if (ItemManager.Instance.GetMaterialQuantity(material.Id) < material.Num) return false;
        }
        return true;
    }

    /// <summary>
    /// 当前经验货币（只读属性，所有修改必须走 AddExp/MinusExp）
    /// </summary>
    public double ExperienceCurrency
    {
        // Reads and writes go straight to PlayerData; the private setter keeps outside code on the
        // Add and Minus methods.
        get => PlayerData.ExperienceCurrency;
        private set => PlayerData.ExperienceCurrency = value;
    }

    /// <summary>
    /// 当前金币货币（只读属性，所有修改必须走 AddGold/MinusGold）
    /// </summary>
    public double GoldCurrency
    {
        get => PlayerData.GoldCurrency;
        private set => PlayerData.GoldCurrency = value;
    }

    /// <summary>
    /// 增加金币（带事件通知 + 成就检测）
    /// </summary>
    public void AddGold(double amount)
    {
        // A negative amount lowers gold but is not added to TotalGoldGain. Both achievement checks
        // run on every positive call once the total passes them. For example, a total of 999,000
        // plus 2,000 gives 1,001,000, which meets the first threshold.
        PlayerData.GoldCurrency += amount;
        if (amount > 0)
        {
            PlayerData.TotalGoldGain += amount;
            if (PlayerData.TotalGoldGain >= 1e6)
                SteamManager.UnlockAchievement("ARH_EARN_GOLD_1");
            if (PlayerData.TotalGoldGain >= 1e11)
                SteamManager.UnlockAchievement("ARH_EARN_GOLD_2");
        }
        // The payload carries the amount as passed, even if it is zero or negative.
        // RefreshGoldCurrency is raised before GainGold.
        var eventData = new Dictionary<string, object> { { "Amount", amount } };
        EventManager.Instance.InvokeEvent(EventType.RefreshGoldCurrency);
        EventManager.Instance.InvokeEvent(EventType.GainGold, eventData);
    }

    /// <summary>
    /// 静默增加金币（总量 + 成就，但不触发任何 UI 事件）
    /// </summary>
    public void AddGoldSilent(double amount)
    {
        // Unlike AddGold, a zero amount returns early. Otherwise the gold and achievement logic
        // matches AddGold, with no events.
        if (amount == 0) return;
        PlayerData.GoldCurrency += amount;
        if (amount > 0)
        {
            PlayerData.TotalGoldGain += amount;
            if (PlayerData.TotalGoldGain >= 1e6)
                SteamManager.UnlockAchievement("ARH_EARN_GOLD_1");
            if (PlayerData.TotalGoldGain >= 1e11)
                SteamManager.UnlockAchievement("ARH_EARN_GOLD_2");
        }
    }

    /// <summary>
    /// 减少金币
    /// </summary>
    public void MinusGold(int amount)
    {
        // Subtracts without comparing to the balance, so the result can fall below zero.
        // CheckBuildingUpgradeHasMaterials is one place that compares gold with a cost first.
        PlayerData.GoldCurrency -= amount;
        var eventData = new Dictionary<string, object> { { "Amount", amount } };
        EventManager.Instance.InvokeEvent(EventType.RefreshGoldCurrency);
        EventManager.Instance.InvokeEvent(EventType.UseGold, eventData);
    }

    /// <summary>
    /// 增加经验（带事件通知）
    /// </summary>
    public void AddExp(double amount)
    {
        // No zero check and no floor; events fire for any amount, with RefreshExpCurrency raised
        // before GainExperience.
        PlayerData.ExperienceCurrency += amount;
        var eventData = new Dictionary<string, object> { { "Amount", amount } };
        EventManager.Instance.InvokeEvent(EventType.RefreshExpCurrency);
        EventManager.Instance.InvokeEvent(EventType.GainExperience, eventData);
    }

    /// <summary>
    /// 静默增加经验（仅更新总量，不触发任何 UI 事件）
    /// </summary>
    public void AddExpSilent(double amount)
    {
        // A zero amount returns early; no events in either case.
        if (amount == 0) return;
        PlayerData.ExperienceCurrency += amount;
    }

    /// <summary>
    /// 减少经验
    /// </summary>
    public void MinusExp(double amount)
    {
        // Can drive experience below zero, since no balance check is made.
        PlayerData.ExperienceCurrency -= amount;
        var eventData = new Dictionary<string, object> { { "Amount", amount } };
        EventManager.Instance.InvokeEvent(EventType.RefreshExpCurrency);
        EventManager.Instance.InvokeEvent(EventType.UseExperience, eventData);
    }
    /// <summary>
    /// 解锁地图
    /// </summary>
    public void UnlockMap(int index)
    {
        // Repeated unlocks return here, so the waiting list and the UnlockStage event see each map
        // only once per unlock.
        if (GetMapUnlockState(index))
            return;

        PlayerData.MapUnlockState[index] = true;
        UnlockStageWaitingList.Add(index);
        EventManager.Instance.InvokeEvent(EventType.UnlockStage);
    }
    /// <summary>
    /// 锁定地图
    /// </summary>
    public void LockMap(int index)
    {
        // Writes false without touching UnlockStageWaitingList and without raising an event.
        PlayerData.MapUnlockState[index] = false;
    }
    /// <summary>
    /// 获取关卡解锁状态
    /// </summary>
    public bool GetMapUnlockState(int map)
    {
        // A missing key reads as locked.
        return PlayerData.MapUnlockState.TryGetValue(map, out bool result) && result;
    }
    /// <summary>
    /// 记录进入地图
    /// </summary>
    public void EnterMap(int map)
    {
        // Once a map is marked entered it stays entered; this method never clears the flag.
        if (PlayerData.MapEnterState.ContainsKey(map) && PlayerData.MapEnterState[map] == true)
            return;

        PlayerData.MapEnterState[map] = true;
    }
    /// <summary>
    /// 获取是否进入当前地图
    /// </summary>
    public bool GetEnterMapState(int map)
    {
        return PlayerData.MapEnterState.TryGetValue(map, out bool result) && result;
    }
    /// <summary>
    /// 地图完成阶段
    /// </summary>
    public void UpdateMapStage(int map, float progress)
    {
        // Progress can be overwritten, even lowered, until it reaches 1, and is frozen after that.
        // For example, 0.6 then 0.4 stores 0.4, but 1.0 then 0.5 keeps 1.0.
        if (PlayerData.MapCompleteState.ContainsKey(map) && PlayerData.MapCompleteState[map] >= 1)
            return;

        PlayerData.MapCompleteState[map] = progress;
    }

    /// <summary>
    /// 设置地图结界状态
    /// </summary>
    public void SetMapClearState(int map, bool status)
    {
        // Once true, the clear state is frozen. False can still be written over a missing or false
        // entry, and RefreshBattleState fires on every accepted write, including false.
        if (PlayerData.MapClearState.ContainsKey(map) && PlayerData.MapClearState[map] == true)
            return;

        PlayerData.MapClearState[map] = status;
        EventManager.Instance.InvokeEvent(EventType.RefreshBattleState);
    }

    /// <summary>
    /// 获取地图进度
    /// </summary>
    public float GetMapProgress(int map)
    {
        float result;
        // A missing key leaves the out value at 0f, which is returned.
        PlayerData.MapCompleteState.TryGetValue(map, out result);
        return result;
    }

    /// <summary>
    /// 获取地图结界状态
    /// </summary>
    public bool GetMapClearState(int map)
    {
        return PlayerData.MapClearState.TryGetValue(map, out bool result) && result;
    }

    /// <summary>
    /// 获取地图完成状态
    /// </summary>
    public bool GetMapCompleteState(int map)
    {
        // Complete means stored progress of at least 1, matching the freeze rule in
        // UpdateMapStage.
        return PlayerData.MapCompleteState.TryGetValue(map, out float result) && result >= 1;
    }

    /// <summary>
    /// 完成关卡挑战
    /// </summary>
    public void CompleteStageBoss(int map)
    {
        // 地图挑战完成后，开始挑战战塔
        if (!GlobalConfig.IsDemo && map == GlobalConfig.MAX_CHAPTER)
        {
            // The tower block runs before the repeat guard below, so every call for MAX_CHAPTER
            // outside demo raises UnlockTower. TowerProgress only moves from zero or below up to
            // 1, keeping any higher progress.
            if (PlayerData.TowerProgress <= 0)
            {
                PlayerData.TowerProgress = 1;
            }
            EventManager.Instance.InvokeEvent(EventType.UnlockTower);
        }


        // Later steps run only the first time a map's boss is recorded.
        if (PlayerData.MapBossCompleteState.ContainsKey(map) && PlayerData.MapBossCompleteState[map])
            return;

        PlayerData.MapBossCompleteState[map] = true;
        // Progress moves to the next chapter, capped at MAX_CHAPTER, and never goes down. For
        // example, with MAX_CHAPTER 30 and progress 3, map 5 gives 6, and map 30 gives 30.
        PlayerData.StageProgress = Math.Max(PlayerData.StageProgress, Math.Min(map + 1, GlobalConfig.MAX_CHAPTER));
        EventManager.Instance.InvokeEvent(EventType.RefreshBattleState);

        // Demo：提示加入愿望单
        if (GlobalConfig.IsDemo)
        {
            EventManager.Instance.InvokeEvent(EventType.ShowWishListReminder);
        }

        // 检查区域解锁成就
        int area = GetChapterArea(map);
        if (area == 5 && IsAreaAllBossCompleted(5))
        {
            SteamManager.UnlockAchievement("ARH_MAP_COMPLETE_1");
        }
        else if (area == 10 && IsAreaAllBossCompleted(10))
        {
            SteamManager.UnlockAchievement("ARH_MAP_COMPLETE_2");
        }
        else if (area == 15 && IsAreaAllBossCompleted(15))
        {
            SteamManager.UnlockAchievement("ARH_MAP_COMPLETE_3");
        }
    }

    /// <summary>
    /// 获取完成的关卡列表
    /// </summary>
    public List<int> GetCompleteStageBossList()
    {
        // Only keys with true values are listed, in the dictionary's enumeration order.
        return PlayerData.MapBossCompleteState.Where(kvp => kvp.Value).Select(kvp => kvp.Key).ToList();
    }
    /// <summary>
    /// 获取关卡完成状态
    /// </summary>
    public bool GetStageBossCompleteState(int map)
    {
        return PlayerData.MapBossCompleteState.TryGetValue(map, out bool result) && result;
    }

    /// <summary>
    /// 完成关卡噩梦挑战
    /// </summary>
    public void CompleteStageHell(int map)
    {
        // Repeat completions return here, so RefreshBattleState fires only on the first.
        if (PlayerData.MapHellCompleteState.ContainsKey(map) && PlayerData.MapHellCompleteState[map])
            return;

        PlayerData.MapHellCompleteState[map] = true;
        EventManager.Instance.InvokeEvent(EventType.RefreshBattleState);
    }

    /// <summary>
    /// 获取噩梦挑战完成状态
    /// </summary>
    public bool GetStageHellCompleteState(int map)
    {
        // 区域 0：无噩梦，始终返回 true
        var chapterDetail = LubanManager.Instance.GetChapterDetail(map);
        // Chapters in area 0 always count as hell-completed, whatever is stored.
        if (chapterDetail.Area == 0)
            return true;
        return PlayerData.MapHellCompleteState.TryGetValue(map, out bool result) && result;
    }

    /// <summary>
    /// 获取总拍卖记录
    /// </summary>
    public int GetTotalAuctionPurchases()
    {
        return PlayerData.TotalAuctionPurchases;
    }

    /// <summary>
    /// 增加购买次数
    /// </summary>
    public void IncrementAuctionPurchases()
    {
        PlayerData.TotalAuctionPurchases++;
    }

    /// <summary>
    /// 获取某章节所属区域
    /// </summary>
    public int GetChapterArea(int chapterId)
    {
        // Returns -1 when the chapter has no config row.
        return LubanManager.Instance.GetChapterDetail(chapterId)?.Area ?? -1;
    }

    /// <summary>
    /// 判断某区域所有关卡 Boss 是否已击破
    /// </summary>
    public bool IsAreaAllBossCompleted(int area)
    {
        var chapters = LubanManager.Instance.GetAllChapterDetails().FindAll(c => c.Area == area);
        // An area with no chapters reports false rather than the true that TrueForAll gives on an
        // empty list.
        if (chapters.Count == 0) return false;
        return chapters.TrueForAll(c => GetStageBossCompleteState(c.IdChapter));
    }

    /// <summary>
    /// 判断某区域噩梦挑战是否已解锁（同区域全部击破）
    /// </summary>
    public bool IsAreaHellUnlocked(int area)
    {
        // Hell for an area opens exactly when all its bosses are done.
        return IsAreaAllBossCompleted(area);
    }

    /// <summary>
    /// 判断某区域所有关卡噩梦挑战是否全部通关
    /// </summary>
    public bool IsAreaAllHellCompleted(int area)
    {
        var chapters = LubanManager.Instance.GetAllChapterDetails().FindAll(c => c.Area == area);
        if (chapters.Count == 0) return false;
        // Area 0 chapters pass automatically because of the rule in GetStageHellCompleteState.
        return chapters.TrueForAll(c => GetStageHellCompleteState(c.IdChapter));
    }

    /// <summary>
    /// 判断某区域噩梦达成首领奖励是否已被领取
    /// </summary>
    public bool IsAreaHellRewardClaimed(int area)
    {
        // The area number itself is looked up in PlayerSkillIds, so the claim is recorded as an
        // entry in the skill list.
        return PlayerData.PlayerSkillIds.Contains(area);
    }

    /// <summary>
    /// 获取某区域噩梦进度显示（如 "1/5"）
    /// </summary>
    public string GetAreaHellProgress(int area)
    {
        var chapters = LubanManager.Instance.GetAllChapterDetails().FindAll(c => c.Area == area);
        if (chapters.Count == 0) return "0/0";
        // Example: an area with 5 chapters, 2 of them hell-completed, yields "2/5".
        int completedCount = chapters.Count(c => GetStageHellCompleteState(c.IdChapter));
        return $"{completedCount}/{chapters.Count}";
    }

    /// <summary>
    /// 确保 follower 至少达到前一章 Boss 的解锁阈值
    /// </summary>
    public void EnsureFollowerAtLeastPreviousChapterBossUnlocked()
    {
        int currentChapter = PlayerData.StageProgress;
        // At chapter 1 or below there is no previous boss, so there is no floor to apply.
        if (currentChapter <= 1)
        { return; }

        int previousChapter = currentChapter - 1;
        var previousBossDetail = LubanManager.Instance.GetChapterBossDetail(previousChapter);
        if (previousBossDetail == null)
        { return; }

        // Only raises followers, never lowers them. For example, at progress 4 with a chapter 3
        // boss threshold of 1000, followers of 800 become 1000 and RefreshFollower fires.
        if (PlayerData.Follower < previousBossDetail.UnLockFans)
        {
            PlayerData.Follower = previousBossDetail.UnLockFans;
            EventManager.Instance.InvokeEvent(EventType.RefreshFollower);
        }
    }
    /// <summary>
    /// 添加关注数（上限为当前章节 UnLockFans）
    /// </summary>
    public void AddFollower(double amount)
    {
        // The cap is the boss threshold of the current StageProgress chapter; with no boss row
        // there is no cap.
        var currentBossDetail = LubanManager.Instance.GetChapterBossDetail(PlayerData.StageProgress);
        double target = PlayerData.Follower + amount;
        if (currentBossDetail != null)
        {
            target = Math.Min(target, currentBossDetail.UnLockFans);
        }
        // The inner Max keeps followers from ever decreasing, and the outer Max floors at 0.
        // Example: 900 plus 300 with a cap of 1000 gives 1000. A negative amount keeps 900, and a
        // stored 1200 above a cap of 1000 stays 1200.
        PlayerData.Follower = Math.Max(0, Math.Max(PlayerData.Follower, target));
        var eventData = new Dictionary<string, object> { { "Amount", amount } };
        // Both events fire even when nothing changed, and the payload is the requested amount, not
        // the amount applied.
        EventManager.Instance.InvokeEvent(EventType.GainFollower, eventData);
        EventManager.Instance.InvokeEvent(EventType.RefreshFollower);
    }

    /// <summary>
    /// 当前关注数（只读属性，所有修改必须走 AddFollower）
    /// </summary>
    public double Follower => PlayerData.Follower;

    /// <summary>
    /// 获取/设置人物头衔等级（同时通知 UI）
    /// 自动拦截 demo 版最高限制为 3，覆盖所有写入通路
    /// </summary>
    public int TitleLevel
    {
        get => PlayerData.TitleLevel;
        // A rejected demo write returns without an event. Accepted values are not otherwise
        // range-checked.
        set
        {
            // demo 版头衔最高只能到 3，在最前面拦截非法写入
            if (GlobalConfig.IsDemo && value > 3)
            {
                return;
            }
            PlayerData.TitleLevel = value;
            EventManager.Instance.InvokeEvent(EventType.RefreshTitle);
        }
    }
    /// <summary>
    /// 获取任务完成时间
    /// </summary>
    public DateTime GetQuestCompleteTime(int questId)
    {
        // DateTime.MinValue stands for "no completion recorded".
        if (!PlayerData.QuestCompleteTime.TryGetValue(questId, out DateTime completeTime))
            return DateTime.MinValue;
        return completeTime;
    }

    /// <summary>
    /// 获取任务完成状态
    /// </summary>
    public bool GetQuestCompleteState(int questId)
    {
        return PlayerData.QuestCompleteState.TryGetValue(questId, out bool result) && result;
    }

    /// <summary>
    /// 设置最大队伍数量（同时通知 UI）
    /// </summary>
    public void SetMaxTeamNumber(int amount)
    {
        // Stored without validation; RefreshTeamNum fires on every call.
        PlayerData.MaxTeamNumber = amount;
        EventManager.Instance.InvokeEvent(EventType.RefreshTeamNum);
    }

    /// <summary>
    /// 获取额外小队成本
    /// </summary>
    public int GetTeamCost()
    {
        return PlayerData.TeamCost;
    }

    /// <summary>
    /// 设置额外小队成本
    /// </summary>
    public void SetTeamCost(int cost)
    {
        // Stored without validation and without an event.
        PlayerData.TeamCost = cost;
    }

    /// <summary>
    /// 获取战塔关卡状态 0=当前 1=锁定 2=已通关
    /// </summary>
    public int GetTowerLevelState(int tower)
    {
        // TowerProgress is the current level. Example with progress 5: tower 3 returns 2, tower 5
        // returns 0 and tower 7 returns 1.
        if (PlayerData.TowerProgress > tower)
            return 2;
        else if (PlayerData.TowerProgress == tower)
            return 0;
        else
            return 1;
    }

    /// <summary>
    /// 完成战塔关卡
    /// </summary>
    public void CompleteTowerLevel(int level)
    {
        // Demo builds never record tower progress.
        if (GlobalConfig.IsDemo) return;
        // Assigned without comparison, so completing a lower level moves progress back. For
        // example, progress 10 becomes 4 after completing level 3.
        PlayerData.TowerProgress = level + 1;

        // 检查战塔成就
        if (PlayerData.TowerProgress >= 101)
        {
            SteamManager.UnlockAchievement("ARH_TOWER_COMPLETE_1");
        }

        if (PlayerData.TowerProgress >= 201)
        {
            SteamManager.UnlockAchievement("ARH_TOWER_COMPLETE_2");
        }

        if (PlayerData.TowerProgress >= 301)
        {
            SteamManager.UnlockAchievement("ARH_TOWER_COMPLETE_3");
        }
    }

    /// <summary>
    /// 处理关卡首领通关解锁
    /// </summary>
    public void HandleBossCompleteUnlock(int chapterId)
    {
        // The next map is unlocked first (raising UnlockStage), then the boss is recorded (raising
        // RefreshBattleState). The last chapter has no next map.
        if (chapterId < GlobalConfig.MAX_CHAPTER)
            UnlockMap(chapterId + 1);

        CompleteStageBoss(chapterId);
    }

    /// <summary>
    /// 获取当前关卡完成度（原值）
    /// </summary>
    public double GetCurrentChapterCompletion(int chapterId)
    {
        var currentBossDetail = LubanManager.Instance.GetChapterBossDetail(chapterId);

        if (currentBossDetail == null)
            return 0;

        // 获取上一关卡解锁的关注总数
        long previousUnlockFans = 0;
        // The first chapter starts from zero followers.
        if (chapterId > 1)
        {
            var previousBossDetail = LubanManager.Instance.GetChapterBossDetail(chapterId - 1);
            if (previousBossDetail != null)
            {
                previousUnlockFans = previousBossDetail.UnLockFans;
            }
        }

        // 计算当前完成度
        double currentProgress = PlayerData.Follower - previousUnlockFans;
        // The span between the previous and current thresholds is the amount this chapter needs.
        float totalRequiredForCurrent = currentBossDetail.UnLockFans - previousUnlockFans;

        // 计算完成比例
        double completion = totalRequiredForCurrent > 0 ? currentProgress / totalRequiredForCurrent : 0;
        // A span of zero or less yields 0. The ratio is clamped to 0..1 and then rounded to two
        // decimals. Example: thresholds 1000 and 3000 with 2337 followers give 1337/2000 = 0.6685,
        // shown as 0.67.
        completion = completion > 1 ? 1 : completion;
        completion = completion < 0 ? 0 : completion;

        // 计算显示数值
        return Math.Round(completion * 100) / 100;
    }

    /// <summary>
    /// 显示当前关卡的完成度 (格式: "已完成数量/总数量")
    /// </summary>
    public string GetChapterCompletionDisplay(int chapterId)
    {
        // 获取当前关卡详情 
        var currentBossDetail = LubanManager.Instance.GetChapterBossDetail(chapterId);

        if (currentBossDetail == null)
        {
            return "0/0";
        }

        // 计算已完成数量
        double currentCompleted = PlayerData.Follower;

        // 获取总需求数量
        long totalRequired = currentBossDetail.UnLockFans;

        // 返回格式化字符串 (已完成/总数量)
        return $"{currentCompleted}/{totalRequired}";
    }

    /// <summary>
    /// 显示当前关卡的完成百分比 (格式: "X%")
    /// </summary>
    public string GetChapterCompletionPercent(int chapterId)
    {
        // 获取当前关卡详情 
        var currentBossDetail = LubanManager.Instance.GetChapterBossDetail(chapterId);

        if (currentBossDetail == null)
        {
            return "0%";
        }

        // 计算已完成数量
        double currentCompleted = PlayerData.Follower;

        // 获取总需求数量
        long totalRequired = currentBossDetail.UnLockFans;

        // 计算完成百分比并返回格式化字符串
        return $"{math.min(100, currentCompleted / totalRequired * 100):F0}%";
    }

    /// <summary>
    /// 检查战塔功能是否可用
    /// </summary>
    public bool IsTowerUnlocked()
    {
        // Demo builds never open the tower.
        if (GlobalConfig.IsDemo) return false;

        // 直接读取 MAX_CHAPTER 关的结界结算结果
        return GetMapClearState(GlobalConfig.MAX_CHAPTER);
    }

    /// <summary>
    /// 解锁职业类型并检查成就
    /// </summary>
    public void UnlockClass(int fighterId)
    {
        // Repeat unlocks return early, so the achievement checks run only when a class is newly
        // unlocked.
        if (PlayerData.ClassUnlockState.TryGetValue(fighterId, out bool isUnlocked) && isUnlocked)
            return;

        PlayerData.ClassUnlockState[fighterId] = true;

        // 检查是否解锁10种职业
        if (PlayerData.ClassUnlockState.Values.Count(x => x == true) >= 10)
        {
            SteamManager.UnlockAchievement("ARH_UNLOCK_CLASS");
        }

        // 检查是否解锁所有职业
        var allFighterDetails = LubanManager.Instance.GetAllCharacterDetails();
        bool allUnlocked = true;

        // Every configured character ID must be stored as true. With an empty detail list the flag
        // stays true.
        foreach (var fighterDetail in allFighterDetails)
        {
            if (!PlayerData.ClassUnlockState.TryGetValue(fighterDetail.IdChar, out bool isClassUnlocked) || !isClassUnlocked)
            {
                allUnlocked = false;
                break;
            }
        }

        if (allUnlocked)
        {
            SteamManager.UnlockAchievement("ARH_UNLOCK_ALL_CLASS");
        }
    }

    /// <summary>
    /// 获取职业类型解锁状态
    /// </summary>
    public bool GetClassUnlockState(int fighterId)
    {
        return PlayerData.ClassUnlockState.TryGetValue(fighterId, out bool result) && result;
    }

    /// <summary>
    /// 增加职业转职数
    /// </summary>
    public void AddJobChangeCount(int rank)
    {
        // A missing rank starts at 0 before the increment. The next two counters follow the same
        // pattern.
        if (!PlayerData.TotalJobChangeCount.ContainsKey(rank))
            PlayerData.TotalJobChangeCount[rank] = 0;
        PlayerData.TotalJobChangeCount[rank]++;
    }

    /// <summary>
    /// 获取职业转职数
    /// </summary>
    public int GetJobChangeCount(int rank)
    {
        // Unrecorded ranks read as 0.
        return PlayerData.TotalJobChangeCount.TryGetValue(rank, out int count) ? count : 0;
    }

    /// <summary>
    /// 增加职业解锁数
    /// </summary>
    public void AddJobUnlockCount(int rank)
    {
        if (!PlayerData.TotalClassUnlockRankCount.ContainsKey(rank))
            PlayerData.TotalClassUnlockRankCount[rank] = 0;
        PlayerData.TotalClassUnlockRankCount[rank]++;
    }

    /// <summary>
    /// 获取职业解锁数
    /// </summary>
    public int GetJobUnlockCount(int rank)
    {
        return PlayerData.TotalClassUnlockRankCount.TryGetValue(rank, out int count) ? count : 0;
    }

    /// <summary>
    /// 增加职业雇佣数
    /// </summary>
    public void AddMainClassRecruitCount(int mainClass)
    {
        if (!PlayerData.TotalMainClassUnlockCount.ContainsKey(mainClass))
            PlayerData.TotalMainClassUnlockCount[mainClass] = 0;
        PlayerData.TotalMainClassUnlockCount[mainClass]++;
    }

    /// <summary>
    /// 获取职业雇佣数
    /// </summary>
    public int GetMainClassRecruitCount(int mainClass)
    {
        return PlayerData.TotalMainClassUnlockCount.TryGetValue(mainClass, out int count) ? count : 0;
    }

    /// <summary>
    /// 解锁技能
    /// </summary>
    public void UnlockSkill(int skillId)
    {
        // Duplicates are ignored, so each ID appears at most once.
        if (PlayerData.PlayerSkillIds.Contains(skillId))
            return;

        PlayerData.PlayerSkillIds.Add(skillId);

        // 检查是否解锁所有技能
        int battleBuffCount = LubanManager.Instance.GetAllBattleBuffDetails().Count;
        // Compares only counts against the battle buff table, so any ID stored in the list,
        // including the area numbers used by IsAreaHellRewardClaimed, counts toward the total.
        if (PlayerData.PlayerSkillIds.Count >= battleBuffCount)
        {
            SteamManager.UnlockAchievement("ARH_UNLOCK_ALL_SKILL");
        }
    }

    /// <summary>
    /// 移除技能
    /// </summary>
    public void RemoveSkill(int skillId)
    {
        // No event fires, and removing a missing ID changes nothing.
        PlayerData.PlayerSkillIds.Remove(skillId);
    }

    /// <summary>
    /// 获取玩家技能列表
    /// </summary>
    public List<int> GetPlayerSkillIds()
    {
        // Returns the stored list itself, so changes made by a caller go straight into PlayerData.
        return PlayerData.PlayerSkillIds;
    }

    /// <summary>
    /// 获取是否首次进入战斗
    /// </summary>
    public bool GetIsFirstEnterBattle()
    {
        return PlayerData.IsFirstEnterBattle;
    }

    /// <summary>
    /// 设置是否首次进入战斗
    /// </summary>
    public void SetIsFirstEnterBattle(bool value)
    {
        PlayerData.IsFirstEnterBattle = value;
    }

    /// <summary>
    /// 获取是否首次进入关卡3
    /// </summary>
    public bool GetIsFirstEnterStage3()
    {
        return PlayerData.IsFirstEnterStage3;
    }

    /// <summary>
    /// 设置是否首次进入关卡3
    /// </summary>
    public void SetIsFirstEnterStage3(bool value)
    {
        PlayerData.IsFirstEnterStage3 = value;
    }

    /// <summary>
    /// 获取是否首次进入关卡2
    /// </summary>
    public bool GetIsFirstEnterStage2()
    {
        return PlayerData.IsFirstEnterStage2;
    }

    /// <summary>
    /// 设置是否首次进入关卡2
    /// </summary>
    public void SetIsFirstEnterStage2(bool value)
    {
        PlayerData.IsFirstEnterStage2 = value;
    }

    /// <summary>
    /// 获取装备自动入库设置
    /// </summary>
    public int GetAutoToBag()
    {
        // The stored integer is returned as is; this class gives its values no meaning.
        return PlayerData.AutoToBag;
    }

    /// <summary>
    /// 设置装备自动入库
    /// </summary>
    public void SetAutoToBag(int value)
    {
        PlayerData.AutoToBag = value;
    }

    /// <summary>
    /// 检查传说装备是否已解锁
    /// </summary>
    public bool IsLegendEquipUnlocked(int equipId)
    {
        // Equipment with no entry reads as locked.
        return PlayerData.LegendEquipUnlocked.TryGetValue(equipId, out bool isUnlocked) && isUnlocked;
    }
}
