/*
 * Reduces a skill's damage entries to one element. Both methods keep only entries whose Type lies
 * in 1 to 7, pick the entry with the highest Damage, and switch its Type to an enum value.
 * GetDamageSourceType also returns None when the effect is null. GetMainMagicType has no case for
 * Type 1, so it falls to None.
 */
using cfg.Fighter;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Luban 表结构配置的Utils
/// </summary>
public static class SkillUtils
{
    /// <summary>
    /// 获取技能的主要伤害类型
    /// </summary>
    /// <param name="effectDetail"></param>
    /// <param name="skillDetail"></param>
    /// <returns></returns>
    public static DamageSourceType GetDamageSourceType(SkillEffect effectDetail,SkillDetail skillDetail)
    {
        // A null detail, null list or empty list gives None before any filtering or sorting.
        if (effectDetail == null || skillDetail?.SkillDamage == null || !skillDetail.SkillDamage.Any())
        {
            return DamageSourceType.None;
        }

        // 筛选 Type 在 1~7 范围内的伤害项，并按 Damage 从大到小排序
        List<DamageList> orderedDamages = skillDetail.SkillDamage
            .Where(d => d.Type >= 1 && d.Type <= 7)
            .OrderByDescending(d => d.Damage)
            .ToList();

        // Every entry may have a Type outside 1 to 7, which leaves nothing to pick.
        if (!orderedDamages.Any())
        {
           return DamageSourceType.None;
        }

        // 取第一个（伤害最高的）
        int primaryTypeValue = orderedDamages.First().Type;

        // Example: entries {Type 2, Damage 30} and {Type 4, Damage 50} sort Type 4 first, so
        // Thunder is returned. With equal Damage, OrderByDescending is stable, so the entry listed
        // first wins.
        switch(primaryTypeValue)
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

    public static MagicType GetMainMagicType(SkillDetail skillDetail)
    {
        if (skillDetail?.SkillDamage == null || !skillDetail.SkillDamage.Any())
        {
            return MagicType.None;
        }

        // 筛选 Type 在 1~7 范围内的伤害项，并按 Damage 从大到小排序
        List<DamageList> orderedDamages = skillDetail.SkillDamage
            .Where(d => d.Type >= 1 && d.Type <= 7)
            .OrderByDescending(d => d.Damage)
            .ToList();

        if (!orderedDamages.Any())
        {
            return MagicType.None;
        }

        // 取第一个（伤害最高的）
        int primaryTypeValue = orderedDamages.First().Type;

        // Type 1 reaches default, so a skill whose top damage is physical yields None here rather
        // than a magic type.
        switch(primaryTypeValue)
        {
            case 2:
                return MagicType.Fire;
            case 3:
                return MagicType.Ice;
            case 4:
                return MagicType.Thunder;
            case 5:
                return MagicType.Light;
            case 6:
                return MagicType.Dark;
            case 7:
                return MagicType.Poison;
            default:
                return MagicType.None;
        }
    }
}
