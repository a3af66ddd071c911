/*
 * Computes fighter damage, healing and damage-over-time values. Skill damage comes from an attack
 * stat times a percent multiplier, is split by weight into per-source entries of a
 * DamageBreakdown, and may then be scaled by a critical factor. The defence step then applies
 * defence, resistance, damage reduction, level difference and passive or true bonuses. The crit
 * steps change fighter flags and remove buffs through BuffManager.Instance, so one call can change
 * the outcome of the next. The NoOwner variants use only target-side terms and take the attacker
 * level from the caller.
 */
using cfg.Fighter;
using UnityEngine;
using System;
using System.Collections.Generic;
using cfg.Passive;

/// <summary>
/// Holds no fields of its own; everything it reads or clears lives on the FighterEntity arguments
/// and on BuffManager.Instance.
/// </summary>
public static class CombatEquation
{
    /// <summary>
    /// 计算技能最大倍率下的造成的伤害
    /// </summary>
    /// <param name="owner"></param>
    /// <param name="skillDetail"></param>
    /// <param name="effect"></param>
    /// <returns></returns>
    public static DamageBreakdown CalculateSkillDamage(FighterEntity owner, SkillDetail skillDetail, SkillEffect effect, int tickCount, int critBonus = 0, bool mustCrit = false, FighterEntity target = null, int elementalType = 0)
    {
        // 获取倍率
        Dictionary<string, int> Param = effect.Param;
        int multiplier;
        // A tick-specific key wins, e.g. "Multiplier2" when tickCount is 2. Otherwise the plain
        // "Multiplier" entry is used, and if that is missing the dictionary indexer throws
        // KeyNotFoundException. Values are percents: 150 means 1.5 times the attack stat.
        if (!Param.TryGetValue("Multiplier" + tickCount, out multiplier))
        {
            multiplier = Param["Multiplier"];
        }

        // 如果技能已经自带元素属性，则使用元素攻击（物攻和魔攻）
        float baseAtk;
        // Worked example: PhysicalAttack 100, ApAttack 200, multiplier 150 and an element bonus of
        // 0.2 give 150 + 300 × 1.2 = 510.
        if (elementalType > 0)
        {
            // 技能自带元素属性：物攻和魔攻都使用，伤害类型对应的攻击属性获得倍率增幅
            float physAtk = owner.CurStat.PhysicalAttack * multiplier / 100f;
            float apAtk = owner.CurStat.ApAttack * multiplier / 100f * (1 + owner.CurStat.GetDamage((cfg.Fighter.DamageType)elementalType));
            baseAtk = physAtk + apAtk;
        }
        else
        {
            // 原有逻辑：根据技能类型选择物理或魔法攻击
            baseAtk = skillDetail.IsPhysical
                ? owner.CurStat.PhysicalAttack * multiplier / 100f
                : owner.CurStat.ApAttack * multiplier / 100f;
        }

        // 计算总伤加成
        float additionalMultiplier = 1f;
        // Maps each source type to its configured weight. A type listed twice in SkillDamage keeps
        // only the last weight, yet each listing still adds its bonus to additionalMultiplier.
        Dictionary<DamageSourceType, float> sourceBaseDamages = new Dictionary<DamageSourceType, float>();

        foreach (var damageItem in skillDetail.SkillDamage)
        {
            // Types outside 1..7 add no bonus and get no share, so they produce no damage entry.
            if (damageItem.Type >= 1 && damageItem.Type <= 7)
            {
                float baseDamage = damageItem.Damage;
                // The bonus is the entry's weight times the owner's bonus for that type. For
                // example, weight 0.5 with a fire bonus of 0.4 adds 0.2, making
                // additionalMultiplier 1.2.
                float bonus = baseDamage * owner.CurStat.GetDamage((DamageType)damageItem.Type);
                additionalMultiplier += bonus;

                DamageSourceType sourceType = ConvertToDamageSourceType(damageItem.Type);
                sourceBaseDamages[sourceType] = baseDamage;
            }
        }

        float totalDamageBeforeCrit = baseAtk * additionalMultiplier;

        float totalBaseMultiplier = 0f;
        foreach (var mult in sourceBaseDamages.Values)
        {
            totalBaseMultiplier += mult;
        }

        DamageBreakdown breakdown = new DamageBreakdown();
        // This check also guards the division below. With no positive weight the breakdown stays
        // empty, so both the split and the elemental extras are skipped.
        if (totalBaseMultiplier > 0)
        {
            foreach (var kvp in sourceBaseDamages)
            {
                // Splits the pre-crit total by weight. For example, Physical 0.6 and Fire 0.4 with
                // a total of 600 give entries of 360 and 240.
                float proportion = kvp.Value / totalBaseMultiplier;
                float damageForThisSource = totalDamageBeforeCrit * proportion;
                breakdown.AddDamage(kvp.Key, damageForThisSource);
            }

            // The elemental extras are taken from the sum before any of them is added, so they do
            // not compound. For example, a total of 600 with a 0.1 bonus adds a 60 entry of that
            // type.
            float totalNormalDamage = breakdown.TotalDamage;
            var elementalBonuses = owner.GetElementalDamageBonus();
            foreach (var bonus in elementalBonuses)
            {
                if (bonus.Value != 0)
                {
                    float elementalDamage = totalNormalDamage * bonus.Value;
                    breakdown.AddDamage(bonus.Key, elementalDamage);
                }
            }
        }
        
        // 暴击伤害计算：目标必然暴击、满暴击 或 随机暴击
        float critMultiplier = 1f;
        // Priority is the target's must-crit mark, then the owner's full-crit state, then a random
        // roll. Only the random branch adds critBonus.
        bool isCrit;
        // 目标被标记为必然暴击，消耗该标记
        if (target != null && target.MustCritical)
        {
            // Clearing the flag and removing buff 53 from the target means the mark is spent by a
            // single calculation.
            target.MustCritical = false;
            BuffManager.Instance.RemoveBuff(target, 53, owner);
            isCrit = true;
            critMultiplier = 1f + owner.CurStat.CriticalBonus;
        }
        // 满暴击状态
        else if (owner.FullCrit)
        {
            // Without FullCritOnce, FullCrit stays set and every later call crits. With it, this
            // call clears both flags. Unlike the tuple overload, this branch does not require a
            // target.
            if (owner.FullCritOnce)
            {
                owner.FullCrit = false;
                owner.FullCritOnce = false;
            }
            isCrit = true;
            critMultiplier = 1f + owner.CurStat.CriticalBonus;
        }
        else {
            // 随机暴击
            isCrit = UnityEngine.Random.Range(0f, 1f) < owner.CurStat.CriticalPer || mustCrit;
            if (isCrit)
                critMultiplier = 1f + owner.CurStat.CriticalBonus + critBonus / 100f;
        }


        breakdown.IsCritical = isCrit;

        // Entries are rescaled only when the multiplier differs from 1. A crit with zero crit
        // bonuses sets IsCritical but leaves the values as they were.
        if (critMultiplier != 1f)
        {
            for (int i = 0; i < breakdown.Damages.Count; i++)
            {
                var entry = breakdown.Damages[i];
                // Each entry is rebuilt rather than edited in place. The second value keeps the
                // pre-crit amount so later steps can recover the non-crit share.
                breakdown.Damages[i] = new DamageEntry(
                    entry.Type,
                    entry.Value * critMultiplier,     // 完整数值
                    entry.Value                                 // 无暴击版本保持原基础值
                );
            }
        }
        
        return breakdown;
    }

