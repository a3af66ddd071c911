/*
 * Runs a single forge queue of at most six equipment-crafting jobs. StartForge checks materials,
 * takes them up front and appends a job; then one coroutine hosted on CoroutineHelper works
 * through the head of the queue, producing one item per timed cycle. Each finished item is rolled
 * for grade, reported and counted, then salvaged, sold or stored according to the player's
 * per-grade auto lists. Cancelling a job refunds materials for the units it has left. Save data
 * keeps only the recipe id and the remaining count, and loading rebuilds the queue but leaves
 * restarting it to StartForging.
 */
using System.Collections.Generic;
using System.Linq;
using cfg.Building;
using cfg.Camp;
using cfg.Craft;
using cfg.Item;
using UnityEngine;

/// <summary>
/// One queued job. Number is the count still to be produced and is written back after each finished
/// unit, so it also sizes the refund if the job is cancelled.
/// </summary>
public struct ForgeObject
{
    public int CraftId;
    public int EquipId;
    public int Number;

    public ForgeObject(int craftId, int equipId, int number)
    {
        CraftId = craftId;
        EquipId = equipId;
        Number = number;
    }
}

/// <summary>
/// A serializable snapshot of a queue entry. The equipment id is not stored; it is looked up again
/// from the recipe on load.
/// </summary>
[System.Serializable]
public class ForgeQueueSaveData
{
    public int CraftId;
    public int Number;

    public ForgeQueueSaveData(int craftId, int number)
    {
        CraftId = craftId;
        Number = number;
    }
}

public class ForgeManager : MonoBehaviour
{
    /// <summary>
    /// Set only by Instance, which creates a host object and component on first read.
    /// </summary>
    private static ForgeManager _instance;

    // 锻造队列
    private List<ForgeObject> _forgeQueue = new List<ForgeObject>();

    /// <summary>
    /// A read-only view for listeners; only this class changes the underlying list.
    /// </summary>
    public IReadOnlyList<ForgeObject> ForgeQueue => _forgeQueue.AsReadOnly();

    // 当前锻造的物品
    private ForgeObject? _currentForgingObject;

    // 锻造事件
    public event System.Action OnForgeQueueChanged;
    public event System.Action<float> OnForgeProgressUpdated; // 锻造进度更新事件

    // 锻造协程
    private Coroutine _forgeCoroutine;

    // ── 自动出售/分解设置 ──
    public IReadOnlyList<int> AutoSellRares => PlayerDataManager.SafePlayerData?.AutoSellRares ?? new List<int>();
    /// <summary>
    /// Like AutoSellRares above, this reads the player's list. With no player data loaded, a fresh
    /// empty list is returned, so grade checks simply find nothing.
    /// </summary>
    public IReadOnlyList<int> AutoSalvageRares => PlayerDataManager.SafePlayerData?.AutoSalvageRares ?? new List<int>();

    public static ForgeManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject obj = new GameObject("ForgeManager");
                _instance = obj.AddComponent<ForgeManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Flips a grade's membership in the player's auto-sell list in place. For example, with [3],
    /// toggling 3 gives [] and toggling 4 gives [3, 4]. Without player data it returns before
    /// raising the settings event.
    /// </summary>
    public void ToggleAutoSell(int rare)
    {
        var playerData = PlayerDataManager.SafePlayerData;
        if (playerData == null) return;
        var list = playerData.AutoSellRares;
        if (list.Contains(rare))
            list.Remove(rare);
        else
            list.Add(rare);
        
        OnAutoProcessSettingsChanged?.Invoke();
    }

    /// <summary>
    /// The same toggle for the auto-salvage list. A grade may sit in both lists, and
    /// OnForgingItemComplete then salvages it.
    /// </summary>
    public void ToggleAutoSalvage(int rare)
    {
        var playerData = PlayerDataManager.SafePlayerData;
        if (playerData == null) return;
        var list = playerData.AutoSalvageRares;
        if (list.Contains(rare))
            list.Remove(rare);
        else
            list.Add(rare);

        OnAutoProcessSettingsChanged?.Invoke();
    }

