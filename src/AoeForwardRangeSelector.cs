/*
 * Chooses skill targets in front of the caster through CombatManager, limited to the caster's
 * battle team index. SkillTarget 1 selects enemies and any other value selects allies.
 */
using System.Collections.Generic;
using cfg;

/// <summary>
/// AOE前向范围目标选择器
/// </summary>
public class AoeForwardRangeSelector : ITargetSelector
{
    public List<FighterEntity> Select(FighterEntity caster, cfg.Fighter.SkillDetail detail)
    {
        //获取目标队伍
        bool selectEnemy = detail.SkillTarget == 1 ? true : false;
        // HitTypeValue, not HitTypeRange, sets the reach here, widened by the shared buffer.
        return CombatManager.Instance.GetFighterInFrontRangeByTeam(caster, selectEnemy, caster.BattleTeamIndex, detail.HitTypeValue + GlobalConfig.AttackRangeBuffer);
    }
}