    /// <summary>
    /// 根据传入的倍率计算伤害及是否暴击
    /// </summary>
    /// <param name="owner"></param>
    /// <param name="target"></param>
    /// <returns></returns>
    public static (float, bool) CalculateSkillDamage(FighterEntity owner, FighterEntity target,int elementalType, float multiplier,  bool isPhysical, int critBonus= 0, bool mustCrit = false)
    {
        
        // 如果技能已经自带元素属性，则使用元素攻击（物攻和魔攻）
        float damage;
        // This overload takes the percent multiplier directly and returns a single value. Unlike
        // the breakdown overload, its physical branch also applies the owner's Physics damage
        // bonus.
        if (elementalType > 0)
        {
            // 技能自带元素属性：物攻和魔攻都使用，伤害类型的攻击获得倍率增幅
            float physAtk = owner.CurStat.PhysicalAttack * multiplier / 100f;
            float apAtk = owner.CurStat.ApAttack * multiplier / 100f * (1 + owner.CurStat.GetDamage((cfg.Fighter.DamageType)elementalType));
            damage = physAtk + apAtk;
        }
        else
        {
            // 计算基础伤害：根据技能类型选择物理或魔法攻击
            damage = isPhysical
                ? owner.CurStat.PhysicalAttack * multiplier / 100f * (1 + owner.CurStat.GetDamage(cfg.Fighter.DamageType.Physics))
                : owner.CurStat.ApAttack * multiplier / 100f;
        }
        
        // 处理暴击逻辑
        float critMultiplier = 1f;
        // The full-crit branch below requires a non-null target; with a null target the code falls
        // through to the random roll and leaves the full-crit state untouched.
        bool isCrit = false;

        // 优先处理目标被标记为必然暴击的情况
        // 目标必然暴击标记：仅在考虑技能伤害/对目标计算伤害时消耗该标记
        if (target != null && target.MustCritical)
        {
            // 消耗目标的必然暴击标记
            target.MustCritical = false;
            BuffManager.Instance.RemoveBuff(target, 53, owner);
            isCrit = true;
            critMultiplier = 1f + owner.CurStat.CriticalBonus; // 必然暴击基础倍率 + CritBonus(小数表示)
        }
        // 满暴击状态（仅考虑技能伤害/对目标计算时消耗）
        else if (target != null && owner.FullCrit)
        {
            // 消耗一次性满暴击
            if (owner.FullCritOnce)
            {
                owner.FullCrit = false;
                owner.FullCritOnce = false;
            }
            isCrit = true;
            critMultiplier = 1f + owner.CurStat.CriticalBonus; // 必然暴击基础倍率 + CritBonus(小数表示)
        }
        else
        {
            // 随机暴击
            isCrit = UnityEngine.Random.Range(0f, 1f) < owner.CurStat.CriticalPer || mustCrit;
            if (isCrit)
                critMultiplier = 1f + owner.CurStat.CriticalBonus + critBonus / 100f; // 随机暴击基础倍率 + 暴击技能带来的倍率提升
        }

        // 应用暴击倍率
        damage *= critMultiplier;

        // The returned damage already includes the crit multiplier; the bool only reports whether
        // a crit happened.
        return (damage, isCrit);
    }
    
