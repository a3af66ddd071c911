/*
 * On touching a valid enemy, damages that enemy, or every enemy within ProDetail.Radius, and
 * starts a coroutine of five spaced knockback hits on each. CanTrigger records colliders already
 * struck. Tick counts hits to drive the owner's first-hit and per-hit callbacks. A penetrating
 * shot reduces DamageBreakdown after each contact, while a non-penetrating one stops and returns
 * to the pool. RemoveProjectile stops the stored knockback coroutine before returning.
 */
using System.Collections.Generic;
using UnityEngine;
using cfg.Fighter;
using System.Collections;

public class Projectile_OuroborosDragon : ProjectileEntity
{
    private bool _isExplosion = false;
    private Coroutine _knockbackCoroutine;

    protected virtual void OnTriggerEnter2D(Collider2D other)
    {
        // With a locked target, only that target's collider counts, and nothing counts once the
        // target is gone.
        if (hasTarget)
        {
            if (curTarget == null) return;
            if (curTarget != null && other.gameObject != curTarget.gameObject)
                return;
        }
        if (ProDetail != null)
        {
            if (ProDetail.Target == 1 || ProDetail.Target == 2)
            {
                // A non-penetrating projectile accepts only its first recorded contact, and
                // CanTrigger also blocks repeat hits on the same collider.
                if (!IsPen && CanTrigger.Count >= 1) return;
                if (CanTrigger.TryGetValue(other, out bool triggeredEnemy) && triggeredEnemy) return;
                if (other.TryGetComponent(out FighterEntity fighterEntity) && IsTarget(fighterEntity))
                {
                    if (fighterEntity.IsDead()) return;
                    // PC: ProjectileMono Trigger And Hit Target With Damage
                    var fighterInRange = new List<FighterEntity>();
                    // A nonzero radius turns the contact into an area hit around the projectile,
                    // with 0 hitting just the touched fighter.
                    if (ProDetail.Radius != 0)
                    {
                        fighterInRange = CombatManager.Instance.GetFighterInRange(transform, TargetTeam, ProDetail.Radius, Owner.BattleTeamIndex);
                    }
                    else
                    {
                        fighterInRange.Add(fighterEntity);
                    }

                    foreach (var target in fighterInRange)
                    {
                        if (!target.IsDead())
                        {
                            // Damage is computed per target after that target's defence, then its
                            // entries are gathered into a new list on a fresh breakdown carrying
                            // the crit flag.
                            var damageBreakdown = CombatEquation.CalculateDamageBreakdownAfterDefence(target, Owner, DamageBreakdown, SkillDetail, Tick);
                            var hitBreakdown = new DamageBreakdown(damageBreakdown.IsCritical);
                            if (damageBreakdown.Damages != null && damageBreakdown.Damages.Count > 0)
                            {
                                foreach (var entry in damageBreakdown.Damages)
                                {
                                    if (hitBreakdown.Damages == null)
                                    {
                                        hitBreakdown.Damages = new List<DamageEntry>();
                                    }

                                    hitBreakdown.Damages.Add(entry);
                                }
                            }

                            var hitParam = new HitParam()
                            {
                                DamageBreakdown = hitBreakdown,
                                IsCritical = IsCritical,
                                IsAbility = SkillDetail.Type == (int)SkillType.Ability,
                                HitFrame = Tick,
                                Attacker = Owner,
                                IsLongRange = true,
                            };
                            // A blocked hit still raises the hit event but gets no damage,
                            // callbacks, CanTrigger mark or Tick increment.
                            if (!target.CheckCanHit(hitParam, Owner))
                            {
                                OnProjectileHitEvent(new List<FighterEntity> { target });
                                continue;
                            }

                            // Only the latest coroutine is kept in the field that RemoveProjectile
                            // stops.
                            _knockbackCoroutine = StartCoroutine(PerformHitTask(target, hitParam));
                            // Tick counts successful hits by this projectile, so only the first
                            // one raises the first-hit callback.
                            if (Tick == 0)
                            {
                                Owner.OnSkillFirstHitEnemy(target, IsAbility, Tick, hitParam);
                            }

                            Owner.OnSkillEveryHit(target, IsAbility, IsCritical, Tick, hitParam);
                            if (target.Health <= 0)
                            {
                                Owner.OnKillEnemy();
                            }

                            // Marks the touched collider rather than each area target, so touching
                            // it again is ignored.
                            CanTrigger[other] = true;
                            OnProjectileHitEvent(new List<FighterEntity>() { target });
                            Tick++;
                        }
                    }

                    // Penetration lowers the breakdown by PenMinus for the next contact; otherwise
                    // one contact ends the flight.
                    if (IsPen)
                    {
                        DamageBreakdown.ApplyPenetration(ProDetail.PenMinus);
                    }
                    else
                    {
                        StopProjectile();
                        ReturnToPool();
                    }
                }
                else if (other.CompareTag("Enviorment"))
                {
                    StopProjectile();
                    ReturnToPoolAfterSeconds(1000).Forget();
                }
            }
        }
    }

    protected override void RemoveProjectile()
    {
        // Stopping pending hits keeps a pooled projectile from striking after removal.
        if (_knockbackCoroutine != null)
        {
            StopCoroutine(_knockbackCoroutine);
            _knockbackCoroutine = null;
        }
        StopProjectile();
        ReturnToPool();
    }

    /// <summary>
    /// Applies the same hitParam five times with knockback strength 2, 0.15 seconds apart, so 0.6
    /// seconds in total.
    /// </summary>
    private IEnumerator PerformHitTask(FighterEntity target, HitParam param)
    {
        target.PerformHit(param);
        target.OnKnockBack(2, transform);

        yield return new WaitForSeconds(0.15f);
        target.PerformHit(param);
        target.OnKnockBack(2, transform);
        yield return new WaitForSeconds(0.15f);
        target.PerformHit(param);
        target.OnKnockBack(2, transform);
        yield return new WaitForSeconds(0.15f);
        target.PerformHit(param);
        target.OnKnockBack(2, transform);
        yield return new WaitForSeconds(0.15f);
        target.PerformHit(param);
        target.OnKnockBack(2, transform);
    }
}
