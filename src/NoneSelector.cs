/*
 * Returns a one-element list holding the caster's locked target, which may be null when nothing is
 * locked.
 */
using System.Collections.Generic;

/// <summary>
/// 无目标选择器
/// 返回仅含锁定目标的列表
/// </summary>
public class NoneSelector : ITargetSelector
{
    public List<FighterEntity> Select(FighterEntity caster, cfg.Fighter.SkillDetail detail)
    {
        List<FighterEntity> targetList = new List<FighterEntity>();
        targetList.Add(caster.LockedTarget);
        return targetList;
    }
}