    /// <summary>
    /// 计算技能最大倍率下的造成的伤害，带额外选项参数（用于毒值相关等特殊处理）
    /// </summary>
    /// <param name="owner">施法者</param>
    /// <param name="skillDetail">技能详情</param>
    /// <param name="effect">技能效果</param>
    /// <param name="tickCount">触发次数（决定使用哪个倍率）</param>
    /// <param name="critBonus">额外暴击倍率</param>
    /// <param name="mustCrit">强制暴击</param>
    /// <param name="target">目标（用于消耗 MustCritical / 检查毒值等）</param>
    /// <param name="extraOptions">额外选项参数，例如 PoisonExplode=true</param>
    /// <returns></returns>
    public static DamageBreakdown CalculateSkillDamage(FighterEntity owner, SkillDetail skillDetail, SkillEffect effect, int tickCount, int critBonus, bool mustCrit, FighterEntity target, Dictionary<string, object> extraOptions)
    {
        // 获取倍率
        Dictionary<string, int> Param = effect.Param;
        int multiplier;
        // Uses the same tick-keyed lookup as the first overload, including the
        // KeyNotFoundException when neither key exists.
        if (!Param.TryGetValue("Multiplier" + tickCount, out multiplier))
        {
            multiplier = Param["Multiplier"];
        }

        // 计算基础攻击力
        float baseAtk = skillDetail.IsPhysical
            ? owner.CurStat.PhysicalAttack * multiplier / 100f
            : owner.CurStat.ApAttack * multiplier / 100f;

        // 计算总伤加成（特定伤害标记）
        float additionalMultiplier = 1f;
        Dictionary<DamageSourceType, float> sourceBaseDamages = new Dictionary<DamageSourceType, float>();

        // Weights and bonuses are gathered exactly as in the first overload: types 1..7 only, with
        // the last weight kept for a repeated type.
        foreach (var damageItem in skillDetail.SkillDamage)
        {
            if (damageItem.Type >= 1 && damageItem.Type <= 7)
            {
                float baseDamage = damageItem.Damage;
                float bonus = baseDamage * owner.CurStat.GetDamage((DamageType)damageItem.Type);
                additionalMultiplier += bonus;

                DamageSourceType sourceType = ConvertToDamageSourceType(damageItem.Type);
                sourceBaseDamages[sourceType] = baseDamage;
            }
        }

        float totalDamageBeforeCrit = baseAtk * additionalMultiplier;

        float totalBaseMultiplier = 0f;
        foreach (var mult in sourceBaseDamages.Values)
        {
            totalBaseMultiplier += mult;
        }

        DamageBreakdown breakdown = new DamageBreakdown();
        // The split and the elemental extras match the first overload. The explosion step runs
        // after them and before the crit step, so explosion damage is also crit-scaled.
        if (totalBaseMultiplier > 0)
        {
            foreach (var kvp in sourceBaseDamages)
            {
                float proportion = kvp.Value / totalBaseMultiplier;
                float damageForThisSource = totalDamageBeforeCrit * proportion;
                breakdown.AddDamage(kvp.Key, damageForThisSource);
            }

            float totalNormalDamage = breakdown.TotalDamage;
            var elementalBonuses = owner.GetElementalDamageBonus();
            foreach (var bonus in elementalBonuses)
            {
                if (bonus.Value != 0)
                {
                    float elementalDamage = totalNormalDamage * bonus.Value;
                    breakdown.AddDamage(bonus.Key, elementalDamage);
                }
            }
        }
        
        // 额外伤害计算（如毒值引爆）
        ApplyExtraSkillDamage(owner, target, ref breakdown, skillDetail, effect, tickCount, extraOptions);

        // 暴击伤害计算
        float critMultiplier = 1f;
        // This overload has no FullCrit branch, so the owner's full-crit state is neither used nor
        // spent here.
        bool isCrit = false;
        
        // 优先处理目标被标记为必然暴击的情况
        // 目标必然暴击标记：仅在考虑技能伤害/对目标计算伤害时消耗该标记
        if (target != null && target.MustCritical)
        {
            // 消耗目标的必然暴击标记
            target.MustCritical = false;
            BuffManager.Instance.RemoveBuff(target, 53, owner);
            isCrit = true;
            critMultiplier = 1f + owner.CurStat.CriticalBonus; // 必然暴击基础倍率 + CritBonus(小数表示)
        }
        else
        {
            // 随机暴击
            isCrit = UnityEngine.Random.Range(0f, 1f) < owner.CurStat.CriticalPer || mustCrit;
            if (isCrit)
                critMultiplier = 1f + owner.CurStat.CriticalBonus + critBonus / 100f;
        }

        breakdown.IsCritical = isCrit;

        // As in the first overload, entries are rebuilt only for a multiplier other than 1, and
        // the pre-crit value is kept as the non-crit amount.
        if (critMultiplier != 1f)
        {
            for (int i = 0; i < breakdown.Damages.Count; i++)
            {
                var entry = breakdown.Damages[i];
                breakdown.Damages[i] = new DamageEntry(
                    entry.Type,
                    entry.Value * critMultiplier,     // 完整数值
                    entry.Value                       // 无暴击版本保持原基础值
                );
            }
        }
        
        return breakdown;
    }

    /// <summary>
    /// 额外技能伤害处理（毒值引爆等特殊逻辑）
    /// </summary>
    /// <param name="owner">施法者</param>
    /// <param name="target">目标</param>
    /// <param name="breakdown">当前伤害分解（引用传入，可在此方法中修改）</param>
    /// <param name="skillDetail">技能详情</param>
    /// <param name="effect">技能效果</param>
    /// <param name="tickCount">触发次数</param>
    /// <param name="extraOptions">额外选项参数，例如 PoisonExplode=true</param>
    private static void ApplyExtraSkillDamage(FighterEntity owner, FighterEntity target, ref DamageBreakdown breakdown, SkillDetail skillDetail, SkillEffect effect, int tickCount, Dictionary<string, object> extraOptions)
    {
        // The ref parameter makes any change reach the caller's variable, whether DamageBreakdown
        // is a class or a struct. A null options map or a null target skips every extra effect.
        if (extraOptions == null || target == null)
            return;

        // 毒值引爆（PoisonExplode）
        if (extraOptions.TryGetValue("PoisonExplode", out object explodeObj) && (bool)explodeObj)
        {
            // 毒值 Buff Id，默认 78
            int poisonBuffId = extraOptions.TryGetValue("PoisonBuffId", out object poisonBuffIdObj) ? System.Convert.ToInt32(poisonBuffIdObj) : 78;

            // 读取每层百分比参数，默认 30%
            float poisonPerc = extraOptions.TryGetValue("PoisonPerStack", out object percObj)
                ? System.Convert.ToSingle(percObj)
                : 0.3f;
            
            // 获取当前毒值层数
            int stack = BuffManager.Instance.GetBuffStack(target, poisonBuffId);
            // Example: a Poison entry of 100, a per-stack rate of 0.3 and 3 stacks add 90 poison
            // damage. The poison buff is then removed, which happens only when at least one stack
            // existed.
            if (stack > 0)
            {
                // 引爆伤害 = 当前毒伤 × 百分比 × 毒值层数
                float explodeDmg = breakdown.GetDamage(DamageSourceType.Poison) * poisonPerc * stack;
                
                // 将该毒值引爆伤害叠加到总伤害分解中
                breakdown.AddDamage(DamageSourceType.Poison, explodeDmg);

                // 移除毒值
                BuffManager.Instance.RemoveBuff(target, poisonBuffId, owner);
            }
        }
    }
    
