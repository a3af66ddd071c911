/*
 * Fires a single projectile toward the caster's locked target, with damage scaled by the stacks of
 * buff 102 and optional life steal. Damage is rolled through CombatEquation and wrapped in a
 * one-source DamageBreakdown. The projectile is then configured as in the lightning wave,
 * including TargetID targeting, all within one synchronous call.
 */
using System.Collections.Generic;
using UnityEngine;
using cfg;

/// <summary>
/// 光爆技能效果
/// </summary>
public class LuminBlastEffect : BaseSkillEffect
{
    internal LuminBlastEffect() { }

    public override void Execute(FighterEntity caster, List<FighterEntity> targets, cfg.Fighter.SkillDetail skillDetail, cfg.Fighter.SkillEffect effect, int tickCount, bool isAbility)
    {
        if (caster.LockedTarget == null)
        {
            return;
        }

        int critBonus;
        effect.Param.TryGetValue("CritBonus", out critBonus);
        int mustCrit;
        effect.Param.TryGetValue("MustCrit", out mustCrit);
        int multiplier;
        effect.Param.TryGetValue("Multiplier", out multiplier);
        int bloodSteal;
        effect.Param.TryGetValue("BloodSteal", out bloodSteal);
        bool isPhysical = skillDetail.IsPhysical;

        int buffStackCount = BuffManager.Instance.GetBuffStack(caster, 102);
        int hitSkillType = 4; // 光爆投射物视为普攻(4)
        // Each stack of buff 102 adds 20 to the multiplier, so Multiplier 100 with 3 stacks
        // becomes 160.
        var (rawDmg, isCrit) = CombatEquation.CalculateSkillDamage(
            caster, null, hitSkillType, 
            multiplier + buffStackCount * 20f, isPhysical, critBonus, mustCrit == 1);
        // The raw damage is recorded under source type 4, the same value passed as hitSkillType.
        var damageBreakdown = new DamageBreakdown(isCrit);
        damageBreakdown.AddDamage((DamageSourceType)hitSkillType, rawDmg);
            var proDetail = LubanManager.Instance.GetProjectTileDetail(effect.Param["EffectID"]);

        // The nearest enemy serves only as a gate: when none exists, the skill spawns nothing.
        FighterEntity theClosestEnemy = CombatManager.Instance.GetNearestEnemyWorld(caster);

        if (theClosestEnemy == null) return;

        // 方向判断：相对于锁定目标
        bool turnRight = (caster.LockedTarget.transform.position - caster.transform.position).normalized.x > 0;

        Vector3 spawnTransform;
        // Type 2 skills prefer SkillProjectileSpawnTran; otherwise the ordinary spawn point is
        // used, then the caster's own position.
        if (skillDetail.Type == 2 && caster.SkillProjectileSpawnTran != null)
        {
            spawnTransform = caster.SkillProjectileSpawnTran.position;
        }
        else if (caster.ProjectSpawnTran != null)
        {
            spawnTransform = caster.ProjectSpawnTran.position;
        }
        else
        {
            spawnTransform = caster.transform.position;
        }
        
        // Edge spawning places the projectile at x = -11 for Left or 11 for Right and makes it
        // travel toward the opposite side.
        if (effect.Param.TryGetValue("SpawnFromEdge", out int spawnFromEdge) && spawnFromEdge == 1)
        {
            float edgeX = caster.Team == TeamSide.Left ? -11f : 11f;
            spawnTransform = new Vector3(edgeX, spawnTransform.y, spawnTransform.z);
            turnRight = caster.Team == TeamSide.Left;
        }
        
        var projectile = ProjectileManager.Instance.CastProjectile(
            proDetail.Key,
            spawnTransform,
            proDetail.Speed,
            turnRight
        );
        caster.SetSortingLane(projectile.gameObject);

        if (effect.Param.TryGetValue("IfBecomeChild", out int IfBecomeChild))
        {
            projectile.transform.parent = IfBecomeChild == 1 ? caster.transform : projectile.transform.parent;
        }

        projectile.Owner = caster;

        projectile.DamageBreakdown = damageBreakdown;
        projectile.IsCritical = damageBreakdown.IsCritical;
        projectile.SkillDetail = skillDetail;
        projectile.ProDetail = proDetail;
        projectile.TargetTeam = caster.GetSkillTargetTeam(skillDetail);
        projectile.IsAbility = isAbility;
        projectile.IsPen = proDetail.IsPen;
        projectile.SkillEffect = effect;
        projectile.Tick = tickCount;
        // BloodSteal is a whole percentage, so 25 becomes 0.25.
        projectile.BloodStealPercent = bloodSteal / 100f;
        if (effect.Param.TryGetValue("HitSkill", out int HitSkillId))
        {
            projectile.HitSkillId = HitSkillId;
        }
        projectile.ShowTeam = caster.BattleTeamIndex;
        projectile.TargetRef = targets;

            projectile.Reset();
            // TargetID is 1-based and falls back toward earlier entries while curTarget stays
            // null. If it exceeds the list and TargetRepeat is 1, no fixed target is kept.
            if (effect.Param.TryGetValue("TargetID", out int TargetID))
            {
                projectile.hasTarget = true;
                if (TargetID <= targets.Count)
                {
                    int i1 = 1;
                    while (projectile.curTarget == null && i1 <= TargetID)
                    {
                        projectile.curTarget = targets[TargetID - i1];
                        i1++;
                    }

                }
                else
                {
                    effect.Param.TryGetValue("TargetRepeat", out int TargetRepeat);
                    if (TargetRepeat == 1)
                    {
                        projectile.hasTarget = false;
                    }
                }
            }
        caster.FacePos(caster.LockedTarget.transform.position.x);
    }
}
