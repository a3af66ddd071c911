/*
 * Runs a reusable area effect that hits or heals every fighter within a radius of a fixed point
 * over a configured duration, plus an optional single delayed bonus hit. Callers fill the public
 * fields and then call OnHitStart. OnHitStart starts the continuous coroutine and, when
 * HasBonusConfig passes, the bonus coroutine; both coroutines also read some fields live instead
 * of from their arguments. Each damage hit goes through CombatEquation, then the owner's first-hit
 * and every-hit hooks, then the target's hit check. Disabling the object or calling any abort
 * method stops both coroutines and clears the per-cast fields so the component can be reused.
 */
using System.Collections;
using System.Collections.Generic;
using cfg.Fighter;
using UnityEngine;

public class AOEContinuousDamageEntity : MonoBehaviour
{
    public FighterEntity Owner;
    public Vector3 Center;
    public bool IsAbility;
    public SkillDetail SkillDetail;
    public SkillEffect SkillEffect;
    public bool IsHeal;
    public bool IsCritical;
    public float Damage { get; set; }
    public DamageBreakdown DamageBreakdown { get; set; }
    public float InitialDelayMs; //伤害开始时间
    public int BonusAtSecondMs;
    public int BonusElementalType;
    public float BonusMultiplier = 1f;
    public float AttractForce; //牵引力
    public int AnimationDetailId;

    /// <summary>
    /// Counts hit passes made by the continuous loop, starting at 0. It feeds the damage formulas
    /// as the hit frame, and the bonus hit reads it to pick its own frame.
    /// </summary>
    private int _tick;
    private Coroutine _continuousHitCoroutine;
    private Coroutine _bonusHitCoroutine;
    /// <summary>
    /// Set once the fields have been cleared. Only OnHitStart resets it.
    /// </summary>
    private bool _isDrained;

    /// <summary>
    /// Stops all hitting as soon as the object is disabled, so no coroutine keeps running on stale
    /// fields.
    /// </summary>
    private void OnDisable()
    {
        DrainForPoolReuse();
    }

    public void AbortByCaster()
    {
        if (_isDrained)
        {
            return;
        }

        DrainForPoolReuse();
    }

    /// <summary>
    /// Stops both coroutines and resets the per-cast fields. InitialDelayMs, AttractForce and the
    /// bonus fields are left as they are, so whoever reuses the object must set them again. A
    /// repeated call only stops coroutines and leaves untouched any fields set since the last
    /// drain.
    /// </summary>
    private void DrainForPoolReuse()
    {
        if (_isDrained)
        {
            StopAllCoroutines();
            return;
        }
        _isDrained = true;

        StopAllCoroutines();
        _continuousHitCoroutine = null;
        _bonusHitCoroutine = null;

        Owner = null;
        Center = default;
        IsAbility = false;
        SkillDetail = null;
        SkillEffect = null;
        IsHeal = false;
        IsCritical = false;
        Damage = 0f;
        DamageBreakdown = default;
        _tick = 0;
        AnimationDetailId = 0;
    }

    /// <summary>
    /// StopContinuousHit, EndContinuousHitByCasterInterrupt and ClearReferences all route to
    /// AbortByCaster, so all three behave the same.
    /// </summary>
    public void StopContinuousHit()
    {
        AbortByCaster();
    }

    public void EndContinuousHitByCasterInterrupt()
    {
        AbortByCaster();
    }

    public void ClearReferences()
    {
        AbortByCaster();
    }

    /// <summary>
    /// Reads the public fields at this moment, so they must be set before the call. The continuous
    /// coroutine receives the current Owner, Center, SkillDetail, SkillEffect, Damage and IsAbility
    /// as arguments. It reads IsHeal, AttractForce and InitialDelayMs from the fields while it
    /// runs.
    /// </summary>
    public void OnHitStart()
    {
        _isDrained = false;
        _tick = 0;
        _continuousHitCoroutine = StartCoroutine(PlayContinuousHit(Owner, Center, SkillDetail, SkillEffect, Damage, IsAbility));
        if (HasBonusConfig())
        {
            _bonusHitCoroutine = StartCoroutine(PlayBonusHit(Owner, Center, SkillDetail, BonusAtSecondMs, IsAbility));
        }
    }

