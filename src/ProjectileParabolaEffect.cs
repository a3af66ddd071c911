/*
 * Throws one parabola projectile at the caster's locked target or at a chosen entry of the target
 * list. Damage is calculated up front and stored on the projectile. The arc's height, duration and
 * y offset come from effect parameters given in hundredths.
 */
using System.Collections.Generic;
using UnityEngine;
using cfg;

/// <summary>
/// 抛物线投射物技能效果
/// 对锁定目标投射抛物线投射物
/// 参数 EffectID 对应弹道配置
/// </summary>
public class ProjectileParabolaEffect : BaseSkillEffect
{
    internal ProjectileParabolaEffect() { }

    public override void Execute(FighterEntity caster, List<FighterEntity> targets, cfg.Fighter.SkillDetail skillDetail, cfg.Fighter.SkillEffect effect, int tickCount, bool isAbility)
    {
        if (caster.LockedTarget == null)
        {
            return;
        }
        int CritBonus;
        effect.Param.TryGetValue("CritBonus", out CritBonus);
        int MustCrit;
        effect.Param.TryGetValue("MustCrit", out MustCrit);
        var damageBreakdown = CombatEquation.CalculateSkillDamage(caster, skillDetail, effect, tickCount,CritBonus,MustCrit==1 ? true : false);

        var proDetail = LubanManager.Instance.GetProjectTileDetail(effect.Param["EffectID"]);

        bool turnRight = (caster.LockedTarget.transform.position - caster.transform.position).normalized.x > 0;
        var spawnTransform = caster.ProjectSpawnTran != null ? caster.ProjectSpawnTran.position : caster.transform.position;
        var projectile = ProjectileManager.Instance.CastParabolaProjectile(
            (cfg.Fighter.ProjectileType)proDetail.Key,
           spawnTransform,
            proDetail.Speed,
            turnRight
        );
        caster.SetSortingLane(projectile.gameObject);
        projectile.Owner = caster;

        projectile.DamageBreakdown = damageBreakdown;
        projectile.IsCritical = damageBreakdown.IsCritical;
        projectile.SkillDetail = skillDetail;
        projectile.ProDetail = proDetail;
        projectile.TargetTeam = caster.GetSkillTargetTeam(skillDetail);
        projectile.IsAbility = isAbility;
        // Parabola projectiles are never piercing here, whatever the projectile config says.
        projectile.IsPen = false;
        projectile.SkillEffect = effect;
        projectile.Tick = tickCount;
        projectile.TargetRef = targets;
        projectile.ShowTeam = caster.BattleTeamIndex;

       
        // Params are in hundredths, so ParabolaHeight 250 gives 2.5. Missing keys default to a
        // height of 2, a duration of 0.5 and a y offset of -0.2.
        float parabolaHeight = effect.Param.ContainsKey("ParabolaHeight") ? effect.Param["ParabolaHeight"] / 100f : 2f;
        float parabolaDuration = effect.Param.ContainsKey("ParabolaDuration") ? effect.Param["ParabolaDuration"] / 100f : 0.5f;
        float yOffset = effect.Param.ContainsKey("YOffset") ? effect.Param["YOffset"] / 100f : -0.2f;
        projectile.SetYOffset(yOffset);

        Vector3 targetPos = caster.LockedTarget.transform.position; 
        int TargetID;
        // TargetID is 1-based, so 2 aims at targets[1]. When it exceeds the list, the arc falls
        // back to the locked target's position and hasTarget is left untouched.
        if(effect.Param.TryGetValue("TargetID", out TargetID) && TargetID <= targets.Count)
        {
          targetPos = targets[TargetID - 1].transform.position;
            projectile.hasTarget = true;
            projectile.curTarget = targets[TargetID - 1];
        }
        projectile.SetParabolaTarget(targetPos, parabolaHeight, parabolaDuration);

        // The caster turns toward the locked target even when the arc aims at another entry.
        caster.FacePos(caster.LockedTarget.transform.position.x);
    }
}
