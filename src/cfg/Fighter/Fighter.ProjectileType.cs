/*
 * Lists projectile kinds as explicit values running from 1 to 75 with no gaps and no zero member,
 * so default(ProjectileType) matches no named kind. Character variants such as FireBall_FireCaster
 * get a fresh number rather than one derived from the base kind, so a variant's base can be found
 * only by name, not by arithmetic.
 */
namespace cfg.Fighter
{
    /// <summary>
    /// 子弹Projectile类型
    /// </summary>
    public enum ProjectileType
    {
        WoodenArrow = 1,

        FireBall = 2,

        FastArrow = 3,

        /// <summary>
        /// 炎爆（耀眼光球消失时爆发的火焰破片）
        /// </summary>
        FireBallBlast = 4,

        PosionDagger = 5,

        SwordBlast = 6,

        SwordBlastEx = 7,

        /// <summary>
        /// 金色之手
        /// </summary>
        GoldHand = 8,

        /// <summary>
        /// 流体短枪（蓝环）
        /// </summary>
        IceShard = 9,

        /// <summary>
        /// 流体陨落（蓝环消失产物）
        /// </summary>
        IceFall = 10,

        QuickArrow = 11,

        Bullet = 12,

        FireBullet = 13,

        Note = 14,

        /// <summary>
        /// 炎爆（耀眼光球消失时爆发的火焰破片）
        /// </summary>
        FireBallBlast_FireCaster = 15,

        FireBall_FireCaster = 16,

        /// <summary>
        /// 暗炎爆球
        /// </summary>
        FireBall_BlazeWarlock = 17,

        /// <summary>
        /// 火焰Fall
        /// </summary>
        FireFall = 18,

        /// <summary>
        /// 长矛
        /// </summary>
        Spear = 19,

        /// <summary>
        /// WoodenArrow variants are spread out: Shooter is 20, Hunter 26, Scout 28, Marksman 41 and
        /// Pursuer 45, while the base WoodenArrow is 1.
        /// </summary>
        WoodenArrow_Shooter = 20,

        FastArrow_Shooter = 21,

        IceShard_IceMage = 22,

        IceShard_IceMage_S = 23,

        /// <summary>
        /// 葫芦弹
        /// </summary>
        Bullet_QuickDraw = 24,

        /// <summary>
        /// 虚弱弹
        /// </summary>
        WeakenBullet = 25,

        WoodenArrow_Hunter = 26,

        ArrowRain = 27,

        WoodenArrow_Scout = 28,

        QuickArrow_Scout = 29,

        Note_Minstrel = 30,

        WarlordSprint = 31,

        PoisonBottle = 32,

        Dart = 33,

        CursedArrow = 34,

        DarkArrow = 35,

        FireBall_InfernoWizard = 36,

        Dart_Poison = 37,

        Templar_Cross = 38,

        GunMasterBullet = 39,

        PopeBullet = 40,

        WoodenArrow_Marksman = 41,

        QuickArrow_Marksman = 42,

        Windrider_Arrow = 43,

        Windrider_SkillArrow = 44,

        WoodenArrow_Pursuer = 45,

        ReaperPact_Arrow = 46,

        /// <summary>
        /// Note5 is 47, while Note is 14 and Note_Minstrel is 30; the digit in the name is not the
        /// value.
        /// </summary>
        Note5 = 47,

        BlademasterSprint = 48,

        MusketeerBullet = 49,

        PirateCannon = 50,

        /// <summary>
        /// 小型火球（贴地）
        /// </summary>
        Hellmage_Fireball = 51,

        Strangler_Bullet = 52,

        /// <summary>
        /// 火球+（更快的贴地飞行速度）
        /// </summary>
        Hellmage_FireballPlus = 53,

        // 音契琴神
        Virtuoso_Note1 = 54,

        /// <summary>
        /// Virtuoso_Note1 to Virtuoso_Note3 take 54, 55 and 56, and the ShadowDancer daggers take
        /// 57 to 59, so suffix n equals the run's first value plus n minus one only inside each
        /// run.
        /// </summary>
        Virtuoso_Note2 = 55,

        Virtuoso_Note3 = 56,

        ShadowDancer_Dagger1 = 57,

        ShadowDancer_Dagger2 = 58,

        ShadowDancer_Dagger3 = 59,

        PoisonVial = 60,

        Phantom_Bullet = 61,

        /// <summary>
        /// 寒冰魔爪
        /// </summary>
        IceShard_IcebeardAchmage = 62,

        IceRoad = 63,

        IceSpearFall = 64,

        Deadeye_Arrow = 65,

        /// <summary>
        /// 高亮白色箭
        /// </summary>
        Deadeye_ArrowMax = 66,

        SwordBlast_HighElf = 67,

        DrakonBullet = 68,

        Ouruoboros_Drag = 69,

        DarkArrow_Lolthian = 70,

        ElfLord_Skill = 71,

        /// <summary>
        /// Values stay explicit up to Poop = 75, so a member added at the end must take 76 to avoid
        /// sharing a number.
        /// </summary>
        SwordBlastEx_King = 72,

        /// <summary>
        /// 圣光飞矢
        /// </summary>
        LuminBlast = 73,

        /// <summary>
        /// 圣光飞环
        /// </summary>
        LuminBlastEx = 74,

        /// <summary>
        /// 转悠
        /// </summary>
        Poop = 75,
    }

}
