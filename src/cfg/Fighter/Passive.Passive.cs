/*
 * Passive kinds run from 1 to 20 with no zero member, so an unset PassiveType matches none of
 * them. The enum sits in cfg.Fighter and is a separate type from cfg.Passive.PassiveEffect, even
 * where names overlap, such as Resurrection.
 */
namespace cfg.Fighter
{
    /// <summary>
    /// 被动类型枚举
    /// </summary>
    public enum PassiveType
    {
        MPKillRestore = 1,

        LifeSteal = 2,

        HealthRegen = 3,

        ExtraNormalAttack = 4,

        MpGainIncrease = 5,

        AoeDamageSpread = 6,

        HealingBoost = 7,

        DamageReduction = 8,

        BuffDurationIncrease = 9,

        PoisonChance = 10,

        ResistanceIncrease = 11,

        Resurrection = 12,

        PhysicalAttackBoost = 13,

        MagicAttackBoost = 14,

        AttackSpeedBoost = 15,

        CriticalDamageBoost = 16,

        EvasionBoost = 17,

        MovementSpeedBoost = 18,

        DefenseBoost = 19,

        HealthBoost = 20,
    }

}
