/*
 * Returns up to HitTypeValue enemies (SkillTarget 1) or allies within HitTypeRange plus the shared
 * buffer. The count limit and the order are left to CombatManager.
 */
using System.Collections.Generic;
using cfg;

/// <summary>
/// 数量目标选择器
/// </summary>
public class NumberTargetsSelector : ITargetSelector
{
    public List<FighterEntity> Select(FighterEntity caster, cfg.Fighter.SkillDetail detail)
    {
        if (detail.SkillTarget == 1)
        {
        return CombatManager.Instance.GetEnemiesInRange(caster, detail.HitTypeRange + GlobalConfig.AttackRangeBuffer,(int)detail.HitTypeValue);//个数筛选
        }
        return CombatManager.Instance.GetAlliesInRange(caster,detail.HitTypeRange + GlobalConfig.AttackRangeBuffer, (int)detail.HitTypeValue);
    }
}