    /// <summary>
    /// Removes the grade only if it is present, but raises the settings event whether or not it was
    /// listed.
    /// </summary>
    public void DisableAutoSell(int rare)
    {
        var playerData = PlayerDataManager.SafePlayerData;
        if (playerData == null) return;
        var list = playerData.AutoSellRares;
        if (list.Contains(rare)) list.Remove(rare);
        OnAutoProcessSettingsChanged?.Invoke();
    }

    /// <summary>
    /// The auto-salvage counterpart of DisableAutoSell, with the same unconditional event once
    /// player data exists.
    /// </summary>
    public void DisableAutoSalvage(int rare)
    {
        var playerData = PlayerDataManager.SafePlayerData;
        if (playerData == null) return;
        var list = playerData.AutoSalvageRares;
        if (list.Contains(rare)) list.Remove(rare);
        OnAutoProcessSettingsChanged?.Invoke();
    }

    public event System.Action OnAutoProcessSettingsChanged;

    /// <summary>
    /// 开始锻造
    /// </summary>
    /// <param name="craftId">要锻造的配方ID</param>
    /// <param name="count">锻造数量</param>
    public bool StartForge(int craftId, int count = 1)
    {
        // 限制一次锻造的数量
        count = Mathf.Clamp(count, 1, 999);

        // 获取装备的锻造配方信息
        EquipmentCraftDetail equipCraftDetail = LubanManager.Instance.GetEquipmentCraftDetail(craftId);
        // Unknown recipe ids fail here, before any material or slot check.
        if (equipCraftDetail == null)
        {
            return false;
        }

        // 检查材料是否足够
        if (!CanForge(equipCraftDetail, count))
        {
            return false; // 材料不足
        }

        // Materials are checked before the slot limit but taken only after it, so a full queue
        // rejects a request without spending anything. For example, a recipe needing 3 of a
        // material with count 5 requires 15 on hand.
        const int MaxQueueSlots = 6;
        if (_forgeQueue.Count >= MaxQueueSlots)
        {
            return false;
        }

        // 消耗材料
        ConsumeMaterials(equipCraftDetail, count);

        // 添加到锻造队列
        ForgeObject newForgeObject = new ForgeObject(craftId, equipCraftDetail.IdEq, count);
        _forgeQueue.Add(newForgeObject);
        OnForgeQueueChanged?.Invoke();

        // Only one coroutine runs at a time. If one is already working the queue, the new job
        // waits at the tail.
        if (_forgeCoroutine == null)
        {
            _forgeCoroutine = CoroutineHelper.Instance.StartCoroutine(ForgingCoroutine());
        }

        return true;
    }

    /// <summary>
    /// True when every material's stock covers Num times Count. An empty material list passes,
    /// because All is true on an empty sequence.
    /// </summary>
    private bool CanForge(EquipmentCraftDetail craftDetail, int Count)
    {
        // 检查材料是否满足需求
        return craftDetail.MaterialCraft.All(mat => ItemManager.Instance.GetMaterialQuantity(mat.Id) >= mat.Num * Count);
    }

    /// <summary>
    /// Removes exactly what CanForge checked. It does not verify stock itself, so callers must
    /// check first.
    /// </summary>
    private void ConsumeMaterials(EquipmentCraftDetail craftDetail, int Count)
    {
        // 消耗材料
        foreach (var material in craftDetail.MaterialCraft)
        {
            ItemManager.Instance.RemoveItem(material.Id, material.Num * Count);
        }
    }

