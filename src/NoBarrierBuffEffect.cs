/// <summary>
/// Three ability buffs. The Sage shield scales from the owner's spell attack and thunder damage;
/// when it breaks with shield left over, it deals that remainder as light damage to every enemy in
/// the owner's ability range. The first Paladin buff registers a block with a configured
/// probability; its callback knocks back and stuns the hitting entity and plays a reaction
/// animation. The second Paladin buff adds flat defence boosts in Apply and removes the same
/// amounts in OnBuffRemove.
/// </summary>
public class SageAbilityBuffEffect : ShieldBuff
{
    public SageAbilityBuffEffect(cfg.Fighter.BuffDetail detail, FighterEntity target, FighterEntity owner, float duration) : base(detail, target, owner, duration)
    {
        if (Detail.Mutiplier.Count != 2)
        {
            throw new System.ArgumentException("Sage buff multipliers is not equal to 2: " + Detail.Mutiplier.Count);
        }
        // Example: multipliers [1, 40], ApAtt 100, ThunderDmg 0.5 and minimum 10 give 130, which
        // is then multiplied by (1 + HealBonus) and (1 + HealedBonus).
        ShieldAmount = Detail.Mutiplier[0] * Owner.BaseStat.GetAttribute(cfg.Fighter.StatisticType.ApAtt)
                     + Detail.Mutiplier[1] * Owner.BaseStat.GetAttribute(cfg.Fighter.StatisticType.ThunderDmg);
        ShieldAmount += Detail.MinNum.Count > 0 ? Detail.MinNum[0] : 0f;
        ShieldAmount *= 1f + owner.CurStat.HealBonus;
        ShieldAmount *= 1f + target.CurStat.HealedBonus;
    }
    protected override void OnShieldBreak()
    {
        base.OnShieldBreak();
        // The burst fires only when ShieldAmount is positive at this point. Zeroing it afterwards
        // stops a second call from repeating the burst.
        if (ShieldAmount > 0)
        {
            var enemies = CombatManager.Instance.GetEnemiesInRange(Owner, (int)Owner.GetAbilityDetail().HitTypeValue);
            foreach (var enemy in enemies)
            {
                float damage = CombatEquation.CalculateDamageAfterDefence(enemy, Owner, ShieldAmount, Owner.GetAbilityDetail());
                // IsExtraAttack and IgnoreOnHitPass make OnHitTriggerSkillBuff and
                // PaladinAbilityBuffEffect return early from their block callbacks. These hits
                // therefore cast no triggered skill and cause no knockback or stun there.
                HitParam param = new HitParam(damage)
                {
                    IsCritical = false,
                    HitFrame = 0,
                    Attacker = Owner,
                    IsLongRange = true,
                    IsExtraAttack = true,
                    IgnoreOnHitPass = true,
                };
                param.DamageBreakdown.AddDamage(DamageSourceType.Light, damage);
                if (enemy.CheckCanHit(param, Owner))
                {
                    enemy.PerformHit(param);
                    Owner.OnSkillFirstHitEnemy(enemy, true, 0, param);
                    Owner.OnSkillEveryHit(enemy, true, false, 0, param);
                    // Kill credit is checked right after the hit lands, and only for enemies that
                    // passed CheckCanHit.
                    if (enemy.Health <= 0)
                        Owner.OnKillEnemy();
                }
            }
            ShieldAmount = 0f;
        }
    }
}

public class PaladinAbilityBuffEffect : BlockBuff
{
    public PaladinAbilityBuffEffect(cfg.Fighter.BuffDetail detail, FighterEntity target, FighterEntity owner, float duration) : base(detail, target, owner, duration)
    {
        Detail = detail;
        Target = target;
        Owner = owner;
        // MinNum, PropertyStat and Mutiplier are each indexed at 0 without checks. Example: 0.2 +
        // owner attribute 0.3 * 0.5 = 0.35.
        _blockProb = detail.MinNum[0] + owner.BaseStat.GetAttribute((cfg.Fighter.StatisticType)detail.PropertyStat[0]) * detail.Mutiplier[0];
        _totalBlockCount = -1;
    }

    public override void Apply()
    {
        Target.AddBlock(this, _totalBlockCount, OnBlockBreak, OnBlockUpdateValue);
    }

    public override bool Update(float deltaTime) => false;

    protected override void OnBlockUpdateValue(HitParam param, int val, FighterEntity hitTarget)
    {
        _remainingBlockCount = val;
        // The remaining count is recorded before this early exit. Ignored hits therefore still
        // update it but cause no knockback, stun or animation.
        if (param.IgnoreOnHitPass)
            return;
        const float kDirection = 1.0f;
        float direction;
        if (hitTarget)
        {
            hitTarget.OnKnockBack(1.5f);
            var buffDetail = LubanManager.Instance.GetBuffDetail((int)BuffName.Stun);
            BuffManager.Instance.AddBuff(hitTarget, Owner, buffDetail, 2f);
            // Only the x component of the unit vector from owner to hitter sets the animation's
            // facing; a positive value means the hitter is to the right.
            direction = (hitTarget.transform.position - Owner.transform.position).normalized.x;
        }
        else
        {
            direction = Owner.IsCharFacingRight() ? kDirection : -kDirection;
        }
        if (hitTarget)
            AnimationManager.Instance.CastAnimation(4, Owner, Target, direction > 0.0f);
    }
}


public class PaladinAbility2BuffEffect : StatAdjustBuff
{
    private System.Collections.Generic.Dictionary<cfg.Fighter.StatisticType, float> _buffStat = new();
    public PaladinAbility2BuffEffect(cfg.Fighter.BuffDetail detail, FighterEntity target, FighterEntity owner, float duration) : base(detail, target, owner, duration)
    {
        if (Detail.Mutiplier.Count < 2)
        {
            throw new System.ArgumentException("PaladinAbility2 buff multipliers is not equal to 3: " + Detail.Mutiplier.Count);
        }
        float lightPower = Detail.Mutiplier[1] * Owner.BaseStat.GetAttribute(cfg.Fighter.StatisticType.LightDmg);
        float mult = Detail.Mutiplier[0] + lightPower;
        // Example: multipliers [0.2, 0.5] and LightDmg 0.4 give 0.4, so a target PhyDef of 100
        // gains 40.
        _buffStat[cfg.Fighter.StatisticType.PhyDef] = mult * Target.BaseStat.GetAttribute(cfg.Fighter.StatisticType.PhyDef);
        _buffStat[cfg.Fighter.StatisticType.ApDef] = mult * Target.BaseStat.GetAttribute(cfg.Fighter.StatisticType.ApDef);
    }
    public override void Apply()
    {
        if (_buffStat == null)
            _buffStat = CreateBuffStat();
        foreach (var buff in _buffStat)
            Target.AddBuffBoost(buff.Key, buff.Value);
    }
    /// <summary>
    /// Subtracts exactly what Apply added, so the table must not change between the two calls.
    /// </summary>
    protected override void OnBuffRemove()
    {
        foreach (var buff in _buffStat)
            Target.RemoveBuffBoost(buff.Key, buff.Value);
    }
}
