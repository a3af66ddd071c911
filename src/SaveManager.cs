/*
 * Persists the whole game state to one JSON file per slot and rebuilds the singleton managers from
 * it. Saving pulls data from each manager, flattens the shop cart and auto-buy dictionaries into
 * parallel lists, serializes with Newtonsoft.Json and writes through a temp file that then
 * replaces the target. Loading reads and deserializes the same file, repairs older data (tower
 * progress, equipment rarity, title level, map unlocks), pushes each section into its manager and
 * raises EventType.LoadGame; a missing file, a read or parse failure, or a null result instead
 * resets every manager to empty and still raises the event. Battle resumes found on load are held
 * until a battle scene consumes them.
 */
using System.IO;
using UnityEngine;
using Newtonsoft.Json;
using System;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;
using System.Linq;
using cfg.Camp;
using cfg.Skill;
using cfg.Item;
using DG.Tweening.Plugins;
using cfg;
using SickDev.CrashSystem;
using UnityEngine.Playables;
using cfg.Passive;
using DG.Tweening;



public class SaveManager
{
    public void SaveData(int saveIndex)
    {
        SaveMainData(saveIndex);
    }

    public void LoadData(int saveIndex)
    {
        LoadMainData(saveIndex);
    }

    /// <summary>
    /// Manager snapshots are taken first, then the dictionary-shaped parts are rewritten as
    /// index-aligned lists before SaveData is built; on load RestoreShopCartFromSaveData and
    /// LoadAutoBuySelection receive these lists.
    /// </summary>
    private void SaveMainData(int saveIndex)
    {
        var shopSnapshot = ShopManager.Instance.GetSaveData();
        var dynamicStock = shopSnapshot.DynamicStock;
        var nextRefillGameMinutes = shopSnapshot.NextRefillGameMinutes;
        var shopCart = shopSnapshot.Cart;
        List<ShopBoardItemSaveData> shopBoardItems = ShopManager.Instance.GetBoardSaveData();
        ShopAuctionSaveData shopAuctionData = ShopManager.Instance.GetAuctionSaveData();
        int shopRefreshCount = ShopManager.Instance.GetShopRefreshCount();
        double shopNextResetMinutes = ShopManager.Instance.GetShopNextResetMinutes();

        // 自动购买选择 -> 拆成两个并行 List
        var autoBuyEntries = ShopManager.Instance.GetAutoBuySaveData();
        // Each index pairs a table id with its cost, e.g. entries (101, 50) and (205, 80) become
        // ids [101, 205] and costs [50, 80]; both lists must keep the same length and order.
        var shopAutoBuyTableIds = new List<int>(autoBuyEntries.Count);
        var shopAutoBuyCosts = new List<int>(autoBuyEntries.Count);
        foreach (var (tableId, cost) in autoBuyEntries)
        {
            shopAutoBuyTableIds.Add(tableId);
            shopAutoBuyCosts.Add(cost);
        }

        var tavernRecruitList = TavernManager.Instance.GetSaveData();
        var (configuredWines, activeWines) = TavernManager.Instance.GetWineSaveData();
        var autoRecruitSettings = TavernManager.Instance.GetAutoRecruitSettingsSaveData();
        int tavernRefreshCount = TavernManager.Instance.GetRefreshCount();
        double tavernNextResetMinutes = TavernManager.Instance.GetNextResetMinutes();
        var (deployStageIds, deployInfos) = ExploreManager.Instance.GetAllDeploysForSave();

        // Cart 拆并行表（与 shopAutoBuy* 同思路）
        var cartTableIds = new List<int>(shopCart.Count);
        // The cart key is a (tableId, cost) tuple and the value an amount, so {(101, 50): 3}
        // becomes ids [101], costs [50] and amounts [3].
        var cartCosts = new List<int>(shopCart.Count);
        var cartAmounts = new List<int>(shopCart.Count);
        foreach (var kvp in shopCart)
        {
            cartTableIds.Add(kvp.Key.Item1);
            cartCosts.Add(kvp.Key.Item2);
            cartAmounts.Add(kvp.Value);
        }

        var saveData = new SaveData
        {
            playerData = PlayerDataManager.Instance.PlayerData,
            FighterObjectDict = FighterManager.Instance.GetAllFighters(),
            AutoRecFightersList = FighterManager.Instance.GetAutoRecruitFighters(),
            TeamDict = FighterManager.Instance.GetAllTeam(),
            EquipmentObjects = ItemManager.Instance.GetAllEquipment(),
            TempStorageObject = ItemManager.Instance.GetAllTempStorageItems(),
            MaterialObjects = ItemManager.Instance.GetAllItem(),
            QuestSaveDatas = QuestManager.Instance.GetQuestSaveData(),
            ForgeQueueSaveDatas = ForgeManager.Instance.GetForgeQueueSaveData(),
            ShopDynamicStock = dynamicStock,
            ShopNextRefillGameMinutes = nextRefillGameMinutes,
            ShopCartTableIds = cartTableIds,
            ShopCartCosts = cartCosts,
            ShopCartAmounts = cartAmounts,
            TavernRecruitList = tavernRecruitList,
            TavernConfiguredWines = configuredWines,
            TavernActiveWines = activeWines,
            TavernRefreshCount = tavernRefreshCount,
            TavernNextResetMinutes = tavernNextResetMinutes,
            AutoRecruitSettings = autoRecruitSettings,
            ShopBoardItems = shopBoardItems,
            ShopAuctionData = shopAuctionData,
            ShopRefreshCount = shopRefreshCount,
            ShopNextResetMinutes = shopNextResetMinutes,
            ShopAutoBuyTableIds = shopAutoBuyTableIds,
            ShopAutoBuyCosts = shopAutoBuyCosts,
            ExploreDeployStages = deployStageIds,
            ExploreDeployInfos = deployInfos,

            BattleResumeDatas = GlobalStageManager.Instance.GetBattleResumeSaveData()
        };

        // Only the disk write below is wrapped; an exception from serialization propagates without
        // the SaveManager log line.
        string json = JsonConvert.SerializeObject(saveData, Formatting.Indented);
        // With GetFilePath, slot 2 writes to <persistentDataPath>/Save2.json_main, and the temp
        // file is Save2.json_main.tmp.
        string filePath = GetFilePath(saveIndex) + "_main";

        try
        {
            WriteAtomicJson(filePath, json);
        }
        catch (Exception e)
        {
            Debug.LogError($"[SaveManager] SaveMainData failed for saveIndex={saveIndex}: {e}");
            // Rethrown after logging so the caller learns that the save did not reach disk.
            throw;
        }
    }