    /// <summary>
    /// Worked timing: Duration 2500 ms and HitInterval 1000 ms give timer 2.5 s. Hits land at
    /// elapsed 0, 1 and 2 s, taking timer to 1.5, 0.5 and -0.5, so three ticks run. The first hit
    /// lands on the first frame after any initial delay.
    /// </summary>
    private IEnumerator PlayContinuousHit(FighterEntity caster, Vector3 center, SkillDetail skillDetail, SkillEffect effect, float damage, bool isAbility)
    {
        // 读基础参数
        effect.Param.TryGetValue("Duration", out int durationMs);
        // A missing key leaves its value at 0. Radius is divided by 100 below, so 250 becomes 2.5.
        effect.Param.TryGetValue("Radius", out int radius);
        effect.Param.TryGetValue("HitInterval", out int hitIntervalMs);
        effect.Param.TryGetValue("OnHitBuff1", out int hitBuff);
        float timer = durationMs / 1000f;
        // hitInterval 为 0 时开发阶段直接抛异常
        if (hitIntervalMs == 0)
        {
            // A zero interval would never reduce timer or move nextHitTime, so the loop would hit
            // on every frame forever. Throwing here ends the coroutine before any hit.
            throw new System.ArgumentOutOfRangeException("hitInterval", "Hit interval for continuous damage must be greater than 0");
        }

        if (radius == 0)
        {
            // Only warns. The loop still runs for the full duration.
            Debug.LogWarning($"Continuous Damage radius is 0, no target will be detected");
        }

        //延迟伤害开始时间
        if (InitialDelayMs > 0)
        {
            yield return new WaitForSeconds(InitialDelayMs / 1000f);
        }

        float hitIntervalSec = hitIntervalMs / 1000f;
        float nextHitTime = 0f;
        float elapsed = 0f;
        // Hits are scheduled by accumulated time, with at most one hit per frame. After a long
        // frame, the missed hits are caught up one per frame instead of stacking in a single
        // frame.
        while (timer > 0)
        {
            elapsed += Time.deltaTime;
            //施法者死了就停止触发
            if (caster == null || !caster || caster.IsDead())
            {
                _continuousHitCoroutine = null;
                yield break;
            }

            if (elapsed >= nextHitTime)
            {
                //获取范围内的目标
                float radiusInM = radius / 100f;
                List<FighterEntity> targets = CombatManager.Instance.GetFighterInAreaByPos(center, caster.GetSkillTargetTeam(skillDetail), radiusInM, caster.BattleTeamIndex);

                // 对范围内所有目标造成伤害
                foreach (var target in targets)
                {
                    if (target == null)
                    {
                        continue;
                    }

                    // Heal applies the Damage value captured at start on every tick. The damage
                    // branch instead recomputes from the caster and _tick on each pass.
                    if (IsHeal)
                    {
                        target.PerformHeal(damage);
                    }
                    else
                    {
                        //牵引力
                        if (AttractForce > 0)
                        {
                            // The direction points from the target toward the area's center, so a
                            // positive force pulls targets inward.
                            Vector3 pos = ((Center - target.transform.position)).normalized;
                            target.OnKnockBack(AttractForce, null, pos, false);
                        }

                        DamageBreakdown rawDamageBreakdown = CombatEquation.CalculateSkillDamage(caster, skillDetail, effect, _tick);
                        DamageBreakdown damageBreakdown = CombatEquation.CalculateDamageBreakdownAfterDefence(target, caster, rawDamageBreakdown, skillDetail, _tick);
                        // Copies the defence-adjusted entries into a new breakdown for the
                        // HitParam. Its list is created only once at least one entry exists.
                        var newBreakdown = new DamageBreakdown(damageBreakdown.IsCritical);
                        if (damageBreakdown.Damages != null && damageBreakdown.Damages.Count > 0)
                        {
                            foreach (var entry in damageBreakdown.Damages)
                            {
                                if (newBreakdown.Damages == null) newBreakdown.Damages = new List<DamageEntry>();
                                newBreakdown.Damages.Add(entry);
                            }
                        }
                        HitParam hitParam = new HitParam
                        {
                            DamageBreakdown = newBreakdown,
                            IsCritical = rawDamageBreakdown.IsCritical,
                            IsAbility = skillDetail.Type == 2,
                            HitFrame = _tick,
                            Attacker = caster,
                            IsLongRange = true
                        };
                        // The first-hit hook fires only on the first pass (_tick 0), once for each
                        // target in range on that pass.
                        if (_tick == 0)
                        {
                            Owner.OnSkillFirstHitEnemy(target, isAbility, _tick, hitParam); //普攻或技能第一跳触发
                        }

                        // The hooks run before CheckCanHit, so they fire even for targets that
                        // then miss.
                        Owner.OnSkillEveryHit(target, isAbility, rawDamageBreakdown.IsCritical, _tick, hitParam); //每跳(或段)
                        if (!target.CheckCanHit(hitParam, caster))
                        {
                            target.PerformMiss();
                        }
                        else
                        {
                            target.PerformHit(hitParam);
                            if (target.Health <= 0)
                            {
                                caster.OnKillEnemy();
                            }
                        }
                    }

                    // OnHitBuff1 acts only as an on/off switch here; BuffManager resolves the buff
                    // from effect. The buff applies on both heal and damage passes.
                    if (hitBuff != 0)
                    {
                        BuffManager.HandleHitBuff(effect, caster, target);
                    }
                }

                // Advances once per pass, not per target, so all targets hit on the same pass
                // share a tick number.
                _tick++;
                nextHitTime += hitIntervalSec;
                timer -= hitIntervalSec;
            }

            yield return null;
        }

        _continuousHitCoroutine = null;
    }

