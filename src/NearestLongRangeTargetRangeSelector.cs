/*
 * Picks a skill's targets in two steps. First it gathers the living fighters within the skill's
 * reach on the side the skill aims at and sorts them by distance from the caster. It takes the
 * nearest long-range fighter, or the nearest fighter of any kind if none is long-range. It then
 * returns every fighter on that side within the skill's hit radius around the chosen one.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// 选择最近的远程，没有远程就选最近的
public class NearestLongRangeTargetRangeSelector : ITargetSelector
{
    public List<FighterEntity> Select(FighterEntity caster, cfg.Fighter.SkillDetail detail)
    {
        bool isEnemy = detail.SkillTarget == 1;
        // The search reach is the configured hit value plus the shared buffer. For example, a
        // value of 5 and a buffer of 0.5 searches 5.5 units around the caster.
        float range = detail.HitTypeValue + GlobalConfig.AttackRangeBuffer;

        List<FighterEntity> targets = isEnemy ? 
            CombatManager.Instance.GetEnemiesInRange(caster, range, 99)
            : CombatManager.Instance.GetAlliesInRange(caster, range, 0);
        
        if (targets == null || targets.Count == 0)
        {
            return new List<FighterEntity>();
        }

        targets = targets
            .Where(t => !t.IsDead())
            .ToList();
        
        if (targets.Count == 0)
        {
            return new List<FighterEntity>();
        }

        // 按距离排序（近到远）
        Vector3 casterPos = caster.transform.position;
        targets = targets
            .OrderBy(t => Vector3.Distance(t.transform.position, casterPos))
            .ToList();

        // The list is already sorted near to far, so the first long-range match is the closest
        // one.
        FighterEntity nearest = targets.FirstOrDefault(t => t.IsLongRange);
        if (nearest == null)
        {
            nearest = targets.FirstOrDefault(t => !t.IsLongRange);
        }
        if (nearest == null)
        {
            return new List<FighterEntity>();
        }

        // The area lookup uses the opposite side of the caster's team when SkillTarget is 1, and
        // the caster's own side for any other value.
        TeamSide team = !isEnemy ? 
            caster.Team
            : caster.Team == TeamSide.Left ? TeamSide.Right : TeamSide.Left;

        return CombatManager.Instance.GetFighterInRange(nearest.transform, team, detail.HitTypeRange + GlobalConfig.AttackRangeBuffer, caster.BattleTeamIndex);
    }
}
