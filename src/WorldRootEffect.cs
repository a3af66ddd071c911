/*
 * Replaces each turret the caster owns with a turret of the spawner ID in EffectID, keeping the
 * old x and z position and locked target. It keeps the new turrets so Interrupt can kill them.
 */
using System.Collections.Generic;
using UnityEngine;
using cfg;

/// <summary>
/// 寰宇光根技能效果
/// 根据 Param["EffectID"] 指定的生成表炮台ID，复刻施法者当前所有现有炮台。
/// 并将旧炮台全部回收。
/// </summary>
public class WorldRootEffect : BaseSkillEffect
{
    private List<TurretEntity> _spawnedTurrets = new List<TurretEntity>();

    internal WorldRootEffect() { }

    public override void Execute(FighterEntity caster, List<FighterEntity> targets, cfg.Fighter.SkillDetail skillDetail, cfg.Fighter.SkillEffect effect, int tickCount, bool isAbility)
    {
        int targetSpawnerId = effect.Param["EffectID"];

        var teamState = CombatManager.Instance.GetTeamState(caster.BattleTeamIndex);
        if (teamState == null) return;

        // A copy is iterated, so the loop is unaffected if returning turrets to the pool changes
        // the team's list.
        var existingTurrets = new List<TurretEntity>(caster.Team == TeamSide.Left ? teamState.LeftTurrets : teamState.RightTurrets);

        foreach (var oldTurret in existingTurrets)
        {
            if (oldTurret == null || oldTurret.Owner != caster) continue;

            // Position and target are read before ReturnToPool, while the old turret still holds
            // them.
            Vector3 spawnPos = oldTurret.transform.position;
            var lockedTarget = oldTurret.LockedTarget;
            
            // 强制销毁旧炮台
            oldTurret.ReturnToPool();

            effect.Param.TryGetValue("AttackOnce", out int AttackOnce);
            var newTurretObj = SpawnFighterManager.Instance.SpawnTurret(targetSpawnerId, caster, lockedTarget, AttackOnce == 1);
            if (newTurretObj != null)
            {
                _spawnedTurrets.Add(newTurretObj);

                Vector3 newSpawnPos = newTurretObj.transform.position;
                // The new turret keeps its own spawned height but takes the old turret's x and z.
                newTurretObj.transform.position = new Vector3(spawnPos.x, newSpawnPos.y, spawnPos.z);
            }
        }
    }

    public override void Interrupt()
    {
        // Kills every turret this effect spawned by setting its HP to zero and running its death,
        // then clears the list.
        foreach (var turret in _spawnedTurrets)
        {
            if (turret != null && turret.gameObject != null)
            {
                turret.SetHp(0);
                turret.PerformDead();
            }
        }
        _spawnedTurrets.Clear();
        base.Interrupt();
    }
}