    /// <summary>
    /// Fires once, bonusDelayMs after OnHitStart, independently of InitialDelayMs. Radius and the
    /// effect come from the SkillEffect field at fire time, not from the arguments.
    /// </summary>
    private IEnumerator PlayBonusHit(FighterEntity caster, Vector3 center, SkillDetail skillDetail, int bonusDelayMs, bool isAbility)
    {
        if (bonusDelayMs > 0)
        {
            yield return new WaitForSeconds(bonusDelayMs / 1000f);
        }

        if (caster == null || !caster || caster.IsDead() || skillDetail == null || SkillEffect == null)
        {
            _bonusHitCoroutine = null;
            yield break;
        }

        SkillEffect.Param.TryGetValue("Radius", out int radius);
        if (radius == 0)
        {
            _bonusHitCoroutine = null;
            yield break;
        }

        // Uses the continuous loop's current count as its frame; for example, after three
        // continuous passes it uses 3.
        int bonusTick = _tick;
        float radiusInM = radius / 100f;
        List<FighterEntity> targets = CombatManager.Instance.GetFighterInAreaByPos(center, caster.GetSkillTargetTeam(skillDetail), radiusInM, caster.BattleTeamIndex);
        foreach (var target in targets)
        {
            if (target == null)
            {
                continue;
            }

            // Element type 1 counts as physical. The same value is cast to DamageSourceType to
            // label the damage entry.
            bool isPhysical = (BonusElementalType == 1);
            var (rawDamage, isCrit) = CombatEquation.CalculateSkillDamage(caster, target, BonusElementalType, BonusMultiplier, isPhysical);
            DamageBreakdown rawDamageBreakdown = new DamageBreakdown(isCrit);
            rawDamageBreakdown.AddDamage((DamageSourceType)BonusElementalType, rawDamage);
            DamageBreakdown damageBreakdown = CombatEquation.CalculateDamageBreakdownAfterDefence(
                target, caster, rawDamageBreakdown, skillDetail, 0
            );
            var newBreakdown = new DamageBreakdown(damageBreakdown.IsCritical);
            if (damageBreakdown.Damages != null && damageBreakdown.Damages.Count > 0)
            {
                foreach (var entry in damageBreakdown.Damages)
                {
                    if (newBreakdown.Damages == null) newBreakdown.Damages = new List<DamageEntry>();
                    newBreakdown.Damages.Add(entry);
                }
            }

            HitParam hitParam = new HitParam
            {
                DamageBreakdown = newBreakdown,
                IsCritical = rawDamageBreakdown.IsCritical,
                IsAbility = skillDetail.Type == 2,
                HitFrame = bonusTick,
                Attacker = caster,
                IsLongRange = true,
            };

            // Unlike the continuous loop, this fires the first-hit hook for every bonus target
            // regardless of tick. The bonus path also gives no kill credit and no hit buff.
            Owner.OnSkillFirstHitEnemy(target, isAbility, bonusTick, hitParam);
            Owner.OnSkillEveryHit(target, isAbility, rawDamageBreakdown.IsCritical, bonusTick, hitParam);

            if (!target.CheckCanHit(hitParam, caster))
            {
                target.PerformMiss();
            }
            else
            {
                target.PerformHit(hitParam);
            }
        }
        _bonusHitCoroutine = null;
    }

    /// <summary>
    /// All three values must be positive. For example, BonusAtSecondMs 1500, BonusMultiplier 2 and
    /// BonusElementalType 1 schedule one physical bonus hit 1.5 s after OnHitStart. A delay of 0
    /// disables the bonus instead of firing it at once.
    /// </summary>
    private bool HasBonusConfig()
    {
        return BonusAtSecondMs > 0 && BonusMultiplier > 0f && BonusElementalType > 0;
    }
}
