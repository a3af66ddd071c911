/*
 * Chooses skill targets in an area centred on the caster's locked target, with radius HitTypeValue
 * plus the shared buffer.
 */
using System.Collections.Generic;
using cfg;

/// <summary>
/// AOE目标周围区域选择器（以锁定的目标为中心范围）
/// </summary>
public class AoeTargetSurroundAreaSelector : ITargetSelector
{
    /// <summary>
    /// The team flag is inverted because the search is judged from the locked target's side, where
    /// the caster's enemies are that target's own team.
    /// </summary>
    public List<FighterEntity> Select(FighterEntity caster, cfg.Fighter.SkillDetail detail)
    {
        // 选择的是caster的敌人（选中队伍是caster的敌人） or caster的队友（选中队伍是caster的队友）
        bool selectEnemy = detail.SkillTarget == 1 ? true : false;
        // 注意：此处中心是 caster.LockedTarget，而不是 caster
        return CombatManager.Instance.GetFighterInAreaByTeam(caster.LockedTarget, !selectEnemy, detail.HitTypeValue + GlobalConfig.AttackRangeBuffer);
    }
}
