/*
 * Turns a buff configuration record into its runtime effect object by mapping the record's integer
 * BuffType onto one concrete IBuffEffect class. CreateBuff is the public entry point: it casts the
 * type and forwards every argument to CreateNewBuff, whose switch expression constructs the
 * effect. Every class receives the same detail, target, owner and duration; only
 * TransFigBuffEffect also receives the optional SkillEffect. Nothing is cached, so each call
 * builds a new object, and a type with no arm throws instead of returning null.
 */
using System;
using DG.Tweening.Core.Easing;
using UnityEngine;

/// <summary>
/// Has only static members and keeps no state between calls.
/// </summary>
public class BuffFactory
{
    
    /// <summary>
    /// Duration is forwarded unchanged to the constructor, so any unit conversion must happen
    /// before this call. The effect argument defaults to null and is passed on only for the
    /// TransFigBuff type; every other type ignores it.
    /// </summary>
    public static IBuffEffect CreateBuff(cfg.Fighter.BuffDetail detail, FighterEntity target, FighterEntity owner, float duration, cfg.Fighter.SkillEffect effect = null)
    {
        // The cast does no range check. An integer with no matching enum member still converts,
        // then falls through to the throwing default arm.
        var buffType = (BuffType)detail.BuffType;
        return CreateNewBuff(buffType, detail, target, owner, duration, effect);
    }

    /// <summary>
    /// Switches on the already-cast enum. A new buff type needs both an enum member and an arm
    /// here; otherwise creating that type throws.
    /// </summary>
    private static IBuffEffect CreateNewBuff(BuffType buffType, cfg.Fighter.BuffDetail detail, FighterEntity target, FighterEntity owner, float duration, cfg.Fighter.SkillEffect effect = null)
    {
        // Arms match on exact enum values, and each arm builds its own class. Any unmatched value
        // throws ArgumentOutOfRangeException, with the type value included in the text.
        return buffType switch
        {
            BuffType.StatAdjust => new StatAdjustBuff(detail, target, owner, duration),
            BuffType.Dot => new DotBuff(detail, target, owner, duration),
            BuffType.Heal => new HealOverTimeBuff(detail, target, owner, duration),
            BuffType.Cc => new ControlBuff(detail, target, owner, duration),
            BuffType.DotPercent => new PoisonBuff(detail, target, owner, duration),
            BuffType.Invincible => new InvincibleBuff(detail, target, owner, duration),
            BuffType.Block => new BlockBuff(detail, target, owner, duration),
            BuffType.MinusEnergy => new MinusEnergyBuff(detail, target, owner, duration),
            BuffType.Taunt => new TauntBuff(detail, target, owner, duration),
            BuffType.ElementalDamage => new ElementalDamageBuff(detail, target, owner, duration),
            BuffType.BardInspiration1 => new BardInspirationEffect1(detail, target, owner, duration),
            BuffType.BardInspiration2 => new BardInspirationEffect2(detail, target, owner, duration),
            BuffType.SageAbilityBuff => new SageAbilityBuffEffect(detail, target, owner, duration),
            BuffType.ClericHeal => new ClericHealEffect(detail, target, owner, duration),
            BuffType.PaladinAbility => new PaladinAbilityBuffEffect(detail, target, owner, duration),
            BuffType.PaladinAbility2 => new PaladinAbility2BuffEffect(detail, target, owner, duration),
            BuffType.MoveJump => new MoveJumpBuff(detail, target, owner, duration),
            BuffType.BishopAbilityBuff => new BishopAbilityBuffEffect(detail, target, owner, duration),
            BuffType.MinstrelShieldBuff => new MinstrelShieldBuffEffect(detail, target, owner, duration),
            BuffType.MinstrelBuff => new MinstrelBuffEffect(detail, target, owner, duration),
            BuffType.TransFigBuff => new TransFigBuffEffect(detail, target, owner, duration, effect),
            BuffType.Fear => new FearBuff(detail, target, owner, duration),
            BuffType.TemplarBuff => new TemplarBuffEffect(detail, target, owner, duration),
            BuffType.MustCritical => new MustCriticalBuff(detail, target, owner, duration),
            BuffType.SniperMark => new SniperMarkBuff(detail, target, owner, duration),
            BuffType.MPHealBuff => new MPHealBuff(detail, target, owner, duration),
            BuffType.CrusaderBuff => new CrusaderBuffEffect(detail, target, owner, duration),
            BuffType.WindRiderDeBuff => new WindRiderDeBuffEffect(detail, target, owner, duration),
            BuffType.SeerBuff => new SeerBuffEffect(detail, target, owner, duration),
            BuffType.SeerBlock => new SeerBlockEffect(detail, target, owner, duration),
            BuffType.JudicatorBlock => new JudicatorBlockEffect(detail, target, owner, duration),
            BuffType.VirtuosoBuff => new VirtuosoBuff(detail, target, owner, duration),
            BuffType.PhantomDeBuffStack => new PhantomDeBuffStackEffect(detail, target, owner, duration),
            BuffType.PhantomDeBuffStackExplode => new PhantomDeBuffStackExplodeEffect(detail, target, owner, duration),
            BuffType.IceRoadDebuff => new IceRoadDebuff(detail, target, owner, duration),
            BuffType.EmperorBleed => new EmperorBleedBuff(detail, target, owner, duration),
            BuffType.FullEvasion => new FullEvasionBuff(detail, target, owner, duration),
            BuffType.FullEvasionOnce => new FullEvasionBuffOnce(detail, target, owner, duration),
            BuffType.KnockbackBuff => new KnockbackBuff(detail, target, owner, duration),
            BuffType.SwampPoison => new SwampPoisonBuff(detail, target, owner, duration),
            BuffType.RainShield => new RainShieldBuff(detail, target, owner, duration),
            BuffType.TeamShieldLight => new TeamShieldLightBuff(detail, target, owner, duration),
            BuffType.TowerBuffWither => new TowerBuffWitherEffect(detail, target, owner, duration),
            BuffType.TowerBuffReverseBlade => new TowerBuffReverseBladeEffect(detail, target, owner, duration),
            BuffType.TowerBuffReverseBladePlayer => new TowerBuffReverseBladePlayerEffect(detail, target, owner, duration),
            BuffType.TowerBuffAbyssRage => new TowerBuffAbyssRageEffect(detail, target, owner, duration),
            BuffType.TowerBuffBoneArmor => new TowerBuffBoneArmorEffect(detail, target, owner, duration),
            BuffType.TowerBuffSoulLock => new TowerBuffSoulLockEffect(detail, target, owner, duration),
            BuffType.TowerBuffPhantom => new TowerBuffPhantomEffect(detail, target, owner, duration),
            BuffType.TowerBuffAntiMagic => new TowerBuffAntiMagicEffect(detail, target, owner, duration),
            BuffType.TowerBuffBloodPact => new TowerBuffBloodPactEffect(detail, target, owner, duration),
            BuffType.TowerBuffUnstopable => new TowerBuffUnstopableEffect(detail, target, owner, duration),
            BuffType.AntiKnockBack => new AntiKnockBackBuff(detail, target, owner, duration),
            BuffType.OnHitTriggerSkill => new OnHitTriggerSkillBuff(detail, target, owner, duration),
            BuffType.AntiHeal => new AntiHealBuff(detail, target, owner, duration),
            BuffType.FullCritOnce => new FullCritOnce(detail,target,owner,duration),
            _ => throw new ArgumentOutOfRangeException($"未实现的Buff类型：{buffType}")
        };
    }
    
    
}