    /// <summary>
    /// 原子写盘：先写到 {path}.tmp 并 Flush(Write-Through)，再用 File.Replace 覆盖
    /// 目标文件。进程在中途被杀时磁盘上仍有完整的旧文件可供读取。
    /// </summary>
    private static void WriteAtomicJson(string mainFilePath, string json)
    {
        string tmpPath = mainFilePath + ".tmp";
        // FileMode.Create truncates any temp file left by an interrupted save, and FileShare.None
        // keeps other handles off it while it is written.
        using (var fs = new FileStream(
                   tmpPath,
                   FileMode.Create,
                   FileAccess.Write,
                   FileShare.None))
        {
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(json);
            fs.Write(bytes, 0, bytes.Length);
            // Write-Through：同时刷缓冲区和底层存储
            fs.Flush(flushToDisk: true);
        }

        // mainFilePath 可能尚未存在（首次存档），此时 File.Replace 会抛 FileNotFoundException，
        // 退化为 File.Move。
        try
        {
            // With a null backup name, no copy of the old file is kept.
            System.IO.File.Replace(tmpPath, mainFilePath, destinationBackupFileName: null);
        }
        catch (System.IO.FileNotFoundException)
        {
            System.IO.File.Move(tmpPath, mainFilePath);
        }
        catch (System.PlatformNotSupportedException)
        {
            // 平台不支持 File.Replace，降级到 File.Move（先删除目标再 move）
            if (System.IO.File.Exists(mainFilePath))
            {
                System.IO.File.Delete(mainFilePath);
            }
            System.IO.File.Move(tmpPath, mainFilePath);
        }
    }

