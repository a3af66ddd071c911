/*
 * Scores a fighter as one integer: damage per second times effective health, divided by a
 * per-class weight from the character config and by 100. CalculateTotalFighterPower adds a
 * separate equipment score for each equipped weapon, armor and accessory. Each item's base and
 * extra attributes are normalized by the attribute's configured base value and
 * EquipmentStat.GetLevelBonus, then scaled by a quadratic level curve. NaN or infinite results,
 * and negative equipment results, are reported as 0. All members are static and keep no state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using cfg.Fighter;

/// <summary>
/// 战斗力计算器
/// </summary>
public static class FighterPowerCalculator
{
    // 战斗力通用调整因子（可根据实际平衡微调）
    private const float GENERAL_ADJUSTMENT_FACTOR = 100f;
    // 防御公式参数（α、β为计算公式中的可调参数）
    private const float DEFENSE_ALPHA = 20f; // 防御等级系数
    /// <summary>
    /// Together with DEFENSE_ALPHA, the denominator is defense + level × 20 + 100, so at level 10 a
    /// defense of 300 halves damage taken.
    /// </summary>
    private const float DEFENSE_BETA = 100f; // 防御常数
    // 移速战力基准值
    private const float MOVEMENT_BASE = 20f;

    /// <summary>
    /// 计算战士整体战力
    /// </summary>
    /// <param name="fighterStat">战士属性</param>
    /// <param name="characterType">职业类型</param>
    /// <returns>战斗力</returns>
    public static int CalculateFighterPower(FighterStat fighterStat, cfg.Fighter.CharacterTypes characterType)
    {
        // 1. 计算职业调整因子
        float classAdjustmentFactor = GetClassAdjustmentFactor(characterType);

        // 2. 计算每秒输出（DPS）
        float dps = CalculateDPS(fighterStat);

        // 3. 计算有效生命值（EHP）
        float ehp = CalculateEHP(fighterStat);

        // 4. 合并计算：输出×生存 ÷ 调整因子
        float rawPower = dps * ehp / classAdjustmentFactor / GENERAL_ADJUSTMENT_FACTOR;

        // 处理无效值
        if (float.IsNaN(rawPower) || float.IsInfinity(rawPower) || classAdjustmentFactor <= 0)
        {
            // These checks run after the division, so a zero class factor (giving infinity or NaN)
            // and a negative factor both end as 0.
            return 0;
        }

        // For example, dps 50, ehp 2000 and a class factor of 2.5 give 50 × 2000 / 2.5 / 100 =
        // 400.
        return Mathf.RoundToInt(rawPower);
    }

    /// <summary>
    /// 计算战士基础战力
    /// </summary>
    /// <param name="fighterObject">战士对象</param>
    /// <returns>基础属性的战力值</returns>
    public static int CalculateBaseFighterPower(FighterObject fighterObject)
    {
        if (fighterObject == null || fighterObject.Type == cfg.Fighter.CharacterTypes.None)
        {
            return 0;
        }

        var level = fighterObject.Level;
        // Stats come from class and level only, with talents applied afterwards; equipment does
        // not enter this figure.
        FighterStat fighterStat = new FighterStat(fighterObject.Type, level, default(FighterStat));
        fighterStat.AdjustStatsWithTalent(fighterObject.TalentStat);

        return CalculateFighterPower(fighterStat, fighterObject.Type);
    }

    /// <summary>
    /// 计算战士综合战力（基础属性 + 装备加成）
    /// </summary>
    /// <param name="fighterObject">战士对象</param>
    /// <returns>综合战力值</returns>
    public static int CalculateTotalFighterPower(FighterObject fighterObject)
    {
        if (fighterObject == null || fighterObject.Type == cfg.Fighter.CharacterTypes.None)
        {
            return 0;
        }

        // 1. 计算基础战力
        int basePower = CalculateBaseFighterPower(fighterObject);

        // 2. 叠加装备战力
        if (fighterObject.Weapon != null)
        {
            // Equipment adds its own score on top rather than feeding its attributes into DPS and
            // EHP.
            basePower += CalculateEquipmentPower(fighterObject.Weapon);
        }

        if (fighterObject.Armor != null)
        {
            basePower += CalculateEquipmentPower(fighterObject.Armor);
        }

        if (fighterObject.Accessory != null)
        {
            basePower += CalculateEquipmentPower(fighterObject.Accessory);
        }

        return basePower;
    }

    /// <summary>
    /// 计算每秒输出(DPS)
    /// </summary>
    private static float CalculateDPS(FighterStat stat)
    {
        // 1. 取物攻和法攻的较大值作为实际攻击力
        float actualAttack = Mathf.Max(stat.PhysicalAttack, stat.ApAttack);

        // 2. 攻速对输出的修正（暴击和攻速加成）
        float attackSpeedWithCrit = stat.AttackSpeed * (1 + stat.CriticalPer * (stat.CriticalBonus - 1));

        // 3. 移速战力（额外加成）
        float movementBonus = 1 / (1 - stat.SpeedBonusPer / MOVEMENT_BASE);


        // A crit chance of 0.2 with a 1.5 bonus scales attack speed by 1.1. A SpeedBonusPer of 2
        // gives a movement factor of 1 / 0.9 ≈ 1.11, while 20 divides by zero, which
        // CalculateFighterPower turns into 0.
        return actualAttack * attackSpeedWithCrit * movementBonus;
    }

    /// <summary>
    /// 计算有效生命值(EHP)
    /// </summary>
    private static float CalculateEHP(FighterStat stat)
    {
        // 1. 基础血量（使用战士的最大生命值）
        float baseHp = stat.MaxHealth;

        // 2. 属性防御减伤（物防和法防取平均）
        float physDefReduction = 1 - (stat.PhysicalDefense / (stat.PhysicalDefense + stat.level * DEFENSE_ALPHA + DEFENSE_BETA));
        // Each reduction is the share of damage still taken; at level 10, a defense of 300 gives 1
        // - 300 / 600 = 0.5.
        float apDefReduction = 1 - (stat.ApDefense / (stat.ApDefense + stat.level * DEFENSE_ALPHA + DEFENSE_BETA));
        float defReductionSum = (physDefReduction + apDefReduction);

        // 3. 闪避对生存的修正（闪避=少受伤害，等效增加血量）
        float evasionCorrection = 1 / (1 - stat.FinalEvasion);

        // 4. 伤害减除的对有效生命值的影响计算
        float resistanceCorrection = 1 / (1 - (stat.FinalResistance / 2));

        // Doubling and dividing by the sum divides by the mean share taken. Evasion 0.2 gives a
        // factor of 1.25, and resistance 0.4 (halved to 0.2) also gives 1.25. So 1000 HP with both
        // shares at 0.5 becomes 1000 / 0.5 × 1.25 × 1.25 = 3125.
        return baseHp * 2 / defReductionSum * evasionCorrection * resistanceCorrection;
    }

    /// <summary>
    /// 获取职业调整因子（从配置表读取，对应表格的JobWeight字段）
    /// </summary>
    private static float GetClassAdjustmentFactor(cfg.Fighter.CharacterTypes characterType)
    {
        int typeId = (int)characterType;

        // Reads JobWeight for the class; typeId appears only in the warning text.
        var charaDetail = LubanManager.Instance.GetCharacterDetail(characterType);
        if (charaDetail != null)
        {
            return charaDetail.JobWeight;
        }

        Debug.LogWarning($"未找到职业ID {typeId} 的调整系数，使用默认值2.3");
        return 2.3f;
    }

    /// <summary>
    /// 装备战力计算
    /// </summary>
    /// <param name="equipmentObject">装备对象</param>
    /// <returns>装备战力值</returns>
    public static int CalculateEquipmentPower(EquipmentObject equipmentObject)
    {
        if (equipmentObject == null || equipmentObject.BaseStat == null)
        {
            return 0;
        }

        int equipLevel = equipmentObject.Level;
        // Levels below 1 are treated as 1 so the level curve's offset is never negative.
        if (equipLevel < 1)
        {
            equipLevel = 1;
        }

        int equipRare = equipmentObject.Rare;
        float powerSum = 0f;

        // Base and extra attributes accumulate into the same sum.
        AccumulateAttrSum(equipmentObject.BaseStat.Attributes, equipLevel, equipRare, ref powerSum);
        AccumulateAttrSum(equipmentObject.BaseStat.ExtraAttr, equipLevel, equipRare, ref powerSum);

        // 归一化战力计算
        float baseScale = 20f; // 基础缩放系数
        float sumResult = baseScale * powerSum;

        // 适度的等级加成
        int levelOffset = equipLevel - 1;
        // For the level curve, level 11 gives an offset of 10 and a factor of 1 + 0.949 + 0.2866 ≈
        // 2.24.
        float bModThreshold = 1f + 0.0949f * levelOffset + 0.002866f * levelOffset * levelOffset;
        float finalPower = sumResult * bModThreshold;

        // 处理无效值
        if (float.IsNaN(finalPower) || float.IsInfinity(finalPower) || finalPower < 0)
        {
            return 0;
        }

        return Mathf.RoundToInt(finalPower);
    }

    private static void AccumulateAttrSum(List<EquipAttr> attrs, int equipLevel, int equipRare, ref float sum)
    {
        if (attrs == null)
        {
            return;
        }

        for (int i = 0; i < attrs.Count; i++)
        {
            EquipAttr attr = attrs[i];
            if (attr == null)
            {
                continue;
            }

            float baseAttr = GlobalConfig.GetAttributeValue(attr.Type);
            // Skipping non-positive base values avoids dividing by zero or flipping the sign in
            // the sum.
            if (baseAttr <= 0)
            {
                continue;
            }

            // 使用GetLevelBonus进行归一化计算
            float bOffset = EquipmentStat.GetLevelBonus(attr, equipLevel, equipRare);
            if (bOffset <= 0)
            {
                continue;
            }

            // Each attribute adds its value divided by the level and rarity offset and by its base
            // value. A value of 60 with offset 1.5 and base 20 adds 2, which is 40 after the ×20
            // scale at level 1.
            sum = sum + attr.Value / bOffset / baseAttr;
        }
    }
}
