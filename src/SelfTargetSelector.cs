using System.Collections.Generic;

/// <summary>
/// 自身目标选择器
/// </summary>
public class SelfTargetSelector : ITargetSelector
{
    public List<FighterEntity> Select(FighterEntity caster, cfg.Fighter.SkillDetail detail)
    {
        List<FighterEntity> targetList = new List<FighterEntity>();
        // Always returns the caster alone.
        targetList.Add(caster);
        return targetList;
    }
}
