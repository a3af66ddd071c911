/*
 * Picks up to HitTypeValue distinct living fighters at random from the enemy team (SkillTarget 1)
 * or the caster's own team, regardless of distance.
 */
using System.Collections.Generic;
using System.Linq;
using cfg;
using UnityEngine;

/// <summary>
/// 随机单体目标选择器
/// </summary>
public class RandomTargetSelector : ITargetSelector
{
    public List<FighterEntity> Select(FighterEntity caster, cfg.Fighter.SkillDetail detail)
    {
        TeamSide targetTeam = detail.SkillTarget == 1 ? (caster.Team == TeamSide.Left ? TeamSide.Right : TeamSide.Left) : caster.Team;

        var candidates = CombatManager.Instance.GetTeamMembers(targetTeam, true, caster.BattleTeamIndex)
            .Where(f => !f.IsDead())
            .ToList();

        if (candidates.Count == 0)
        {
            return new List<FighterEntity>();
        }

        // Clamped, so a request for 5 with 3 living candidates returns all 3 in shuffled order.
        int count = Mathf.Min((int)detail.HitTypeValue, candidates.Count);

        var selected = candidates.OrderBy(_ => Random.value).Take(count).ToList();

        return selected;
    }
}
