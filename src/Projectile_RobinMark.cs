/*
 * Marks enemies it hits with the Qh_Mark buff. Hitting an already marked fighter instead consumes
 * the mark, recomputes the skill damage, drains 10 mana and removes the buff. In either case the
 * base trigger handling then runs.
 */
using UnityEngine;
using cfg.Fighter;

public class Projectile_RobinMark : ProjectileEntity
{
    private bool _isExplosion = false;

    protected override void OnTriggerEnter2D(Collider2D other)
    {
        // Missing owner or skill data skips the base trigger handling too.
        if (Owner == null || SkillDetail == null || SkillEffect == null || SkillEffect.Param == null) return;

        if (other.TryGetComponent(out FighterEntity fighterEntity) && IsTarget(fighterEntity) && !fighterEntity.IsDead())
        {
            // Sniper2 special
            if (BuffManager.Instance.HasBuff(fighterEntity, (int)BuffName.Qh_Mark))
            {
                _isExplosion = true;
                // A critical projectile adds 60 crit rate to the recomputed damage, otherwise 0.
                var additionalCritRate = IsCritical ? 60 : 0;
                DamageBreakdown damageBreakdown =
                    CombatEquation.CalculateSkillDamage(Owner, SkillDetail, SkillEffect,
                        Tick, additionalCritRate, false, fighterEntity);
                // Stored before base.OnTriggerEnter2D runs below.
                DamageBreakdown = damageBreakdown;
                fighterEntity.SetMp(fighterEntity.Mana - 10f);
                BuffManager.Instance.RemoveBuff(fighterEntity, (int)BuffName.Qh_Mark, Owner);
            }
            else
            {
                var qhMark = LubanManager.Instance.GetBuffDetail((int)BuffName.Qh_Mark);
                BuffManager.Instance.AddBuff(fighterEntity, Owner, qhMark, 10f);
            }
        }

        base.OnTriggerEnter2D(other);
    }
}
