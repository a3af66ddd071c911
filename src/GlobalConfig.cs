using System.Collections.Generic;
using cfg.Fighter;
using UnityEngine;

/// <summary>
/// Game-wide tunables, flags, colours and lists that are not in the config tables.
/// </summary>
public static class GlobalConfig
{
    // The build's trial flag: the demo caps titles and buildings at 3, has no tower and makes no
    // Steam calls. It stays true in this build.
    public static bool IsDemo = true;

    // 在线奖励 / 每日奖励开关；活动 Id 变化时两条通道的存档进度都会重置
    public static bool OnlineRewardEnabled = true;
    public static bool DailyRewardEnabled = true;
    public static int OnlineRewardActivityId = 1;

    // Chapters are numbered 1..MAX_CHAPTER (the world map shows 47).
    public static int MAX_CHAPTER = 47;

    #region Combat

    // Mana gained per own attack and per hit taken (times the fighter's MpGet bonus).
    public static float AttackManaAddValue = 10f;
    public static float BeginHitManaAddValue = 5f;

    // Added to every skill range when looking for targets, so a target at the edge still counts.
    public static float AttackRangeBuffer = 0.2f;

    // Defence curve: def / (def + level x (Alpha + Beta)); Charly scales a level's base attack.
    public static float CombatEquationAlpha = 10f;
    public static float CombatEquationBeta = 40f;
    public static float CombatEquationCharly = 0.05f;

    // A ranged fighter backs away when its target is this close.
    public static float KiteDistance = 1.5f;

    // Impulses of a hit's knockback.
    public static float LongRangeHitKnockBackForce = 1.5f;
    public static float CloseRangeHitKnockBackForce = 3f;
    public static float VerticalHitKnockBackForce = 2f;

    // Walking speed of a fighter (times its SpeedPer) and of a passenger in the camp, units/second.
    public static float MovementSpeedConstant = 1.5f;
    public static float PassengerMovementSpeedConstant = 1.2f;

    public static Color EnemyLabelColor = new Color(1f, 0.55f, 0.55f, 1f);
    public static Color BossLabelColor = new Color(1f, 0.25f, 0.25f, 1f);

    #endregion

    #region Equipment

    // Equipment stats grow by these per level above 1 (percentage stats grow slower).
    public static float AttrLevelBonusMultiplier = 0.02f;
    public static float PercentageAttrLevelBonusMultiplier = 0.01f;

    // Sell price multiplier by equipment rarity (1 white .. 5 gold, 6 legend).
    public static Dictionary<int, float> EquipRareSellBonus = new Dictionary<int, float>
    {
        { 0, 1f },
        { 1, 1f },
        { 2, 1.5f },
        { 3, 2f },
        { 4, 3f },
        { 5, 5f },
        { 6, 8f },
    };

    // Passive ids (fighter_passiveskill) a rare piece of equipment or a new recruit may roll.
    public static List<int> EquipRandPassiveList = new List<int> { 30001, 30002, 30003 };
    public static List<int> FighterRandPassiveList = new List<int> { 10001, 10002, 10003, 10004, 10005 };

    /// <summary>
    /// 装备词条的基准数值（模型值）：一条 Stats 值为 1 的词条在等级区间 1 时的数值。
    /// Flat stats are points; the others are fractions (0.05 = 5%). A stat equipment never rolls
    /// gives 0.
    /// </summary>
    public static float GetAttributeValue(StatisticType type)
    {
        switch (type)
        {
            case StatisticType.Hp: return 40f;
            case StatisticType.Mp: return 10f;
            case StatisticType.PhyAtt: return 5f;
            case StatisticType.ApAtt: return 5f;
            case StatisticType.PhyDef: return 3f;
            case StatisticType.ApDef: return 3f;

            case StatisticType.HpPer:
            case StatisticType.PhyAttPer:
            case StatisticType.ApAttPer:
            case StatisticType.PhyDefPer:
            case StatisticType.ApDefPer:
            case StatisticType.MpGet:
            case StatisticType.Attspd:
            case StatisticType.HealBonus:
            case StatisticType.HealedBonus:
                return 0.05f;

            case StatisticType.Critical:
            case StatisticType.SpeedPer:
            case StatisticType.Resistance:
            case StatisticType.BloodSteal:
                return 0.03f;
            case StatisticType.Evasion:
                return 0.02f;
            case StatisticType.CriticalDmg:
                return 0.1f;

            case StatisticType.PhyDmg:
            case StatisticType.FireDmg:
            case StatisticType.IceDmg:
            case StatisticType.ThunderDmg:
            case StatisticType.LightDmg:
            case StatisticType.DarkDmg:
            case StatisticType.PoisonDmg:
            case StatisticType.RandElementDmg:
                return 0.05f;

            case StatisticType.PhyPnt:
            case StatisticType.FirePnt:
            case StatisticType.IcePnt:
            case StatisticType.ThunderPnt:
            case StatisticType.LightPnt:
            case StatisticType.DarkPnt:
            case StatisticType.PoisonPnt:
            case StatisticType.RandElementPnt:
            case StatisticType.PhyResis:
            case StatisticType.FireResis:
            case StatisticType.IceResis:
            case StatisticType.ThunderResis:
            case StatisticType.LightResis:
            case StatisticType.DarkResis:
            case StatisticType.PoisonResis:
            case StatisticType.RandElementResis:
                return 0.03f;

            case StatisticType.BuffHitDurationBonus:
            case StatisticType.BuffGetDurationBonus:
            case StatisticType.DebuffHitDurationBonus:
                return 0.05f;

            default:
                return 0f;
        }
    }

    /// <summary>
    /// 敌人装备固定词条的倍率：敌人按稀有度拿到玩家同款装备数值的一部分。
    /// </summary>
    public static float GetEnemyEquipFixedAttrMultiplier(int rare)
    {
        if (rare <= 1) return 0.6f;
        if (rare == 2) return 0.7f;
        if (rare == 3) return 0.8f;
        if (rare == 4) return 0.9f;
        return 1f;
    }

    #endregion

    #region Buildings

    /// <summary>
    /// 建筑硬上限：building_upgrade 表里最高的等级（demo 为 3）。
    /// </summary>
    public static int GetBuildingHardMaxLevel()
    {
        int level = 0;
        while (LubanManager.Instance.GetBuildingUpgradeDetail(level + 1) != null)
        {
            level++;
        }
        return IsDemo ? Mathf.Min(level, 3) : level;
    }

    public static bool IsBuildingAtHardMaxLevel(int level)
    {
        return level >= GetBuildingHardMaxLevel();
    }

    #endregion

    #region UI

    // Talent grade (TalentLevel name) -> html colour.
    public static Dictionary<string, string> GradeColorMap = new Dictionary<string, string>
    {
        { "F", "#9D9D9D" },
        { "E", "#FFFFFF" },
        { "D", "#5BD75B" },
        { "C", "#4FA8FF" },
        { "B", "#C46BFF" },
        { "A", "#FF9F1A" },
        { "S", "#FF4848" },
    };

    // Colours of the [Main] / [Side] tags in front of quest names (UBB [color=...]).
    public static string MainQuestColor = "#FFB400";
    public static string SideQuestColor = "#6FC3FF";

    #endregion
}
