/*
 * Defines equipment data and the formulas that roll and scale equipment stats, plus a small reward
 * entry type. EquipmentObject is one owned item: its constructors pick passives and either take a
 * ready EquipmentStat or roll one. EquipmentStat holds two EquipAttr lists, base attributes and
 * extra attributes. Its static builders read equipment and stat rows from LubanManager and
 * multiply config values by a model stat from GlobalConfig, a rarity multiplier, a linear level
 * bonus, a random rate from EquipAttrProbCalculator and 1.1 raised to a level range. Display
 * rarity 6 is mapped to 4 before any numeric table is used. Random-element attribute types are
 * turned into a concrete element after values are computed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using cfg.Fighter;
using cfg.Item;
using cfg.Skill;


#region 物品相关



/// <summary>
/// 装备属性
/// </summary>
[Serializable]
public class EquipmentObject
{

    /// <summary>
    /// Hash of a fresh Guid, so it is a random int per object rather than a sequence; it stays 0
    /// when the object is built with id 0 or through the parameterless constructor.
    /// </summary>
    public int uuid;
    // 装备编号
    public int Id;
    
    // 等级
    public int Level;
    
    // 稀有度
    public int Rare;
    /// <summary>
    /// 基础属性
    /// </summary>
    public EquipmentStat BaseStat;

    /// <summary>
    /// 稀有属性索引，
    /// </summary>
    public int PassiveIndex;

    // 传奇被动技能ID（装备表 LegendPassiveId），0 表示无
    public int LegendPassiveIndex;

    public string CurrentEquipFighterId;

    // 锁定装备
    public bool IsLock;

    /// <summary>
    /// Excluded from serialization, so it reads back as false after a load.
    /// </summary>
    [NonSerialized]
    public bool IsNew;

    // 附魔锁标记
    public bool InEnchantLock;

    /// <summary>
    /// Leaves every field at its default: Id 0, BaseStat null, no passives.
    /// </summary>
    public EquipmentObject()
    {
    }

    /// <summary>
    /// Takes an already computed stat. The rare passive is chosen in priority order: explicit
    /// passiveIndex, then the config PassiveId, then, for rarity 4 or higher only, a random pick
    /// from GlobalConfig.EquipRandPassiveList. For example, with rare 3, no argument and config
    /// PassiveId 0, PassiveIndex stays 0.
    /// </summary>
    public EquipmentObject(int id, int level, int rare, EquipmentStat stat, int passiveIndex = 0, int legendPassiveIndex = 0)
    {
        // Id 0 is treated as an empty slot: the method returns before uuid or any other field is
        // set.
        if (id == 0)
        {
            return;
        }
        uuid = Guid.NewGuid().GetHashCode();
        Id = id;
        Level = level;
        Rare = rare;
        BaseStat = stat;
        var detail = LubanManager.Instance.GetEquipmentDetail(id);
        // Rarity 6 gets no rare passive at all, even when one is passed in; the legend passive
        // below is still assigned for every rarity.
        if (rare != 6)
        {
            if (passiveIndex != 0)
            {
                PassiveIndex = passiveIndex;
            }
            else if (detail.PassiveId != 0)
            {
                PassiveIndex = detail.PassiveId;
            }
            else if (rare >= 4 && GlobalConfig.EquipRandPassiveList.Count > 0)
            {
                // Range with int arguments excludes the upper bound, so index is always a valid
                // list position.
                int index = UnityEngine.Random.Range(0, GlobalConfig.EquipRandPassiveList.Count);
                PassiveIndex = GlobalConfig.EquipRandPassiveList[index];
            }
        }
        LegendPassiveIndex = legendPassiveIndex != 0 ? legendPassiveIndex : detail.LegendPassiveId;
    }

    /// <summary>
    /// Same passive rules as the constructor above, minus the explicit override, but the stat is
    /// rolled here through EquipmentStat(id, level, rare). That means random rates, extra
    /// attributes and element resolution all happen during construction.
    /// </summary>
    public EquipmentObject(int id, int level, int rare)
    {
        if (id == 0)
        {
            return;
        }
        uuid = Guid.NewGuid().GetHashCode();
        Id = id;
        Level = level;
        Rare = rare;
        BaseStat = new EquipmentStat(id, level, rare);
        var detail = LubanManager.Instance.GetEquipmentDetail(id);
        if (rare != 6)
        {
            if (detail.PassiveId != 0)
            {
                PassiveIndex = detail.PassiveId;
            }
            else if (rare >= 4 && GlobalConfig.EquipRandPassiveList.Count > 0)
            {
                int index = UnityEngine.Random.Range(0, GlobalConfig.EquipRandPassiveList.Count);
                PassiveIndex = GlobalConfig.EquipRandPassiveList[index];
            }
        }
        LegendPassiveIndex = detail.LegendPassiveId;
    }

    /// <summary>
    /// When a stat is supplied, it is scaled through GetEquipAfterLevelRareBonus, which copies it
    /// and applies rarity and level to the base attributes only. The object initializer runs after
    /// the constructor, so PassiveIndex ends up as passiveId even when that is 0, discarding any
    /// config or random passive.
    /// </summary>
    public static EquipmentObject BuildTestEquipObject(int id, int level, int rare, EquipmentStat stat = null, int passiveId = 0)
    {
        stat = stat != null
            ? EquipmentStat.GetEquipAfterLevelRareBonus(id, stat, level, rare)
            : new EquipmentStat(id, level, rare);
        return new EquipmentObject(id, level, rare, stat, 0, 0) { PassiveIndex = passiveId };
    }

    /// <summary>
    /// Recomputed on every read; nothing is cached.
    /// </summary>
    public int Power => FighterPowerCalculator.CalculateEquipmentPower(this);

    /// <summary>
    /// 获取装备限定的职业，无限定时返回 -1
    /// </summary>
    public int GetRequiredRole()
    {
        // Only rarity 5 items carry a role restriction.
        if (Rare != 5)
        {
            return -1;
        }
        // Restricted ids are those from 40000 to 49999 after integer division.
        if (Id / 10000 != 4)
        {
            return -1;
        }
        // The role is the thousands digit: Id 43012 gives 43012 / 1000 = 43, then 43 % 10 = 3.
        return Id / 1000 % 10;
    }

    public bool IsRestrictedByRole(FighterObject fighter)
    {
        if (Rare != 5)
        {
            return false;
        }
        // The second rarity check inside GetRequiredRole also returns -1 here, so the result is
        // false.
        int requiredRole = GetRequiredRole();
        if (requiredRole == -1)
        {
            return false;
        }
        // A null fighter counts as not restricted.
        if (fighter == null)
        {
            return false;
        }
        var characterDetail = LubanManager.Instance.GetCharacterDetail(fighter.Type);
        // A fighter whose character row cannot be found is treated as restricted.
        if (characterDetail == null)
        {
            return true;
        }
        // Restricted exactly when the required role differs from the character's Role.
        return !(requiredRole == characterDetail.Role);
    }
}
/// <summary>
/// 装备属性
/// </summary> 
[Serializable]
public class EquipAttr
{
    public StatisticType Type;
    public float Value;
    public int Rare;
    /// <summary>
    /// Set once in the constructor from the type. Stat types reassigned later by element resolution
    /// keep this flag correct, because every RandElement type and every concrete element type is in
    /// the percent list.
    /// </summary>
    public bool IsPercent;

    public EquipAttr(StatisticType type, float value = 0f, int rare = 0)
    {
        Type = type;
        Value = value;
        Rare = rare;
        IsPercent = GetIsPercent(Type);

    }

    /// <summary>
    /// Prints only type and value, e.g. "{ type:Attspd,value:0.5,}"; Rare and IsPercent are not
    /// included.
    /// </summary>
    public override string ToString()
    {
        return "{ type:" + Type.ToString() + ",value:" + Value.ToString() + ",}";
    
    }

    /// <summary>
    /// Maps rarity 1 to 6 to a display colour; any other value falls back to white, the same as
    /// rarity 1.
    /// </summary>
    public static Color GetRareColor(int rare)
    {
        switch (rare)
        {
            case 1: return new Color(1, 1, 1 );     // 不动
            case 2: return new Color(0, 0, 1);      // 蓝
            case 3: return new Color(0.5f, 0, 0.5f); // 紫
            case 4: return new Color(1f, 0.3984375f, 0f); // 橙
            case 5: return new Color(1f, 0f, 0f);       // 红 
            case 6: return new Color(0, 0.484375f, 0.45703125f); // 传奇 蓝绿色  
            default: return new Color(1, 1, 1);
        }
    }

    /// <summary>
    /// The types listed here count as percentages. That decides which GlobalConfig level-bonus
    /// multiplier CalculateLevelBonus applies to them.
    /// </summary>
    public static bool GetIsPercent(StatisticType type)
    {
        switch (type)
        {
            case StatisticType.HpPer:
            case StatisticType.MpGet:
            case StatisticType.Attspd:
            case StatisticType.Critical:
            case StatisticType.CriticalDmg:
			case StatisticType.BloodSteal:
            case StatisticType.Resistance:
            case StatisticType.Evasion:
            case StatisticType.SpeedPer:
            case StatisticType.PhyAttPer:
            case StatisticType.PhyDmg:
            case StatisticType.PhyPnt:
            case StatisticType.PhyDefPer:
            case StatisticType.PhyResis:
            case StatisticType.ApAttPer:
            case StatisticType.ApDefPer:
            case StatisticType.FireDmg:
            case StatisticType.IceDmg:
            case StatisticType.ThunderDmg:
            case StatisticType.LightDmg:
            case StatisticType.DarkDmg:
            case StatisticType.PoisonDmg:
            case StatisticType.RandElementDmg:
            case StatisticType.FirePnt:
            case StatisticType.IcePnt:
            case StatisticType.ThunderPnt:
            case StatisticType.LightPnt:
            case StatisticType.DarkPnt:
            case StatisticType.PoisonPnt:
            case StatisticType.RandElementPnt:
            case StatisticType.FireResis:
            case StatisticType.IceResis:
            case StatisticType.ThunderResis:
            case StatisticType.LightResis:
            case StatisticType.DarkResis:
            case StatisticType.PoisonResis:
            case StatisticType.RandElementResis:
            case StatisticType.HealBonus:
            case StatisticType.HealedBonus:
                return true;
            default:
                return false;
        }
    }
}


/// <summary>
/// 装备属性
/// </summary> 
[Serializable]
public class EquipmentStat
{
    /// <summary>
    /// Base attributes come from the equipment's stat row; ExtraAttr holds the randomly drawn
    /// additional entries.
    /// </summary>
    public List<EquipAttr> Attributes = new List<EquipAttr>();
    //附锻属性
    public List<EquipAttr> ExtraAttr = new List<EquipAttr>();

    //装备稀有度转换为数值稀有度
    public static int GetParamRareForEqRarity(int eqRarity)
    {
        // Only equipment rarity 2 changes, to 4; every other value passes through unchanged.
        switch (eqRarity)
        {
            case 2: return 4;     
            default: return eqRarity;       
        }
    }
    /// <summary>
    /// 获取解锁时的数值稀有度
    /// </summary>
    public static int GetParamRareForLockRare(int lockRare)
    {
        // Only 6 changes, to 4, so a legend rarity uses the rarity 4 numbers.
        switch (lockRare)
        {
            case 6: return 4;
            default: return lockRare;
        }
    }
    //获取显示稀有度
    public static int GetParamRareForDisplayRare(int displayRare)
    {
        // Every numeric path below goes through this mapping, so display rarity 6 gets the rarity
        // 4 multiplier (1.75) and the rarity 4 extra-attribute count.
        switch (displayRare)
        {
            case 6: return 4;
            default: return displayRare;
        }
    }


    /// <summary>
    /// Produces two empty lists; the static builders fill them afterwards.
    /// </summary>
    public EquipmentStat()
    {

    }

    /// <summary>
    /// Unrolled base values only, with no level bonus, rarity multiplier or random rate. Value =
    /// model stat × config value × 1.1^(EqLevelRange − 1); with EqLevelRange 3 the last factor is
    /// 1.21. Random-element types are left unresolved, no extras are added, and id 0 yields empty
    /// lists.
    /// </summary>
    public EquipmentStat(int equipmentId)
    {
        if (equipmentId == 0)
        {
            return;
        }
        var detail = LubanManager.Instance.GetEquipmentDetail(equipmentId);
        var statDetail = LubanManager.Instance.GetEquipStatDetail(detail.IdEqType);
        if (statDetail != null)
        {
            foreach (var stat in statDetail.Stats)
            {

                EquipAttr attr = new EquipAttr(stat.Id, GetModelStat(stat.Id) * stat.Value * Mathf.Pow(1.1f, detail.EqLevelRange - 1));
                Attributes.Add(attr);
            }
        }
    }
    

    
    public static float GetModelStat(StatisticType type)
    {
        return GlobalConfig.GetAttributeValue(type);
    }

    /// <summary>
    /// Full roll used when an item drops or is created. Each base attribute draws its own rate and
    /// rare, and its value is levelBonus × model stat × config value × rarity multiplier × rate ×
    /// 1.1^(range − 1). Display rarity 6 becomes paramRare 4, giving multiplier 1.75 and two extra
    /// attributes.
    /// </summary>
    public EquipmentStat(int equipmentId, int equipLevel, int equipRare)
    {
        var paramRare = GetParamRareForDisplayRare(equipRare);             
        var detail = LubanManager.Instance.GetEquipmentDetail(equipmentId);
        var statDetail = LubanManager.Instance.GetEquipStatDetail(detail.IdEqType);
        
        foreach (var stat in statDetail.Stats)
        {
            var attr = new EquipAttr(stat.Id, stat.Value);
            float levelBonus = CalculateLevelBonus(attr, equipLevel, statDetail.EqType);
            var tuple = EquipAttrProbCalculator.GetEquipRareRandomChange(paramRare);
            float rate = tuple.Item1;
            int rare = tuple.Item2;
            int effectiveLevelRange = GetEffectiveLevelRange(equipmentId, equipLevel);
            // The value passed to the EquipAttr constructor above is replaced here; it only
            // mattered for computing IsPercent, which depends on type alone.
            attr.Value = levelBonus * GetModelStat(stat.Id) 
                * stat.Value * GetRaretatMultiplier(paramRare) * rate * (float)Math.Pow(1.1, effectiveLevelRange - 1);
            attr.Rare = rare;
            Attributes.Add(attr);
        }

        // Ensures that no extra-attribute type from the random table is drawn twice within this
        // item.
        var addedTypes = new HashSet<StatisticType>();

        // Extra values start from the random table's raw value. They get the rarity multiplier,
        // the level bonus and a per-attribute rate, but neither the model stat nor the 1.1
        // level-range factor.
        for (int i = 0; i < GetExtraAttrCount(paramRare); i++)
        {
            // Requires the random table to offer at least as many distinct types as
            // GetExtraAttrCount asks for, or the redraw loop cannot finish.
            var tup = GenerateUniqueExtraAttrCore(statDetail.EqType, paramRare, equipLevel, addedTypes);
            StatisticType randType = tup.Item1;
            float value = tup.Item2;
            var attr = new EquipAttr(randType, value);
            var tuple = EquipAttrProbCalculator.GetEquipRareRandomChange(paramRare);
            float rate = tuple.Item1;
            int rare = tuple.Item2;
            attr.Value *= GetRaretatMultiplier(paramRare);
            // 应用附魔词条的等级加成计算
            attr.Value *= CalculateLevelBonus(attr, equipLevel, statDetail.EqType);
            attr.Value *= rate;
            attr.Rare = rare;
            ExtraAttr.Add(attr);
            addedTypes.Add(randType);
        }
        // Each list draws its own element, so base and extra random-element entries may resolve to
        // different elements.
        CheckRandTypeAttr(ref Attributes);
        CheckRandTypeAttr(ref ExtraAttr);

    }
    /// <summary>
    /// 获取出厂装备的附锻属性
    /// </summary>
    /// <param name="equipmentId"></param>
    /// <returns></returns>

    public static EquipmentStat GetFactoryStat(int equipmentId)
    {

        EquipmentStat ret = new EquipmentStat();

        var detail = LubanManager.Instance.GetEquipmentDetail(equipmentId);
        var statDetail = LubanManager.Instance.GetEquipStatDetail(detail.IdEqType);
        foreach (var stat in statDetail.Stats)
        {


            EquipAttr attr = new EquipAttr(stat.Id
            , GetModelStat(stat.Id) * stat.Value * (float)Math.Pow(1.1, detail.EqLevelRange - 1),0);

            ret.Attributes.Add(attr);
        }
        return ret;
    }

    /// <summary>
    /// 获取出厂装备的附锻属性（带等级稀有度加成）
    /// </summary>
    /// <param name="equipmentId">装备ID</param>
    /// <param name="level">装备等级</param>
    /// <param name="rare">装备稀有度</param>
    /// <returns></returns>
    public static EquipmentStat GetFactoryStatWithLevelRareBonus(int equipmentId, int level, int rare)
    {
        var paramRare = GetParamRareForDisplayRare(rare);             
        EquipmentStat ret = new EquipmentStat();
        var detail = LubanManager.Instance.GetEquipmentDetail(equipmentId);
        var statDetail = LubanManager.Instance.GetEquipStatDetail(detail.IdEqType);
        
        foreach (var stat in statDetail.Stats)
        {
            EquipAttr attr = new EquipAttr(stat.Id, stat.Value);
            float levelBonus = CalculateLevelBonus(attr, level, statDetail.EqType);
            int effectiveLevelRange = GetEffectiveLevelRange(equipmentId, level);
            attr.Value = levelBonus * GetModelStat(stat.Id) * stat.Value * GetRaretatMultiplier(paramRare) * (float)Math.Pow(1.1, effectiveLevelRange - 1);
            attr.Rare = 0;
            ret.Attributes.Add(attr);
        }
        
        // 检查随机元素属性并进行具体化
        CheckRandTypeAttr(ref ret.Attributes);
        
        return ret;
    }

    /// <summary>
    /// 获取预览装备的附锻属性（用于图鉴预览）
    /// 代入配置的附锻数值随机值和要求的装备品质因子
    /// 然后代入配置的等级累加（与实际掷装备时相同）
    /// </summary>
    public static EquipmentStat GetPreviewStatWithLevelRareBonus(int equipmentId, int level, int rare)
    {
        var paramRare = GetParamRareForDisplayRare(rare);             
        var ret = new EquipmentStat();
        var detail = LubanManager.Instance.GetEquipmentDetail(equipmentId);
        var statDetail = LubanManager.Instance.GetEquipStatDetail(detail.IdEqType);
        
        foreach (var stat in statDetail.Stats)
        {
            EquipAttr attr = new EquipAttr(stat.Id, stat.Value);
            float levelBonus = CalculateLevelBonus(attr, level, statDetail.EqType);
            int effectiveLevelRange = GetEffectiveLevelRange(equipmentId, level);
            attr.Value = levelBonus * GetModelStat(stat.Id) * stat.Value * GetRaretatMultiplier(paramRare) * (float)Math.Pow(1.1, effectiveLevelRange - 1);
            attr.Rare = 0;
            ret.Attributes.Add(attr);
        }
        return ret;
    }

    /// <summary>
    /// 敌人没有穿装备，用该方法根据提供的装备ID和等级稀有度生成一件装备的属性
    /// </summary>
    public static EquipmentStat GetEnemyFactoryStatWithLevelRareBonus(int equipmentId, int level, int rare, MagicType type)
    {
        var paramRare = GetParamRareForDisplayRare(rare);             
        var ret = new EquipmentStat();
        var detail = LubanManager.Instance.GetEquipmentDetail(equipmentId);
        var statDetail = LubanManager.Instance.GetEquipStatDetail(detail.IdEqType);
        
        int effectiveLevelRange = GetEffectiveLevelRange(equipmentId, level);
        foreach (var stat in statDetail.Stats)
        {
            EquipAttr attr = new EquipAttr(stat.Id
						,GetModelStat(stat.Id) * stat.Value * GetRaretatMultiplier(paramRare) *
                           (float)Math.Pow(1.1, effectiveLevelRange - 1));

            ret.Attributes.Add(attr);
        }

        // The caller's MagicType decides the element; MagicType.None falls back to a random one.
        CheckRandTypeAttr(ref ret.Attributes, type);

        var stats = ret.Attributes;

        foreach (var attr in stats)
        {
            // The level bonus is applied after element resolution; IsPercent is the same before
            // and after, so the result does not depend on that order.
            attr.Value *= GetLevelBonus(attr, level, paramRare, statDetail.EqType);

			// Uses the raw display rarity passed in, not the mapped paramRare.
			attr.Value *= GlobalConfig.GetEnemyEquipFixedAttrMultiplier( rare);
            
        }
        return ret;
    }

    /// <summary>
    /// One element is drawn per call and applied to every random-element entry in the list, so all
    /// of them share that element.
    /// </summary>
    private static void CheckRandTypeAttr(ref List<EquipAttr> attrs, MagicType type = MagicType.None)
    {
        if (type == MagicType.None)
        {
            type = GetRandMagicType();
        }
        foreach (var attr in attrs)
        {
            if (attr.Type == StatisticType.RandElementDmg)
                attr.Type = GetMagicDmgByType(type);
            if (attr.Type == StatisticType.RandElementPnt)
                attr.Type = GetMagicPntByType(type);
            if (attr.Type == StatisticType.RandElementResis)
                attr.Type = GetMagicResisByType(type);
        }
    }

    /// <summary>
    /// 将 stat 中仍为「元素随机」的词条按元素表具体化（技能预览等需与随机装备具体类型一致）
    /// </summary>
    public static void ResolveRandElementAttrs(EquipmentStat stat)
    {
        if (stat == null)
            return;
        CheckRandTypeAttr(ref stat.Attributes);
        CheckRandTypeAttr(ref stat.ExtraAttr);
    }

    /// <summary>
    /// Any MagicType outside the six elements, including None, maps to Fire; the two mappers below
    /// behave the same way.
    /// </summary>
    private static StatisticType GetMagicDmgByType(MagicType magicType)
    {
        switch (magicType)
        {
            case MagicType.Fire: return StatisticType.FireDmg;
            case MagicType.Ice: return StatisticType.IceDmg;
            case MagicType.Thunder: return StatisticType.ThunderDmg;
            case MagicType.Light: return StatisticType.LightDmg;
            case MagicType.Dark: return StatisticType.DarkDmg;
            case MagicType.Poison: return StatisticType.PoisonDmg;
            default: return StatisticType.FireDmg;
        }
    }
    private static StatisticType GetMagicPntByType(MagicType magicType)
    {
        switch (magicType)
        {
            case MagicType.Fire: return StatisticType.FirePnt;
            case MagicType.Ice: return StatisticType.IcePnt;
            case MagicType.Thunder: return StatisticType.ThunderPnt;
            case MagicType.Light: return StatisticType.LightPnt;
            case MagicType.Dark: return StatisticType.DarkPnt;
            case MagicType.Poison: return StatisticType.PoisonPnt;
            default: return StatisticType.FirePnt;
        }
    }
    private static StatisticType GetMagicResisByType(MagicType magicType)
    {
        switch (magicType)
        {
            case MagicType.Fire: return StatisticType.FireResis;
            case MagicType.Ice: return StatisticType.IceResis;
            case MagicType.Thunder: return StatisticType.ThunderResis;
            case MagicType.Light: return StatisticType.LightResis;
            case MagicType.Dark: return StatisticType.DarkResis;
            case MagicType.Poison: return StatisticType.PoisonResis;
            default: return StatisticType.FireResis;
        }
    }
    /// <summary>
    /// Draws uniformly over every declared MagicType value, including None. Through the mappers'
    /// fallback, a None draw becomes Fire.
    /// </summary>
    private static MagicType GetRandMagicType()
    {
        var availableTypes = Enum.GetValues(typeof(MagicType));
        int randomTypeIndex = UnityEngine.Random.Range(0, availableTypes.Length);
        return (MagicType)availableTypes.GetValue(randomTypeIndex);
    }

    /// <summary>
    /// Builds new EquipAttr copies, so the input stat is not modified. Only the base attributes get
    /// the rarity multiplier and level bonus; extras are copied unchanged. Passing a stat that was
    /// already scaled multiplies it again. The default rare 0 gives multiplier 1.
    /// </summary>
    public static EquipmentStat GetEquipAfterLevelRareBonus(int equipmentId, EquipmentStat equipmentStat, int equipLevel, int equipRare = 0)
    {
        var paramRare = GetParamRareForDisplayRare(equipRare);             
        var detail = LubanManager.Instance.GetEquipmentDetail(equipmentId);
        var statDetail = LubanManager.Instance.GetEquipStatDetail(detail.IdEqType);
        
        EquipmentStat ret = new EquipmentStat
        {
            Attributes = equipmentStat.Attributes
                .Select(attr => new EquipAttr(attr.Type, attr.Value, attr.Rare))
                .ToList(),
            ExtraAttr = equipmentStat.ExtraAttr
                .Select(attr => new EquipAttr(attr.Type, attr.Value, attr.Rare))
                .ToList()
        };


        // The level bonus depends only on IsPercent and equipLevel; the other arguments do not
        // change it.
        foreach (var attr in ret.Attributes)
        {
            attr.Value *= GetRaretatMultiplier(paramRare);
            attr.Value *= GetLevelBonus(attr, equipLevel, paramRare, statDetail.EqType);
        }
        return ret;
    }

    /// <summary>
    /// 根据装备配置、装备等级和装备稀有度，计算；装备最低数值。
    /// </summary>
    /// <param name="equipmentId">装备ID</param>
    /// <param name="equipLevel">装备等级</param>
    /// <param name="equipRare">装备稀有度</param>
    /// <returns>计算后的装备属性</returns>
    public static EquipmentStat GetLowestStat(int equipmentId, int equipLevel, int equipRare = 1)
    {
        int quality = 1;
        var ret = new EquipmentStat();
        var detail = LubanManager.Instance.GetEquipmentDetail(equipmentId);

        var statDetail = LubanManager.Instance.GetEquipStatDetail(detail.IdEqType);
        var tuple = EquipAttrProbCalculator.GetEquipRareRandomChangeLowest(); // 强制使用最低稀有度概率
        float rate = tuple.Item1;
        int rare = tuple.Item2;
        int effectiveLevelRange = GetEffectiveLevelRange(equipmentId, equipLevel);
        foreach (var stat in statDetail.Stats)
        {
            var attr = new EquipAttr(stat.Id, stat.Value);
            float levelBonus = CalculateLevelBonus(attr, equipLevel, statDetail.EqType);
            attr.Value = levelBonus * GetModelStat(stat.Id) * stat.Value * GetRaretatMultiplier(quality) 
                * rate * (float)Math.Pow(1.1, effectiveLevelRange - 1);
            attr.Rare = rare;
            ret.Attributes.Add(attr);
        }
        // Instance call on the new object, but the helper reads no instance state.
        ret.ExtraAttr = ret.GetAllExtraAttr(statDetail.EqType, quality, equipLevel);
        foreach (var attr in ret.ExtraAttr)
        {
            attr.Value *= GetRaretatMultiplier(quality);
            // 应用附魔词条的等级加成计算
            attr.Value *= CalculateLevelBonus(attr, equipLevel, statDetail.EqType);
            attr.Value *= rate;
            attr.Rare = rare;
        }

        return ret;
    }
    /// <summary>
    /// 返回给定装备的最大稀有度
    /// </summary>
    /// <param name="equipmentId"></param>
    /// <returns></returns>
    public static int GetHighestRareForEquip(int equipmentId)
    {
        // A missing row gives 4. Equipment rarity 1 allows up to 5; every other value allows 4.
        var detail = LubanManager.Instance.GetEquipmentDetail(equipmentId);
        if (detail == null) return 4;
        switch (detail.EqRarity)
        {
            case 1:
                return 5;
            case 0:
            case 2:
                return 4;
            default:
                return 4;
        }
    }

    /// <summary>数值幅度上限：优先用装备配置 EqLevelRange，否则按等级计算。</summary>
    private static int GetEffectiveLevelRange(int equipmentId, int equipLevel)
    {
        // A configured EqLevelRange above 0 wins and a missing row counts as 5. Only a configured
        // value of 0 or less falls back to the level: level 120 gives ceil(2.4) = 3.
        var detail = LubanManager.Instance.GetEquipmentDetail(equipmentId);
        int fromConfig = detail?.EqLevelRange ?? 5;
        if (fromConfig > 0) return fromConfig;
        return GetLevelRange(equipLevel);
    }
    /// <summary>
    /// Upper bound for display: requested rarity 0 means the equipment's highest rarity, and any
    /// request is capped by GetEquipRareCapForHighest. For example, a request of 6 on equipment
    /// rarity 1 is capped to 5, giving multiplier 2. One highest-tier rate is shared by all
    /// attributes, and random-element types stay unresolved.
    /// </summary>
    public static EquipmentStat GetHighestStat(int equipmentId, int equipLevel, int equipRare = 0)
    {
        if (equipRare == 0)
        {
            equipRare = GetHighestRareForEquip(equipmentId);
        }
        int maxRare = GetEquipRareCapForHighest(equipmentId);
        if (equipRare > maxRare)
        {
            equipRare = maxRare;
        }
        int paramRare = GetParamRareForDisplayRare(equipRare);             
        var ret = new EquipmentStat();
        var detail = LubanManager.Instance.GetEquipmentDetail(equipmentId);
        var statDetail = LubanManager.Instance.GetEquipStatDetail(detail.IdEqType);
        var tuple = EquipAttrProbCalculator.GetEquipRareRandomChangeHighestByRare(paramRare);
        float rate = tuple.Item1;
        int rare = tuple.Item2;

        int effectiveLevelRange = GetEffectiveLevelRange(equipmentId, equipLevel);
        foreach (var stat in statDetail.Stats)
        {
            var attr = new EquipAttr(stat.Id, stat.Value);
            float levelBonus = CalculateLevelBonus(attr, equipLevel, statDetail.EqType);
            attr.Value = levelBonus * GetModelStat(stat.Id) * stat.Value * GetRaretatMultiplier(paramRare) 
                * rate * (float)Math.Pow(1.1, effectiveLevelRange - 1);
            attr.Rare = rare;
            ret.Attributes.Add(attr);
        }
        ret.ExtraAttr = ret.GetAllExtraAttr(statDetail.EqType, paramRare, equipLevel);
        foreach (var attr in ret.ExtraAttr)
        {
            attr.Value *= GetRaretatMultiplier(paramRare);
            // 应用附魔词条的等级加成计算
            attr.Value *= CalculateLevelBonus(attr, equipLevel, statDetail.EqType);
            attr.Value *= rate;
            attr.Rare = rare;
        }
        return ret;
    }

    /// <summary>
    /// 创建界面使用：主属性取最高随机档位；附锻条数默认按稀有度，可由 extraAttrCountOverride 指定。
    /// </summary>
    public static EquipmentStat GetMaxBaseStatWithBuildExtras(int equipmentId, int equipLevel, int displayRare,int extraAttrCountOverride = -1)
    {
        // Base attributes use the highest tier for this rarity, with random-element types
        // resolved.
        int paramRare = GetParamRareForDisplayRare(displayRare);             
        var ret = new EquipmentStat();
        var detail = LubanManager.Instance.GetEquipmentDetail(equipmentId);
        var statDetail = LubanManager.Instance.GetEquipStatDetail(detail.IdEqType);
        var tuple = EquipAttrProbCalculator.GetEquipRareRandomChangeHighestByRare(paramRare);
        float rate = tuple.Item1;
        int rare = tuple.Item2;
        int effectiveLevelRange = GetEffectiveLevelRange(equipmentId, equipLevel);
        foreach (var stat in statDetail.Stats)
        {
            var attr = new EquipAttr(stat.Id, stat.Value);
            float levelBonus = CalculateLevelBonus(attr, equipLevel, statDetail.EqType);
            attr.Value = levelBonus * GetModelStat(stat.Id) * stat.Value * GetRaretatMultiplier(paramRare)
                * rate * (float)Math.Pow(1.1, effectiveLevelRange - 1);
            attr.Rare = rare;
            ret.Attributes.Add(attr);
        }

        CheckRandTypeAttr(ref ret.Attributes);
        ret.ExtraAttr = new List<EquipAttr>();
        var excludeTypes = new HashSet<StatisticType>();
        //附锻条数：传入的覆盖值优先，否则按稀有度计算
        int count = extraAttrCountOverride >= 0 ? extraAttrCountOverride : GetExtraAttrCount(paramRare);
        for (int i = 0; i < count; i++)
        {
            // Passes the display rarity; GenSingleExtraAttr maps it itself and also resolves
            // elements per entry.
            EquipAttr extra = GenSingleExtraAttr(statDetail.EqType, displayRare, equipLevel, excludeTypes);
            ret.ExtraAttr.Add(extra);
            excludeTypes.Add(extra.Type);
        }
        return ret;
    }

    /// <summary>
    /// 根据装备ID获取创建品质的上限。
    /// </summary>
    /// <param name="equipmentId">装备ID</param>
    /// <returns>返回品质上限</returns>
    public static int GetEquipRareCapForHighest(int equipmentId)
	{
        var detail = LubanManager.Instance.GetEquipmentDetail(equipmentId);
        if (detail == null) return 5;
        switch (detail.EqRarity)
		{
			case 0: return 4;
			case 1: return 5;
			case 2: return 4;
			default: return 5;
		}
	}
    /// <summary>
    /// 计算附魔属性的等级加成
    /// </summary>
    private static float CalculateLevelBonus(EquipAttr attr, int equipLevel, int type)
    {
        float bonus = 1f;
        
        // 根据词条类型使用不同的系数
        if(attr.IsPercent)
        {
            bonus = 1f + (equipLevel - 1) * GlobalConfig.PercentageAttrLevelBonusMultiplier;
        }
        else
        {
            bonus = 1f + (equipLevel - 1) * GlobalConfig.AttrLevelBonusMultiplier;
        }
        return bonus;
    }

    /// <summary>
    /// Bands of 50 levels: 1 to 50 gives 1, 51 to 100 gives 2, and 201 or more is clamped to 5.
    /// Levels of 0 or below give 1.
    /// </summary>
    public static int GetLevelRange(int level)
    {
        if (level <= 0) return 1;
        return Mathf.Clamp((int)Math.Ceiling(level / 50f), 1, 5);
    }

    /// <summary>
    /// Always draws from the rarity 5 rate table, whatever the attribute.
    /// </summary>
    private static (float, int) ApplyRandomization(float baseValue, EquipAttr attr)
    {
        var tuple = EquipAttrProbCalculator.GetEquipRareRandomChange(5); // 强制使用高稀有度概率
        float rate = tuple.Item1;
        int rare = tuple.Item2;

        baseValue *= rate;
        return (baseValue, rare);
    }
    /// <summary>
    ///  //返回 浮动加成值
    /// </summary>
    /// <param name="value"></param>
    /// <param name="attr"></param>
    /// <param name="equipRare"></param>
    /// <returns></returns>
    public static (float, int) GetValueAndRareWithRand(float value, EquipAttr attr, int equipRare)
    {
        var tuple = EquipAttrProbCalculator.GetEquipRareRandomChange(GetParamRareForDisplayRare(equipRare));
        float rate = tuple.Item1;
        int rare = tuple.Item2;
        return (value * rate, rare);
    }

    /// <summary>
    /// The result depends only on attr.IsPercent and equipLevel.
    /// </summary>
    public static float GetLevelBonus(EquipAttr attr, int equipLevel, int equipRare, int type = 0)
    {
        return CalculateLevelBonus(attr, equipLevel, type);
    }

    public static int GetExtraAttrCount(int rare)
    {
		// Display rarity 6 maps to 4 and gives 2. Rarities 0 and 1 give none, and unknown values
		// give 0.
		switch (GetParamRareForDisplayRare(rare)) 
		{ 
			case 0: return 0;
			case 1: return 0;
			case 2: return 1; 
			case 3: return 2;
			case 4: return 2;
			case 5: return 3;
			default: return 0;
		};
    }

    /// <summary>
    /// 装备建造界面：随机词条条数。将「6=传奇」映射为 4 后查本表（0→0，1→1，2→1，3→1，4→2，5→2）。
    /// </summary>
    public static int GetBuildExtraAttrCount(int rare)
    {
        switch (GetParamRareForDisplayRare(rare))
        {
            case 0: return 0;
            case 1: return 1;
            case 2: return 1;
            case 3: return 1;
            case 4: return 2;
            case 5: return 2;
            default: return 0;
        };
    }
    /// <summary>
    /// 获取稀有度
    /// </summary>
    /// <param name="rare"></param>
    /// <returns></returns>
    private static float GetRaretatMultiplier(int rare)
    {
        // 0 and 1 give 1, and each step up adds 0.25, reaching 2 at 5. Any other value gives 1.
        switch (rare)
        {
            case 0:
            case 1:
                return 1f;
            case 2:
                return 1.25f;
            case 3:
                return 1.5f;
            case 4:
                return 1.75f;
            case 5:
                return 2f;
            default:
                return 1f; // 默认无加成
        }
    }

    /// <summary>
    /// Unlike CheckRandTypeAttr, each call draws its own element.
    /// </summary>
    private static void CheckRandMagicAttr(ref StatisticType type)
    {
        if (type == StatisticType.RandElementDmg)
        {
            var randMagic = GetRandMagicType();
            type = GetMagicDmgByType(randMagic);
        }
        else if (type == StatisticType.RandElementResis)
        {
            var randMagic = GetRandMagicType();
            type = GetMagicResisByType(randMagic);
        }
        else if (type == StatisticType.RandElementPnt)
        {
            var randMagic = GetRandMagicType();
            type = GetMagicPntByType(randMagic);
        }
    }

    /// <summary>
    /// Draws a non-excluded table entry, resolves its element, and scales it by rarity multiplier ×
    /// level bonus × a random rate. The drawn Rare is then capped at the rare argument as passed:
    /// for display rarity 6 the cap is 6, while the numbers use rarity 4.
    /// </summary>
    public static EquipAttr GenSingleExtraAttr(int type, int rare, int level, HashSet<StatisticType> excludeTypes)
    {
        var paramRare = GetParamRareForDisplayRare(rare);
        var tup = GenerateUniqueExtraAttrCore(type, paramRare, level, excludeTypes);
        StatisticType attrStat = tup.Item1;
        float rawValue = tup.Item2;
        CheckRandMagicAttr(ref attrStat);
        EquipAttr attrExtra = new EquipAttr(attrStat, rawValue * GetRaretatMultiplier(paramRare));
        float levelBonus = CalculateLevelBonus(attrExtra, level, type);
        (attrExtra.Value, attrExtra.Rare) = GetValueAndRareWithRand(
            attrExtra.Value * levelBonus, attrExtra, paramRare);
        if (attrExtra.Rare > rare)
        {
            attrExtra.Rare = rare;
        }
        return attrExtra;
    }

    /// <summary>
    /// Returns whatever list EquipAttrProbCalculator builds from the type's random table for the
    /// level band; the count does not depend on rarity.
    /// </summary>
    private List<EquipAttr> GetAllExtraAttr(int type, int rare, int level)
    {
        var configs = LubanManager.Instance.GetEquipmentRandDetail(type);
        var allAttr = EquipAttrProbCalculator.GetExtraAttr(configs, GetLevelRange(level));
        return allAttr;
    }

    /// <summary>
    /// 按装备类型的随机表生成一条附锻词条，不查 excludeTypes
    /// </summary>
    private static (StatisticType, float) GenExtraAttr(int type, int rare, int level)
    {
        // One weighted draw from the equipment type's random table for the level band.
        var config = LubanManager.Instance.GetEquipmentRandDetail(type);
        var attr = EquipAttrProbCalculator.GetExtraAttrProb(config, GetLevelRange(level));
        return (attr.Item1, attr.Item2);
    }

    /// <summary>
    /// 常规枚举 + 随机元素枚举词条，排除已出现类型：用于改造/创建的附加属性
    /// </summary>
    /// <param name="equipType"></param>
    /// <param name="rare"></param>
    /// <param name="level"></param>
    /// <param name="excludeTypes">已选过的属性类型</param>
    private static (StatisticType, float) GenerateUniqueExtraAttrCore(int equipType, int rare, int level, HashSet<StatisticType> excludeTypes)
    {
        excludeTypes = excludeTypes ?? new HashSet<StatisticType>();
        StatisticType randType;
        float value;
        do
        {
            var tup = GenExtraAttr(equipType, rare, level);
            randType = tup.Item1;
            value = tup.Item2;
        } while (excludeTypes.Contains(randType));
        return (randType, value);
    }


}

/// <summary>
/// Reward entry with an item id, an amount held as a double and a probability. None of them are
/// validated here.
/// </summary>
[Serializable]
public class ExploreRewardItem
{
    public int Id;
    public double Num;
    public float Probability;

    public ExploreRewardItem() { } // 添加无参构造函数

    public ExploreRewardItem(int id, double num, float probability)
    {
        Id = id;
        Num = num;
        Probability = probability;

    }
}
#endregion
