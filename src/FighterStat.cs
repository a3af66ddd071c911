/*
 * Holds one fighter's full stat sheet as a serializable value type, together with every step that
 * builds, changes or reads it. The constructor starts a sheet from the character table row, scaled
 * by level. AdjustStatsWithTalent, ApplyHpPercentBonus, AddEquipmentStats and AddAttribute then
 * change it in place, and the derived properties, the per-damage-type getters and GetAttribute
 * read it back. Most attack, defense and health stats are split into a flat Value field and a
 * fractional Per field, and the two only meet in the derived properties, so final numbers must be
 * read through those properties. AddAttributes and SubtractAttributes apply or remove a whole
 * sheet of deltas, while CopyFrom, CopyMinionStat and CopyCloneStat overwrite one sheet from
 * another. Because it is a struct, each mutating method changes only the copy it is called on, so
 * callers need a variable, field or ref to keep the change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using cfg.Fighter;

/// <summary>
/// Marked Serializable so Unity can store its public fields, for example when the struct is a field
/// of a serialized object; the derived properties and the constants are not stored.
/// </summary>
[Serializable]
public struct FighterStat
{
    /// <summary>
    /// Flat base health; final health is MaxHealth, which applies MaxHealthPer on top. Hp entries
    /// from equipment and AddAttribute add here, while talents and ApplyHpPercentBonus multiply
    /// this field directly.
    /// </summary>
    public float MaxHealthValue;
    /// <summary>
    /// Fractional bonus where 0.2 means +20%, summed across sources rather than multiplied, so two
    /// +20% items give 0.4, not 0.44.
    /// </summary>
    public float MaxHealthPer;
    public float MaxMana;
    /// <summary>
    /// Character level used by the constructor's growth formula; AddAttributes and
    /// SubtractAttributes also add and subtract it like any other stat.
    /// </summary>
    public int level;
    /// <summary>
    /// Mana gain modifier: read from the table's MpGet column, scaled by the Knowledge talent and
    /// raised by MpGet entries.
    /// </summary>
    public float EnergyBonusPer;

    // Physical 物理类型属性
    public float PhysicalAttackValue;
    /// <summary>
    /// Per fields like this one start at 0 in the constructor and grow only through equipment,
    /// AddAttribute and AddAttributes; the Value field beside them carries level growth and talent
    /// scaling.
    /// </summary>
    public float PhysicalAttackPer;
    public float ApAttackValue;
    public float ApAttackPer;

    // Defense 防御类型属性
    public float PhysicalDefenseValue;
    public float PhysicalDefensePer;
    public float ApDefenseValue;
    public float ApDefensePer;

    // Other 其他属性
    public float CriticalPer;
    public float CriticalBonus;
    /// <summary>
    /// Flat attack speed from the table and the Agility talent; Attspd entries from equipment and
    /// AddAttribute go to AttackSpeedPer instead, so they scale this number rather than add to it.
    /// </summary>
    public float AttackSpeedValue;
    public float AttackSpeedPer;
    public float SpeedBonusPer;
    /// <summary>
    /// Raw evasion may rise above EvasionCap or drop below zero as bonuses are added and removed;
    /// only FinalEvasion clamps it, and storing the raw sum is what lets SubtractAttributes undo an
    /// addition exactly.
    /// </summary>
    public float Evasion;
    /// <summary>
    /// Same as Evasion: stored unclamped and read clamped through FinalResistance.
    /// </summary>
    public float Resistance;

    // Damage 伤害
    public float PhysicalDamage;
    /// <summary>
    /// Damage fields are plain fractions with no Value/Per split; the display list formats them as
    /// percentages.
    /// </summary>
    public float FireDamage;
    public float IceDamage;
    public float ThunderDamage;
    public float LightDamage;
    public float DarkDamage;
    public float PoisonDamage; // 新增 毒属性伤害
    /// <summary>
    /// Heal bonus given, next to HealedBonus for healing received; both are plain sums.
    /// </summary>
    public float HealBonus;
    public float HealedBonus;
    public float BloodSteal; // 新增 吸血
    // Penetration 穿透
    public float PhysicalPenetration;
    /// <summary>
    /// The six elemental penetrations are the fields that RandElementPnt spreads across;
    /// PhysicalPenetration is left out of that spread.
    /// </summary>
    public float FirePenetration;
    public float IcePenetration;
    public float ThunderPenetration;
    public float LightPenetration;
    public float DarkPenetration;
    public float PoisonPenetration; // 新增 毒属性穿透

    // Resistance 抗性
    public float PhysicalResistance;
    public float FireResistance;
    public float IceResistance;
    public float ThunderResistance;
    public float LightResistance;
    public float DarkResistance;
    public float PoisonResistance; // 新增 毒属性抗性
                                   // Skill 技能
    public int AttackAction;
    public int AbilityAction;
    // New properties for damage reduction and buff/debuff duration adjustments
    public float AttackRange;
    /// <summary>
    /// No StatisticType case in this struct reaches this field, so it changes only through
    /// fixedStat, AddAttributes, SubtractAttributes and the copy methods.
    /// </summary>
    public float DamageReductionBonus;              // Percentage bonus, e.g., 0.1 = +10% damage reduction
    public float BuffGetDurationBonus;      // Percentage bonus for buff duration, e.g., 0.1 = +10%
    public float BuffHitDurationBonus;      // Percentage bonus for buff duration, e.g., 0.1 = +10%
    public float DebuffHitDurationBonus;    // Percentage bonus for debuff duration, e.g., 0.1 = +10%

    /// <summary>
    /// Upper bounds applied only when read, in FinalEvasion and FinalResistance; raw sums above
    /// them are kept.
    /// </summary>
    public const float EvasionCap = 0.75f;
    public const float ResistanceCap = 0.75f;

    /// <summary>
    /// Final health is the flat value times one plus the summed percentage. Example: MaxHealthValue
    /// 1000 and MaxHealthPer 0.25 give 1250, and a MaxHealthPer of -1 gives 0.
    /// </summary>
    public float MaxHealth => MaxHealthValue * (1 + MaxHealthPer);
    public float PhysicalAttack => PhysicalAttackValue * (1 + PhysicalAttackPer);
    public float ApAttack => ApAttackValue * (1 + ApAttackPer);
    public float PhysicalDefense => PhysicalDefenseValue * (1 + PhysicalDefensePer);
    public float ApDefense => ApDefenseValue * (1 + ApDefensePer);
    public float AttackSpeed => AttackSpeedValue * (1 + AttackSpeedPer);
    /// <summary>
    /// Clamped evasion: a raw value of 0.9 reads 0.75 and a raw value of -0.1 reads 0.
    /// </summary>
    public float FinalEvasion => Mathf.Clamp(Evasion, 0, EvasionCap);
    public float FinalResistance => Mathf.Clamp(Resistance, 0, ResistanceCap);
    /// <summary>
    /// Returns a sheet with every field at zero. Fields left out of the initializer, such as
    /// PoisonDamage and HealedBonus, are zero too because struct fields default to zero, so the
    /// result equals default(FighterStat).
    /// </summary>
    public static FighterStat CreateStat()
    {
        return new FighterStat()
        {
            MaxHealthValue = 0,
            MaxHealthPer = 0,
            MaxMana = 0,
            level = 0,

            PhysicalAttackValue = 0,
            PhysicalAttackPer = 0,
            ApAttackValue = 0,
            ApAttackPer = 0,

            PhysicalDefenseValue = 0,
            PhysicalDefensePer = 0,
            ApDefenseValue = 0,
            ApDefensePer = 0,

            CriticalPer = 0,
            CriticalBonus = 0,
            AttackSpeedValue = 0,
            AttackSpeedPer = 0,
            SpeedBonusPer = 0,
            Evasion = 0,
            Resistance = 0,
            PhysicalDamage = 0,
            FireDamage = 0,
            IceDamage = 0,
            ThunderDamage = 0,
            LightDamage = 0,
            DarkDamage = 0,
            HealBonus = 0,
            PhysicalPenetration = 0,
            FirePenetration = 0,
            IcePenetration = 0,
            ThunderPenetration = 0,
            LightPenetration = 0,
            DarkPenetration = 0,

            PhysicalResistance = 0,
            FireResistance = 0,
            IceResistance = 0,
            ThunderResistance = 0,
            LightResistance = 0,
            DarkResistance = 0,

            AttackAction = 0,
            AbilityAction = 0,
            AttackRange = 0,
            EnergyBonusPer = 0,

            BloodSteal = 0,

            DamageReductionBonus = 0,
            BuffGetDurationBonus = 0,
            BuffHitDurationBonus = 0,
            DebuffHitDurationBonus = 0
        };
    }
    /// <summary>
    /// Builds a sheet for a character type at a level from the table row returned by LubanManager,
    /// letting each nonzero field of fixedStat replace the table value. Zero in fixedStat means use
    /// the table, so a fixed stat cannot force a field to zero; with the default fixedStat, every
    /// field that has a table column comes from the table.
    /// </summary>
    public FighterStat(CharacterTypes characterType, int level, FighterStat fixedStat = default)
    {
        // Looked up once and read for every field below.
        var characterDetail = LubanManager.Instance.GetCharacterDetail(characterType);
        this.level = level;

        // Linear growth: the base plus (level - 1) steps. Example: Hp 500 with HpUp 40 at level 3
        // gives 580; level 1 gives the base, and level 0 subtracts one step.
        MaxHealthValue = fixedStat.MaxHealthValue != 0 ? fixedStat.MaxHealthValue : characterDetail.Hp + (level - 1) * characterDetail.HpUp;
        // Percentage fields always start at 0 here, whatever fixedStat holds, so percent bonuses
        // must be added after construction.
        MaxHealthPer = 0;
        MaxMana = fixedStat.MaxMana != 0 ? fixedStat.MaxMana : characterDetail.Mp;
        EnergyBonusPer = fixedStat.EnergyBonusPer != 0 ? fixedStat.EnergyBonusPer : characterDetail.MpGet;

        PhysicalAttackValue = fixedStat.PhysicalAttackValue != 0 ? fixedStat.PhysicalAttackValue : characterDetail.PhyAtt + (level - 1) * characterDetail.PhyAttUp;
        PhysicalAttackPer = 0;
        ApAttackValue = fixedStat.ApAttackValue != 0 ? fixedStat.ApAttackValue : characterDetail.ApAtt + (level - 1) * characterDetail.ApAttUp;
        ApAttackPer = 0;

        PhysicalDefenseValue = fixedStat.PhysicalDefenseValue != 0 ? fixedStat.PhysicalDefenseValue : characterDetail.PhyDef + (level - 1) * characterDetail.PhyDefUp;
        PhysicalDefensePer = 0;
        ApDefenseValue = fixedStat.ApDefenseValue != 0 ? fixedStat.ApDefenseValue : characterDetail.ApDef + (level - 1) * characterDetail.ApDefUp;
        ApDefensePer = 0;

        // Stats without an Up column take the table value as is, with no level term.
        CriticalPer = fixedStat.CriticalPer != 0 ? fixedStat.CriticalPer : characterDetail.Critical;
        CriticalBonus = fixedStat.CriticalBonus != 0 ? fixedStat.CriticalBonus : characterDetail.CriticalDmg;
        AttackSpeedValue = fixedStat.AttackSpeedValue != 0 ? fixedStat.AttackSpeedValue : characterDetail.Attspd;
        AttackSpeedPer = 0;
        SpeedBonusPer = fixedStat.SpeedBonusPer != 0 ? fixedStat.SpeedBonusPer : characterDetail.Speed;
        Evasion = fixedStat.Evasion != 0 ? fixedStat.Evasion : characterDetail.Evasion;
        Resistance = fixedStat.Resistance != 0 ? fixedStat.Resistance : characterDetail.Resistance;

        PhysicalDamage = fixedStat.PhysicalDamage != 0 ? fixedStat.PhysicalDamage : characterDetail.PhyDmg;
        FireDamage = fixedStat.FireDamage != 0 ? fixedStat.FireDamage : characterDetail.FireDmg;
        IceDamage = fixedStat.IceDamage != 0 ? fixedStat.IceDamage : characterDetail.IceDmg;
        ThunderDamage = fixedStat.ThunderDamage != 0 ? fixedStat.ThunderDamage : characterDetail.ThunderDmg;
        LightDamage = fixedStat.LightDamage != 0 ? fixedStat.LightDamage : characterDetail.LightDmg;
        DarkDamage = fixedStat.DarkDamage != 0 ? fixedStat.DarkDamage : characterDetail.DarkDmg;
        PoisonDamage = fixedStat.PoisonDamage != 0 ? fixedStat.PoisonDamage : characterDetail.PoisonDmg;

        PhysicalPenetration = fixedStat.PhysicalPenetration != 0 ? fixedStat.PhysicalPenetration : characterDetail.PhyPnt;
        FirePenetration = fixedStat.FirePenetration != 0 ? fixedStat.FirePenetration : characterDetail.FirePnt;
        IcePenetration = fixedStat.IcePenetration != 0 ? fixedStat.IcePenetration : characterDetail.IcePnt;
        ThunderPenetration = fixedStat.ThunderPenetration != 0 ? fixedStat.ThunderPenetration : characterDetail.ThunderPnt;
        LightPenetration = fixedStat.LightPenetration != 0 ? fixedStat.LightPenetration : characterDetail.LightPnt;
        DarkPenetration = fixedStat.DarkPenetration != 0 ? fixedStat.DarkPenetration : characterDetail.DarkPnt;
        PoisonPenetration = fixedStat.PoisonPenetration != 0 ? fixedStat.PoisonPenetration : characterDetail.PoisonPnt;

        HealBonus = fixedStat.HealBonus != 0 ? fixedStat.HealBonus : characterDetail.HealBonus;
        HealedBonus = fixedStat.HealedBonus != 0 ? fixedStat.HealedBonus : characterDetail.HealedBonus;

        PhysicalResistance = fixedStat.PhysicalResistance != 0 ? fixedStat.PhysicalResistance : characterDetail.PhyResis;
        FireResistance = fixedStat.FireResistance != 0 ? fixedStat.FireResistance : characterDetail.FireResis;
        IceResistance = fixedStat.IceResistance != 0 ? fixedStat.IceResistance : characterDetail.IceResis;
        ThunderResistance = fixedStat.ThunderResistance != 0 ? fixedStat.ThunderResistance : characterDetail.ThunderResis;
        LightResistance = fixedStat.LightResistance != 0 ? fixedStat.LightResistance : characterDetail.LightResis;
        DarkResistance = fixedStat.DarkResistance != 0 ? fixedStat.DarkResistance : characterDetail.DarkResis;
        PoisonResistance = fixedStat.PoisonResistance != 0 ? fixedStat.PoisonResistance : characterDetail.PoisonResis;

        // Always taken from the table; the fixedStat values for these two fields are ignored.
        AttackAction = characterDetail.AttSkill;
        AbilityAction = characterDetail.AbiSkill;

        // These five fields have no table column, so without a fixedStat value they become 0; each
        // ternary gives the same result as copying the fixedStat field directly.
        AttackRange = fixedStat.AttackRange != 0 ? fixedStat.AttackRange : 0;
        DamageReductionBonus = fixedStat.DamageReductionBonus != 0 ? fixedStat.DamageReductionBonus : 0;
        BuffGetDurationBonus = fixedStat.BuffGetDurationBonus != 0 ? fixedStat.BuffGetDurationBonus : 0;
        BuffHitDurationBonus = fixedStat.BuffHitDurationBonus != 0 ? fixedStat.BuffHitDurationBonus : 0;
        DebuffHitDurationBonus = fixedStat.DebuffHitDurationBonus != 0 ? fixedStat.DebuffHitDurationBonus : 0;
        // BloodSteal does fall back to the table when fixedStat leaves it at zero.
        BloodSteal = fixedStat.BloodSteal != 0 ? fixedStat.BloodSteal : characterDetail.BloodSteal;
    }
    /// <summary>
    /// Scales two fields per talent by that talent's multiplier, since x += x * (m - 1) equals x *
    /// m. Example: PhysicalAttackValue 100 becomes 125 with Strength S and 75 with Strength F. Per
    /// fields are untouched, so percentage bonuses added later still apply on top. Each call
    /// multiplies again, so two calls with S give 156.25, and anything already added to these
    /// fields before the call is scaled as well.
    /// </summary>
    public void AdjustStatsWithTalent(FighterTalent talent)
    {
        // Adjust stats based on talent levels

        PhysicalAttackValue += PhysicalAttackValue * (GetTalentMultiplier(talent.Strength) - 1);
        // Strength also scales critical damage; the multiplier is looked up again for each field
        // and gives the same result.
        CriticalBonus += CriticalBonus * (GetTalentMultiplier(talent.Strength) - 1);

        ApAttackValue += ApAttackValue * (GetTalentMultiplier(talent.Knowledge) - 1);
        // Knowledge scales both AP attack and mana gain.
        EnergyBonusPer += EnergyBonusPer * (GetTalentMultiplier(talent.Knowledge) - 1);

        MaxHealthValue += MaxHealthValue * (GetTalentMultiplier(talent.Stamina) - 1);
        // Stamina scales flat health and flat physical defense.
        PhysicalDefenseValue += PhysicalDefenseValue * (GetTalentMultiplier(talent.Stamina) - 1);

        // Agility scales the speed bonus fraction and flat attack speed; a SpeedBonusPer of 0.1
        // under grade A becomes 0.12.
        SpeedBonusPer += SpeedBonusPer * (GetTalentMultiplier(talent.Agility) - 1);
        AttackSpeedValue += AttackSpeedValue * (GetTalentMultiplier(talent.Agility) - 1);

        ApDefenseValue += ApDefenseValue * (GetTalentMultiplier(talent.Spirit) - 1);
        // Spirit scales raw Resistance before any cap; FinalResistance still clamps the result.
        Resistance += Resistance * (GetTalentMultiplier(talent.Spirit) - 1);

        CriticalPer += CriticalPer * (GetTalentMultiplier(talent.Luck) - 1);
        // Luck scales raw CriticalPer and raw Evasion, and evasion is clamped only when read.
        Evasion += Evasion * (GetTalentMultiplier(talent.Luck) - 1);
    }


    /// <summary>
    /// Maps grades S to F onto multipliers from 1.25 down to 0.75, with C at 1.0.
    /// </summary>
    private float GetTalentMultiplier(TalentLevel level)
    {
        switch (level)
        {
            case TalentLevel.S: return 1.25f;
            case TalentLevel.A: return 1.2f;
            case TalentLevel.B: return 1.1f;
            case TalentLevel.C: return 1.0f;
            case TalentLevel.D: return 0.9f;
            case TalentLevel.E: return 0.8f;
            case TalentLevel.F: return 0.75f;
            // Any grade outside the listed cases also gives 1.0, which leaves the stats unchanged.
            default: return 1.0f;
        }
    }
    /// <summary>
    /// Multiplies flat health by 1 + hpBuff instead of adding to MaxHealthPer, so it compounds with
    /// the percentage field. Example: 1000 with hpBuff 0.1 becomes 1100, and with MaxHealthPer 0.2
    /// MaxHealth then reads 1320 rather than 1300. Repeated calls compound as well: two calls with
    /// 0.1 give 1210.
    /// </summary>
    public void ApplyHpPercentBonus(float hpBuff)
    {
        // Zero and negative values are ignored, so this method can only raise health and has no
        // matching step that lowers it.
        if (hpBuff <= 0) return; // 无效增幅直接跳过

        // 叠加到基础最大生命值
        MaxHealthValue += MaxHealthValue * hpBuff;
    }
    /// <summary>
    /// Adds one equipment item's entries, the main Attributes first and then ExtraAttr, each routed
    /// through AddEquipToSpecificStats. Every entry is a plain addition, so the order in which
    /// items are added does not change the totals.
    /// </summary>
    public void AddEquipmentStats(EquipmentObject obj)
    {
        // A null item or one with Id 0 adds nothing.
        if (obj == null || obj.Id == 0)
            return;

        // BaseStat holds both entry lists read below.
        EquipmentStat stat = obj.BaseStat;

        foreach (EquipAttr attr in stat.Attributes)
        {
            AddEquipToSpecificStats(attr);
        }

        // ExtraAttr entries use the same routing, so a stat named in both lists is added twice.
        foreach (EquipAttr attr in stat.ExtraAttr)
        {
            AddEquipToSpecificStats(attr);
        }
    }
    /// <summary>
    /// Adds one equipment entry to the field its type names: flat types go to Value fields and Per
    /// types to Per fields, which the derived properties combine later. Unlike AddAttribute, an
    /// unknown type only logs an error, so one unhandled entry does not stop the rest of the item
    /// from being added.
    /// </summary>
    private void AddEquipToSpecificStats(EquipAttr attr)
    {
        switch (attr.Type)
        {
            case StatisticType.Hp:             // 生命值
                MaxHealthValue += attr.Value;
                break;
            case StatisticType.HpPer:          // 最大生命值(%)
                MaxHealthPer += attr.Value;
                break;
            case StatisticType.Mp:
                MaxMana += attr.Value;
                break;
            case StatisticType.MpGet:           // 魔力获取
                EnergyBonusPer += attr.Value;
                break;
            case StatisticType.PhyAtt:         // 物理攻击
                PhysicalAttackValue += attr.Value;
                break;
            case StatisticType.PhyAttPer:      // 物理攻击(%)
                PhysicalAttackPer += attr.Value;
                break;
            case StatisticType.ApAtt:          // AP攻击
                ApAttackValue += attr.Value;
                break;
            case StatisticType.ApAttPer:       // AP攻击(%)
                ApAttackPer += attr.Value;
                break;
            // Equipment attack speed is a percentage: Attspd 0.2 on an AttackSpeedValue of 1.0
            // makes AttackSpeed 1.2.
            case StatisticType.Attspd:      // 攻击速度
                AttackSpeedPer += attr.Value;
                break;
            case StatisticType.Critical:       // 暴击率
                CriticalPer += attr.Value;
                break;
            case StatisticType.CriticalDmg:    // 暴击伤害
                CriticalBonus += attr.Value;
                break;
            case StatisticType.SpeedPer:
                SpeedBonusPer += attr.Value;
                break;
            case StatisticType.PhyDef:         // 物理防御
                PhysicalDefenseValue += attr.Value;
                break;
            case StatisticType.PhyDefPer:      // 物理防御(%)
                PhysicalDefensePer += attr.Value;
                break;
            case StatisticType.ApDef:          // AP防御
                ApDefenseValue += attr.Value;
                break;
            case StatisticType.ApDefPer:       // AP防御(%)
                ApDefensePer += attr.Value;
                break;
            case StatisticType.Resistance:
                Resistance += attr.Value;
                break;
            case StatisticType.Evasion:        // 闪避
                Evasion += attr.Value;
                // 闪避上限：EvasionCap
                break;
            case StatisticType.PhyDmg:             // 物理伤害
                PhysicalDamage += attr.Value;
                break;
            case StatisticType.FireDmg:         // 火焰伤害
                FireDamage += attr.Value;
                break;
            case StatisticType.IceDmg:         // 冰伤害
                IceDamage += attr.Value;
                break;
            case StatisticType.ThunderDmg:     // 雷伤害
                ThunderDamage += attr.Value;
                break;
            case StatisticType.LightDmg:       // 光伤害
                LightDamage += attr.Value;
                break;
            case StatisticType.DarkDmg:        // 暗伤害
                DarkDamage += attr.Value;
                break;
            case StatisticType.PoisonDmg:      // 毒伤害
                PoisonDamage += attr.Value;
                break;
            // Example: a value of 0.3 adds 0.05 each to Fire, Ice, Thunder, Light, Dark and Poison
            // damage; PhysicalDamage gets nothing.
            case StatisticType.RandElementDmg: // 随机元素伤害（在六种属性间平均分配）
                float divRandDmg = attr.Value / 6;
                FireDamage += divRandDmg;
                IceDamage += divRandDmg;
                ThunderDamage += divRandDmg;
                LightDamage += divRandDmg;
                DarkDamage += divRandDmg;
                PoisonDamage += divRandDmg;
                break;
            case StatisticType.PhyPnt:         // 物理穿透
                PhysicalPenetration += attr.Value;
                break;
            case StatisticType.FirePnt:        // 火穿透
                FirePenetration += attr.Value;
                break;
            case StatisticType.IcePnt:         // 冰穿透
                IcePenetration += attr.Value;
                break;
            case StatisticType.ThunderPnt:     // 雷穿透
                ThunderPenetration += attr.Value;
                break;
            case StatisticType.LightPnt:       // 光穿透
                LightPenetration += attr.Value;
                break;
            case StatisticType.DarkPnt:        // 暗穿透
                DarkPenetration += attr.Value;
                break;
            case StatisticType.PoisonPnt:      // 毒穿透
                PoisonPenetration += attr.Value;
                break;
            // Split the same way as random element damage: a sixth of the value to each elemental
            // penetration and none to physical.
            case StatisticType.RandElementPnt: // 随机元素穿透
                float divRandPnt = attr.Value / 6;
                FirePenetration += divRandPnt;
                IcePenetration += divRandPnt;
                ThunderPenetration += divRandPnt;
                LightPenetration += divRandPnt;
                DarkPenetration += divRandPnt;
                PoisonPenetration += divRandPnt;
                break;
            case StatisticType.PhyResis:       // 物理抗性
                PhysicalResistance += attr.Value;
                break;
            case StatisticType.FireResis:      // 火抗性
                FireResistance += attr.Value;
                break;
            case StatisticType.IceResis:       // 冰抗性
                IceResistance += attr.Value;
                break;
            case StatisticType.ThunderResis:   // 雷抗性
                ThunderResistance += attr.Value;
                break;
            case StatisticType.LightResis:     // 光抗性
                LightResistance += attr.Value;
                break;
            case StatisticType.DarkResis:      // 暗抗性
                DarkResistance += attr.Value;
                break;
            case StatisticType.PoisonResis:    // 毒抗性
                PoisonResistance += attr.Value;
                break;
            // A sixth of the value goes to each elemental resistance, with physical resistance
            // excluded; 0.12 adds 0.02 to each.
            case StatisticType.RandElementResis: // 随机元素抗性
                float divRandResis = attr.Value / 6;
                FireResistance += divRandResis;
                IceResistance += divRandResis;
                ThunderResistance += divRandResis;
                LightResistance += divRandResis;
                DarkResistance += divRandResis;
                PoisonResistance += divRandResis;
                break;
            case StatisticType.HealBonus:      // 治疗
                HealBonus += attr.Value;
                break;
            case StatisticType.HealedBonus:    // 被治疗
                HealedBonus += attr.Value;
                break;
            case StatisticType.BloodSteal:     // 吸血
                BloodSteal += attr.Value;
                break;

            case StatisticType.BuffGetDurationBonus:   // 获得的增益状态持续时间
                BuffGetDurationBonus += attr.Value;
                break;
            case StatisticType.BuffHitDurationBonus:  // 附加的增益状态持续时间
                BuffHitDurationBonus += attr.Value;
                break;
            case StatisticType.DebuffHitDurationBonus: // 附加的负面状态持续时间
                DebuffHitDurationBonus += attr.Value;
                break;
            // Reached by types with no case above, including AttackRange; the entry is logged and
            // skipped.
            default:
                Debug.LogError($"AddEquipToSpecificStats: 未知的属性类型 {attr.Type}");
                break;
        }
    }
    /// <summary>
    /// Maps a damage type to its penetration field; types outside the seven listed read as 0
    /// instead of throwing.
    /// </summary>
    public float GetPenetration(DamageType damageType)
    {
        switch (damageType)
        {
            case DamageType.Physics:
                return PhysicalPenetration;
            case DamageType.Fire:
                return FirePenetration;
            case DamageType.Ice:
                return IcePenetration;
            case DamageType.Thunder:
                return ThunderPenetration;
            case DamageType.Light:
                return LightPenetration;
            case DamageType.Dark:
                return DarkPenetration;
            case DamageType.Poison:
                return PoisonPenetration;
            default:
                return 0f;
        }
    }

    /// <summary>
    /// Same mapping for the damage bonus fields, with 0 for unlisted types.
    /// </summary>
    public float GetDamage(DamageType damageType)
    {
        switch (damageType)
        {
            case DamageType.Physics:
                return PhysicalDamage;
            case DamageType.Fire:
                return FireDamage;
            case DamageType.Ice:
                return IceDamage;
            case DamageType.Thunder:
                return ThunderDamage;
            case DamageType.Light:
                return LightDamage;
            case DamageType.Dark:
                return DarkDamage;
            case DamageType.Poison:
                return PoisonDamage;
            default:
                return 0f;
        }
    }
    /// <summary>
    /// Same mapping for the per-element resistance fields; the general Resistance stat is not
    /// involved.
    /// </summary>
    public float GetResistance(DamageType damageType)
    {
        switch (damageType)
        {
            case DamageType.Physics:
                return PhysicalResistance;
            case DamageType.Fire:
                return FireResistance;
            case DamageType.Ice:
                return IceResistance;
            case DamageType.Thunder:
                return ThunderResistance;
            case DamageType.Light:
                return LightResistance;
            case DamageType.Dark:
                return DarkResistance;
            case DamageType.Poison:
                return PoisonResistance;
            default:
                return 0f;
        }
    }

    /// <summary>
    /// Adds a value to one stat by type, using the same flat and Per routing as equipment,
    /// including Attspd going to AttackSpeedPer. It handles AttackRange, which equipment does not,
    /// but it has no random-element cases, so RandElementDmg, RandElementPnt and RandElementResis
    /// fall to the default and throw. A negative value subtracts.
    /// </summary>
    public void AddAttribute(StatisticType type, float value)
    {
        switch (type)
        {
            case StatisticType.Hp:
                MaxHealthValue += value;
                break;
            case StatisticType.HpPer:
                MaxHealthPer += value;
                break;
            case StatisticType.MpGet:
                EnergyBonusPer += value;
                break;
            case StatisticType.PhyAtt:
                PhysicalAttackValue += value;
                break;
            case StatisticType.PhyAttPer:
                PhysicalAttackPer += value;
                break;
            case StatisticType.ApAtt:
                ApAttackValue += value;
                break;
            case StatisticType.ApAttPer:
                ApAttackPer += value;
                break;
            case StatisticType.PhyDef:
                PhysicalDefenseValue += value;
                break;
            case StatisticType.PhyDefPer:
                PhysicalDefensePer += value;
                break;
            case StatisticType.ApDef:
                ApDefenseValue += value;
                break;
            case StatisticType.ApDefPer:
                ApDefensePer += value;
                break;
            case StatisticType.Mp:
                MaxMana += value;
                break;
            case StatisticType.Critical:
                CriticalPer += value;
                break;
            case StatisticType.CriticalDmg:
                CriticalBonus += value;
                break;
            case StatisticType.Attspd:
                AttackSpeedPer += value;
                break;
            case StatisticType.Evasion:
                Evasion += value;
                break;
            case StatisticType.Resistance:
                Resistance += value;
                break;
            case StatisticType.PhyDmg:
                PhysicalDamage += value;
                break;
            case StatisticType.FireDmg:
                FireDamage += value;
                break;
            case StatisticType.IceDmg:
                IceDamage += value;
                break;
            case StatisticType.ThunderDmg:
                ThunderDamage += value;
                break;
            case StatisticType.LightDmg:
                LightDamage += value;
                break;
            case StatisticType.DarkDmg:
                DarkDamage += value;
                break;
            case StatisticType.PoisonDmg:
                PoisonDamage += value;
                break;
            case StatisticType.HealBonus:
                HealBonus += value;
                break;
            case StatisticType.HealedBonus:
                HealedBonus += value;
                break;
            case StatisticType.PhyPnt:
                PhysicalPenetration += value;
                break;
            case StatisticType.FirePnt:
                FirePenetration += value;
                break;
            case StatisticType.IcePnt:
                IcePenetration += value;
                break;
            case StatisticType.ThunderPnt:
                ThunderPenetration += value;
                break;
            case StatisticType.LightPnt:
                LightPenetration += value;
                break;
            case StatisticType.DarkPnt:
                DarkPenetration += value;
                break;
            case StatisticType.PoisonPnt:
                PoisonPenetration += value;
                break;
            case StatisticType.PhyResis:
                PhysicalResistance += value;
                break;
            case StatisticType.FireResis:
                FireResistance += value;
                break;
            case StatisticType.IceResis:
                IceResistance += value;
                break;
            case StatisticType.ThunderResis:
                ThunderResistance += value;
                break;
            case StatisticType.LightResis:
                LightResistance += value;
                break;
            case StatisticType.DarkResis:
                DarkResistance += value;
                break;
            case StatisticType.PoisonResis:
                PoisonResistance += value;
                break;
            case StatisticType.SpeedPer:
                SpeedBonusPer += value;
                break;
            case StatisticType.BloodSteal:
                BloodSteal += value;
                break;
            case StatisticType.BuffGetDurationBonus:
                BuffGetDurationBonus += value;
                break;
            case StatisticType.BuffHitDurationBonus:
                BuffHitDurationBonus += value;
                break;
            case StatisticType.AttackRange:
                AttackRange += value;
                break;
            case StatisticType.DebuffHitDurationBonus:
                DebuffHitDurationBonus += value;
                break;
            // Unhandled types throw ArgumentOutOfRangeException instead of logging, so callers
            // must pass only the types listed here.
            default:
                throw new ArgumentOutOfRangeException(nameof(type), "Invalid StatisticType provided.");
        }
    }

    /// <summary>
    /// Reads one stat by type and returns the final value wherever a derived property exists, so it
    /// does not mirror AddAttribute: after AddAttribute(Hp, 100) with MaxHealthPer 0.5,
    /// GetAttribute(Hp) rises by 150. Percentage-only types such as HpPer, PhyAttPer, ApAttPer,
    /// PhyDefPer and ApDefPer have no case here and throw, as do the random-element types.
    /// </summary>
    public float GetAttribute(StatisticType type)
    {
        switch (type)
        {
            case StatisticType.Hp:
                return MaxHealth;
            case StatisticType.MpGet:
                return EnergyBonusPer;
            case StatisticType.PhyAtt:
                return PhysicalAttack;
            case StatisticType.ApAtt:
                return ApAttack;
            case StatisticType.PhyDef:
                return PhysicalDefense;
            case StatisticType.ApDef:
                return ApDefense;
            case StatisticType.Mp:
                return MaxMana;
            case StatisticType.Critical:
                return CriticalPer;
            case StatisticType.CriticalDmg:
                return CriticalBonus;
            case StatisticType.Attspd:
                return AttackSpeed;
            // Clamped reads: evasion and resistance come back within 0 and the cap, not as the raw
            // sums.
            case StatisticType.Evasion:
                return FinalEvasion;
            case StatisticType.Resistance:
                return FinalResistance;
            case StatisticType.PhyDmg:
                return PhysicalDamage;
            case StatisticType.FireDmg:
                return FireDamage;
            case StatisticType.IceDmg:
                return IceDamage;
            case StatisticType.ThunderDmg:
                return ThunderDamage;
            case StatisticType.LightDmg:
                return LightDamage;
            case StatisticType.DarkDmg:
                return DarkDamage;
            case StatisticType.PoisonDmg:
                return PoisonDamage;
            case StatisticType.HealedBonus:
                return HealedBonus;
            case StatisticType.SpeedPer:
                return SpeedBonusPer;
            case StatisticType.PoisonPnt:
                return PoisonPenetration;
            case StatisticType.PoisonResis:
                return PoisonResistance;
            case StatisticType.HealBonus:
                return HealBonus;
            case StatisticType.PhyPnt:
                return PhysicalPenetration;
            case StatisticType.FirePnt:
                return FirePenetration;
            case StatisticType.IcePnt:
                return IcePenetration;
            case StatisticType.ThunderPnt:
                return ThunderPenetration;
            case StatisticType.LightPnt:
                return LightPenetration;
            case StatisticType.DarkPnt:
                return DarkPenetration;
            case StatisticType.PhyResis:
                return PhysicalResistance;
            case StatisticType.FireResis:
                return FireResistance;
            case StatisticType.IceResis:
                return IceResistance;
            case StatisticType.ThunderResis:
                return ThunderResistance;
            case StatisticType.LightResis:
                return LightResistance;
            case StatisticType.DarkResis:
                return DarkResistance;
            case StatisticType.BloodSteal:
                return BloodSteal;
            case StatisticType.BuffGetDurationBonus:
                return BuffGetDurationBonus;
            case StatisticType.BuffHitDurationBonus:
                return BuffHitDurationBonus;
            case StatisticType.AttackRange:
                return AttackRange;
            case StatisticType.DebuffHitDurationBonus:
                return DebuffHitDurationBonus;
            // The message includes the type name, which shows which type had no case.
            default:
                throw new ArgumentOutOfRangeException("Invalid StatisticType provided." + type.ToString());
        }
    }

    // Add Attribute 方法，将另一个 FighterStat 中的属性加到当前实例上
    public void AddAttributes(FighterStat other)
    {
        // Adds every stored field of other to this one, keeping Value and Per fields separate so
        // the derived values combine correctly: 100 flat at 0.1 plus 50 flat at 0.2 gives 150 flat
        // at 0.3, which reads 195. AttackAction and AbilityAction are not summed.
        MaxHealthValue += other.MaxHealthValue;
        MaxHealthPer += other.MaxHealthPer;
        MaxMana += other.MaxMana;

        // Level is summed like any other stat, so a delta sheet made by CreateStat, with level 0,
        // leaves the level unchanged.
        level += other.level;

        PhysicalAttackValue += other.PhysicalAttackValue;
        PhysicalAttackPer += other.PhysicalAttackPer;
        ApAttackValue += other.ApAttackValue;
        ApAttackPer += other.ApAttackPer;

        PhysicalDefenseValue += other.PhysicalDefenseValue;
        PhysicalDefensePer += other.PhysicalDefensePer;
        ApDefenseValue += other.ApDefenseValue;
        ApDefensePer += other.ApDefensePer;

        CriticalPer += other.CriticalPer;
        CriticalBonus += other.CriticalBonus;
        AttackSpeedValue += other.AttackSpeedValue;
        AttackSpeedPer += other.AttackSpeedPer;
        SpeedBonusPer += other.SpeedBonusPer;
        Evasion += other.Evasion;
        Resistance += other.Resistance;

        PhysicalDamage += other.PhysicalDamage;
        FireDamage += other.FireDamage;
        IceDamage += other.IceDamage;
        ThunderDamage += other.ThunderDamage;
        LightDamage += other.LightDamage;
        DarkDamage += other.DarkDamage;
        PoisonDamage += other.PoisonDamage;
        HealBonus += other.HealBonus;
        HealedBonus += other.HealedBonus;

        PhysicalPenetration += other.PhysicalPenetration;
        FirePenetration += other.FirePenetration;
        IcePenetration += other.IcePenetration;
        ThunderPenetration += other.ThunderPenetration;
        LightPenetration += other.LightPenetration;
        DarkPenetration += other.DarkPenetration;
        PoisonPenetration += other.PoisonPenetration;

        PhysicalResistance += other.PhysicalResistance;
        FireResistance += other.FireResistance;
        IceResistance += other.IceResistance;
        ThunderResistance += other.ThunderResistance;
        LightResistance += other.LightResistance;
        DarkResistance += other.DarkResistance;
        PoisonResistance += other.PoisonResistance;

        // 新增属性的加法操作
        BloodSteal += other.BloodSteal;
        DamageReductionBonus += other.DamageReductionBonus;
        BuffGetDurationBonus += other.BuffGetDurationBonus;
        BuffHitDurationBonus += other.BuffHitDurationBonus;
        DebuffHitDurationBonus += other.DebuffHitDurationBonus;

        AttackRange += other.AttackRange;
    }
    // 新增 Subtract 方法，将另一个 FighterStat 中的属性从当前实例中减去
    public void SubtractAttributes(FighterStat other)
    {
        // Exact reverse of AddAttributes field by field, so adding a sheet and later subtracting
        // the same sheet restores the earlier values, up to float rounding; the skill ids are
        // again untouched.
        MaxHealthValue -= other.MaxHealthValue;
        MaxHealthPer -= other.MaxHealthPer;
        MaxMana -= other.MaxMana;

        // Level is subtracted too, so a delta sheet with a nonzero level changes it.
        level -= other.level;

        PhysicalAttackValue -= other.PhysicalAttackValue;
        PhysicalAttackPer -= other.PhysicalAttackPer;
        ApAttackValue -= other.ApAttackValue;
        ApAttackPer -= other.ApAttackPer;

        PhysicalDefenseValue -= other.PhysicalDefenseValue;
        PhysicalDefensePer -= other.PhysicalDefensePer;
        ApDefenseValue -= other.ApDefenseValue;
        ApDefensePer -= other.ApDefensePer;

        CriticalPer -= other.CriticalPer;
        CriticalBonus -= other.CriticalBonus;
        AttackSpeedValue -= other.AttackSpeedValue;
        AttackSpeedPer -= other.AttackSpeedPer;
        SpeedBonusPer -= other.SpeedBonusPer;
        Evasion -= other.Evasion;
        Resistance -= other.Resistance;

        PhysicalDamage -= other.PhysicalDamage;
        FireDamage -= other.FireDamage;
        IceDamage -= other.IceDamage;
        ThunderDamage -= other.ThunderDamage;
        LightDamage -= other.LightDamage;
        DarkDamage -= other.DarkDamage;
        PoisonDamage -= other.PoisonDamage;
        HealBonus -= other.HealBonus;
        HealedBonus -= other.HealedBonus;

        PhysicalPenetration -= other.PhysicalPenetration;
        FirePenetration -= other.FirePenetration;
        IcePenetration -= other.IcePenetration;
        ThunderPenetration -= other.ThunderPenetration;
        LightPenetration -= other.LightPenetration;
        DarkPenetration -= other.DarkPenetration;
        PoisonPenetration -= other.PoisonPenetration;

        PhysicalResistance -= other.PhysicalResistance;
        FireResistance -= other.FireResistance;
        IceResistance -= other.IceResistance;
        ThunderResistance -= other.ThunderResistance;
        LightResistance -= other.LightResistance;
        DarkResistance -= other.DarkResistance;
        PoisonResistance -= other.PoisonResistance;

        BloodSteal -= other.BloodSteal;
        DamageReductionBonus -= other.DamageReductionBonus;
        BuffGetDurationBonus -= other.BuffGetDurationBonus;
        BuffHitDurationBonus -= other.BuffHitDurationBonus;
        DebuffHitDurationBonus -= other.DebuffHitDurationBonus;

        AttackRange -= other.AttackRange;
    }
    /// <summary>
    /// Builds a fixed, ordered list of display keys and formatted values. Health, mana, level,
    /// attack range, skill ids, damage reduction and the buff and debuff duration bonuses are not
    /// included.
    /// </summary>
    public static IEnumerable<StatDisplayInfo> GetStatDisplayInfo(FighterStat stats)
    {
        var statsList = new List<StatDisplayInfo>();
        // Physical
        statsList.Add(new StatDisplayInfo("PhyAtt", stats.PhysicalAttack.ToString("F0")));
        statsList.Add(new StatDisplayInfo("ApAtt", stats.ApAttack.ToString("F0")));
        // Defense
        statsList.Add(new StatDisplayInfo("PhyDef", stats.PhysicalDefense.ToString("F0")));
        statsList.Add(new StatDisplayInfo("ApDef", stats.ApDefense.ToString("F0")));
        // Other
        statsList.Add(new StatDisplayInfo("Critical", $"{stats.CriticalPer:P1}"));
        statsList.Add(new StatDisplayInfo("CriticalDmg", $"{stats.CriticalBonus:P1}"));
        statsList.Add(new StatDisplayInfo("Attspd", stats.AttackSpeed.ToString("F1")));
        statsList.Add(new StatDisplayInfo("SpeedPer", $"{stats.SpeedBonusPer:P1}"));
        // Shown through the clamped properties, so a raw evasion of 0.9 displays as 75.0 percent.
        statsList.Add(new StatDisplayInfo("Evasion", $"{stats.FinalEvasion:P1}"));
        statsList.Add(new StatDisplayInfo("Resistance", $"{stats.FinalResistance:P1}"));
        statsList.Add(new StatDisplayInfo("MpGet", $"{stats.EnergyBonusPer:P1}"));
        statsList.Add(new StatDisplayInfo("BloodSteal", $"{stats.BloodSteal:P1}"));

        // Damage
        statsList.Add(new StatDisplayInfo("PhyDmg", $"{stats.PhysicalDamage:P1}"));
        statsList.Add(new StatDisplayInfo("FireDmg", $"{stats.FireDamage:P1}"));
        statsList.Add(new StatDisplayInfo("IceDmg", $"{stats.IceDamage:P1}"));
        statsList.Add(new StatDisplayInfo("ThunderDmg", $"{stats.ThunderDamage:P1}"));
        statsList.Add(new StatDisplayInfo("LightDmg", $"{stats.LightDamage:P1}"));
        statsList.Add(new StatDisplayInfo("DarkDmg", $"{stats.DarkDamage:P1}"));
        statsList.Add(new StatDisplayInfo("PoisonDmg", $"{stats.PoisonDamage:P1}"));
        statsList.Add(new StatDisplayInfo("HealBonus", $"{stats.HealBonus:P1}"));
        statsList.Add(new StatDisplayInfo("HealedBonus", $"{stats.HealedBonus:P1}"));

        // Penetration
        statsList.Add(new StatDisplayInfo("PhyPnt", $"{stats.PhysicalPenetration:P1}"));
        statsList.Add(new StatDisplayInfo("FirePnt", $"{stats.FirePenetration:P1}"));
        statsList.Add(new StatDisplayInfo("IcePnt", $"{stats.IcePenetration:P1}"));
        statsList.Add(new StatDisplayInfo("ThunderPnt", $"{stats.ThunderPenetration:P1}"));
        statsList.Add(new StatDisplayInfo("LightPnt", $"{stats.LightPenetration:P1}"));
        statsList.Add(new StatDisplayInfo("DarkPnt", $"{stats.DarkPenetration:P1}"));
        statsList.Add(new StatDisplayInfo("PoisonPnt", $"{stats.PoisonPenetration:P1}"));

        // Resistance
        statsList.Add(new StatDisplayInfo("PhyResis", $"{stats.PhysicalResistance:P1}"));
        statsList.Add(new StatDisplayInfo("FireResis", $"{stats.FireResistance:P1}"));
        statsList.Add(new StatDisplayInfo("IceResis", $"{stats.IceResistance:P1}"));
        statsList.Add(new StatDisplayInfo("ThunderResis", $"{stats.ThunderResistance:P1}"));
        statsList.Add(new StatDisplayInfo("LightResis", $"{stats.LightResistance:P1}"));
        statsList.Add(new StatDisplayInfo("DarkResis", $"{stats.DarkResistance:P1}"));
        statsList.Add(new StatDisplayInfo("PoisonResis", $"{stats.PoisonResistance:P1}"));


        // Returned as the concrete List, typed as IEnumerable.
        return statsList;
    }
    /// <summary>
    /// Filters GetStatDisplayInfo by comparing the formatted text, so it drops values that round to
    /// zero on screen, not only exact zeros: under en-US, a CriticalPer of 0.0004 formats as 0.0%
    /// and is removed. The compared strings are exact, so the result follows the current culture's
    /// number formatting.
    /// </summary>
    public static IEnumerable<StatDisplayInfo> GetNonZeroStatDisplayInfo(FighterStat stats)
    {
        return GetStatDisplayInfo(stats).Where(stat => stat.Value != "0" && stat.Value != "0.0" && stat.Value != "0.0%");
    }


    /// <summary>
    /// Overwrites every stored field with source's value, skill ids included, so afterwards this
    /// sheet equals source field for field.
    /// </summary>
    public void CopyFrom(FighterStat source)
    {
        // Stats
        MaxHealthValue = source.MaxHealthValue;
        MaxHealthPer = source.MaxHealthPer;
        MaxMana = source.MaxMana;
        level = source.level;
        EnergyBonusPer = source.EnergyBonusPer;

        PhysicalAttackValue = source.PhysicalAttackValue;
        PhysicalAttackPer = source.PhysicalAttackPer;
        ApAttackValue = source.ApAttackValue;
        ApAttackPer = source.ApAttackPer;

        PhysicalDefenseValue = source.PhysicalDefenseValue;
        PhysicalDefensePer = source.PhysicalDefensePer;
        ApDefenseValue = source.ApDefenseValue;
        ApDefensePer = source.ApDefensePer;

        CriticalPer = source.CriticalPer;
        CriticalBonus = source.CriticalBonus;
        AttackSpeedValue = source.AttackSpeedValue;
        AttackSpeedPer = source.AttackSpeedPer;
        SpeedBonusPer = source.SpeedBonusPer;
        Evasion = source.Evasion;
        Resistance = source.Resistance;

        // Damage
        PhysicalDamage = source.PhysicalDamage;
        FireDamage = source.FireDamage;
        IceDamage = source.IceDamage;
        ThunderDamage = source.ThunderDamage;
        LightDamage = source.LightDamage;
        DarkDamage = source.DarkDamage;
        PoisonDamage = source.PoisonDamage;
        HealBonus = source.HealBonus;
        HealedBonus = source.HealedBonus;
        BloodSteal = source.BloodSteal;
        // Penetration
        PhysicalPenetration = source.PhysicalPenetration;
        FirePenetration = source.FirePenetration;
        IcePenetration = source.IcePenetration;
        ThunderPenetration = source.ThunderPenetration;
        LightPenetration = source.LightPenetration;
        DarkPenetration = source.DarkPenetration;
        PoisonPenetration = source.PoisonPenetration;

        // Resistance
        PhysicalResistance = source.PhysicalResistance;
        FireResistance = source.FireResistance;
        IceResistance = source.IceResistance;
        ThunderResistance = source.ThunderResistance;
        LightResistance = source.LightResistance;
        DarkResistance = source.DarkResistance;
        PoisonResistance = source.PoisonResistance;

        AttackAction = source.AttackAction;
        AbilityAction = source.AbilityAction;
        AttackRange = source.AttackRange;
        DamageReductionBonus = source.DamageReductionBonus;
        BuffGetDurationBonus = source.BuffGetDurationBonus;
        BuffHitDurationBonus = source.BuffHitDurationBonus;
        DebuffHitDurationBonus = source.DebuffHitDurationBonus;
    }
    /// <summary>
    /// Flattens source into this sheet: each derived total becomes the new flat value and its Per
    /// field is set to 0, so this sheet's derived properties read the same as source's while later
    /// percent bonuses start from zero. Only health is scaled by statPercent: a source
    /// MaxHealthValue of 1000 with MaxHealthPer 0.2 and a statPercent of 0.5 gives 600. AttackRange
    /// is not copied, so this sheet keeps the range it already had.
    /// </summary>
    public void CopyMinionStat(FighterStat source, float statPercent)
    {
        // Stats
        MaxHealthValue = source.MaxHealth * statPercent;
        MaxHealthPer = 0;
        MaxMana = source.MaxMana;
        level = source.level;
        EnergyBonusPer = source.EnergyBonusPer;

        // Reading the derived property folds source's percentage in, so the Per field below is
        // zeroed to avoid applying it twice.
        PhysicalAttackValue = source.PhysicalAttack;
        PhysicalAttackPer = 0;
        ApAttackValue = source.ApAttack;
        ApAttackPer = 0;

        PhysicalDefenseValue = source.PhysicalDefense;
        PhysicalDefensePer = 0;
        ApDefenseValue = source.ApDefense;
        ApDefensePer = 0;

        CriticalPer = source.CriticalPer;
        CriticalBonus = source.CriticalBonus;
        AttackSpeedValue = source.AttackSpeed;
        AttackSpeedPer = 0;
        SpeedBonusPer = source.SpeedBonusPer;
        // Evasion and Resistance are copied raw, not clamped, so the caps still apply when they
        // are read.
        Evasion = source.Evasion;
        Resistance = source.Resistance;

        // Damage
        PhysicalDamage = source.PhysicalDamage;
        FireDamage = source.FireDamage;
        IceDamage = source.IceDamage;
        ThunderDamage = source.ThunderDamage;
        LightDamage = source.LightDamage;
        DarkDamage = source.DarkDamage;
        PoisonDamage = source.PoisonDamage;
        HealBonus = source.HealBonus;
        HealedBonus = source.HealedBonus;
        BloodSteal = source.BloodSteal;

        // Penetration
        PhysicalPenetration = source.PhysicalPenetration;
        FirePenetration = source.FirePenetration;
        IcePenetration = source.IcePenetration;
        ThunderPenetration = source.ThunderPenetration;
        LightPenetration = source.LightPenetration;
        DarkPenetration = source.DarkPenetration;
        PoisonPenetration = source.PoisonPenetration;

        // Resistance
        PhysicalResistance = source.PhysicalResistance;
        FireResistance = source.FireResistance;
        IceResistance = source.IceResistance;
        ThunderResistance = source.ThunderResistance;
        LightResistance = source.LightResistance;
        DarkResistance = source.DarkResistance;
        PoisonResistance = source.PoisonResistance;

        AttackAction = source.AttackAction;
        AbilityAction = source.AbilityAction;

        DamageReductionBonus = source.DamageReductionBonus;
        BuffGetDurationBonus = source.BuffGetDurationBonus;
        BuffHitDurationBonus = source.BuffHitDurationBonus;
        DebuffHitDurationBonus = source.DebuffHitDurationBonus;
    }
    /// <summary>
    /// Replaces the skill ids; a zero or negative argument keeps the current id, so passing 0 for
    /// one changes only the other.
    /// </summary>
    public void ChangeSkill(int skill, int ability)
    {
        if (skill > 0)
            AttackAction = skill;
        if (ability > 0)
            AbilityAction = ability;
    }
    /// <summary>
    /// Does the same flattening as CopyMinionStat, with healthPercent scaling only health;
    /// AttackRange is likewise left as it was.
    /// </summary>
    public void CopyCloneStat(FighterStat source, float healthPercent)
    {
        // Stats
        MaxHealthValue = source.MaxHealth * healthPercent;
        MaxHealthPer = 0;
        MaxMana = source.MaxMana;
        level = source.level;
        EnergyBonusPer = source.EnergyBonusPer;

        PhysicalAttackValue = source.PhysicalAttack;
        PhysicalAttackPer = 0;
        ApAttackValue = source.ApAttack;
        ApAttackPer = 0;

        PhysicalDefenseValue = source.PhysicalDefense;
        PhysicalDefensePer = 0;
        ApDefenseValue = source.ApDefense;
        ApDefensePer = 0;

        CriticalPer = source.CriticalPer;
        CriticalBonus = source.CriticalBonus;
        AttackSpeedValue = source.AttackSpeed;
        AttackSpeedPer = 0;
        SpeedBonusPer = source.SpeedBonusPer;
        Evasion = source.Evasion;
        Resistance = source.Resistance;

        // Damage
        PhysicalDamage = source.PhysicalDamage;
        FireDamage = source.FireDamage;
        IceDamage = source.IceDamage;
        ThunderDamage = source.ThunderDamage;
        LightDamage = source.LightDamage;
        DarkDamage = source.DarkDamage;
        PoisonDamage = source.PoisonDamage;
        HealBonus = source.HealBonus;
        HealedBonus = source.HealedBonus;
        BloodSteal = source.BloodSteal;

        // Penetration
        PhysicalPenetration = source.PhysicalPenetration;
        FirePenetration = source.FirePenetration;
        IcePenetration = source.IcePenetration;
        ThunderPenetration = source.ThunderPenetration;
        LightPenetration = source.LightPenetration;
        DarkPenetration = source.DarkPenetration;
        PoisonPenetration = source.PoisonPenetration;

        // Resistance
        PhysicalResistance = source.PhysicalResistance;
        FireResistance = source.FireResistance;
        IceResistance = source.IceResistance;
        ThunderResistance = source.ThunderResistance;
        LightResistance = source.LightResistance;
        DarkResistance = source.DarkResistance;
        PoisonResistance = source.PoisonResistance;

        AttackAction = source.AttackAction;
        AbilityAction = source.AbilityAction;
        DamageReductionBonus = source.DamageReductionBonus;
        BuffGetDurationBonus = source.BuffGetDurationBonus;
        BuffHitDurationBonus = source.BuffHitDurationBonus;
        DebuffHitDurationBonus = source.DebuffHitDurationBonus;
    }
    /// <summary>
    /// Returns the elemental damage type with the largest bonus, or null when none is above 0;
    /// physical damage is not a candidate. Example: Fire 0.2, Ice 0.3 and the rest 0 gives IceDmg.
    /// Because the comparison is strict, a tie goes to the entry enumerated later, and the second
    /// Aggregate repeats the first and returns the same key.
    /// </summary>
    public StatisticType? GetHighestDmgType()
    {
        // Always six entries, so Aggregate without a seed never runs on an empty sequence.
        var damageTypes = new Dictionary<StatisticType, float>
    {
        { StatisticType.FireDmg, FireDamage },
        { StatisticType.IceDmg, IceDamage },
        { StatisticType.ThunderDmg, ThunderDamage },
        { StatisticType.LightDmg, LightDamage },
        { StatisticType.DarkDmg, DarkDamage },
        { StatisticType.PoisonDmg, PoisonDamage }
    };

        // Find the key with the maximum value
        var maxDamageType = damageTypes.Aggregate((l, r) => l.Value > r.Value ? l : r);

        // If highest damage is 0, return default (null) to indicate no clear winner
        if (maxDamageType.Value <= 0)
            return null;

        // Return the damage type with the highest damage
        return damageTypes.Aggregate((l, r) => l.Value > r.Value ? l : r).Key;
    }


}