    /// <summary>
    /// 取消锻造队列中指定位置的物品
    /// </summary>
    /// <param name="index">队列中的索引位置</param>
    public bool CancelForgeAt(int index)
    {
        // An out-of-range index, including any index on an empty queue, returns false with no side
        // effects.
        if (index < 0 || index >= _forgeQueue.Count)
        {
            return false;
        }

        ForgeObject itemToCancel = _forgeQueue[index];

        // 根据CraftId获取装备的锻造配方信息
        EquipmentCraftDetail equipCraftDetail = LubanManager.Instance.GetEquipmentCraftDetail(itemToCancel.CraftId);
        // 返还材料
        if (equipCraftDetail != null)
        {
            // The refund uses the remaining Number, so units already produced from this job are
            // not returned. If the recipe can no longer be found, nothing is refunded but the
            // entry is still removed.
            foreach (var material in equipCraftDetail.MaterialCraft)
            {
                ItemManager.Instance.AddItem(material.Id, material.Num * itemToCancel.Number);
            }
        }

        // 如果取消的是当前正在锻造的项目 (index 0)
        bool isCurrentlyForging = index == 0;
        // Index 0 is the job the coroutine is working on. It is stopped through CoroutineHelper
        // because a Unity coroutine must be stopped on the behaviour that started it, and partial
        // progress on the current unit is lost.
        if (index == 0 && _forgeCoroutine != null)
        {
            CoroutineHelper.Instance.StopCoroutine(_forgeCoroutine);
            _forgeCoroutine = null;
            // 触发进度条重置
            OnForgeProgressUpdated?.Invoke(0f);
        }

        // 从队列中移除
        _forgeQueue.RemoveAt(index);
        // After removal the next job sits at index 0, so StartForging below launches a fresh
        // coroutine that reads it from the head. Cancelling any other index leaves the running
        // coroutine untouched.
        OnForgeQueueChanged?.Invoke();

        // 如果取消的是顶部任务，需要启动队列中的下一个任务
        if (isCurrentlyForging && _forgeQueue.Count > 0)
        {
            // 启动队列中的新任务 (顶部的那个，索引 0)
            StartForging();
        }

        return true;
    }

    // 锻造协程
    private System.Collections.IEnumerator ForgingCoroutine()
    {
        // The blacksmith level is read once per run, so an upgrade's speed bonus applies only when
        // a new run starts. A negative level forges nothing, and the queue waits for a later
        // StartForge or StartForging call.
        int BuildingLevel = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.BlackSmith);
        if (BuildingLevel < 0)
        {
            // Wait one frame so the caller has stored the handle before it is cleared.
            yield return null;
            _forgeCoroutine = null;
            yield break;
        }
        // Each pass works on the head job until the queue is empty.
        while (_forgeQueue.Count > 0)
        {
            // 开始队列中的下一个物品
            ForgeObject currentItemObject = _forgeQueue[0];
            EquipmentCraftDetail currentEquipCraftDetail = LubanManager.Instance.GetEquipmentCraftDetail(currentItemObject.CraftId);
            // 基础锻造时间除以 (1 + 锻造速度加成)
            float UpgradeSpeedBonus = LubanManager.Instance.GetBuildingUpgradeDetail(BuildingLevel).BmCraftingSpeedBonus;
            // For example, a CostTime of 10 with a 0.25 speed bonus gives 10 / 1.25 = 8 seconds
            // per item.
            float timePerItem = currentEquipCraftDetail.CostTime / (1 + UpgradeSpeedBonus);

            while (currentItemObject.Number > 0)
            {
                float elapsedTime = 0f;
                // 锻造中
                while (elapsedTime < timePerItem)
                {
                    // Time.deltaTime is scaled time, so changes to game speed stretch or pause
                    // forging. Progress is reported as a percentage every frame.
                    elapsedTime += Time.deltaTime;
                    float progress = (elapsedTime / timePerItem) * 100;
                    OnForgeProgressUpdated?.Invoke(progress);
                    yield return null;
                }
                // 对该物品进行逐一处理
                OnForgingItemComplete(currentItemObject.CraftId);
                currentItemObject.Number--;
                // ForgeObject is a struct, so the decremented copy must be written back for the
                // queue view, save data and refunds to see the new count.
                _forgeQueue[0] = currentItemObject;
                // 通知队列更新
                OnForgeQueueChanged?.Invoke();
            }

            // 该项锻造完成，从队列中移除
            _forgeQueue.RemoveAt(0);
            OnForgeQueueChanged?.Invoke();
        }

