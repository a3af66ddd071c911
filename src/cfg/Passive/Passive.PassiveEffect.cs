/*
 * Passive effect kinds use two runs of explicit values, 1 to 39 and 1001 to 1018, which leaves 40
 * to 1000 unused and no zero member, so default(PassiveEffect) names no effect. Because every
 * value is written out, moving a line never renumbers any member.
 */
namespace cfg.Passive
{
    public enum PassiveEffect
    {
        AddFinalDmg = 1,

        AddFinalDmgPct = 2,

        AddTrueDmg = 3,

        AddTrueDmgPct = 4,

        NextAtkMaxElemDmg = 5,

        IgnorePhysDefPct = 6,

        IgnoreMagicDefPct = 7,

        AdjustHpPct = 8,

        AdjustEnergyPct = 9,

        AdjustEnergyCapPct = 10,

        GainBuff = 11,

        BoostStat = 12,

        StealStat = 13,

        KillTarget = 14,

        /// <summary>
        /// Resurrection is 15 here but 12 in cfg.Fighter.PassiveType, so casting
        /// PassiveType.Resurrection (12) to PassiveEffect yields BoostStat.
        /// </summary>
        Resurrection = 15,

        MoveToOppPos = 16,

        AddBuff = 17,

        RemoveBuff = 18,

        CauseDmg = 19,

        CauseDmgEqt = 20,

        AvoidCriticalHit = 21,

        AvoidDebuff = 22,

        ReboundDmg = 23,

        RefreshAutoAttack = 24,

        AddExtraLife = 25,

        ExtraAoeDamage = 26,

        ClearDebuff = 27,

        AdjustGold = 28,

        VolumeStats = 29,

        ChangeWeight = 30,

        AddTrueDmgByStat = 31,

        AddFinalDmgByStat = 32,

        ReachStackAddStat = 33,

        CauseNormaldmg = 34,

        BoostStatByMissingHp = 35,

        /// <summary>
        /// 召唤幻象
        /// </summary>
        SpawnClone = 36,

        /// <summary>
        /// AdjustEnergy is 37, apart from AdjustEnergyPct at 9 and AdjustEnergyCapPct at 10;
        /// similar names do not imply neighbouring values.
        /// </summary>
        AdjustEnergy = 37,

        AdjustStat = 38,

        /// <summary>
        /// StealMana, at 39, ends the first run; the next member jumps to 1001.
        /// </summary>
        StealMana = 39,

        // 以下从1000开始

        /// <summary>
        /// 魔法AOE
        /// </summary>
        AddMagicDmgAndBuff = 1001,

        /// <summary>
        /// 添加附加魔法效果（魔法AOE+Buff）
        /// </summary>
        AddMagicBuff = 1002,

        /// <summary>
        /// 共享能量
        /// </summary>
        ShareEnergy = 1003,

        /// <summary>
        /// 连锁闪电
        /// </summary>
        ChainThunder = 1004,

        /// <summary>
        /// 通用流体AOE伤害（常态，作用于所有技能与平A）
        /// </summary>
        AoeIceDmgOnHit = 1005,

        /// <summary>
        /// 按最大MP亏值失去生命
        /// </summary>
        MaxMpLoseHpAfterTime = 1006,

        /// <summary>
        /// 如果敌方单位有debuff，则将伤害增加指定比例
        /// </summary>
        ExtraTrueDmgIfDebuff = 1007,

        /// <summary>
        /// 如敌方单位有冰冻Buff，则普攻额外造成目标已损血量5%+r%的法术伤害
        /// </summary>
        ExtraMagicDmgIfFrozen = 1008,

        /// <summary>
        /// 将伤害的count%转化为与系数基础属性相同的魔法伤害
        /// </summary>
        AoeMagicDmgByBaseElem = 1009,

        /// <summary>
        /// 被攻击时有x%概率击退r%距离
        /// </summary>
        SlideBack = 1010,

        /// <summary>
        /// 命中目标时，随机降下e枚共计r%普攻伤害的闪电，然后被动效果再触发自己
        /// </summary>
        RandomLighting = 1011,

        /// <summary>
        /// 设置cpu的暴击率
        /// </summary>
        CpuCritRate = 1012,

        /// <summary>
        /// 噬魂
        /// </summary>
        DevourSoul = 1013,

        /// <summary>
        /// 与目标互换位置
        /// </summary>
        SwapPosition = 1014,

        /// <summary>
        /// 缩小模型
        /// </summary>
        ShrinkModel = 1015,

        /// <summary>
        /// Projectile进度改变-调整飞行时间
        /// </summary>
        GrowProjectile = 1016,

        /// <summary>
        /// 遭遇普攻后，有概率击退
        /// </summary>
        BlockAndKnockBack = 1017,

        /// <summary>
        /// DropPoop, at 1018, ends the second run, so a new member here takes 1019, and one added
        /// to the first run takes 40.
        /// </summary>
        DropPoop = 1018,
    }

}
