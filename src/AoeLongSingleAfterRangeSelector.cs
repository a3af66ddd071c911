/*
 * Chooses skill targets along an extended direction from the caster through CombatManager.
 * SkillTarget 1 selects enemies and any other value selects allies.
 */
using System.Collections.Generic;
using cfg;

/// <summary>
/// AOE长单体后方范围目标选择器
/// </summary>
public class AoeLongSingleAfterRangeSelector : ITargetSelector
{
    public List<FighterEntity> Select(FighterEntity caster, cfg.Fighter.SkillDetail detail)
    {
        // 获取目标队伍
        bool selectEnemy = detail.SkillTarget == 1 ? true : false;
        // The reach is HitTypeValue plus the shared attack-range buffer.
        return CombatManager.Instance.GetFighterInExtendedDirectionByTeam(caster, selectEnemy, detail.HitTypeValue+ GlobalConfig.AttackRangeBuffer);
    }
}
