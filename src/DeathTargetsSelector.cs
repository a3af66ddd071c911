/*
 * Returns up to HitTypeValue dead fighters from the caster's enemy team (SkillTarget 1) or own
 * team, in the order CombatManager lists them.
 */
using System.Collections.Generic;
using System.Linq;
using cfg;

public class DeathTargetsSelector : ITargetSelector
{
    public List<FighterEntity> Select(FighterEntity caster, cfg.Fighter.SkillDetail detail)
    {
        bool selectEnemy = detail.SkillTarget == 1;

        List<FighterEntity> targetList;
        // A Left caster's enemies are Right and its allies Left; a Right caster gets the reverse.
        targetList = CombatManager.Instance.GetTeamMembers(caster.Team == TeamSide.Left ? (selectEnemy ? TeamSide.Right : TeamSide.Left) : (selectEnemy ? TeamSide.Left : TeamSide.Right), true, caster.BattleTeamIndex);

        List<FighterEntity> deadList = new List<FighterEntity>();
        foreach (var target in targetList)
        {
            if (target.IsDead())
            {
                deadList.Add(target);
            }
        }

        // Take clamps the count: with 2 dead and HitTypeValue 5, both are returned, and a value of
        // 0 returns an empty list.
        return deadList.Take((int)detail.HitTypeValue).ToList();
    }
}