        // Reached once the queue empties. Clearing the handle lets the next StartForge begin a new
        // run, and progress is reset to zero.
        _forgeCoroutine = null;
        _currentForgingObject = null;
        OnForgeProgressUpdated?.Invoke(0);
    }

    /// <summary>
    /// Rolls and delivers one finished item, in this order: stage level, grade, forge event,
    /// statistics, then auto-processing or storage.
    /// </summary>
    private void OnForgingItemComplete(int craftId)
    {
        EquipmentCraftDetail detail = LubanManager.Instance.GetEquipmentCraftDetail(craftId);
        EquipmentDetail equipDetail = LubanManager.Instance.GetEquipmentDetail(detail.IdEq);
        BuildingUpgradeDetail buildingDetail = LubanManager.Instance.GetBuildingUpgradeDetail(PlayerDataManager.Instance.GetBuildingLevel(BuildingType.BlackSmith));

        // 根据玩家关卡进度计算装备等级
        int maxChapterLevel = PlayerDataManager.SafePlayerData?.StageProgress ?? 1;
        // Stage progress falls back to 1 without player data. The recipe caps the stage at
        // LevelRange times 50: with LevelRange 2, a chapter level of 130 yields 100 and a chapter
        // level of 80 yields 80.
        int MaxCraftingStage = LubanManager.Instance.GetChapterBossDetail(maxChapterLevel).ChapLevel;
        // 取关卡等级与配方等级上限中的较小值
        int equipStage = UnityEngine.Mathf.Min(MaxCraftingStage, detail.LevelRange * 50);
        // 锁定品质优先；否则根据建筑等级随机抽取品质
        int gradeContent = detail.LockRare != 0
            ? detail.LockRare
            : EquipAttrProbCalculator.GetEquipRare(buildingDetail);
        EquipmentObject equipObj = new EquipmentObject(detail.IdEq, equipStage, gradeContent);

        RecordForgeEvent(equipDetail, equipObj);

        // 累计锻造量统计
        var playerData = PlayerDataManager.SafePlayerData;
        // Without player data the method stops here, so the item is neither counted nor salvaged,
        // sold or stored.
        if (playerData == null) return;
        var forgedRares = playerData.TotalEquipForgedRare;
        // Counters start at zero for a grade seen for the first time. The achievement thresholds
        // below are tested after every item.
        if (!forgedRares.ContainsKey(gradeContent)) forgedRares[gradeContent] = 0;
        forgedRares[gradeContent]++;

        // 检查成就：橙装锻造100件 / 红装锻造50件
        if (forgedRares.TryGetValue(4, out int orangeCount) && orangeCount >= 100)
            SteamManager.UnlockAchievement("ARH_BUILD_ORANGE_EQUIP_100");
        if (forgedRares.TryGetValue(5, out int redCount) && redCount >= 50)
            SteamManager.UnlockAchievement("ARH_BUILD_RED_EQUIP_2");

        // 自动分解 / 自动出售 优先于常规入背包逻辑：在这里按品质触发
        if (AutoSalvageRares.Contains(gradeContent))
        {
            // Salvage is tested before sell, so a grade listed in both is salvaged. Either path
            // returns before the storage choice.
            ItemManager.Instance.BlackSmithAutoDisassembleEquipment(equipObj);
            return;
        }
        if (AutoSellRares.Contains(gradeContent))
        {
            ItemManager.Instance.BlackSmithAutoSellEquipment(equipObj);
            return;
        }

        // 决定存储位置
        if (PlayerDataManager.Instance.GetAutoToBag() == 1)
        {
            // An auto-to-bag setting of 1 sends the item to the bag; any other value puts it in
            // temporary storage.
            ItemManager.Instance.AddEquipment(equipObj);
        }
        else
        {
            // 临时存放
            ItemManager.Instance.AddEquipmentTempStorage(equipObj);
        }
    }

    /// <summary>
    /// 记录锻造事件
    /// </summary>
    /// <param name="detail"></param>
    /// <param name="equipObject"></param>
    private void RecordForgeEvent(EquipmentDetail detail, EquipmentObject equipObject)
    {
        // Raises OnForgeEquipment with a dictionary holding the stat table's EqType plus one under
        // Type, alongside the new equipment object.
        EquipmentStatDetail equipStatDetail = LubanManager.Instance.GetEquipStatDetail(detail.IdEqType);
        Dictionary<string, object> dic = new Dictionary<string, object>
        {
            { "Type", equipStatDetail.EqType + 1 },
            { "EquipmentObject", equipObject }
        };
        EventManager.Instance.InvokeEvent(EventType.OnForgeEquipment, dic);
    }

    /// <summary>
    /// 获取锻造队列的存档数据
    /// </summary>
    public List<ForgeQueueSaveData> GetForgeQueueSaveData()
    {
        // Queue order is preserved, so the head job stays first after a reload. Progress on the
        // unit in work is not saved.
        List<ForgeQueueSaveData> saveDatas = new List<ForgeQueueSaveData>();
        foreach (var forgeObject in _forgeQueue)
        {
            saveDatas.Add(new ForgeQueueSaveData(forgeObject.CraftId, forgeObject.Number));
        }

        return saveDatas;
    }

    /// <summary>
    /// 加载锻造队列存档
    /// </summary>
    public void LoadForgeQueue(List<ForgeQueueSaveData> saveDatas)
    {
        // 停止当前锻造协程
        if (_forgeCoroutine != null)
        {
            // Stops any running job first, so the old coroutine cannot write into the rebuilt
            // queue.
            CoroutineHelper.Instance.StopCoroutine(_forgeCoroutine);
            _forgeCoroutine = null;
        }

        // 清空当前队列
        _forgeQueue.Clear();

        // Null or empty input leaves an empty queue and still notifies listeners.
        if (saveDatas == null || saveDatas.Count == 0)
        {
            OnForgeQueueChanged?.Invoke();
            OnForgeProgressUpdated?.Invoke(0);
            return;
        }

        // 加载保存的锻造队列
        foreach (var saveData in saveDatas)
        {
            EquipmentCraftDetail equipCraftDetail = LubanManager.Instance.GetEquipmentCraftDetail(saveData.CraftId);
            // Entries whose recipe no longer exists are dropped without a refund.
            if (equipCraftDetail != null)
            {
                ForgeObject newForgeObject = new ForgeObject(saveData.CraftId, equipCraftDetail.IdEq, saveData.Number);
                _forgeQueue.Add(newForgeObject);
            }
        }
        // 校验解锁状态，移除已不再解锁的项
        for (int i = _forgeQueue.Count - 1; i >= 0; i--)
        {
            // Walks backwards so RemoveAt does not shift entries that are still to be checked.
            // Jobs whose recipe is now locked have their remaining materials returned.
            EquipmentCraftDetail craftCheck = LubanManager.Instance.GetEquipmentCraftDetail(_forgeQueue[i].CraftId);
            if (craftCheck != null && !IsEquipmentUnlocked(craftCheck))
            {
                RefundForgeMaterials(craftCheck, _forgeQueue[i].Number);
                _forgeQueue.RemoveAt(i);
            }
        }

        // The coroutine is not restarted here; a caller must call StartForging to resume.
        OnForgeQueueChanged?.Invoke();
        OnForgeProgressUpdated?.Invoke(0);
    }

    /// <summary>
    /// 检查装备配方是否已解锁
    /// 条件：黑市等级 >= UnlockLevel，且若 LockRare 为 5/6（传说/神话）则需已解锁对应图纸
    /// </summary>
    private bool IsEquipmentUnlocked(EquipmentCraftDetail craftDetail)
    {
        // Only LockRare values 5 and 6 add the equipment-unlock check; other grades need only the
        // blacksmith level. For example, UnlockLevel 3 with a level-2 blacksmith is locked.
        int blackSmithLevel = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.BlackSmith);
        if (craftDetail.UnlockLevel > blackSmithLevel) return false;
        if (craftDetail.LockRare == 5 || craftDetail.LockRare == 6) // 传说(5)/神话(6)需图纸解锁
        {
            if (!PlayerDataManager.Instance.IsLegendEquipUnlocked(craftDetail.IdEq)) return false;
        }
        return true;
    }

    /// <summary>
    /// 返还装备锻造消耗的材料
    /// </summary>
    private void RefundForgeMaterials(EquipmentCraftDetail craftDetail, int number)
    {
        // Uses the same formula as CancelForgeAt's refund: each material's Num times the remaining
        // count.
        foreach (var material in craftDetail.MaterialCraft)
        {
            ItemManager.Instance.AddItem(material.Id, material.Num * number);
        }
    }

    /// <summary>
    /// 启动锻造（队列非空且未在锻造时启动）
    /// </summary>
    public void StartForging()
    {
        // This guard keeps repeated calls from starting a second coroutine over the same queue.
        if (_forgeQueue.Count > 0 && _forgeCoroutine == null)
        {
            _forgeCoroutine = CoroutineHelper.Instance.StartCoroutine(ForgingCoroutine());
        }
    }
}
