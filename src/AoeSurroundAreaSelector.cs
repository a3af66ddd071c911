/*
 * Chooses skill targets in an area around the caster through CombatManager. SkillTarget 1 selects
 * enemies and any other value selects allies.
 */
using System.Collections.Generic;
using cfg;

/// <summary>
/// AOE周围区域目标选择器
/// </summary>
public class AoeSurroundAreaSelector : ITargetSelector
{
    public List<FighterEntity> Select(FighterEntity caster, cfg.Fighter.SkillDetail detail)
    {
        // 获取目标队伍
        bool selectEnemy = detail.SkillTarget == 1 ? true : false;
       
        // The radius is HitTypeValue plus the shared attack-range buffer.
        return CombatManager.Instance.GetFighterInAreaByTeam(caster, selectEnemy, detail.HitTypeValue + GlobalConfig.AttackRangeBuffer);
    }
}
