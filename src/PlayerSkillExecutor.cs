/*
 * Carries out a player's battle skills and tower-floor buffs on the fighters of one team pair.
 * ExecuteSkill stops any routines left by earlier skills, then dispatches on SkillId to one of
 * sixteen handlers. The handlers fetch own and enemy members through CombatManager and pick
 * targets. They then either apply buffs, temp stats, shields or hits at once, or hand a timed
 * routine to StartManagedCoroutine. Those routines share the _runningCoroutines set, so starting a
 * new skill cancels whatever routine the previous one left running. ApplyTowerBuff maps a tower
 * level to one of ten floor effects and attaches them through BuffManager.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Not a MonoBehaviour: every timed effect is run on CoroutineHelper.Instance, and the only state
/// kept between calls is the side flag, the default team index and the set of running coroutines.
/// </summary>
public class PlayerSkillExecutor
{
    /// <summary>
    /// Tower effect ids are this base plus the floor order 1..10, giving 1001 to 1010. Case 2 also
    /// gives own fighters an effect on the 2000 base (2002), so its id differs from the enemy-side
    /// 1002 effect applied in the same call.
    /// </summary>
    private const int TowerBuffIdBase = 1000;
    private const int TowerBuffIdBasePlayer = 2000;

    /// <summary>
    /// IsPlayerSide decides which TeamSide is "own": true makes Left own and Right the enemy, false
    /// the reverse. TeamIndex is only used by the one-argument ExecuteSkill.
    /// </summary>
    public bool IsPlayerSide { get; set; }
    public int TeamIndex { get; set; }

    /// <summary>
    /// Stops every coroutine in the set and empties it. Entries for routines that already finished
    /// stay in the set until this runs, so they are passed to StopCoroutine too.
    /// </summary>
    public void StopAllSkills()
    {
        foreach (var coroutine in _runningCoroutines)
        {
            if (coroutine != null)
                CoroutineHelper.Instance.StopCoroutine(coroutine);
        }

        _runningCoroutines.Clear();
    }

    /// <summary>
    /// Because this stops all tracked routines before starting the new one, the set holds at most
    /// one entry right after a call; a second call cancels the first routine.
    /// </summary>
    private Coroutine StartManagedCoroutine(IEnumerator routine)
    {
        StopAllSkills();

        var coroutine = CoroutineHelper.Instance.StartCoroutine(routine);
        _runningCoroutines.Add(coroutine);
        return coroutine;
    }

    public void ExecuteSkill(PlayerBattleSkill skill)
    {
        ExecuteSkill(skill, TeamIndex);
    }

    /// <summary>
    /// Stops running routines before dispatching, so even skills that start no routine (such as the
    /// buff-only ones) cancel the previous skill's ongoing effect. A SkillId outside 0..15 matches
    /// no case, so the call only has that stopping effect.
    /// </summary>
    public void ExecuteSkill(PlayerBattleSkill skill, int teamIndex)
    {
        StopAllSkills();

        switch (skill.SkillId)
        {
            case 0: ExecuteSkill_0(skill, teamIndex); break;
            case 1: ExecuteSkill_1(skill, teamIndex); break;
            case 2: ExecuteSkill_2(skill, teamIndex); break;
            case 3: ExecuteSkill_3(skill, teamIndex); break;
            case 4: ExecuteSkill_4(skill, teamIndex); break;
            case 5: ExecuteSkill_5(skill, teamIndex); break;
            case 6: ExecuteSkill_6(skill, teamIndex); break;
            case 7: ExecuteSkill_7(skill, teamIndex); break;
            case 8: ExecuteSkill_8(skill, teamIndex); break;
            case 9: ExecuteSkill_9(skill, teamIndex); break;
            case 10: ExecuteSkill_10(skill, teamIndex); break;
            case 11: ExecuteSkill_11(skill, teamIndex); break;
            case 12: ExecuteSkill_12(skill, teamIndex); break;
            case 13: ExecuteSkill_13(skill, teamIndex); break;
            case 14: ExecuteSkill_14(skill, teamIndex); break;
            case 15: ExecuteSkill_15(skill, teamIndex); break;
        }
    }

    /// <summary>
    /// With no CombatManager instance this yields an empty list, which makes every handler that
    /// checks Count return early.
    /// </summary>
    private List<FighterEntity> GetTeamMembers(TeamSide team, int teamIndex)
    {
        var combatManager = CombatManager.Instance;
        if (combatManager == null)
        {
            return new List<FighterEntity>();
        }
        return combatManager.GetTeamMembers(team, true, teamIndex);
    }

    private TeamSide GetOwnTeam()
    {
        return IsPlayerSide ? TeamSide.Left : TeamSide.Right;
    }

    private TeamSide GetEnemyTeam()
    {
        return IsPlayerSide ? TeamSide.Right : TeamSide.Left;
    }

    /// <summary>
    /// Shot of three arrows from the board edge. Per-arrow damage is the team's summed physical
    /// attack times Parameter[1] (default 1), divided by the member count, dead members included.
    /// Example: attacks 100, 200 and 300 with ratio 1.5 give 600 × 1.5 / 3 = 300 per arrow.
    /// </summary>
    private void ExecuteSkill_0(PlayerBattleSkill skill, int teamIndex)
    {
        var ownTeam = GetTeamMembers(GetOwnTeam(), teamIndex);
        var enemyTargets = GetTeamMembers(GetEnemyTeam(), teamIndex).Where(t => !t.IsDead()).ToList();
        if (enemyTargets.Count == 0 || ownTeam.Count == 0) return;
        float totalAtk = ownTeam.Sum(a => a.CurStat.PhysicalAttack);
        float damageRatio = skill.Parameter.Count > 1 ? skill.Parameter[1] : 1f;
        float damagePerArrow = totalAtk * damageRatio / ownTeam.Count;
        int maxLevel = ownTeam.Max(a => a.Level);
        DamageBreakdown damageBreakdown = new DamageBreakdown();
        damageBreakdown.AddDamage(DamageSourceType.Physical, damagePerArrow);
        // Arrows start at x = -9.5 for the player side and 9.5 otherwise, at the height of the
        // first listed own member.
        float startX = IsPlayerSide ? -9.5f : 9.5f;
        var startPos = new Vector3(startX, ownTeam[0].transform.position.y);
        StartManagedCoroutine(LaunchArrowsWithDelay(enemyTargets, damageBreakdown, maxLevel, startPos, teamIndex));
    }

    /// <summary>
    /// Gives buff 42 to every living ally for skill.BuffTime; if the buff lookup returns null
    /// nothing is applied.
    /// </summary>
    private void ExecuteSkill_1(PlayerBattleSkill skill, int teamIndex)
    {
        var buffDetail = LubanManager.Instance.GetBuffDetail(42);
        var ownTeam = GetTeamMembers(GetOwnTeam(), teamIndex);
        foreach (var ally in ownTeam)
        {
            if (ally.IsDead()) continue;
            if (buffDetail != null) BuffManager.Instance.AddBuff(ally, null, buffDetail, skill.BuffTime);
        }
    }

    /// <summary>
    /// Applies buff 43 to living enemies and buff 44 to living allies, both for skill.BuffTime.
    /// </summary>
    private void ExecuteSkill_2(PlayerBattleSkill skill, int teamIndex)
    {
        var buffX = LubanManager.Instance.GetBuffDetail(43);
        var buffY = LubanManager.Instance.GetBuffDetail(44);
        var enemyTeam = GetTeamMembers(GetEnemyTeam(), teamIndex);
        var ownTeam = GetTeamMembers(GetOwnTeam(), teamIndex);
        foreach (var e in enemyTeam)
        {
            if (e.IsDead()) continue;
            if (buffX != null) BuffManager.Instance.AddBuff(e, null, buffX, skill.BuffTime);
        }
        foreach (var a in ownTeam)
        {
            if (a.IsDead()) continue;
            if (buffY != null) BuffManager.Instance.AddBuff(a, null, buffY, skill.BuffTime);
        }
    }

    /// <summary>
    /// Each living ally pays a share of its current health, then gains buff 45. Parameter must hold
    /// at least two entries, since index 1 is read directly. Example: health 800 with Parameter[1]
    /// 0.25 costs 200 and leaves 600.
    /// </summary>
    private void ExecuteSkill_3(PlayerBattleSkill skill, int teamIndex)
    {
        var buffDetail = LubanManager.Instance.GetBuffDetail(45);
        var ownTeam = GetTeamMembers(GetOwnTeam(), teamIndex);
        foreach (var ally in ownTeam)
        {
            if (ally.IsDead()) continue;
            var cost = (ally.Health) * skill.Parameter[1];
            ally.SetHp(ally.Health - cost);
            if (buffDetail != null) BuffManager.Instance.AddBuff(ally, null, buffDetail, skill.BuffTime);
        }
    }

    /// <summary>
    /// Fires up to three arrows 0.2 s apart, so the last one leaves 0.4 s after the first. The
    /// living targets are filtered again before each shot, so a target killed by an earlier arrow
    /// is not picked. The loop ends early once none remain. All three arrows share one
    /// DamageBreakdown instance.
    /// </summary>
    private IEnumerator LaunchArrowsWithDelay(List<FighterEntity> targets, DamageBreakdown damageBreakdown,
        int maxLevel, Vector3 startPos, int teamIndex)
    {
        int arrowsFired = 0;
        while (arrowsFired < 3)
        {
            var aliveTargets = targets.Where(t => !t.IsDead()).ToList();
            if (aliveTargets.Count == 0) break;

            var target = aliveTargets[Random.Range(0, aliveTargets.Count)];
            var targetPos = target.transform.position;

            ProjectileManager.Instance.CastProjectileNoOwner(
                cfg.Fighter.ProjectileType.WoodenArrow,
                startPos, 8f,
                (targetPos - startPos).normalized,
                damageBreakdown,
                1f, maxLevel, teamIndex);

            arrowsFired++;
            if (arrowsFired < 3)
                yield return new WaitForSeconds(0.2f);
        }
    }

    /// <summary>
    /// Ice storm over the whole enemy side for skill.BuffTime seconds. The team sums are divided by
    /// a fixed 4, not by the member count. Example: three allies with 100 AP each give 300 / 4 =
    /// 75. With ratio 0.5 and 0.2 ice damage, total = 75 × 0.5 × 1.2 = 45 per tick.
    /// </summary>
    private void ExecuteSkill_4(PlayerBattleSkill skill, int teamIndex)
    {
        var ownTeam = GetTeamMembers(GetOwnTeam(), teamIndex);
        var enemies = GetTeamMembers(GetEnemyTeam(), teamIndex).Where(t => !t.IsDead()).ToList();
        if (ownTeam.Count == 0 || enemies.Count == 0) return;

        float avgApAttack = ownTeam.Sum(a => a.CurStat.ApAttack) / 4f;
        float avgIceDamage = ownTeam.Sum(a => a.CurStat.IceDamage) / 4f;
        float avgIcePnt = ownTeam.Sum(a => a.CurStat.IcePenetration) / 4f;

        // Parameter layout for this skill: [0] damage ratio, [1] slow ratio, [2] freeze chance.
        // Any missing entry falls back to 0.5, 0.5 and 0.1.
        float damageRatio = skill.Parameter.Count > 0 ? skill.Parameter[0] : 0.5f;
        float slowRatio = skill.Parameter.Count > 1 ? skill.Parameter[1] : 0.5f;
        float freezeProb = skill.Parameter.Count > 2 ? skill.Parameter[2] : 0.1f;

        float totalDamage = avgApAttack * damageRatio * (1f + avgIceDamage);

        StartManagedCoroutine(IceStormRoutine(enemies, totalDamage, slowRatio, freezeProb, avgIcePnt,
            ownTeam[0].Level, skill.BuffTime));
    }

    /// <summary>
    /// Ticks once per second and skips the wait after the last tick. A duration of 3 gives ticks at
    /// 0, 1 and 2 s, 2.5 also gives three ticks, and 0 or less gives none. Only the enemies
    /// captured when the skill was cast are considered. The routine ends as soon as all of them are
    /// dead.
    /// </summary>
    private IEnumerator IceStormRoutine(List<FighterEntity> enemies, float damage, float slowRatio,
        float freezeProb, float icePnt, int level, float duration)
    {
        float elapsed = 0;
        var slowBuffDetail = LubanManager.Instance.GetBuffDetail(85);
        var freezeBuffDetail = LubanManager.Instance.GetBuffDetail(8);

        while (elapsed < duration)
        {
            var targets = enemies.Where(t => !t.IsDead()).ToList();
            if (targets.Count == 0) yield break;

            foreach (var target in targets)
            {
                // Penetration lowers resistance but never below 0, and the multiplier is floored
                // at 0. Example: resistance 0.4 and penetration 0.1 give 0.3, so 45 × 0.7 = 31.5
                // damage.
                float icePenetrationReducedResistance = Mathf.Max(0, target.CurStat.IceResistance - icePnt);
                float resistance = Mathf.Max(0, 1 - icePenetrationReducedResistance);
                float finalDamage = damage * resistance;
                DamageBreakdown damageBreakdown = new DamageBreakdown();
                damageBreakdown.AddDamage(DamageSourceType.Ice, finalDamage);

                HitParam hitParam = new HitParam
                {
                    DamageBreakdown = damageBreakdown,
                    IsCritical = false,
                    HitFrame = 0,
                    Attacker = null,
                    IsLongRange = true,
                    IsAbility = true
                };

                if (!target.CheckCanHit(hitParam))
                {
                    target.PerformMiss();
                }
                else
                {
                    target.PerformHit(hitParam);
                }

                // Slow and freeze are rolled whether the hit landed or missed. The 1 s slow is
                // reapplied every tick, and freeze (buff 8, 5 s) triggers when Random.value is
                // below the chance.
                if (slowBuffDetail != null) BuffManager.Instance.AddBuff(target, null, slowBuffDetail, 1f);
                if (Random.value < freezeProb && freezeBuffDetail != null)
                {
                    BuffManager.Instance.AddBuff(target, null, freezeBuffDetail, 5f);
                }
            }

            elapsed += 1f;
            if (elapsed < duration)
                yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Gives buff 90 to every living ally for skill.BuffTime.
    /// </summary>
    private void ExecuteSkill_5(PlayerBattleSkill skill, int teamIndex)
    {
        var buffDetail = LubanManager.Instance.GetBuffDetail(90);
        var ownTeam = GetTeamMembers(GetOwnTeam(), teamIndex);
        foreach (var ally in ownTeam)
        {
            if (ally.IsDead()) continue;
            BuffManager.Instance.AddBuff(ally, null, buffDetail, skill.BuffTime);
        }
    }

    /// <summary>
    /// Thunder strike on up to three randomly chosen living enemies, using the same fixed
    /// divide-by-4 averages as the ice storm. Parameter[1] is the damage ratio (default 1.5) and
    /// Parameter[2] the stun length (default 1 s).
    /// </summary>
    private void ExecuteSkill_6(PlayerBattleSkill skill, int teamIndex)
    {
        var ownTeam = GetTeamMembers(GetOwnTeam(), teamIndex);
        var enemies = GetTeamMembers(GetEnemyTeam(), teamIndex).Where(t => !t.IsDead()).ToList();
        if (ownTeam.Count == 0 || enemies.Count == 0) return;

        float avgApAttack = ownTeam.Sum(a => a.CurStat.ApAttack) / 4f;
        float avgThunderDamage = ownTeam.Sum(a => a.CurStat.ThunderDamage) / 4f;
        float avgThunderPenetration = ownTeam.Sum(a => a.CurStat.ThunderPenetration) / 4f;

        float damageRatio = skill.Parameter.Count > 1 ? skill.Parameter[1] : 1.5f;
        float stunDuration = skill.Parameter.Count > 2 ? skill.Parameter[2] : 1f;

        float totalDamage = avgApAttack * damageRatio * (1f + avgThunderDamage);

        // Sorting by a fresh random key shuffles the list; Take(3) then returns all enemies when
        // fewer than three are alive.
        var selected = enemies.OrderBy(x => Random.value).Take(3).ToList();
        var stunBuff = LubanManager.Instance.GetBuffDetail((int)BuffName.Stun);
        foreach (var e in selected)
        {
            float thunderPenetrationReducedResistance = Mathf.Max(0, e.CurStat.ThunderResistance - avgThunderPenetration);
            float resistance = Mathf.Max(0, 1 - thunderPenetrationReducedResistance);
            float finalDamage = totalDamage * resistance;
            DamageBreakdown damageBreakdown = new DamageBreakdown();
            damageBreakdown.AddDamage(DamageSourceType.Thunder, finalDamage);

            HitParam hitParam = new HitParam
            {
                DamageBreakdown = damageBreakdown,
                IsCritical = false,
                HitFrame = 0,
                Attacker = null,
                IsLongRange = true,
                IsAbility = true
            };

            if (!e.CheckCanHit(hitParam))
            {
                e.PerformMiss();
            }
            else
            {
                e.PerformHit(hitParam);
            }

            // The stun is applied to each chosen enemy even when the hit was a miss.
            if (stunBuff != null) BuffManager.Instance.AddBuff(e, null, stunBuff, stunDuration);
        }
    }

    /// <summary>
    /// Moves living front-row allies (posType 0) onto the x of the enemy with the lowest posType,
    /// keeping their own y and z. Each then gains a shield of MaxHealth × Parameter[0], default
    /// 0.1. Example: 1200 max health gives a 120 shield. With no front-row ally alive nothing
    /// happens.
    /// </summary>
    private void ExecuteSkill_7(PlayerBattleSkill skill, int teamIndex)
    {
        var ownTeam = GetTeamMembers(GetOwnTeam(), teamIndex);
        var enemyTeam = GetTeamMembers(GetEnemyTeam(), teamIndex);

        var frontPositionAllies = ownTeam.Where(t => !t.IsDead())
            .ToList().Where(t => t.posType == 0)
            .ToList();
        if (frontPositionAllies.Count == 0) return;

        float gatherToPosX;
        var aliveEnemies = enemyTeam.Where(t => !t.IsDead()).ToList();
        if (aliveEnemies.Count > 0)
        {
            // OrderBy is stable, so among enemies sharing the lowest posType the first one in the
            // team list is used.
            var enemiesSorted = aliveEnemies.OrderBy(t => t.posType).ToList();
            var firstEnemy = enemiesSorted.First();
            gatherToPosX = firstEnemy.transform.position.x;
        }
        else
        {
            gatherToPosX = IsPlayerSide ? 5.0f : -5.0f; // 敌方不在，聚集到己方前方
        }

        float percentage = skill.Parameter.Count > 0 ? skill.Parameter[0] : 0.1f;
        foreach (var target in frontPositionAllies)
        {
            target.transform.position = new Vector3(gatherToPosX, target.transform.position.y,
                target.transform.position.z);
            float shieldAmount = target.CurStat.MaxHealth * percentage;
            target.AddShield(null, shieldAmount);
        }
    }

    /// <summary>
    /// Acts only when exactly one own fighter is alive; that fighter gets buff 46 with duration -1.
    /// </summary>
    private void ExecuteSkill_8(PlayerBattleSkill skill, int teamIndex)
    {
        var ownTeam = GetTeamMembers(GetOwnTeam(), teamIndex).Where(t => !t.IsDead()).ToList();
        if (ownTeam.Count != 1) return;

        var resurrectionBuff = LubanManager.Instance.GetBuffDetail(46);
        if (resurrectionBuff != null)
            BuffManager.Instance.AddBuff(ownTeam[0], null, resurrectionBuff, -1);
    }

    /// <summary>
    /// Like the other buff skills, but each ally is also passed as the buff's own source instead of
    /// null.
    /// </summary>
    private void ExecuteSkill_9(PlayerBattleSkill skill, int teamIndex)
    {
        var buffDetail = LubanManager.Instance.GetBuffDetail(89);
        var ownTeam = GetTeamMembers(GetOwnTeam(), teamIndex);
        foreach (var ally in ownTeam)
        {
            if (ally.IsDead()) continue;
            BuffManager.Instance.AddBuff(ally, ally, buffDetail, skill.BuffTime);
        }
    }

    /// <summary>
    /// Gives passive 20002 to every living ally even when no enemy is alive; only after that does
    /// the empty-enemy check stop the poison routine from starting. The caster is the first living
    /// ally, or null when none are alive.
    /// </summary>
    private void ExecuteSkill_10(PlayerBattleSkill skill, int teamIndex)
    {
        var ownTeam = GetTeamMembers(GetOwnTeam(), teamIndex);
        var enemies = GetTeamMembers(GetEnemyTeam(), teamIndex).Where(t => !t.IsDead()).ToList();
        var aliveOwn = ownTeam.Where(t => !t.IsDead()).ToList();
        var caster = aliveOwn.Count > 0 ? aliveOwn[0] : null;

        foreach (var ally in aliveOwn)
        {
            ally.AddPassiveSkill(20002);
        }

        if (enemies.Count == 0) return;

        float poisonProb = skill.Parameter.Count > 0 ? skill.Parameter[0] : 0.1f;

        var poisonBuffDetail = LubanManager.Instance.GetBuffDetail(86);

        StartManagedCoroutine(SwampRoutine(teamIndex, poisonProb, poisonBuffDetail, caster));
    }

    /// <summary>
    /// Runs until no enemy is alive or the routine is stopped. It has no duration of its own, so it
    /// normally lasts until the next skill or StopAllSkills. Enemies are looked up again every
    /// second, so later arrivals are included. With a null owner the loop keeps running but applies
    /// no poison.
    /// </summary>
    private IEnumerator SwampRoutine(int teamIndex, float poisonProb,
        cfg.Fighter.BuffDetail poisonBuffDetail, FighterEntity owner)
    {
        while (true)
        {
            var enemies = GetTeamMembers(GetEnemyTeam(), teamIndex).Where(t => !t.IsDead()).ToList();
            if (enemies.Count == 0) yield break;
            foreach (var enemy in enemies)
            {
                if (Random.value < poisonProb && poisonBuffDetail != null && owner != null)
                    BuffManager.Instance.AddBuff(enemy, owner, poisonBuffDetail, 10f);
            }

            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Meteor on the living enemy with the highest MaxHealth. Damage is 2 × the AP average × (1 +
    /// fire damage average); the sums come from living allies only but are still divided by 4. The
    /// first living ally is the caster.
    /// </summary>
    private void ExecuteSkill_11(PlayerBattleSkill skill, int teamIndex)
    {
        var ownTeam = GetTeamMembers(GetOwnTeam(), teamIndex);
        var enemies = GetTeamMembers(GetEnemyTeam(), teamIndex).Where(t => !t.IsDead()).ToList();
        var aliveOwn = ownTeam.Where(t => !t.IsDead()).ToList();
        if (aliveOwn.Count == 0 || enemies.Count == 0) return;

        float avgApAttack;
        {
            float totalApAttack = 0, totalFireDamage = 0, totalFirePnt = 0;
            foreach (var a in aliveOwn)
            {
                totalApAttack += a.CurStat.ApAttack;
                totalFireDamage += a.CurStat.FireDamage;
                totalFirePnt += a.CurStat.FirePenetration;
            }
            avgApAttack = totalApAttack / 4f;
            float avgFireDamage = totalFireDamage / 4f;
            float avgFirePnt = totalFirePnt / 4f;

            float totalDamage = avgApAttack * 2f * (1f + avgFireDamage);
            var target = enemies.OrderByDescending(t => t.CurStat.MaxHealth).First();
            StartManagedCoroutine(MeteorRoutine(target, totalDamage, avgFirePnt, aliveOwn[0]));
        }
    }

    /// <summary>
    /// Waits 0.3 s, then shows spell 13 at the target and waits another 0.5 s. It stops at either
    /// check if the target has died. Finally it hits every living enemy of the caster within 1.5
    /// x-units of the target's position at that moment. Example: target at x = 3 hits enemies with
    /// x from 1.5 to 4.5.
    /// </summary>
    private IEnumerator MeteorRoutine(FighterEntity target, float damage, float firePnt, FighterEntity caster)
    {
        yield return new WaitForSeconds(0.3f);

        if (target == null || target.IsDead()) yield break;
        SpellManager.Instance.CastSpell(13, target, target.transform.position, true).ShowTeam =
            caster.BattleTeamIndex;

        yield return new WaitForSeconds(0.5f);

        if (target.IsDead()) yield break;
        var combatManager = CombatManager.Instance;
        // Sides and team index come from the caster here rather than from IsPlayerSide, so the
        // area follows the caster's team at impact time.
        var aoeTargets = combatManager
            .GetTeamMembers(caster.Team == TeamSide.Left ? TeamSide.Right : TeamSide.Left, true,
                caster.BattleTeamIndex)
            .Where(e => !e.IsDead() && Mathf.Abs(e.transform.position.x - target.transform.position.x) <= 1.5f)
            .ToList();

        foreach (var e in aoeTargets)
        {
            float fireResistReduced = Mathf.Max(0, e.CurStat.FireResistance - firePnt);
            float dmg = damage * Mathf.Max(0, 1 - fireResistReduced);
            var breakdown = new DamageBreakdown();
            breakdown.AddDamage(DamageSourceType.Fire, dmg);

            HitParam meteorHitParam = new HitParam
            {
                DamageBreakdown = breakdown,
                IsCritical = false,
                HitFrame = 0,
                Attacker = caster,
                IsLongRange = true,
                IsAbility = true
            };

            if (!e.CheckCanHit(meteorHitParam, caster))
            {
                e.PerformMiss();
            }
            else
            {
                e.PerformHit(meteorHitParam);
            }
        }
    }

    /// <summary>
    /// Slows living allies and restores health and mana to them over a fixed 3 s. The SpeedPer temp
    /// stat is -0.9 × the ally's current SpeedBonusPer. Example: a 0.5 bonus becomes -0.45 for the
    /// duration.
    /// </summary>
    private void ExecuteSkill_12(PlayerBattleSkill skill, int teamIndex)
    {
        var ownTeam = GetTeamMembers(GetOwnTeam(), teamIndex).Where(t => !t.IsDead()).ToList();
        if (ownTeam.Count == 0) return;

        float healPct = skill.Parameter.Count > 0 ? skill.Parameter[0] : 0.1f;
        float energyPct = skill.Parameter.Count > 1 ? skill.Parameter[1] : 0.1f;
        float duration = 3f;

        foreach (var ally in ownTeam)
        {
            ally.AddOrUpdateTempStat(20003, cfg.Fighter.StatisticType.SpeedPer,
                -0.9f * ally.CurStat.SpeedBonusPer, duration);
            BuffManager.Instance.AddBuff(ally, null, LubanManager.Instance.GetBuffDetail(88), duration);
        }

        StartManagedCoroutine(RecoverRoutine(ownTeam, healPct, energyPct, duration));
    }

    /// <summary>
    /// Waits after every tick, including the last, so with 3 s the ticks land at 0, 1 and 2 s and
    /// the temp stat is removed at about 3 s. Example: 1000 max health at 0.1 heals 100 per tick,
    /// 300 in all. The removal loop runs only if the routine is not stopped before its loop ends.
    /// </summary>
    private IEnumerator RecoverRoutine(List<FighterEntity> allies, float healPct,
        float energyPct, float duration)
    {
        float elapsed = 0;
        while (elapsed < duration)
        {
            foreach (var ally in allies)
            {
                if (ally.IsDead()) continue;
                ally.PerformHeal(ally.CurStat.MaxHealth * healPct);
                ally.SetMp(ally.Mana + ally.CurStat.MaxMana * energyPct);
            }

            elapsed += 1;
            yield return new WaitForSeconds(1f);
        }

        foreach (var ally in allies)
        {
            if (ally.IsDead()) continue;
            ally.RemoveTempStat(20003, cfg.Fighter.StatisticType.SpeedPer);
        }
    }

    /// <summary>
    /// Hits the living enemy with the lowest current health, then heals the living ally with the
    /// lowest health. The heal is damage after resistance × Parameter[1], default 0.5. Example: AP
    /// average 75, ratio 3 and no dark bonus give 225; resistance 0.2 leaves 180, so the ally heals
    /// 90. The heal happens whether the hit lands or misses.
    /// </summary>
    private void ExecuteSkill_13(PlayerBattleSkill skill, int teamIndex)
    {
        var ownTeam = GetTeamMembers(GetOwnTeam(), teamIndex);
        var enemies = GetTeamMembers(GetEnemyTeam(), teamIndex).Where(t => !t.IsDead()).ToList();
        var aliveOwn = ownTeam.Where(t => !t.IsDead()).ToList();
        if (aliveOwn.Count == 0 || enemies.Count == 0) return;

        float avgApAttack;
        {
            float totalApAttack = 0, totalDarkDamage = 0, totalDarkPnt = 0;
            foreach (var a in aliveOwn)
            {
                totalApAttack += a.CurStat.ApAttack;
                totalDarkDamage += a.CurStat.DarkDamage;
                totalDarkPnt += a.CurStat.DarkPenetration;
            }
            avgApAttack = totalApAttack / 4f;
            float avgDarkDamage = totalDarkDamage / 4f;
            float avgDarkPnt = totalDarkPnt / 4f;

            float damageRatio = skill.Parameter.Count > 0 ? skill.Parameter[0] : 3f;
            float stealRatio = skill.Parameter.Count > 1 ? skill.Parameter[1] : 0.5f;

            float totalDamage = avgApAttack * damageRatio * (1f + avgDarkDamage);
            var lowestEnemy = enemies.OrderBy(t => t.Health).First();
            var healestAlly = aliveOwn.OrderBy(t => t.Health).First();

            float darkResistReduced = Mathf.Max(0, lowestEnemy.CurStat.DarkResistance - avgDarkPnt);
            float finalCurseDamage = totalDamage * Mathf.Max(0, 1 - darkResistReduced);

            var breakdown = new DamageBreakdown();
            breakdown.AddDamage(DamageSourceType.Dark, finalCurseDamage);

            HitParam curseHitParam = new HitParam
            {
                DamageBreakdown = breakdown,
                IsCritical = false,
                HitFrame = 0,
                Attacker = aliveOwn[0],
                IsLongRange = true,
                IsAbility = true
            };

            if (!lowestEnemy.CheckCanHit(curseHitParam, aliveOwn[0]))
            {
                lowestEnemy.PerformMiss();
            }
            else
            {
                lowestEnemy.PerformHit(curseHitParam);
            }

            float healAmount = finalCurseDamage * stealRatio;
            healestAlly.PerformHeal(healAmount);
        }
    }

    /// <summary>
    /// Raises mana gain and drains health from living allies. Parameter[0] is the health cost per
    /// second (default 0.05 of max) and Parameter[1] the MpGet value (default 1). A BuffTime of 0
    /// or less falls back to 6 s.
    /// </summary>
    private void ExecuteSkill_14(PlayerBattleSkill skill, int teamIndex)
    {
        var ownTeam = GetTeamMembers(GetOwnTeam(), teamIndex).Where(t => !t.IsDead()).ToList();
        if (ownTeam.Count == 0) return;

        float hpCostPct = skill.Parameter.Count > 0 ? skill.Parameter[0] : 0.05f;
        float mpMultiplier = skill.Parameter.Count > 1 ? skill.Parameter[1] : 1f;
        float duration = skill.BuffTime > 0 ? skill.BuffTime : 6f;

        foreach (var ally in ownTeam)
        {
            ally.AddOrUpdateTempStat(20004, cfg.Fighter.StatisticType.MpGet, mpMultiplier, duration);
            BuffManager.Instance.AddBuff(ally, null, LubanManager.Instance.GetBuffDetail(91), duration);
        }

        StartManagedCoroutine(CurseRoutine(ownTeam, hpCostPct, duration));
    }

    /// <summary>
    /// Each tick takes MaxHealth × hpCostPct from current health. Example: 1000 max at 0.05 costs
    /// 50 per tick, 300 over six ticks. It then removes temp stat 20004 from survivors after the
    /// final wait, unless the routine was stopped first.
    /// </summary>
    private IEnumerator CurseRoutine(List<FighterEntity> allies, float hpCostPct, float duration)
    {
        float elapsed = 0;
        while (elapsed < duration)
        {
            foreach (var ally in allies)
            {
                if (ally.IsDead()) continue;
                ally.SetHp(ally.Health - ally.CurStat.MaxHealth * hpCostPct);
            }

            elapsed += 1;
            yield return new WaitForSeconds(1f);
        }

        foreach (var ally in allies)
        {
            if (ally.IsDead()) continue;
            ally.RemoveTempStat(20004, cfg.Fighter.StatisticType.MpGet);
        }
    }

    /// <summary>
    /// Copies a share of the best defender's defenses to every living ally. The best defender is
    /// the one with the highest physical plus AP defense, and the share is Parameter[0], default
    /// 0.2. Example: 200 physical and 100 AP defense give +40 and +20. Both stats use temp id
    /// 20005. BuffTime of 0 or less falls back to 5 s.
    /// </summary>
    private void ExecuteSkill_15(PlayerBattleSkill skill, int teamIndex)
    {
        var ownTeam = GetTeamMembers(GetOwnTeam(), teamIndex).Where(t => !t.IsDead()).ToList();
        if (ownTeam.Count == 0) return;

        float ratio = skill.Parameter.Count > 0 ? skill.Parameter[0] : 0.2f;
        float duration = skill.BuffTime > 0 ? skill.BuffTime : 5f;

        var highestDef = ownTeam.OrderByDescending(t =>
            t.CurStat.PhysicalDefense + t.CurStat.ApDefense).First();

        float physBoost = highestDef.CurStat.PhysicalDefense * ratio;
        float magicBoost = highestDef.CurStat.ApDefense * ratio;

        var aegisBuffDetail = LubanManager.Instance.GetBuffDetail(87);

        foreach (var ally in ownTeam)
        {
            ally.AddOrUpdateTempStat(20005, cfg.Fighter.StatisticType.PhyDef, physBoost, duration);
            ally.AddOrUpdateTempStat(20005, cfg.Fighter.StatisticType.ApDef, magicBoost, duration);
            BuffManager.Instance.AddBuff(ally, null, aegisBuffDetail, duration);
        }
    }

    // ========== 塔层 Buff 抽取 ==========

    public void ApplyTowerBuff(int level, int teamIndex)
    {
        // Floors cycle every ten levels: level 7 gives order 7, level 20 gives 10, level 23 gives
        // 3. A negative level leaves a negative order that matches no case.
        int order = level % 10;
        if (order == 0) order = 10;

        // Parameters depend on both the order and the actual level. A null result means no effect
        // is applied at all.
        var param = LubanManager.Instance.GetTowerBuffParam(order, level);
        if (param == null)
        {
            return;
        }

        string iconPath = LubanManager.Instance.GetTowerBuffDetail(order)?.IconPath;

        switch (order)
        {
            // Most effects get float.MaxValue as duration. Cases 5 and 10 take param[0], and cases
            // 6 and 9 use constants from their effect classes.
            case 1:
                // 枯萎: 所有玩家 = 枯萎（每秒百分比掉血）
                ApplyTowerBuffToTargets(GetTeamMembers(GetOwnTeam(), teamIndex),
                    t => new TowerBuffWitherEffect(null, t, null, float.MaxValue) { BuffId = TowerBuffIdBase + 1, }, param, iconPath);
                break;

            case 2:
                // 逆刃: 所有敌人 = 逆刃（增扣血比），所有玩家 = 逆刃玩家
                ApplyTowerBuffToTargets(GetTeamMembers(GetEnemyTeam(), teamIndex),
                    t => new TowerBuffReverseBladeEffect(null, t, null, float.MaxValue) { BuffId = TowerBuffIdBase + 2, }, param, iconPath);
                ApplyTowerBuffToTargets(GetTeamMembers(GetOwnTeam(), teamIndex),
                    t => new TowerBuffReverseBladePlayerEffect(null, t, null, float.MaxValue) { BuffId = TowerBuffIdBasePlayer + 2, }, param, iconPath);
                break;
            
            case 3:
                // 深渊怒火: 所有敌人 = 深渊怒火（荆棘比例）
                ApplyTowerBuffToTargets(GetTeamMembers(GetEnemyTeam(), teamIndex),
                    t => new TowerBuffAbyssRageEffect(null, t, null, float.MaxValue) { BuffId = TowerBuffIdBase + 3, }, param, iconPath);
                break;

            case 4:
                // 骸骨狂战: 所有敌人 = 骸骨狂战（最大生命百分比减攻击力）
                ApplyTowerBuffToTargets(GetTeamMembers(GetEnemyTeam(), teamIndex),
                    t => new TowerBuffBoneArmorEffect(null, t, null, float.MaxValue) { BuffId = TowerBuffIdBase + 4, }, param, iconPath);
                break;

            case 5:
                // 灵魂锁链: 所有玩家 = 灵魂锁链（血量>阈值，受到伤害上升）
                ApplyTowerBuffToTargets(GetTeamMembers(GetOwnTeam(), teamIndex),
                    t => new TowerBuffSoulLockEffect(null, t, null, param[0]) { BuffId = TowerBuffIdBase + 5, }, param, iconPath);
                break;

            case 6:
                // 虚空幻影: 所有敌人 = 虚空幻影（闪避率）
                ApplyTowerBuffToTargets(GetTeamMembers(GetEnemyTeam(), teamIndex),
                    t => new TowerBuffPhantomEffect(null, t, null, TowerBuffPhantomEffect.PhantomDuration) { BuffId = TowerBuffIdBase + 6, }, param, iconPath);
                break;

            case 7:
                // 反魔法: 所有敌人 = 反魔法（单技回能百分比掉血/层数）
                ApplyTowerBuffToTargets(GetTeamMembers(GetEnemyTeam(), teamIndex),
                    t => new TowerBuffAntiMagicEffect(null, t, null, float.MaxValue) { BuffId = TowerBuffIdBase + 7, }, param, iconPath);
                break;

            case 8:
                // 弱化: 随机若干玩家 = 麻痹
                ApplyTowerBuffStun(GetTeamMembers(GetOwnTeam(), teamIndex), param);
                break;

            case 9:
                // 血之契约: 所有敌人 = 暴击率
                ApplyTowerBuffToTargets(GetTeamMembers(GetEnemyTeam(), teamIndex),
                    t => new TowerBuffBloodPactEffect(null, t, null, TowerBuffBloodPactEffect.BloodPactDuration) { BuffId = TowerBuffIdBase + 9, }, param, iconPath);
                break;

            case 10:
                // 不屈不挠: 所有敌人 = 不屈不挠（护甲无感增扣）
                ApplyTowerBuffToTargets(GetTeamMembers(GetEnemyTeam(), teamIndex),
                    t => new TowerBuffUnstopableEffect(null, t, null, param[0]) { BuffId = TowerBuffIdBase + 10, }, param, iconPath);
                break;
        }
    }

    /// <summary>
    /// The factory builds a separate effect per living target. The result must be a TowerBuffBase,
    /// since the cast throws otherwise. Every target receives the same param list and icon path.
    /// </summary>
    private void ApplyTowerBuffToTargets(List<FighterEntity> targets,
                                          System.Func<FighterEntity, IBuffEffect> factory,
                                          List<float> param,
                                          string iconPath)
    {
        if (targets == null || targets.Count == 0)
        {
            return;
        }

        foreach (var target in targets)
        {
            if (target == null || target.IsDead())
            {
                continue;
            }
            var effect = factory(target);
            BuffManager.Instance.AddBuff(target, (TowerBuffBase)effect, effect.Duration, iconPath, param);
        }
    }

    /// <summary>
    /// param[0] is the number of players to stun, truncated and at least 1 (0.5 and 1.9 both give
    /// 1); param[1] is the stun length. Fewer than two entries apply nothing.
    /// </summary>
    private void ApplyTowerBuffStun(List<FighterEntity> players, List<float> param)
    {
        if (param.Count < 2)
        {
            return;
        }

        int targetCount = Mathf.Max(1, (int)param[0]);
        float stunDuration = param[1];

        var alivePlayers = players.Where(t => !t.IsDead()).ToList();
        // The random-key shuffle picks distinct players; when fewer are alive than requested, all
        // living players are stunned.
        var selected = alivePlayers.OrderBy(x => Random.value).Take(targetCount).ToList();

        var stunBuffDetail = LubanManager.Instance.GetBuffDetail((int)BuffName.Stun);
        foreach (var e in selected)
        {
            if (stunBuffDetail != null)
            {
                BuffManager.Instance.AddBuff(e, null, stunBuffDetail, stunDuration);
            }
        }
    }

    /// <summary>
    /// Holds the coroutines started through StartManagedCoroutine so StopAllSkills can cancel them;
    /// it is created once and only cleared, never replaced.
    /// </summary>
    private readonly HashSet<Coroutine> _runningCoroutines = new HashSet<Coroutine>();
}
