/*
 * Fires a burst of projectiles toward the caster's locked target. Execute works out the wave count
 * from a buff's stacks and starts a managed coroutine, which spawns one projectile per wave 0.2
 * seconds apart. Damage is calculated once and shared by all waves. The coroutine recycles the
 * effect when it finishes or bails out, and the registered cleanup stops it if the effect is torn
 * down early.
 */
using System.Collections.Generic;
using UnityEngine;
using cfg;

/// <summary>
/// 闪电波技能效果
/// 投射多道波（第一道+当前BuffID层数），间隔0.2秒
/// </summary>
public class LightningWaveEffect : BaseSkillEffect
{
    public override bool NeedsDeferredRecycle => true;

    internal LightningWaveEffect() { }

    public override void Execute(FighterEntity caster, List<FighterEntity> targets, cfg.Fighter.SkillDetail skillDetail, cfg.Fighter.SkillEffect effect, int tickCount, bool isAbility)
    {
        // With no locked target no wave can be aimed, so the effect recycles at once.
        if (caster.LockedTarget == null)
        {
            Recycle();
            return;
        }

        // 闪电波基础 1 道 + 当前 Buff 层数
        int baseWaves = 1;
        int buffStacks = 0;
        // Stacks are read before the buff is added, so 2 existing stacks give 3 waves; the buff
        // added here does not raise this cast's count.
        if (effect.Param.TryGetValue("ReadBuffID", out int readBuffId))
        {
            buffStacks = BuffManager.Instance.GetBuffStack(caster, readBuffId);
            
            // 获取并应用该 Buff
            var buffDetail = LubanManager.Instance.GetBuffDetail(readBuffId);
            if (buffDetail != null)
            {
                BuffManager.Instance.AddBuff(caster, caster, buffDetail);
            }
        }
        int totalWaves = baseWaves + buffStacks;

        var co = CoroutineHelper.Instance.StartManagedCoroutine(FireWavesCoroutine(caster, targets, skillDetail, effect, tickCount, isAbility, totalWaves));

        // Stopping the coroutine keeps waves from spawning after the effect has been cleaned up.
        RegisterCleanup(() =>
        {
            CoroutineHelper.Instance.StopManagedCoroutine(co);
        });
    }

    private System.Collections.IEnumerator FireWavesCoroutine(FighterEntity caster, List<FighterEntity> targets, cfg.Fighter.SkillDetail skillDetail, cfg.Fighter.SkillEffect effect, int tickCount, bool isAbility, int totalWaves)
    {
        int critBonus;
        effect.Param.TryGetValue("CritBonus", out critBonus);
        int mustCrit;
        effect.Param.TryGetValue("MustCrit", out mustCrit);

        int hitSkillType = 4; // 闪电波投射物视为普攻(4)
        // Computed once outside the loop, so every wave carries the same damage and crit result.
        var damageBreakdown = CombatEquation.CalculateSkillDamage(caster, skillDetail, effect, tickCount, critBonus, mustCrit == 1 ? true : false, null, hitSkillType);
        var proDetail = LubanManager.Instance.GetProjectTileDetail(effect.Param["EffectID"]);

        float delayTime = 0.2f;

        for (int i = 0; i < totalWaves; i++)
        {
            // Checked on each wave because the caster can die or lose its target during the waits;
            // the effect then recycles immediately.
            if (caster == null || caster.IsDead() || caster.LockedTarget == null)
            {
                Recycle();
                yield break;
            }

            bool turnRight = (caster.LockedTarget.transform.position - caster.transform.position).normalized.x > 0;
            // With UseScale 1, facing comes from the sign of the Animator child's x scale instead
            // of the target direction, when that child exists.
            if (effect.Param.TryGetValue("UseScale", out int useScale) && useScale == 1)
            {
                Transform animatorTran = caster.transform.Find("Model/Animator");
                if (animatorTran != null)
                {
                    turnRight = animatorTran.localScale.x > 0;
                }
            }
            var spawnTransform = caster.ProjectSpawnTran != null ? caster.ProjectSpawnTran.position : caster.transform.position;
            // SpawnFromEdge moves the spawn to x = -11 for the Left team or 11 for the Right, and
            // the projectile then travels toward the opposite side.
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
            // IfBecomeChild 1 parents the projectile to the caster; any other value leaves its
            // parent unchanged.
            if (effect.Param.TryGetValue("IfBecomeChild", out int IfBecomeChild))
            {
                projectile.transform.parent = IfBecomeChild == 1 ? caster.transform : projectile.transform.parent;
            }
            projectile.Owner = caster;

            projectile.DamageBreakdown = damageBreakdown;
            projectile.SkillDetail = skillDetail;
            projectile.ProDetail = proDetail;
            projectile.TargetTeam = caster.GetSkillTargetTeam(skillDetail);
            projectile.IsAbility = isAbility;
            projectile.IsPen = proDetail.IsPen;
            projectile.SkillEffect = effect;
            projectile.Tick = tickCount;
            if (effect.Param.TryGetValue("HitSkill", out int HitSkillId))
            {
                projectile.HitSkillId = HitSkillId;
            }
            projectile.ShowTeam = caster.BattleTeamIndex;
            projectile.TargetRef = targets;
            projectile.Reset();

            //设置叠加类投射物指定目标
            if (effect.Param.TryGetValue("TargetID", out int TargetID))
            {
                projectile.hasTarget = true;
                // TargetID is 1-based. While curTarget is null, the loop walks from
                // targets[TargetID-1] toward targets[0], so TargetID 3 with a null third entry
                // falls back to the second.
                if (TargetID <= targets.Count)
                {
                    int i1 = 1;
                    while(projectile.curTarget == null && i1 <= TargetID)
                    {
                      projectile.curTarget =  targets[TargetID-i1];
                      i1++;
                    }

                }
                else
                {
                    // When TargetID exceeds the target count and TargetRepeat is 1, the projectile
                    // is left without a fixed target.
                    effect.Param.TryGetValue("TargetRepeat",out int TargetRepeat);
                    if(TargetRepeat == 1)
                    {
                        projectile.hasTarget = false;
                    }
                }
            }
            caster.FacePos(caster.LockedTarget.transform.position.x);
            yield return new WaitForSeconds(delayTime);
        }

        // Reached after the last wave's delay, so the effect recycles about 0.2 seconds after the
        // final projectile spawns.
        Recycle();
    }
}