    /// <summary>
    /// 转换伤害类型枚举
    /// </summary>
    /// <param name="damageType"></param>
    /// <returns></returns>
    private static DamageSourceType ConvertToDamageSourceType(int damageType)
    {
        // Mirrors the 1..7 range used by the skill damage loops. Those loops filter before
        // calling, so None comes back only for values they never pass.
        switch (damageType)
        {
            case 1:
                return DamageSourceType.Physical;
            case 2:
                return DamageSourceType.Fire;
            case 3:
                return DamageSourceType.Ice;
            case 4:
                return DamageSourceType.Thunder;
            case 5:
                return DamageSourceType.Light;
            case 6:
                return DamageSourceType.Dark;
            case 7:
                return DamageSourceType.Poison;
            default:
                return DamageSourceType.None;
        }
    }

    /// <summary>
    /// 计算护盾抵挡伤害之前的伤害值
    /// </summary>
    /// <param name="target"></param>
    /// <param name="owner"></param>
    /// <param name="skillDetail"></param>
    /// <param name="tickCount"></param>
    /// <returns></returns>
    public static float CalculateDamageAfterDefence(FighterEntity target, FighterEntity owner, float damage,
        SkillDetail skillDetail, int tickCount = 0, bool truDmg = false)
    {
        // A target that converts to false returns 0 before any stat or passive is read.
        if (!target) return 0f;
        // Type 1 selects the attack triggers and any other value selects the ability triggers.
        // Owner bonuses use the OnCalculate triggers, while target reductions use the Hit
        // triggers.
        var passiveAssignState = skillDetail.Type == 1
            ? PassiveTrigger.OnCalculateAttack
            : PassiveTrigger.OnCalculateAbility;

        var truePassiveAssignState = skillDetail.Type == 1
            ? PassiveTrigger.OnCalculateAttackHit
            : PassiveTrigger.OnCalculateAbilityHit;

        // Defence is multiplied by (1 + value), so a value of -0.3 leaves 70% of defence and a
        // positive value raises it.
        float ignorePhysDefPerc = owner.CalPassiveIgnorePhysDef(skillDetail, owner, target, tickCount);
        float ignoreMagicDefPerc = owner.CalPassiveIgnoreMagicDef(skillDetail, owner, target, tickCount);

        // 计算防御减伤份比
        float TargetDefence = skillDetail.IsPhysical
            ? target.CurStat.PhysicalDefense * (1 + ignorePhysDefPerc)
            : target.CurStat.ApDefense * (1 + ignoreMagicDefPerc);
        // The defence factor is 1 - D / (D + level × (Alpha + Beta)), using the owner's
        // CurStat.level. For example, D 100 with a level term of 100 gives 0.5.
        float defPercent = Math.Max(0,
            1 - TargetDefence / (TargetDefence + owner.CurStat.level * (GlobalConfig.CombatEquationAlpha + GlobalConfig.CombatEquationBeta)));

        // 计算抗性对伤害的影响
        var resit = 1f;
        // Every listed type multiplies in its own factor, clamped to 0..1.5. For example,
        // resistance 0.3 with penetration 0.1 gives 0.8, and two such types give 0.64.
        foreach (var type in skillDetail.SkillDamage)
        {
            var damageType = (cfg.Fighter.DamageType)type.Type;
            var attacktionI = owner.CurStat.GetPenetration(damageType);
            var resistanceI = target.CurStat.GetResistance(damageType);

            // 最终抗性公式：1 - (抗性 - 穿透)
            resit *= Math.Clamp(1 - (resistanceI - attacktionI), 0f, 1.5f);
        }

        // 计算减伤比
        float reductPercent = Math.Max(0, 1 - target.CurStat.DamageReductionBonus);

        // 计算等级差加成比
        float levelDiffBonus = CalculateLevelDiffBonus(owner.Level, target.Level);

        // 计算减伤后的伤害
        float damageAfterReduct = truDmg ? damage * levelDiffBonus : damage * defPercent * resit * reductPercent * levelDiffBonus;


        // 处理额外伤害
        var assignBonus = owner.GetTrueBonus(passiveAssignState, owner, target, tickCount);
        float truAssignFlat = assignBonus.flat;
        float truAssignPercent = assignBonus.percent;

        var assignReduct = target.GetTrueReduct(truePassiveAssignState, owner, target, tickCount);
        float truAssignFlatReduct = assignReduct.flatReduct;
        float truAssignPercentReduct = assignReduct.percentReduce;

        // The true part is taken from the raw incoming damage, so it skips defence and resistance.
        // Reductions are added, so they lower the result only when they are negative. For example,
        // 1000 × (0.1 - 0.05) + 20 = 70.
        float damageTrue = damage * (truAssignPercent + truAssignPercentReduct) + (truAssignFlat + truAssignFlatReduct);


        // 处理额外伤害
        var passiveBonus = owner.GetPassiveBonus(passiveAssignState, owner, target, tickCount);
        var passiveFlat = passiveBonus.flat;
        var passivePercent = passiveBonus.percent;
        

        var passiveReduct = target.GetPassiveReduct(truePassiveAssignState, owner, target, tickCount);
        float passiveFlatReduct = passiveReduct.flatReduct;
        float passivePercentReduct = passiveReduct.percentReduce;

        // The buff-adjusted reduced damage feeds both the percent extra and the final sum.
        var damageForBuffReductionBonus = GetBuffDamageAfterReductionBonus(owner, damageAfterReduct);
        var extraDamage = passiveFlat + passiveFlatReduct + (damageForBuffReductionBonus) * (passivePercent + passivePercentReduct);

        // Total = true part + passive extra + adjusted reduced damage. This overload applies no
        // floor at zero.
        var allDmg = damageTrue + extraDamage +
                     damageForBuffReductionBonus;
        return allDmg;
    }

