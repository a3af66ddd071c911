namespace cfg.Fighter
{
    /// <summary>
    /// Stat ids are spaced by tens with room between them. A base value ends in 0 and its
    /// multiplier, where one exists, uses the next 5, as Hp 10 and HpPer 15. The per-element damage
    /// ids run 221 to 227, penetration 231 to 237 and resistance 261 to 267. The last digit of each
    /// follows DamageType minus one, from Fire 2 to 1 up to Poison 7 to 6, with 7 for the random
    /// element. New element stats should keep that last-digit scheme.
    /// </summary>
    public enum StatisticType
    {
        /// <summary>
        /// 生命
        /// </summary>
        Hp = 10,

        /// <summary>
        /// 生命倍率
        /// </summary>
        HpPer = 15,

        /// <summary>
        /// 魔法
        /// </summary>
        Mp = 20,

        /// <summary>
        /// 自然回能
        /// </summary>
        MpGet = 25,

        /// <summary>
        /// 攻速
        /// </summary>
        Attspd = 30,

        /// <summary>
        /// 会心
        /// </summary>
        Critical = 40,

        /// <summary>
        /// 会心爆伤
        /// </summary>
        CriticalDmg = 45,

        /// <summary>
        /// 吸血
        /// </summary>
        BloodSteal = 50,

        /// <summary>
        /// Buff持续时间/魔抗/冰冻抗性
        /// </summary>
        Resistance = 60,

        /// <summary>
        /// 闪避
        /// </summary>
        Evasion = 70,

        /// <summary>
        /// 移速
        /// </summary>
        SpeedPer = 80,

        /// <summary>
        /// 攻击距离
        /// </summary>
        AttackRange = 90,

        /// <summary>
        /// 物攻
        /// </summary>
        PhyAtt = 110,

        /// <summary>
        /// 物攻倍率
        /// </summary>
        PhyAttPer = 115,

        /// <summary>
        /// 附加物理伤害
        /// </summary>
        PhyDmg = 120,

        /// <summary>
        /// 物穿
        /// </summary>
        PhyPnt = 130,

        /// <summary>
        /// 物防
        /// </summary>
        PhyDef = 150,

        /// <summary>
        /// 物防倍率
        /// </summary>
        PhyDefPer = 155,

        /// <summary>
        /// 物抗
        /// </summary>
        PhyResis = 160,

        /// <summary>
        /// 魔攻
        /// </summary>
        ApAtt = 210,

        /// <summary>
        /// 魔攻倍率
        /// </summary>
        ApAttPer = 215,

        /// <summary>
        /// 魔防
        /// </summary>
        ApDef = 250,

        /// <summary>
        /// 魔防倍率
        /// </summary>
        ApDefPer = 255,

        /// <summary>
        /// 火伤
        /// </summary>
        FireDmg = 221,

        /// <summary>
        /// 流体伤害
        /// </summary>
        IceDmg = 222,

        /// <summary>
        /// 电磁伤害
        /// </summary>
        ThunderDmg = 223,

        /// <summary>
        /// 圣光伤害
        /// </summary>
        LightDmg = 224,

        /// <summary>
        /// 暗伤
        /// </summary>
        DarkDmg = 225,

        /// <summary>
        /// 自然伤害
        /// </summary>
        PoisonDmg = 226,

        /// <summary>
        /// 元素炮
        /// </summary>
        RandElementDmg = 227,

        /// <summary>
        /// 火焚
        /// </summary>
        FirePnt = 231,

        /// <summary>
        /// 流体穿透
        /// </summary>
        IcePnt = 232,

        /// <summary>
        /// 电磁穿透
        /// </summary>
        ThunderPnt = 233,

        /// <summary>
        /// 圣光穿透
        /// </summary>
        LightPnt = 234,

        /// <summary>
        /// 暗穿
        /// </summary>
        DarkPnt = 235,

        /// <summary>
        /// 自然穿透
        /// </summary>
        PoisonPnt = 236,

        /// <summary>
        /// 元素杀
        /// </summary>
        RandElementPnt = 237,

        /// <summary>
        /// 火抗
        /// </summary>
        FireResis = 261,

        /// <summary>
        /// 流体抗性
        /// </summary>
        IceResis = 262,

        /// <summary>
        /// 电磁抗性
        /// </summary>
        ThunderResis = 263,

        /// <summary>
        /// 圣光抗性
        /// </summary>
        LightResis = 264,

        /// <summary>
        /// 暗抗
        /// </summary>
        DarkResis = 265,

        /// <summary>
        /// 自然抗性
        /// </summary>
        PoisonResis = 266,

        /// <summary>
        /// 元素甲
        /// </summary>
        RandElementResis = 267,

        /// <summary>
        /// 治疗强度
        /// </summary>
        HealBonus = 330,

        /// <summary>
        /// 被治疗强度
        /// </summary>
        HealedBonus = 360,

        /// <summary>
        /// debuff的持续时间
        /// </summary>
        BuffHitDurationBonus = 400,

        /// <summary>
        /// 获得buff的持续时间
        /// </summary>
        BuffGetDurationBonus = 405,

        /// <summary>
        /// 对敌方施加的debuff的持续时间
        /// </summary>
        DebuffHitDurationBonus = 410,
    }

}
