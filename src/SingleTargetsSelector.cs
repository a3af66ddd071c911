using System.Collections.Generic;
using cfg;
using UnityEngine;

/// <summary>
/// 单体目标锁定选择器
/// </summary>
public class SingleTargetsSelector : ITargetSelector
{
    public List<FighterEntity> Select(FighterEntity caster, cfg.Fighter.SkillDetail detail)
    {
        // Only enemy targeting (SkillTarget 1) is supported; any other value logs an error and
        // returns an empty list.
        if (detail.SkillTarget == 1)
        {
            List<FighterEntity> TargetList = new List<FighterEntity>();
            TargetList.Add(caster.LockedTarget);
            return TargetList;
        }
        Debug.LogError("SingleTargetsSelector:  Allies not supported");
        return new List<FighterEntity>();
    }
}