    /// <summary>
    /// 计算护盾抵挡伤害之前的伤害值（含伤害分解_带分配伤害方法）
    /// </summary>
    public static DamageBreakdown CalculateDamageBreakdownAfterDefence(FighterEntity target, FighterEntity owner,
        DamageBreakdown breakdown, SkillDetail skillDetail, int tickCount, bool truDmg = false)
    {
        // A null target or a null entry list returns the breakdown exactly as it was passed in.
        if (target == null || breakdown.Damages == null)
            return breakdown;
        
        // Entries are rewritten in this new list, so any other holder of the old list still sees
        // the pre-defence values.
        breakdown.Damages = new List<DamageEntry>(breakdown.Damages); // 创建副本避免修改原集合

        var passiveAssignState = skillDetail.Type == 1
            ? PassiveTrigger.OnCalculateAttack
            : PassiveTrigger.OnCalculateAbility;
        var truePassiveAssignState = skillDetail.Type == 1
            ? PassiveTrigger.OnCalculateAttackHit
            : PassiveTrigger.OnCalculateAbilityHit;
        
        float ignorePhysDefPerc = owner.CalPassiveIgnorePhysDef(skillDetail, owner, target, tickCount);
        float ignoreMagicDefPerc = owner.CalPassiveIgnoreMagicDef(skillDetail, owner, target, tickCount);
        // The level term, the reduction, the level difference and all passive or true values are
        // computed once and shared by every entry.
        float baseDefence = owner.CurStat.level * (GlobalConfig.CombatEquationAlpha + GlobalConfig.CombatEquationBeta);
        float reductPercent = Math.Max(0, 1 - target.CurStat.DamageReductionBonus);
        float levelDiffBonus = CalculateLevelDiffBonus(owner.Level, target.Level);

        // 处理真实伤害加成（平铺和百分比）
        var trueBonus = owner.GetTrueBonus(passiveAssignState, owner, target, tickCount);
        float trueFlatBonus = trueBonus.flat;
        float truePercentBonus  = trueBonus.percent;

        // 收集目标真实伤害减免值（分配伤害方法设计为两个百分比相加，然后再乘以原伤害 + 固定数值减免，
        // 相当于对总伤害进行百分比减免和固定数值减免，而不是对每种伤害类型的伤害单独进行百分比减免。
        var trueReduct = target.GetTrueReduct(truePassiveAssignState, owner, target, tickCount);
        float trueFlatReduction = trueReduct.flatReduct;
        float truePercentReduction = trueReduct.percentReduce;

        // 处理被动伤害加成（平铺和百分比）
        var passiveBonus = owner.GetPassiveBonus(passiveAssignState, owner, target, tickCount);
        var passiveFlatBonus = passiveBonus.flat;
        var passivePercentBonus = passiveBonus.percent;

        // 收集目标被动伤害增减值（分配伤害方法设计为两个百分比相加，然后再乘以原伤害 + 固定数值减免，
        // 相当于对总伤害进行百分比减免和固定数值减免，而不是对每种伤害类型的伤害单独进行百分比减免。
        var passiveReduct = target.GetPassiveReduct(truePassiveAssignState, owner, target, tickCount);
        var passiveFlatReduction = passiveReduct.flatReduct;
        var passivePercentReduction = passiveReduct.percentReduce;

        // Each entry is reduced on its own: only Physical entries meet physical defence, and every
        // other source meets ApDefense.
        for (int i = 0; i < breakdown.Damages.Count; i++)
        {
            var entry = breakdown.Damages[i];
            float damage = entry.Value;   // 这里操作是完整数值
            // 1. 根据伤害类型获取对应的防御力
            float defence = entry.Type == DamageSourceType.Physical
                ? target.CurStat.PhysicalDefense * (1 + ignorePhysDefPerc)
                : target.CurStat.ApDefense * (1 + ignoreMagicDefPerc);

            // 2. 计算对应防御的减免比
            float defPercent = Math.Max(0, 1 - defence / (defence + baseDefence));
            // 3. 计算抗性（穿透主要影响魔法伤害）
            DamageType damageType =
                ConvertDamageSourceTypeToDamageType(entry.Type); // 转换伤害按类型为属性重获减免比
            // Penetration and resistance are read for this entry's own type, so a fire entry uses
            // only the fire values.
            var attacktionI = owner.CurStat.GetPenetration(damageType); // 穿透
            var resistanceI = target.CurStat.GetResistance(damageType); // 抗性
            float resisit =
                Math.Clamp(1 - (resistanceI - attacktionI), 0f, 1.5f); // 最终抗性公式：1 - (抗性 - 穿透)
            // 4. 计算最终减免比
            float damageAfterReduct = truDmg ? damage * levelDiffBonus : damage * defPercent * resisit * reductPercent * levelDiffBonus;

            // The buff adjustment is applied per entry, before the passive percent extra is
            // computed from it.
            damageAfterReduct = GetBuffDamageAfterReductionBonus(owner, damageAfterReduct);

            // 计算伤害
            float damageTrue = damage * (truePercentBonus + truePercentReduction) + (trueFlatBonus + trueFlatReduction);
            // The passive percent extra scales the adjusted reduced value, while the true part
            // above scales the raw entry value.
            float extraDamage = passiveFlatBonus + passiveFlatReduction + (damageAfterReduct) * (passivePercentBonus + passivePercentReduction);
            float allDmg = damageTrue + extraDamage + damageAfterReduct;
            // Each entry is floored at zero, so negative reductions cannot turn damage into
            // healing.
            allDmg = Math.Max(0, allDmg);
            
            // The non-crit value keeps its ratio to the full value. For example, Value 150,
            // ValueNoCrit 100 and a result of 90 give 60. An entry with Value of 0 or less gets 0.
            float allDmgNoCrit = entry.Value > 0 ? allDmg * (entry.ValueNoCrit / entry.Value) : 0f;
            
            breakdown.Damages[i] = new DamageEntry(
                entry.Type,
                allDmg,      // 完整数值
                allDmgNoCrit // 无暴击版本
            );
        }
        
        return breakdown;
    }
    
