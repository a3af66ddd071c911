/*
 * Keeps the player's equipment list, a temporary equipment storage list, and a map from item id to
 * quantity, and all reads and changes to those collections go through here. Loaded data enters
 * through SetAllEquipment or SetAllTempStorageItems. Both run each entry through
 * MigrateLoadedEquipment, which repairs rarity, drops duplicate stats, resolves random element
 * attributes and fixes passives, and only then swap in the new list. Most mutators end by raising
 * an EventManager refresh event, and several take a flag to skip it so that batch callers raise it
 * once at the end. Item ids 1 and 2 go to gold and experience instead of the item map.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 物品管理
/// </summary>
public class ItemManager : MonoBehaviour
{
    #region 变量

    /// <summary>
    /// Backs the singleton that Instance creates on first access.
    /// </summary>
    private static ItemManager _instance;


    [SerializeField] private List<EquipmentObject> _equipmentList = new(); // 玩家所有装备
    /// <summary>
    /// Entries loaded here go through migration without stat deduplication, and unlike
    /// _equipmentList they are not checked for duplicate uuids.
    /// </summary>
    [SerializeField] private List<EquipmentObject> _tempStorageList = new(); // 临时存储列表

    /// <summary>
    /// Keys are item ids and values are quantities. RemoveItem drops an entry once it reaches zero
    /// or below, and AddItem never stores ids 1 or 2.
    /// </summary>
    private Dictionary<int, double> _itemDict = new(); // 玩家道具

    #endregion

    private ItemManager()
    {
        _equipmentList = new List<EquipmentObject>();
        _itemDict = new Dictionary<int, double>();
    }

    /// <summary>
    /// 获取单例
    /// </summary>
    public static ItemManager Instance
    {
        get
        {
            // With no instance yet, a new GameObject named ItemManager is created and the
            // component is added to it, so the first caller gets a live manager without any scene
            // setup.
            if (_instance == null)
            {
                var newManager = new GameObject("ItemManager");
                _instance = newManager.AddComponent<ItemManager>();
            }

            return _instance;
        }
    }

    #region 装备相关

    /// <summary>
    /// 获取所有装备
    /// </summary>
    public List<EquipmentObject> GetAllEquipment()
    {
        return _equipmentList;
    }

    /// <summary>
    /// 设置玩家装备列表
    /// </summary>
    public void SetAllEquipment(List<EquipmentObject> itemList)
    {
        // A fresh list is built instead of editing the argument, so the caller's list is not
        // shortened, and the current list is replaced only once it is complete.
        var migratedEquipment = new List<EquipmentObject>();
        var seenUuids = new HashSet<int>();
        foreach (var equip in itemList)
        {
            if (equip == null)
            {
                continue;
            }

            // HashSet.Add returns false for a repeat, so only the first equipment per uuid is
            // kept. For example, uuids [7, 7, 9] give two entries, and the second 7 is logged and
            // dropped.
            if (!seenUuids.Add(equip.uuid))
            {
                Debug.LogWarning($"[ItemManager] Duplicate equipment UUID found: {equip.uuid}, Id: {equip.Id}");
                continue;
            }

            migratedEquipment.Add(MigrateLoadedEquipment(equip));
        }
        _equipmentList = migratedEquipment;

        // Raised after the swap, so listeners read the migrated list.
        EventManager.Instance.InvokeEvent(EventType.RefreshEquipment);
    }

    /// <summary>
    /// 读档时补齐新版装备结构。
    /// </summary>
    private EquipmentObject MigrateLoadedEquipment(EquipmentObject equip, bool deduplicateStat = true)
    {
        // RepairMythicRarity returns either the same instance or a newly built one, so the result
        // must replace the loaded object.
        var migratedEquipment = RepairMythicRarity(equip);
        // Deduplication runs only on the original object. A rebuilt one comes from the
        // EquipmentObject constructor and carries none of the loaded stats. Temp storage passes
        // false here.
        if (deduplicateStat && ReferenceEquals(migratedEquipment, equip))
        {
            DeduplicateEquipmentStat(migratedEquipment);
        }

        EquipmentStat.ResolveRandElementAttrs(migratedEquipment?.BaseStat);
        RepairMissingPassive(migratedEquipment);
        // Loaded equipment never stays enchant-locked, whatever the saved flag was.
        migratedEquipment.InEnchantLock = false;
        return migratedEquipment;
    }

    /// <summary>
    /// 修复神话阶段的装备稀有度（历史bug：GenerateEquipment用shuffle后的稀有度数组给EquipmentObject赋稀有度，
    /// 导致EqRarity=1/2的装备实际Rare可能为4/5/6但被当做普通装备处理）。
    /// 检测到后直接重新生成该装备（Id/UUID/等级保持不变），避免依赖反序列化时机。
    /// </summary>
    private EquipmentObject RepairMythicRarity(EquipmentObject equip)
    {
        // A null entry passes through unchanged.
        if (equip == null)
        {
            return equip;
        }

        // An id with no config detail is left as loaded.
        var detail = LubanManager.Instance.GetEquipmentDetail(equip.Id);
        if (detail == null)
        {
            return equip;
        }

        // EqRarity=1（神话武器/防具/配饰）应为Rare=5
        if (detail.EqRarity == 1)
        {
            if (equip.Rare != 5)
            {
                Debug.Log($"[ItemManager] Repairing mythic equipment UUID={equip.uuid}, Id={equip.Id}: " +
                          $"EqRarity=1 but Rare={equip.Rare}, regenerating with Rare=5");
                // The original is not modified. For example, a loaded piece with EqRarity 1 and
                // Rare 2 comes back as a new object at Rare 5.
                return CreateRepairedEquipment(equip, 5);
            }
        }
        // EqRarity=2（神话饰品）应为Rare=6
        else if (detail.EqRarity == 2)
        {
            if (equip.Rare != 6)
            {
                Debug.Log($"[ItemManager] Repairing mythic equipment UUID={equip.uuid}, Id={equip.Id}: " +
                          $"EqRarity=2 but Rare={equip.Rare}, regenerating with Rare=6");
                return CreateRepairedEquipment(equip, 6);
            }
        }

        // Any other EqRarity, or a rarity that already matches, keeps the loaded object.
        return equip;
    }

    /// <summary>
    /// 基于旧装备创建修复后的新装备（保持Id/UUID/等级不变）。
    /// </summary>
    private EquipmentObject CreateRepairedEquipment(EquipmentObject oldEquip, int newRare)
    {
        // Only uuid, the lock flag and the equipped fighter id are copied from the old object
        // below. Any other state it held, such as stats or IsNew, is not carried over.
        var newEquip = new EquipmentObject(oldEquip.Id, oldEquip.Level, newRare);

        newEquip.uuid = oldEquip.uuid;
        newEquip.IsLock = oldEquip.IsLock;
        newEquip.CurrentEquipFighterId = oldEquip.CurrentEquipFighterId;

        Debug.Log($"[ItemManager] Created repaired equipment: UUID={newEquip.uuid}, Id={newEquip.Id}, " +
                  $"Level={newEquip.Level}, Rare={newEquip.Rare}, PassiveIndex={newEquip.PassiveIndex}, " +
                  $"LegendPassiveIndex={newEquip.LegendPassiveIndex}");

        return newEquip;
    }

    /// <summary>
    /// 补齐/修正被动位字段。
    /// </summary>
    private void RepairMissingPassive(EquipmentObject equip)
    {
        // 紫色(4)及以上品质的普通装备：旧存档被动生成Bug导致的PassiveIndex=0（监牢等场景下），
        // 从GlobalConfig.EquipRandPassiveList随机补一个合法的原版被动（与生成时一致）。
        if (equip.PassiveIndex == 0 && equip.Rare >= 4 && equip.Rare != 6
            && LubanManager.Instance.GetEquipmentDetail(equip.Id).PassiveId == 0
            && GlobalConfig.EquipRandPassiveList.Count > 0)
        {
            // The int overload of Random.Range excludes its upper bound, so with a list of 3 the
            // index is 0, 1 or 2.
            var index = Random.Range(0, GlobalConfig.EquipRandPassiveList.Count);
            equip.PassiveIndex = GlobalConfig.EquipRandPassiveList[index];
            Debug.Log($"[ItemManager] Repaired missing passive for equipment UUID={equip.uuid}, Id={equip.Id}, " +
                      $"Rare={equip.Rare}, NewPassive={equip.PassiveIndex}");
        }

        // Rarity 4 and below stop here, so only rarity 5 and above get a legend passive assigned.
        if (equip.Rare <= 4)
        {
            return;
        }

        var detail = LubanManager.Instance.GetEquipmentDetail(equip.Id);
        var legendPassiveId = detail.LegendPassiveId;
        // The loaded value is overwritten either way: with the configured legend passive when the
        // passive table resolves it, or with 0 otherwise.
        if (LubanManager.Instance.GetPassiveDetailOrDefault(legendPassiveId) != null)
        {
            equip.LegendPassiveIndex = legendPassiveId;
        }
        else
        {
            equip.LegendPassiveIndex = 0;
        }
    }

    /// <summary>
    /// 对装备的附加属性（BaseStat.Attributes 和 BaseStat.ExtraAttr）进行去重。
    /// 去重规则是：去除相同类型和数值的重复属性（如(Type=43, Value=20)只保留一个）。
    /// </summary>
    private void DeduplicateEquipmentStat(EquipmentObject equip)
    {
        // BaseStat 为空时跳过
        if (equip.BaseStat == null)
        {
            // A null BaseStat leaves nothing to deduplicate.
            return;
        }

        // 去重 Attributes 列表
        equip.BaseStat.Attributes = DeduplicateAttrList(equip.BaseStat.Attributes);

        // 去重 ExtraAttr 列表
        equip.BaseStat.ExtraAttr = DeduplicateAttrList(equip.BaseStat.ExtraAttr);
    }

    /// <summary>
    /// 对 EquipAttr 列表进行去重（按类型和数值判断是否重复）。
    /// 如果列表为空或只有1个元素，直接返回原列表。
    /// </summary>
    private List<EquipAttr> DeduplicateAttrList(List<EquipAttr> attrList)
    {
        // A null list or a list of one or fewer is returned as the same reference.
        if (attrList == null || attrList.Count <= 1)
        {
            return attrList;
        }

        // A new list is returned even when nothing repeats, so BaseStat receives new list
        // instances after every call.
        var result = new List<EquipAttr>();
        var seenKeys = new HashSet<string>();

        foreach (var attr in attrList)
        {
            // Type and value are joined as text, so the first occurrence wins and order is kept.
            // For example, (5, 10), (5, 10), (5, 12) gives (5, 10), (5, 12).
            var key = $"{attr.Type}_{attr.Value}";
            if (!seenKeys.Contains(key))
            {
                seenKeys.Add(key);
                result.Add(attr);
            }
            else
            {
                Debug.LogWarning(
                    $"[ItemManager] Duplicate attr found: Type={attr.Type}, Value={attr.Value}");
            }
        }

        return result;
    }

    public void ClearEquipments()
    {
        // Empties the list in place, raises no event and does not change any fighter's slots.
        _equipmentList.Clear();
    }

    /// <summary>
    /// 添加装备到玩家持有列表
    /// </summary>
    public bool AddEquipment(EquipmentObject obj, bool refreshItem = true)
    {
        if (obj == null)
        {
            return false;
        }

        // Past 99999 entries the add is refused before IsNew or the obtain counters change.
        if (_equipmentList.Count >= 99999)
        {
            return false;
        }

        obj.IsNew = true;
        _equipmentList.Add(obj);
        // Lifetime count of obtained equipment per rarity, created at 0 on first sight and then
        // incremented once per added piece.
        if (!PlayerDataManager.Instance.PlayerData.TotalEquipObtainRare.ContainsKey(obj.Rare))
        {
            PlayerDataManager.Instance.PlayerData.TotalEquipObtainRare[obj.Rare] = 0;
        }

        PlayerDataManager.Instance.PlayerData.TotalEquipObtainRare[obj.Rare]++;
        // The rarity 5 count is checked against thresholds of 1 and 63 on every add, so the unlock
        // call repeats on each later add once a threshold is met.
        if (PlayerDataManager.Instance.PlayerData.TotalEquipObtainRare.TryGetValue(5, out var r5EquipCount))
        {
            if (r5EquipCount >= 1)
            {
                SteamManager.UnlockAchievement("ARH_BUILD_RED_EQUIP_1");
            }

            if (r5EquipCount >= 63)
            {
                SteamManager.UnlockAchievement("ARH_BUILD_RED_EQUIP_3");
            }
        }

        if (refreshItem)
        {
            EventManager.Instance.InvokeEvent(EventType.RefreshEquipment);
        }

        return true;
    }

    public void RemoveEquipment(EquipmentObject obj, bool refresh = true)
    {
        // Equipped items are unequipped first, so the fighter's slot is emptied before the item
        // leaves the list.
        if (obj.CurrentEquipFighterId != null)
        {
            UnEquipEquipment(obj, true);
        }

        // Removing an object that is not in the list does nothing.
        _equipmentList.Remove(obj);
        if (refresh)
        {
            EventManager.Instance.InvokeEvent(EventType.RefreshEquipment);
        }
    }

    public EquipmentObject GetEquipmentByUuid(int uuid)
    {
        // Returns null when no equipment has that uuid.
        return _equipmentList.Find(equip => equip.uuid == uuid);
    }

    public bool HasEquipment(int id)
    {
        // Matches the config id, so any copy of that equipment type counts.
        return _equipmentList.Any(equip => equip.Id == id);
    }

    /// <summary>
    /// 装备物品
    /// </summary>
    public void EquipEquipment(EquipmentObject equip, FighterObject fighter)
    {
        // A role mismatch returns before any slot changes or events.
        if (equip.IsRestrictedByRole(fighter))
        {
            Debug.LogWarning(
                $"[ItemManager] Equipment {equip.Id} requires role {equip.GetRequiredRole()}, but fighter {(int)fighter.Type} has role {LubanManager.Instance.GetCharacterDetail(fighter.Type).Role}");
            return;
        }

        var allGroup = LubanManager.Instance.GetEquipmentDetail(equip.Id);
        // The config's IdEqType leads to the stat detail whose EqType picks the fighter slot. A
        // group outside the three handled here equips nothing, yet both events still fire.
        var eqType = (cfg.Item.EquipmentGroup)LubanManager.Instance.GetEquipStatDetail(allGroup.IdEqType).EqType;
        if (eqType == cfg.Item.EquipmentGroup.Weapon)
        {
            fighter.EquipWeapon(equip);
        }
        else if (eqType == cfg.Item.EquipmentGroup.Armor)
        {
            fighter.EquipArmor(equip);
        }
        else if (eqType == cfg.Item.EquipmentGroup.Accessory)
        {
            fighter.EquipAccessory(equip);
        }

        EventManager.Instance.InvokeEvent(EventType.RefreshCharacterBaseInfo);
        EventManager.Instance.InvokeEvent(EventType.RefreshEquipment);
    }

    /// <summary>
    /// 卸下装备
    /// </summary>
    public void UnEquipEquipment(EquipmentObject equip, bool refresh = true)
    {
        // The fighter is found through the stored id. RemoveEquipment calls this only when
        // CurrentEquipFighterId is non-null.
        var fighter = FighterManager.Instance.GetFighter(equip.CurrentEquipFighterId);
        var allGroup = LubanManager.Instance.GetEquipmentDetail(equip.Id);
        var eqType = (cfg.Item.EquipmentGroup)LubanManager.Instance.GetEquipStatDetail(allGroup.IdEqType).EqType;
        fighter.UnEquip(eqType);
        // The link is cleared after the fighter's slot is emptied, so the equipment reads as
        // unequipped.
        equip.CurrentEquipFighterId = null;
        if (refresh)
        {
            EventManager.Instance.InvokeEvent(EventType.RefreshCharacterBaseInfo);
            EventManager.Instance.InvokeEvent(EventType.RefreshEquipment);
        }
    }

    /// <summary>
    /// 铁匠铺自动出售血脉装备
    /// </summary>
    public void BlackSmithAutoSellEquipment(EquipmentObject equip)
    {
        var allGroup = LubanManager.Instance.GetEquipmentDetail(equip.Id);
        var buildingDetail =
            LubanManager.Instance.GetBuildingUpgradeDetail(
                PlayerDataManager.Instance.GetBuildingLevel(cfg.Camp.BuildingType.BlackSmith));
        // Sell price with the blacksmith building bonus. For example, SellCost 100, BmSellBonus
        // 0.2 and a rarity multiplier of 1.5 give 100 × 1.2 × 1.5 = 180, and the cast truncates
        // any fraction. Only gold is granted here, and the equipment is not removed from any list.
        var goldNum = (int)(allGroup.SellCost * (1f + buildingDetail.BmSellBonus) *
                            GlobalConfig.EquipRareSellBonus[equip.Rare]);
        PlayerDataManager.Instance.AddGold(goldNum);
        EventManager.Instance.InvokeEvent(EventType.OnSellEquipment, new Dictionary<string, object>
        {
            { "Source", "BlacksmithAutoSell" },
            { "Amount", 1 },
        });
    }

    /// <summary>
    /// 铁匠铺自动分解血脉装备
    /// </summary>
    public void BlackSmithAutoDisassembleEquipment(EquipmentObject equip)
    {
        var allGroup = LubanManager.Instance.GetEquipmentDetail(equip.Id);
        // Each salvage material is added with refresh off. The events below are raised once after
        // the loop.
        foreach (var material in allGroup.SalvageMaterial)
        {
            AddItem(material.Id, material.Num, false);
        }

        EventManager.Instance.InvokeEvent(EventType.RefreshCharacterBaseInfo);
        EventManager.Instance.InvokeEvent(EventType.RefreshEquipment);
        EventManager.Instance.InvokeEvent(EventType.OnDismantleEquipment, new Dictionary<string, object>
        {
            { "Source", "BlacksmithAutoDisassemble" },
            { "Amount", 1 },
        });
    }

    /// <summary>
    /// 出售装备
    /// </summary>
    public void SellEquipment(EquipmentObject equip)
    {
        var allGroup = LubanManager.Instance.GetEquipmentDetail(equip.Id);
        // Same formula as the blacksmith sale without the building bonus. For example, SellCost
        // 100 × 1.5 gives 150 gold.
        var goldNum = (int)(allGroup.SellCost * GlobalConfig.EquipRareSellBonus[equip.Rare]);
        PlayerDataManager.Instance.AddGold(goldNum);
    }

    /// <summary>
    /// 分解装备
    /// </summary>
    public void SalvageEquipment(List<EquipmentObject> equips)
    {
        foreach (var equip in equips)
        {
            // Equipped pieces yield no materials. The list passed in is not modified.
            if (equip.CurrentEquipFighterId == null)
            {
                var allGroup = LubanManager.Instance.GetEquipmentDetail(equip.Id);
                foreach (var material in allGroup.SalvageMaterial)
                {
                    AddItem(material.Id, material.Num, false);
                }
            }
        }

        EventManager.Instance.InvokeEvent(EventType.RefreshCharacterBaseInfo);
        EventManager.Instance.InvokeEvent(EventType.RefreshEquipment);
    }

    #endregion

    #region 物品相关

    public void AddItem(int type, double quantity, bool refresh = true)
    {
        // Id 1 is gold and id 2 is experience. Both return before the item map is touched.
        if (type == 1)
        {
            PlayerDataManager.Instance.AddGold(quantity);
            return;
        }

        if (type == 2)
        {
            PlayerDataManager.Instance.AddExp(quantity);
            return;
        }

        // Ids from 100000 to 999999 are checked in the item config. A non-zero Accoicate marks
        // that entry unlocked in LegendEquipUnlocked, and the item is still counted below.
        if (type is >= 100000 and <= 999999)
        {
            var allGroup = LubanManager.Instance.GetItemDetail(type);
            if (allGroup is { Accoicate: not 0 })
            {
                PlayerDataManager.Instance.PlayerData.LegendEquipUnlocked[allGroup.Accoicate] = true;
            }
        }

        // The first add creates the entry, and later adds accumulate. For example, adding 3 and
        // then 2 stores 5.
        if (!_itemDict.ContainsKey(type))
        {
            _itemDict.TryAdd(type, quantity);
        }
        else
        {
            _itemDict[type] += quantity;
        }

        if (refresh)
        {
            EventManager.Instance.InvokeEvent(EventType.RefreshMaterial);
        }
    }

    public void RemoveItem(int type, double quantity, bool refresh = true)
    {
        // Unknown ids are ignored.
        if (!_itemDict.ContainsKey(type))
        {
            return;
        }

        _itemDict[type] -= quantity;
        // An entry at zero or below is removed instead of stored. For example, 5 minus 8 removes
        // it rather than leaving -3, and later reads return 0.
        if (_itemDict[type] <= 0)
        {
            _itemDict.Remove(type);
        }

        if (refresh)
        {
            EventManager.Instance.InvokeEvent(EventType.RefreshMaterial);
        }
    }

    public void SetMaterialQuantity(int type, int quantity)
    {
        // Overwrites or creates the entry directly, with none of AddItem's gold, experience or
        // unlock handling.
        _itemDict[type] = quantity;
        EventManager.Instance.InvokeEvent(EventType.RefreshMaterial);
    }

    public double GetMaterialQuantity(int type)
    {
        // TryGetValue leaves res at 0 for a missing id.
        _itemDict.TryGetValue(type, out var res);
        return res;
    }

    public Dictionary<int, double> GetAllItem()
    {
        // Returns the live dictionary, so edits made through it raise no refresh event.
        return _itemDict;
    }

    public void SetAllItem(Dictionary<int, double> itemList)
    {
        // Stores the caller's dictionary reference itself as the item map.
        _itemDict = itemList;
        EventManager.Instance.InvokeEvent(EventType.RefreshMaterial);
    }

    /// <summary>
    /// 获取装备类型多语言字符串
    /// </summary>
    public string GetEquipTypeLangText(int type)
    {
        // The int is cast to EquipmentType, and the enum name forms the key "Equip/<name>". An
        // undefined value formats as its number.
        return LanguageManager.Instance.GetText("Equip/" + (cfg.Item.EquipmentType)type);
    }

    #endregion

    #region 临时物品存储区相关

    public List<EquipmentObject> GetAllTempStorageItems()
    {
        // Returns the live list.
        return _tempStorageList;
    }

    public void SetAllTempStorageItems(List<EquipmentObject> itemList)
    {
        // Null entries are dropped, and migration runs with stat deduplication off.
        var migratedItems = new List<EquipmentObject>(itemList.Count);
        foreach (var equip in itemList)
        {
            if (equip != null)
            {
                migratedItems.Add(MigrateLoadedEquipment(equip, false));
            }
        }

        _tempStorageList = migratedItems;
        EventManager.Instance.InvokeEvent(EventType.RefreshTempStorageWindow);
    }

    public void AddEquipmentTempStorage(EquipmentObject obj)
    {
        // Unlike AddEquipment, there is no cap, IsNew flag or obtain counter here.
        _tempStorageList.Add(obj);
        EventManager.Instance.InvokeEvent(EventType.RefreshTempStorageWindow);
    }

    public void RemoveEquipmentTempStorage(EquipmentObject obj)
    {
        _tempStorageList.Remove(obj);
        EventManager.Instance.InvokeEvent(EventType.RefreshTempStorageWindow);
    }

    #endregion
}