    /// <summary>
    /// Each path out of this method raises EventType.LoadGame once, whether data was restored or
    /// the managers were reset to empty. Sections are applied in a fixed order: player data,
    /// fighters and teams, items and forge, quests, shop, tavern, explore, pending battles, then
    /// migrations on the loaded profile.
    /// </summary>
    private void LoadMainData(int saveIndex)
    {
        // Reset before each load: a scene without pending resume data must not reuse
        // battles restored by a previous save.
        PendingBattleResumeDatas = new List<BattleResumeSaveData>();
        string filePath = GetFilePath(saveIndex) + "_main";
        if (File.Exists(filePath))
        {
            string json;
            try
            {
                json = File.ReadAllText(filePath);
            }
            catch (Exception e)
            {
                Debug.LogError($"[SaveManager] LoadMainData 读盘失败 saveIndex={saveIndex}: {e}。重置为空档。");
                ResetAllManagersToEmptyState();
                EventManager.Instance.InvokeEvent(EventType.LoadGame);
                return;
            }

            SaveData data;
            try
            {
                // Fields absent from older JSON stay null, which is why most sections below are
                // null-coalesced to empty collections before they reach a manager.
                data = JsonConvert.DeserializeObject<SaveData>(json);
            }
            catch (Exception e)
            {
                Debug.LogError($"[SaveManager] LoadMainData 反序列化失败 saveIndex={saveIndex}: {e}。文件可能已损坏，重置为空档。");
                ResetAllManagersToEmptyState();
                EventManager.Instance.InvokeEvent(EventType.LoadGame);
                return;
            }

            if (data == null)
            {
                Debug.LogError($"[SaveManager] LoadMainData 反序列化结果为 null saveIndex={saveIndex}。重置为空档。");
                ResetAllManagersToEmptyState();
                EventManager.Instance.InvokeEvent(EventType.LoadGame);
                return;
            }

            PlayerDataManager.Instance.PlayerData = data.playerData;
            // A value of 0 or below, e.g. from a save written without this field, becomes 1 before
            // RefreshAllData runs.
            if (PlayerDataManager.Instance.PlayerData.TowerProgress <= 0)
            {
                PlayerDataManager.Instance.PlayerData.TowerProgress = 1;
                Debug.LogWarning("存档中 TowerProgress 缺失或无效，已重置为 1");
            }
            PlayerDataManager.Instance.RefreshAllData();

            FighterManager.Instance.SetAllFighters(data.FighterObjectDict ?? new Dictionary<string, FighterObject>());
            FighterManager.Instance.SetAutoRecruitFighters(data.AutoRecFightersList ?? new List<FighterObject>());
            FighterManager.Instance.SetAllTeam(data.TeamDict ?? new Dictionary<string, FighterTeam>());
            // Runs after both fighters and teams are set, so the team cleanup sees the loaded
            // roster.
            FighterManager.Instance.ResetBattleTeamsToIdle();
            FighterManager.Instance.CleanInvalidFightersFromTeams();

            // Repairs run before the lists go to ItemManager, so it only receives corrected
            // objects; a null list is skipped here and replaced by an empty one on the next lines.
            MigrateMythicRarityOnLoad(data.EquipmentObjects);
            MigrateMythicRarityOnLoad(data.TempStorageObject);
            ItemManager.Instance.SetAllEquipment(data.EquipmentObjects ?? new List<EquipmentObject>());
            ItemManager.Instance.SetAllTempStorageItems(data.TempStorageObject ?? new List<EquipmentObject>());
            ItemManager.Instance.SetAllItem(data.MaterialObjects ?? new Dictionary<int, double>());
            ForgeManager.Instance.LoadForgeQueue(data.ForgeQueueSaveDatas ?? new List<ForgeQueueSaveData>());
            QuestManager.Instance.SetQuestSaveData(data.QuestSaveDatas ?? new List<QuestSaveData>());

            // The cart arrives as parallel lists and is rebuilt into the (tableId, cost)
            // dictionary; the refill time falls back to 0 when it is absent.
            ShopManager.Instance.LoadFromSave(
                data.ShopDynamicStock ?? new Dictionary<int, int>(),
                ResolveShopNextRefillGameMinutes(data),
                RestoreShopCartFromSaveData(data));
            ShopManager.Instance.LoadBoardFromSave(data.ShopBoardItems ?? new List<ShopBoardItemSaveData>());
            ShopManager.Instance.LoadAuctionFromSave(data.ShopAuctionData ?? new ShopAuctionSaveData());
            ShopManager.Instance.LoadShopRefreshCount(data.ShopRefreshCount, data.ShopNextResetMinutes);
            // The two auto-buy lists are passed as stored, null included; the reset path passes
            // null for both as well.
            ShopManager.Instance.LoadAutoBuySelection(data.ShopAutoBuyTableIds, data.ShopAutoBuyCosts);
            TavernManager.Instance.LoadFromSave(data.TavernRecruitList ?? new List<FighterObject>());
            TavernManager.Instance.LoadWineSaveData(data.TavernConfiguredWines, data.TavernActiveWines);
            TavernManager.Instance.LoadRefreshCount(data.TavernRefreshCount, data.TavernNextResetMinutes);
            TavernManager.Instance.LoadAutoRecruitSettings(data.AutoRecruitSettings ?? new List<RecruitSettingSaveData>());
            ExploreManager.Instance.LoadFromSave(data.ExploreDeployStages ?? new List<int>(), data.ExploreDeployInfos ?? new List<ExploreDeployInfo>());

            // PlayerData.ActiveBattles is authoritative when it holds entries. The legacy
            // top-level BattleResumeDatas remains a fallback for older saves.
            PendingBattleResumeDatas = GlobalStageManager.Instance.GetPlayerDataActiveBattlesAsResume();
            // The fallback applies only when the profile yields no battles and the save's own list
            // is non-empty; otherwise the list stays as returned.
            if (PendingBattleResumeDatas.Count == 0 && data.BattleResumeDatas != null && data.BattleResumeDatas.Count > 0)
            {
                PendingBattleResumeDatas = data.BattleResumeDatas;
            }

            // Migrate old saves (created before TransferSave was added)
            var playerData = PlayerDataManager.Instance.PlayerData;
            // The flag is set right after the check, so this migration runs at most once per
            // profile once the next save writes it back.
            if (!playerData.TransferSave)
            {
                var questStates = playerData.QuestCompleteState;
                bool q10321Completed = questStates.TryGetValue(10321, out var q10321s) && q10321s;
                bool hasLaterQuest = false;
                foreach (var kv in questStates)
                    if (kv.Key > 10321 && kv.Key >= 10000 && kv.Key < 20000) { hasLaterQuest = true; break; }
                // Only auto-upgrade if 10321 is completed and no later quest exists
                if (q10321Completed && !hasLaterQuest && PlayerDataManager.Instance.TitleLevel != 3)
                    PlayerDataManager.Instance.TitleLevel = 3;

                playerData.TransferSave = true;
            }

            // Runs on every successful load, after the quest migration, so stale unlock data is
            // corrected before listeners react to LoadGame.
            EnsureNextMapUnlocked(playerData);

            EventManager.Instance.InvokeEvent(EventType.LoadGame);
        }
        else
        {
            Debug.Log("文件 " + filePath + " 不存在，清空对应记录");
            ResetAllManagersToEmptyState();
            EventManager.Instance.InvokeEvent(EventType.LoadGame);
        }
    }

