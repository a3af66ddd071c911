/*
 * Chooses skill targets by asking CombatManager for fighters near an offset point. SkillTarget 1
 * selects enemies and any other value selects allies; the reach is HitTypeRange plus the shared
 * buffer.
 */
using System.Collections.Generic;
using cfg;

/// <summary>
/// AOE前向偏移点目标选择器
/// </summary>
public class AoeForwardOffsetSelector : ITargetSelector
{
    public List<FighterEntity> Select(FighterEntity caster, cfg.Fighter.SkillDetail detail)
    {
        //获取目标队伍
        bool selectEnemy = detail.SkillTarget == 1 ? true : false;
        return CombatManager.Instance.GetFighterInOffsetPointByTeam(caster, selectEnemy,detail.HitTypeValue, detail.HitTypeRange + GlobalConfig.AttackRangeBuffer);
    }
}