    /// <summary>
    /// 将DamageSourceType枚举转换回cfg.Fighter.DamageType枚举
    /// </summary>
    /// <param name="sourceType">DamageSourceType枚举值</param>
    /// <returns>转换后的cfg.Fighter.DamageType枚举值</returns>
    private static cfg.Fighter.DamageType ConvertDamageSourceTypeToDamageType(DamageSourceType sourceType)
    {
        // This is the inverse of ConvertToDamageSourceType for the seven sources. None and any
        // other value fall back to Physics.
        switch (sourceType)
        {
            case DamageSourceType.Physical:
                return cfg.Fighter.DamageType.Physics;
            case DamageSourceType.Fire:
                return cfg.Fighter.DamageType.Fire;
            case DamageSourceType.Ice:
                return cfg.Fighter.DamageType.Ice;
            case DamageSourceType.Thunder:
                return cfg.Fighter.DamageType.Thunder;
            case DamageSourceType.Light:
                return cfg.Fighter.DamageType.Light;
            case DamageSourceType.Dark:
                return cfg.Fighter.DamageType.Dark;
            case DamageSourceType.Poison:
                return cfg.Fighter.DamageType.Poison;
            default:
                // 对于不支持的类型，返回一个默认值
                return cfg.Fighter.DamageType.Physics;
        }
    }
    
    
    /// <summary>
    /// Used when there is no attacker: the caller supplies the level. Penetration is 0, nothing
    /// ignores defence, no owner bonus or buff adjustment applies, and the target queries receive
    /// null as the owner.
    /// </summary>
    public static DamageBreakdown CalculateDamageBreakdownAfterDefenceNoOwner(FighterEntity target,int level,
        DamageBreakdown breakdown, SkillDetail skillDetail, int tickCount)
    {
        if (target == null || breakdown.Damages == null)
            return breakdown;
        
        breakdown.Damages = new List<DamageEntry>(breakdown.Damages);

        var truePassiveAssignState = skillDetail.Type == 1
            ? PassiveTrigger.OnCalculateAttackHit
            : PassiveTrigger.OnCalculateAbilityHit;
        
        // Uses the same level term as the owner variants, with the supplied level in place of the
        // owner's.
        float baseDefence = level * (GlobalConfig.CombatEquationAlpha + GlobalConfig.CombatEquationBeta);
        float reductPercent = Math.Max(0, 1 - target.CurStat.DamageReductionBonus);
        float levelDiffBonus = CalculateLevelDiffBonus(level, target.Level);

        // 收集目标真实伤害减免值（分配伤害方法设计为两个百分比相加，然后再乘以原伤害 + 固定数值减免，
        // 相当于对总伤害进行百分比减免和固定数值减免，而不是对每种伤害类型的伤害单独进行百分比减免。
        var trueReduct = target.GetTrueReduct(truePassiveAssignState, null, target, tickCount);
        float trueFlatReduction = trueReduct.flatReduct;
        float truePercentReduction = trueReduct.percentReduce;

        
        // 收集目标被动伤害增减值（分配伤害方法设计为两个百分比相加，然后再乘以原伤害 + 固定数值减免，
        // 相当于对总伤害进行百分比减免和固定数值减免，而不是对每种伤害类型的伤害单独进行百分比减免。
        var passiveReduct = target.GetPassiveReduct(truePassiveAssignState, null, target, tickCount);
        var passiveFlatReduction = passiveReduct.flatReduct;
        var passivePercentReduction = passiveReduct.percentReduce;
        
        for (int i = 0; i < breakdown.Damages.Count; i++)
        {
            var entry = breakdown.Damages[i];
            float damage = entry.Value;
        
            // 1. 根据伤害类型获取对应的防御力
            float defence = entry.Type == DamageSourceType.Physical
                ? target.CurStat.PhysicalDefense
                : target.CurStat.ApDefense;
        
            // 2. 计算对应防御的减免比
            float defPercent = Math.Max(0, 1 - defence / (defence + baseDefence));
            
            // 3. 计算抗性（穿透主要影响魔法伤害）
            DamageType damageType = ConvertDamageSourceTypeToDamageType(entry.Type); // 转换伤害按类型为属性重获减免比
            float attacktionI = 0f;
            float resistanceI = target.CurStat.GetResistance(damageType);
            // With penetration 0 the factor is clamp(1 - resistance, 0, 1.5). For example,
            // resistance 0.4 gives 0.6 and resistance -0.7 gives the cap of 1.5.
            float resisit = Math.Clamp(1 - (resistanceI - attacktionI), 0f, 1.5f); // 最终抗性公式：1 - (抗性 - 穿透)
            
            // 4. 计算最终减免比
            var allDmg = damage * defPercent * resisit * reductPercent * levelDiffBonus;

            // Only target-side true reductions apply, taken from the raw entry value.
            float damageTrue = damage * truePercentReduction + trueFlatReduction;
            float extraDamage = passiveFlatReduction + allDmg * passivePercentReduction;

            
            allDmg = damageTrue + extraDamage + allDmg ;
            // As in the owner variant, each entry is floored at zero and its non-crit share is
            // rescaled below.
            allDmg = Math.Max(0, allDmg);

            float allDmgNoCrit = entry.Value > 0 ? allDmg * (entry.ValueNoCrit / entry.Value) : 0f;
            
            breakdown.Damages[i] = new DamageEntry(
                entry.Type,
                allDmg,     // 完整数值
                allDmgNoCrit // 无暴击版本
            );
        }
        
        return breakdown;
    }