    /// <summary>
    /// Installs a new PlayerData with the same map unlock fix-up a loaded profile gets, then hands
    /// every manager empty collections, zero refresh counters and a refill time of 0. Null is
    /// passed for the auto-buy and wine lists, as a save without those fields would pass.
    /// PendingBattleResumeDatas is not touched here because LoadMainData clears it first.
    /// </summary>
    private void ResetAllManagersToEmptyState()
    {
        PlayerDataManager.Instance.PlayerData = new PlayerData();
        EnsureNextMapUnlocked(PlayerDataManager.Instance.PlayerData);
        PlayerDataManager.Instance.RefreshAllData();

        FighterManager.Instance.SetAllFighters(new Dictionary<string, FighterObject>());
        FighterManager.Instance.SetAutoRecruitFighters(new List<FighterObject>());
        FighterManager.Instance.SetAllTeam(new Dictionary<string, FighterTeam>());
        ItemManager.Instance.SetAllEquipment(new List<EquipmentObject>());
        ItemManager.Instance.SetAllTempStorageItems(new List<EquipmentObject>());
        ItemManager.Instance.SetAllItem(new Dictionary<int, double>());
        ForgeManager.Instance.LoadForgeQueue(new List<ForgeQueueSaveData>());
        QuestManager.Instance.SetQuestSaveData(new List<QuestSaveData>());
        ShopManager.Instance.LoadFromSave(new Dictionary<int, int>(), 0L,
            new Dictionary<(int tableId, int cost), int>());
        ShopManager.Instance.LoadBoardFromSave(new List<ShopBoardItemSaveData>());
        ShopManager.Instance.LoadAuctionFromSave(new ShopAuctionSaveData());
        ShopManager.Instance.LoadShopRefreshCount(0, 0d);
        ShopManager.Instance.LoadAutoBuySelection(null, null);
        TavernManager.Instance.LoadFromSave(new List<FighterObject>());
        TavernManager.Instance.LoadWineSaveData(null, null);
        TavernManager.Instance.LoadRefreshCount(0, 0d);
        TavernManager.Instance.LoadAutoRecruitSettings(new List<RecruitSettingSaveData>());
        ExploreManager.Instance.LoadFromSave(new List<int>(), new List<ExploreDeployInfo>());
    }

