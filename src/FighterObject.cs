/*
 * Saved state of one fighter (level, experience, team slot, health, mana and three equipment
 * slots), plus factories that build throwaway enemy fighters from config. Player equipment is held
 * as uuids resolved through ItemManager on each read, while enemies get non-serialized local
 * EquipmentObjects that take precedence over the uuid lookup. Experience gain levels the fighter
 * against per-level costs from LubanManager, capped by the BoneFire building level, and reports
 * changes to FighterManager and EventManager.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FighterObject : IEquatable<FighterObject>
{
    public string id;
    public string Name;  // 自定义名字，为空则使用默认名字
    public bool Favorite;
    public cfg.Fighter.CharacterTypes Type;
    public int Level;
    public double Experience;
    public int Team = -1;
    public int TeamPosition = -1;
    public bool isDead = false;
    public float Health = float.NaN;  // 当前生命值，NaN表示未初始化（需要设为满血）
    public float Mana = float.NaN;    // 当前法力值，NaN表示未初始化（需要设为满魔力）
    public FighterStat TestStat;
    
    // 运行时临时敌人血量加成（不影响升级经验计算）
    public float RuntimeEnemyHpBonus = 0f;
    
    public int WeaponUuid = -1; // -1 表示无武器
    public int ArmorUuid = -1;
    public int AccessoryUuid = -1;

    [NonSerialized] private EquipmentObject _localWeapon;
    [NonSerialized] private EquipmentObject _localArmor;
    [NonSerialized] private EquipmentObject _localAccessory;
    // 引用类型属性：从ItemManager获取
    public EquipmentObject Weapon
    {
        get 
        {
            // A local item set through SetLocalEquip wins over WeaponUuid; the setter below
            // changes only the uuid, so it does not replace a local item.
            if (_localWeapon != null) return _localWeapon;
            return WeaponUuid != -1 ? ItemManager.Instance.GetEquipmentByUuid(WeaponUuid) : null;
        }
        set 
        { 
            if (value != null) WeaponUuid = value.uuid; 
            else WeaponUuid = -1;
        }
    }
    public EquipmentObject Armor
    {
        get 
        {
            if (_localArmor != null) return _localArmor;
            return ArmorUuid != -1 ? ItemManager.Instance.GetEquipmentByUuid(ArmorUuid) : null;
        }
        set 
        { 
            if (value != null) ArmorUuid = value.uuid; 
            else ArmorUuid = -1;
        }
    }
    public EquipmentObject Accessory
    {
        get 
        {
            if (_localAccessory != null) return _localAccessory;
            return AccessoryUuid != -1 ? ItemManager.Instance.GetEquipmentByUuid(AccessoryUuid) : null;
        }
        set 
        { 
            if (value != null) AccessoryUuid = value.uuid; 
            else AccessoryUuid = -1;
        }
    }

    /// <summary>
    /// Slot indices other than the three EquipPart values are ignored. These fields are not
    /// serialized, so local equipment exists only in memory.
    /// </summary>
    public void SetLocalEquip(int slotIndex, EquipmentObject equip)
    {
        switch (slotIndex)
        {
            case EquipPart.Weapon: _localWeapon = equip; break;
            case EquipPart.Armor: _localArmor = equip; break;
            case EquipPart.Accessory: _localAccessory = equip; break;
        }
    }

    public int PassiveSkillConfigs = 0;
    private int _usedExperience = 0;

    public FighterTalent TalentStat;

    private int _rank;

    /// <summary>
    /// Recomputed by the calculator on every read, not cached.
    /// </summary>
    public int Power => FighterPowerCalculator.CalculateTotalFighterPower(this);

    public bool Equals(FighterObject other)
    {
        if (other == null) return false;
        if (ReferenceEquals(this, other)) return true;
        // Two distinct instances are equal when their id strings match.
        return id == other.id;
    }

    public void AddExperience(double experience, bool raiseEvents = true)
    {
        // Zero or negative amounts return before anything changes, including the cap clamp below.
        if (experience <= 0) return;

        Experience += experience;

        //升级机制
        int levelsGained = 0;
        int cap = GetCurrentLevelCap();
        while (Level < cap)
        {
            // The cost stored for level N+1 is what it takes to advance from N. Example: Level 5
            // with 150 experience, cost 80 for level 6 and 120 for level 7: 150-80=70 reaches
            // level 6, then 70<120 stops.
            var expDetail = LubanManager.Instance.GetExpDetail(Level + 1);
            if (expDetail == null) break; //已到最高等级
            var expRequired = expDetail.ExpRequired;
            if (Experience < expRequired) break; //经验不足,以后都升不下一级，跳出
            Experience -= expRequired; //减去升级消耗
            Level += 1;
            levelsGained++;
        }
        //到达等级上限时，经验清空。
        if (Level >= cap)
        {
            Level = cap;
            Experience = 0;
        }
        //完成升级后，刷新战力等;
        if (levelsGained > 0)
        {
            // Runs only when at least one level was gained; raiseEvents false still updates the
            // manager but skips the UI events.
            FighterManager.Instance.UpdateFighter(this);
            if (raiseEvents)
            {
                //刷新角色信息
                EventManager.Instance.InvokeEvent(EventType.RefreshCharacter);
                //刷新角色基础信息
                EventManager.Instance.InvokeEvent(EventType.RefreshCharacterBaseInfo);
            }
        }
    }

    /// <summary>
    /// 获取当前骨火等级对应的角色等级上限。
    /// </summary>
    private int GetCurrentLevelCap()
    {
        // 从玩家数据管理器获取骨火楼房等级
        int boneFireLevel = PlayerDataManager.Instance.GetBuildingLevel(cfg.Camp.BuildingType.BoneFire);
        
        // 使用Lubanmanager获取等级上限
        var detail = LubanManager.Instance.GetBuildingUpgradeDetail(boneFireLevel);
        // 250 is used both when no row exists for the building level and when reading the cap
        // throws.
        if (detail == null) return 250; // 默认上限
        
        try
        {
            return detail.BfLevelCap;
        }
        catch 
        {
            return 250; // 默认上限
        }
    }

    public void EquipWeapon(EquipmentObject equipment)
    {
        // The old item's owner id is cleared before the slot is overwritten, so it no longer
        // reports this fighter; passing null just empties the slot.
        if (Weapon != null) Weapon.CurrentEquipFighterId = null; //取消装备状态

        //装备新武器
        Weapon = equipment;
        if (Weapon != null) Weapon.CurrentEquipFighterId = id;
    }

    public void EquipArmor(EquipmentObject equipment)
    {
        if (Armor != null) Armor.CurrentEquipFighterId = null; //取消装备状态
        Armor = equipment;
        if (Armor != null)  Armor.CurrentEquipFighterId = id;
    }

    public void EquipAccessory(EquipmentObject equipment)
    {
        if (Accessory != null) Accessory.CurrentEquipFighterId = null; //取消装备状态
        Accessory = equipment;
        if (Accessory != null) Accessory.CurrentEquipFighterId = id;
    }

    /// <summary>
    /// Group values other than the three handled here change nothing.
    /// </summary>
    public void UnEquip(cfg.Item.EquipmentGroup type)
    {
        if (type == cfg.Item.EquipmentGroup.Weapon)
        {
            if (Weapon != null) Weapon.CurrentEquipFighterId = null;
            Weapon = null;
        }
        else if (type == cfg.Item.EquipmentGroup.Armor)
        {
            if (Armor != null) Armor.CurrentEquipFighterId = null;
            Armor = null;
        }
        else if (type == cfg.Item.EquipmentGroup.Accessory)
        {
            if (Accessory != null) Accessory.CurrentEquipFighterId = null;
            Accessory = null;
        }
    }

    public void AddToTeam(int teamNumber, int position)
    {
        Team = teamNumber;
        TeamPosition = position;
    }

    public int Rank => LubanManager.Instance.GetCharacterDetail(Type).Rank;

    /// <summary>
    /// Each call makes a new GUID id. If no character row exists for enemyId, the id itself is cast
    /// to the character type and the main magic type stays None. Equipment goes into the local
    /// slots, so the uuids stay -1.
    /// </summary>
    public static FighterObject CreateEnemyFighter(int enemyId, int level, int passiveId, List<int> equipIds, int talent, int equipRarity, float enemyHpBonus = 0f)
    {
        var characterDetail = LubanManager.Instance.GetCharacterDetail(enemyId);
        var charTypeId = characterDetail?.IdChar ?? enemyId;

        var fighterObject = new FighterObject
        {
            id = Guid.NewGuid().ToString(),
            Type = (cfg.Fighter.CharacterTypes)charTypeId,
            Level = level,
            Name = "",
            Experience = 0,
            Health = float.NaN,
            Mana = float.NaN,
            isDead = false,
            WeaponUuid = -1,
            ArmorUuid = -1,
            AccessoryUuid = -1,
            PassiveSkillConfigs = passiveId,
            TalentStat = FighterTalent.CreateStaticStat(talent),
            RuntimeEnemyHpBonus = enemyHpBonus
        };

        var mainMagicType = cfg.Fighter.MagicType.None;
        if (characterDetail != null)
        {
            mainMagicType = SkillUtils.GetMainMagicType(LubanManager.Instance.GetSkillDetail(characterDetail.AbiSkill));
        }

        SetEnemyEquipment(fighterObject, equipIds, level, equipRarity, mainMagicType);

        return fighterObject;
    }

    /// <summary>
    /// Index is the enemy's slot 1 to 4 in the row; any other index yields enemy id 0, no equipment
    /// and passive 0.
    /// </summary>
    public static FighterObject CreateFromEnemyDetail(cfg.Fighter.EnemyDetail enemyDetail, int index, int level)
    {
        var enemyId = GetEnemyIdByIndex(enemyDetail, index);
        var equipIds = GetEquipIdsByIndex(enemyDetail, index);
        var passiveId = GetPassiveIdByIndex(enemyDetail, index);
        float enemyHpBonus = 0f; // 普通战斗不传敌人血量加成，保持使用配置表原始血量
        return CreateEnemyFighter(enemyId, level, passiveId, equipIds, enemyDetail.Talent, enemyDetail.EquipRarity, enemyHpBonus);
    }

    private static int GetEnemyIdByIndex(cfg.Fighter.EnemyDetail enemyDetail, int index)
    {
        return index switch
        {
            1 => enemyDetail.Enemy1ID,
            2 => enemyDetail.Enemy2ID,
            3 => enemyDetail.Enemy3ID,
            4 => enemyDetail.Enemy4ID,
            _ => 0
        };
    }

    private static List<int> GetEquipIdsByIndex(cfg.Fighter.EnemyDetail enemyDetail, int index)
    {
        return index switch
        {
            1 => enemyDetail.Equip1ID,
            2 => enemyDetail.Equip2ID,
            3 => enemyDetail.Equip3ID,
            4 => enemyDetail.Equip4ID,
            _ => new List<int>()
        };
    }

    private static int GetPassiveIdByIndex(cfg.Fighter.EnemyDetail enemyDetail, int index)
    {
        var passiveList = index switch
        {
            1 => enemyDetail.EquipPasssive1ID,
            2 => enemyDetail.EquipPasssive2ID,
            3 => enemyDetail.EquipPasssive3ID,
            4 => enemyDetail.EquipPasssive4ID,
            _ => new List<int>()
        };

        // Only the first entry is used; an empty list or a leading -1 gives 0.
        if (passiveList.Count > 0 && passiveList[0] != -1)
        {
            return passiveList[0];
        }

        return 0;
    }

    /// <summary>
    /// Positions 0, 1 and 2 of equipIds map to weapon, armor and accessory; a null list, a missing
    /// position or an id of 0 or less leaves that slot empty. Each item uses the fighter's level,
    /// the given rarity and the fighter's magic type for its stats.
    /// </summary>
    private static void SetEnemyEquipment(FighterObject fighterObject, List<int> equipIds, int level, int equipRarity, cfg.Fighter.MagicType magicType)
    {
        if (equipIds == null) return;

        if (equipIds.Count >= 1 && equipIds[0] > 0)
        {
            var equipment = new EquipmentObject(
                equipIds[0],
                level,
                equipRarity,
                EquipmentStat.GetEnemyFactoryStatWithLevelRareBonus(equipIds[0], level, equipRarity, magicType)
            );
            fighterObject.SetLocalEquip(EquipPart.Weapon, equipment);
        }
        
        if (equipIds.Count >= 2 && equipIds[1] > 0)
        {
            var equipment = new EquipmentObject(
                equipIds[1],
                level,
                equipRarity,
                EquipmentStat.GetEnemyFactoryStatWithLevelRareBonus(equipIds[1], level, equipRarity, magicType)
            );
            fighterObject.SetLocalEquip(EquipPart.Armor, equipment);
        }
        
        if (equipIds.Count >= 3 && equipIds[2] > 0)
        {
            var equipment = new EquipmentObject(
                equipIds[2],
                level,
                equipRarity,
                EquipmentStat.GetEnemyFactoryStatWithLevelRareBonus(equipIds[2], level, equipRarity, magicType)
            );
            fighterObject.SetLocalEquip(EquipPart.Accessory, equipment);
        }
    }

    /// <summary>
    /// Adds the costs of every level reached to current experience: level 3 with 10 experience
    /// gives 10 + cost(2) + cost(3). Levels with no config row add nothing.
    /// </summary>
    public double GetTotalExperience()
    {
        double totalExp = Experience;

        for (int lvl = 2; lvl <= Level; lvl++)
        {
            var expDetail = LubanManager.Instance.GetExpDetail(lvl);
            if (expDetail != null)
            {
                totalExp += expDetail.ExpRequired;
            }
        }

        return totalExp;
    }
}