    /// <summary>
    /// 计算护盾抵挡伤害之前的伤害值（没有技能释放者）
    /// </summary>
    /// <param name="target"></param>
    /// <param name="level"></param>
    /// <param name="skillDetail"></param>
    /// <param name="tickCount"></param>
    /// <returns></returns>
    public static float CalculateDamageAfterDefenceNoOwner(FighterEntity target, int level, float damage,
        SkillDetail skillDetail, int tickCount)
    {
        if (!target) return 0f;

        // With no attacker, only the target's Hit triggers are queried.
        var passiveAssignState = skillDetail.Type == 1
            ? PassiveTrigger.OnCalculateAttackHit
            : PassiveTrigger.OnCalculateAbilityHit;

        // 计算防御减伤份比
        float TargetDefence = skillDetail.IsPhysical
            ? target.CurStat.PhysicalDefense
            : target.CurStat.ApDefense;
        float defPercent = Math.Max(0,
            1 - TargetDefence / (TargetDefence + level * (GlobalConfig.CombatEquationAlpha + GlobalConfig.CombatEquationBeta)));

        // 计算抗性对伤害的影响
        var resit = 1f;
        // Here resistances are subtracted rather than multiplied. Each is floored at 0, so two
        // types at 0.3 and 0.2 give 0.5, and the factor never exceeds 1.
        foreach (var type in skillDetail.SkillDamage)
        {
            var damageType = (cfg.Fighter.DamageType)type.Type;
            var resistanceI = Math.Max(0, target.CurStat.GetResistance(damageType));

            // 最终抗性：1 - 抗性
            resit -= resistanceI;
        }

        // Keeps the factor from going negative once the summed resistances exceed 1.
        resit = Math.Max(0,resit);

        // 计算减伤比
        float reductPercent = Math.Max(0, 1 - target.CurStat.DamageReductionBonus);

        // 计算等级差加成比
        float levelDiffBonus = CalculateLevelDiffBonus(level, target.Level);

        // 计算减伤后的伤害
        float damageAfterReduct = damage * defPercent * resit * reductPercent * levelDiffBonus;
        
        
        // 处理额外伤害
        var assignReduct = target.GetTrueReduct(passiveAssignState, null, target, tickCount);
        float truAssignFlatReduct = assignReduct.flatReduct;
        float truAssignPercentReduct = assignReduct.percentReduce;

        // The target's true reduction is taken from the raw damage. It lowers the total only when
        // its values are negative.
        float damageTrue = damage * truAssignPercentReduct + truAssignFlatReduct;


        // 处理额外伤害
        var passiveReduct = target.GetPassiveReduct(passiveAssignState, null, target, tickCount);
        var passiveFlatReduct = passiveReduct.flatReduct;
        var passivePercentReduct = passiveReduct.percentReduce;
        var extraDamage = passiveFlatReduct + damageAfterReduct * passivePercentReduct;

        // Total = true part + passive extra + reduced damage, with no floor at zero.
        var allDmg = damageTrue + extraDamage +
                     damageAfterReduct;
        return allDmg;
    }

    /// <summary>
    /// 计算护盾抵挡伤害之前的伤害值（无技能详情）
    /// </summary>
    /// <param name="target">目标角色</param>
    /// <param name="owner">技能拥有者</param>
    /// <param name="damage">原始伤害</param>
    /// <param name="skillType">技能类型（1=物理，2=魔法）</param>
    /// <param name="tickCount">当前攻击次数（多段连击）默认给个1，表示攻击一次</param>
    /// <returns>处理护盾抵挡前的伤害值</returns>
    public static float CalculateDamageAfterDefence(FighterEntity target, FighterEntity owner, float damage,
        int skillType, int tickCount, bool isPhysical, cfg.Fighter.DamageType damageType)
    {
        // A target that converts to false returns 0.
        if (!target) return 0f;

        // 根据技能类型确定被动触发键
        var passiveTriggerKey = skillType == 1 // 1为物理 2为魔法
            ? PassiveTrigger.OnCalculateAttack
            : PassiveTrigger.OnCalculateAbility;
        
        // skillType selects the passive triggers, isPhysical selects the defence stat, and
        // damageType selects resistance. The three are independent inputs.
        var truePassiveAssignState = skillType == 1
            ? PassiveTrigger.OnCalculateAttackHit
            : PassiveTrigger.OnCalculateAbilityHit; // 目标需要被动触发条件

        // These calls use the skillType overloads of the ignore-defence helpers, since no
        // SkillDetail is available.
        float ignorePhysDefPerc = owner.CalPassiveIgnorePhysDef(skillType, owner, target, tickCount);
        float ignoreMagicDefPerc = owner.CalPassiveIgnoreMagicDef(skillType, owner, target, tickCount);

        // 计算防御减伤份比
        float TargetDefence = isPhysical
            ? target.CurStat.PhysicalDefense * (1 + ignorePhysDefPerc)
            : target.CurStat.ApDefense * (1 + ignoreMagicDefPerc);
        
        float defPercent = Math.Max(0,
            1 - TargetDefence / (TargetDefence +  owner.CurStat.level * (GlobalConfig.CombatEquationAlpha + GlobalConfig.CombatEquationBeta)));

        // 抗性计算
        var resit = 1f;
        var attacktionI = owner.CurStat.GetPenetration(damageType);
        var resistanceI = target.CurStat.GetResistance(damageType);
        // A single damage type is used, and the lower bound of 0.3 means at least 30% passes. For
        // example, resistance 0.9 with penetration 0.1 gives 0.2, which is raised to 0.3.
        resit = Math.Clamp(1 - (resistanceI - attacktionI), 0.3f, 1.5f);
        // 减伤比
        float reductPercent = Math.Max(0, 1 - target.CurStat.DamageReductionBonus);

        // 等级差加成比
        float levelDiffBonus = CalculateLevelDiffBonus(owner.Level, target.Level);

        // 计算减伤后的伤害
        float damageAfterReduct = damage * defPercent * resit * reductPercent * levelDiffBonus;

        // 处理真实伤害
        var trueBonus = owner.GetTrueBonus(passiveTriggerKey, owner, target, tickCount);
        float truePercentBonus = trueBonus.percent;
        float trueFlatBonus = trueBonus.flat;

        var trueReduct = target.GetTrueReduct(truePassiveAssignState, owner, target, tickCount);
        float trueFlatReduct = trueReduct.flatReduct;
        float truePercentReduct = trueReduct.percentReduce;

        // Same true-damage rule as the SkillDetail overload: raw damage times the summed percents,
        // plus the summed flats.
        float damageTrue = damage * (truePercentBonus + truePercentReduct) + (trueFlatBonus + trueFlatReduct);

        // 处理被动伤害
        var passiveBonus = owner.GetPassiveBonus(passiveTriggerKey, owner, target, tickCount);
        var passiveFlatBonus = passiveBonus.flat;
        var passivePercentBonus = passiveBonus.percent;
        var passiveReduct = target.GetPassiveReduct(truePassiveAssignState, owner, target, tickCount);
        var passiveFlatReduct = passiveReduct.flatReduct;
        var passivePercentReduct = passiveReduct.percentReduce;

        var extraDamage = passiveFlatBonus + passiveFlatReduct + (damageAfterReduct) * (passivePercentBonus + passivePercentReduct);

        // No buff adjustment and no zero floor are applied to this total.
        var allDmg = damageTrue + extraDamage +
                     damageAfterReduct;

        return allDmg;
    }