    /// <summary>
    /// Reads one slot's profile without changing any manager state; a missing file or a read or
    /// parse failure returns null.
    /// </summary>
    public PlayerData GetSavePlayerData(int saveIndex)
    {
        string playerFilePath = GetFilePath(saveIndex) + "_main";
        if (File.Exists(playerFilePath))
        {
            string json;
            try
            {
                json = File.ReadAllText(playerFilePath);
            }
            catch (Exception e)
            {
                Debug.LogError($"[SaveManager] GetSavePlayerData 读盘失败 saveIndex={saveIndex}: {e}");
                return null;
            }

            SaveData data;
            try
            {
                data = JsonConvert.DeserializeObject<SaveData>(json);
            }
            catch (Exception e)
            {
                Debug.LogError($"[SaveManager] GetSavePlayerData 反序列化失败 saveIndex={saveIndex}: {e}");
                return null;
            }

            if (data == null)
            {
                return null;
            }
            return data.playerData;
        }

        Debug.Log("文件 " + playerFilePath + " 不存在，无法加载数据");
        return null;
    }

    /// <summary>
    /// Null covers a missing file, a read or parse failure, and a save without a profile or battle
    /// list, so callers cannot tell these cases apart.
    /// </summary>
    public List<ActiveBattleSaveData> GetSaveActiveBattles(int saveIndex)
    {
        string playerFilePath = GetFilePath(saveIndex) + "_main";
        if (!File.Exists(playerFilePath))
        {
            return null;
        }

        string json;
        try
        {
            json = File.ReadAllText(playerFilePath);
        }
        catch (Exception e)
        {
            Debug.LogError($"[SaveManager] GetSaveActiveBattles 读盘失败 saveIndex={saveIndex}: {e}");
            return null;
        }

        try
        {
            var data = JsonConvert.DeserializeObject<SaveData>(json);
            return data?.playerData?.ActiveBattles;
        }
        catch (Exception e)
        {
            Debug.LogError($"[SaveManager] GetSaveActiveBattles 反序列化失败 saveIndex={saveIndex}: {e}");
            return null;
        }
    }

    /// <summary>
    /// Transfers pending resumes to the new battle scene without holding it across slots.
    /// </summary>
    public List<BattleResumeSaveData> ConsumePendingBattleResumeDatas()
    {
        // A second call returns an empty list, and the caller owns the list returned.
        var result = PendingBattleResumeDatas ?? new List<BattleResumeSaveData>();
        PendingBattleResumeDatas = new List<BattleResumeSaveData>();
        return result;
    }

    //遍历所有存档，用最新修改的那个存档来获取建筑等级
    public Dictionary<BuildingType, int> GetLatestSaveBuildingLevels()
    {
        int latestIndex = -1;
        DateTime latestTime = DateTime.MinValue;

        for (int i = 0; i < 4; i++)
        {
            string filePath = GetFilePath(i) + "_main";
            if (File.Exists(filePath))
            {
                DateTime currentFileTime = File.GetLastWriteTime(filePath);
                if (currentFileTime > latestTime)
                {
                    latestTime = currentFileTime;
                    latestIndex = i;
                }
            }
        }

        if (latestIndex != -1)
        {
            PlayerData loadedData = GetSavePlayerData(latestIndex);
            if (loadedData != null && loadedData.BuildingLevels != null)
            {
                return new Dictionary<BuildingType, int>(loadedData.BuildingLevels);
            }
        }

        return null;
    }

    /// <summary>
    /// 兼容保存回退：如果玩家已打完解锁地图的 Boss，但 MapUnlockState/StageProgress 未正确更新，
    /// 则顺延到下一个地图。正常情况下 StageComplete 会保证 MapUnlockState[nextMapId]=true，
    /// 这里提供一层兜底。
    /// </summary>
    private static void EnsureNextMapUnlocked(PlayerData data)
    {
        if (data == null) return;

        int highestUnlockedMap = 0;
        foreach (var kv in data.MapBossCompleteState)
        {
            if (kv.Value && kv.Key > highestUnlockedMap)
            {
                highestUnlockedMap = kv.Key;
            }
        }

        // Subtracting 1 and clamping at 0 means a StageProgress of 0 or 1 both contribute map 0.
        int mapFromProgress = Math.Max(0, data.StageProgress - 1);
        int validUnlockedMap = Math.Max(highestUnlockedMap, mapFromProgress);
        if (validUnlockedMap >= GlobalConfig.MAX_CHAPTER) return;

        int nextMapId = validUnlockedMap + 1;
        if (nextMapId > GlobalConfig.MAX_CHAPTER) return;

        if (data.StageProgress < nextMapId)
        {
            data.StageProgress = nextMapId;
        }
        if (!data.MapUnlockState.TryGetValue(nextMapId, out bool unlocked) || !unlocked)
        {
            data.MapUnlockState[nextMapId] = true;
        }

        // Keys are copied to a list first because changing the dictionary while enumerating its
        // live key collection can invalidate the enumerator.
        var progressKeys = data.MapUnlockState.Keys.ToList();
        foreach (var key in progressKeys)
        {
            if (key < nextMapId && !data.MapUnlockState[key])
            {
                data.MapUnlockState[key] = true;
            }
        }
    }

    /// <summary>
    /// 兜底迁移：配置 EqRarity==1 但 Rare!=5 的装备按 Rare=5 重新生成（保留 uuid、锁定和穿戴者）；
    /// 配置 EqRarity==2 但 Rare!=6 的装备直接把 Rare 改为 6。
    /// </summary>
    private static void MigrateMythicRarityOnLoad(List<EquipmentObject> equips)
    {
        // The list is edited in place, so the caller's SaveData list holds the repaired entries
        // afterwards.
        if (equips == null || equips.Count == 0) return;
        int repaired = 0;
        for (int i = 0; i < equips.Count; i++)
        {
            var eq = equips[i];
            if (eq == null) continue;
            var detail = LubanManager.Instance.GetEquipmentDetail(eq.Id);
            if (detail == null) continue;

            if (detail.EqRarity == 1 && eq.Rare != 5)
            {
                Debug.Log($"[SaveManager] Repairing mythic equipment UUID={eq.uuid}, Id={eq.Id}: " +
                          $"EqRarity=1 but Rare={eq.Rare}, regenerating with Rare=5");
                // Only Id and Level go into the constructor, and only uuid, IsLock and
                // CurrentEquipFighterId are copied afterwards; any other state on the old object
                // is not carried over.
                var repaired2 = new EquipmentObject(eq.Id, eq.Level, rare: 5);
                repaired2.uuid = eq.uuid;
                repaired2.IsLock = eq.IsLock;
                repaired2.CurrentEquipFighterId = eq.CurrentEquipFighterId;
                equips[i] = repaired2;
                repaired++;
            }
            else if (detail.EqRarity == 2 && eq.Rare != 6)
            {
                // 输出装备已经修复
                Debug.Log($"[SaveManager] Repairing rare6 equipment UUID={eq.uuid}, Id={eq.Id}: " +
                          $"EqRarity=2 but Rare={eq.Rare}, setting Rare=6");
                // This case patches Rare on the existing object, so every other field is kept.
                eq.Rare = 6;
                repaired++;
            }
        }
        if (repaired > 0)
        {
            Debug.Log($"[SaveManager] Migrated {repaired} mythic/rare6 equipment(s) on load " +
                      $"(EqRarity=1 -> Rare=5, EqRarity=2 -> Rare=6).");
        }
    }