    /// <summary>
    /// 计算治疗数值
    /// </summary>
    /// <param name="owner">施法者</param>
    /// <param name="target">目标单位</param>
    /// <param name="effect">技能属性 Action == SkillAction.AddBuff Param中存在Health相关类型</param>
    /// <returns>治疗实际增加值</returns>
    public static float CalculateHealAmount(FighterEntity owner, FighterEntity target, SkillEffect effect, int tickCount)
    {
        float remainHealPercent = 1f; // 默认治疗量 加减比例
        // Example: HealBonus 0.1 and HealedBonus 0.2 give 1.3.
        remainHealPercent += owner.CurStat.HealBonus + target.CurStat.HealedBonus; // 自身对治疗的加成 + 目标受到治疗的加成
        
        Dictionary<string, int> Param = effect.Param;
        int multiplier;
        if (!Param.TryGetValue("Multiplier" + tickCount, out multiplier))
        {
            multiplier = Param["Multiplier"];
        }
        
        // Heals always scale from ApAttack and use the same tick-keyed multiplier lookup as skill
        // damage. For example, 200 × 120 / 100 × 1.3 = 312.
        return owner.CurStat.ApAttack * multiplier / 100f * remainHealPercent;
    }

    /// <summary>
    /// 通过Buff 详情计算buff 的每秒伤害
    /// </summary>
    /// <param name="target"></param>
    /// <param name="owner"></param>
    /// <param name="detail"></param>
    /// <returns></returns>
    public static float CalculateDotDamagePerSecond(FighterEntity target, FighterEntity owner, BuffDetail detail)
    {
        // The base grows with the owner's BaseStat level. For example, MinNum 10 at level 20 with
        // Charly 0.05 gives 10 × 2 = 20. An empty MinNum or Mutiplier makes the index read throw.
        float physAtk = detail.MinNum[0] * (1 + owner.BaseStat.level * GlobalConfig.CombatEquationCharly);

        for (int i = 0; i < detail.PropertyRelatser.Count; i++)
        {
            // Each related type adds Mutiplier[0] times the owner's damage bonus for that type.
            // These terms are added to the base, not multiplied with it.
            physAtk += detail.Mutiplier[0] *
                       owner.CurStat.GetDamage((cfg.Fighter.DamageType)detail.PropertyRelatser[i]);
        }

        // 防御系数
        float deffenceScale =
            detail.PropertyRelatser.Contains(1) ? target.CurStat.PhysicalDefense : target.CurStat.ApDefense;
        // If the related types include 1, physical defence is used; otherwise ApDefense. The
        // denominator here is D + level × Alpha + Beta.
        float PhysDmgPercent = 1 - deffenceScale / (deffenceScale +
                                                       owner.CurStat.level *
                                                       GlobalConfig.CombatEquationAlpha +
                                                       GlobalConfig.CombatEquationBeta);

        // 抗性计算
        var resit = 1f;
        // Resistance factors multiply per related type, each clamped to 0..1.5, as in the skill
        // paths.
        foreach (var type in  detail.PropertyRelatser)
        {
            var damageType = (cfg.Fighter.DamageType)type;
            var attacktionI = owner.CurStat.GetPenetration(damageType);
            var resistanceI = target.CurStat.GetResistance(damageType);
            resit *= Math.Clamp(1 - (resistanceI - attacktionI), 0f, 1.5f); // 最终抗性公式：1 - (抗性 - 穿透)
        }


        // Only defence, resistance and level difference apply; no damage reduction or passive
        // terms are used.
        float physDmgPerSec =
            physAtk * PhysDmgPercent * resit * CalculateLevelDiffBonus(owner.Level, target.Level); // 每秒伤害


        return physDmgPerSec;

    }
    
    /// <summary>
    /// 计算中毒每秒的结算
    /// </summary>
    public static float CalculatePoisonPerSecond(FighterEntity target, FighterEntity owner, BuffDetail detail)
    {
        
        // The base is a share of the target's MaxHealth, with 0.01 used when Mutiplier is empty.
        // For example, 0.02 × 5000 = 100.
        float poison = (detail.Mutiplier.Count > 0  ? detail.Mutiplier[0] : 0.01f) * target.CurStat.MaxHealth;
        // 中毒每秒实际结算 = 当前层数 *（1 + 释放者属性）*（1-目标法抗）*（1-（被释放者的毒抗-释放者的毒穿））*等级加成；*等级加成=1+（人等级-敌人等级）/100,限制范围[0.5,2]
        poison *= 1 + owner.CurStat.PoisonDamage / 3f;
        // This uses the same defence grouping as the damage-over-time formula: ApDefense /
        // (ApDefense + level × Alpha + Beta).
        poison *= 1 - target.CurStat.ApDefense / (target.CurStat.ApDefense +
                                                  owner.CurStat.level *
                                                  GlobalConfig.CombatEquationAlpha +
                                                  GlobalConfig.CombatEquationBeta);
        // Poison resistance minus penetration is not clamped. For example, 0.5 - 0.2 leaves 0.7 of
        // the value.
        poison *= 1 - (target.CurStat.PoisonResistance - owner.CurStat.PoisonPenetration);
        poison *= CalculateLevelDiffBonus(owner.Level, target.Level);

        return poison;
    }

    /// <summary>
    /// Buff 65 is checked first, so an owner with both buffs gets only the ×1.2. A null owner
    /// leaves the value unchanged.
    /// </summary>
    private static float GetBuffDamageAfterReductionBonus(FighterEntity owner, float damageAfterReduction)
    {
        if (owner != null && BuffManager.Instance.HasBuff(owner, 65))
        {
            return damageAfterReduction * 1.2f;
        }

        if (owner != null && BuffManager.Instance.HasBuff(owner, 91))
        {
            return damageAfterReduction * 0.8f;
        }

        return damageAfterReduction;
    }
    
    /// <summary>
    /// 计算等级差加成
    /// </summary>
    /// <param name="ownerLevel">伤害拥有者等级</param>
    /// <param name="targetLevel">目标等级</param>
    /// <returns></returns>
    private static float CalculateLevelDiffBonus(int ownerLevel, int targetLevel)
    {
        // The result is clamped to 0.5..1.5. For example, level 30 against 10 gives 1.2, and a gap
        // of -60 gives 0.4, raised to 0.5.
        return Math.Clamp(1+ (ownerLevel - targetLevel) / 100.0f, 0.5f, 1.5f);
    }
}