    // 仅返回存档路径，不涉及业务逻辑
    string GetFilePath(int saveIndex)
    {
        // The name ends in .json, but every caller appends "_main", so the file on disk is
        // Save{index}.json_main.
        return Path.Combine(Application.persistentDataPath, $"Save{saveIndex}.json");
    }

    [System.Serializable]
    class SaveDataWrapper
    {
        public SaveData Data;

        public SaveDataWrapper(SaveData data)
        {
            Data = data;
        }
    }

    /// <summary>
    /// Rebuilds the cart from three index-aligned lists. Mismatched lengths are cut to the
    /// shortest, e.g. 3 ids, 2 costs and 3 amounts give 2 entries. Amounts of 0 or below are
    /// dropped, and a repeated (tableId, cost) pair is summed, so amounts 2 and 3 for (101, 50)
    /// become 5. A null SaveData or any null list yields an empty cart.
    /// </summary>
    private static Dictionary<(int tableId, int cost), int> RestoreShopCartFromSaveData(SaveData data)
    {
        var cart = new Dictionary<(int tableId, int cost), int>();
        if (data == null) return cart;

        var tableIds = data.ShopCartTableIds;
        var costs = data.ShopCartCosts;
        var amounts = data.ShopCartAmounts;
        if (tableIds == null || costs == null || amounts == null) return cart;

        int count = Mathf.Min(tableIds.Count, Mathf.Min(costs.Count, amounts.Count));
        for (int i = 0; i < count; i++)
        {
            var key = (tableIds[i], costs[i]);
            int amt = amounts[i];
            if (amt > 0)
            {
                cart[key] = cart.GetValueOrDefault(key, 0) + amt;
            }
        }
        return cart;
    }

    /// <summary>
    /// 商店刷新的下次执行时间是持久化的游戏分钟数绝对值（nextRefillGameMinutes）。
    /// 旧存档缺失该字段时回退到 0：下一次 CheckShopRefresh 立即判定到期并刷新一次。
    /// </summary>
    private static long ResolveShopNextRefillGameMinutes(SaveData data)
    {
        return data?.ShopNextRefillGameMinutes ?? 0L;
    }

    /// <summary>
    /// Filled by LoadMainData and drained by ConsumePendingBattleResumeDatas; LoadMainData resets
    /// it first, so a failed load or one without battles leaves it empty.
    /// </summary>
    public List<BattleResumeSaveData> PendingBattleResumeDatas { get; private set; } = new List<BattleResumeSaveData>();

    // 删除指定存档
    public void DeleteSave(int saveIndex)
    {
        // Removes the main file and any leftover temp file; a missing main file is only logged.
        string filePath = GetFilePath(saveIndex) + "_main";
        string tmpPath = filePath + ".tmp";
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
            Debug.Log($"存档 {saveIndex} 已删除");
        }
        else
        {
            Debug.Log($"存档 {saveIndex} 不存在");
        }
        // 清理上次写入中断留下的 .tmp
        if (File.Exists(tmpPath))
        {
            // A failure here is logged as a warning and not rethrown, unlike a failure deleting
            // the main file above.
            try
            {
                File.Delete(tmpPath);
                Debug.Log($"存档 {saveIndex} 的残留 .tmp 已清理");
            }
            catch (Exception e)
            {
                Debug.LogWarning($"[SaveManager] 清理残留 .tmp 失败 saveIndex={saveIndex}: {e}");
            }
        }
    }

    // 删除所有存档
    public void DeleteAllSaves()
    {
        // Covers slots 0 to 3, the same range GetLatestSaveBuildingLevels scans.
        for (int i = 0; i < 4; i++)
        {
            DeleteSave(i);
        }
        Debug.Log("所有存档已删除");
    }

}

/// <summary>
/// Pairs a numeric task type id with a JSON string.
/// </summary>
[System.Serializable]
public class TaskSaveData
{
    public int TaskTypeId;
    public string Json;
}
