namespace cfg.Fighter
{
    /// <summary>
    /// 职业/角色类型
    /// </summary>
    public enum CharacterTypes
    {
        /// <summary>
        /// None is the only zero value. The other classes are numbered as a three-digit code, such
        /// as 101, 112, 122, where the hundreds digit groups a family and the remaining digits
        /// place a line and a tier within it.
        /// </summary>
        None = 0,



        /// <summary>
        /// 战士
        /// </summary>
        Warrior = 101,

        /// <summary>
        /// 斗士
        /// </summary>
        Fighter = 102,

        /// <summary>
        /// 勇士
        /// </summary>
        Champion = 103,

        /// <summary>
        /// 战斗领主
        /// </summary>
        Warlord = 104,

        /// <summary>
        /// 英灵
        /// </summary>
        Sparta = 105,

        /// <summary>
        /// 骑士
        /// </summary>
        Knight = 112,

        /// <summary>
        /// 圣骑士
        /// </summary>
        Paladin = 113,

        /// <summary>
        /// 审判者
        /// </summary>
        Templar = 114,

        /// <summary>
        /// 十字军
        /// </summary>
        Crusader = 115,

        /// <summary>
        /// 武道家
        /// </summary>
        Monk = 122,

        /// <summary>
        /// 少林武僧
        /// </summary>
        ShaolinMonk = 123,

        /// <summary>
        /// 方丈
        /// </summary>
        Abbot = 124,

        /// <summary>
        /// 武术宗师
        /// </summary>
        Grandmaster = 125,

        /// <summary>
        /// 魔法师
        /// </summary>
        Mage = 201,

        /// <summary>
        /// 火术师
        /// </summary>
        FireCaster = 202,

        /// <summary>
        /// 炽焰术士
        /// </summary>
        BlazeWarlock = 203,

        /// <summary>
        /// 业火巫师
        /// </summary>
        InfernoWizard = 204,

        /// <summary>
        /// 魔焰法师
        /// </summary>
        Hellmage = 205,

        /// <summary>
        /// 流术师
        /// </summary>
        IceMage = 212,

        /// <summary>
        /// 霜寒术士
        /// </summary>
        FrostSorcerer = 213,

        /// <summary>
        /// 冰须大法师
        /// </summary>
        IcebeardArchmage = 214,

        /// <summary>
        /// 零度术师
        /// </summary>
        ZeroBreaker = 215,

        /// <summary>
        /// 召唤师
        /// </summary>
        Summoner = 222,

        /// <summary>
        /// 死灵术士
        /// </summary>
        Necromancer = 223,

        /// <summary>
        /// 契约师
        /// </summary>
        Pactbearer = 224,

        /// <summary>
        /// 魂主
        /// </summary>
        ReaperPact = 225,

        /// <summary>
        /// 祭司
        /// </summary>
        Priest = 301,

        /// <summary>
        /// 牧师
        /// </summary>
        Cleric = 302,

        /// <summary>
        /// 主教
        /// </summary>
        Bishop = 303,

        /// <summary>
        /// 大主教
        /// </summary>
        Archbishop = 304,

        /// <summary>
        /// 教皇
        /// </summary>
        Pope = 305,

        /// <summary>
        /// 圣贤
        /// </summary>
        Sage = 312,

        /// <summary>
        /// 灵论家
        /// </summary>
        Savant = 313,

        /// <summary>
        /// 先见者
        /// </summary>
        Seer = 314,

        /// <summary>
        /// 审判官
        /// </summary>
        Judicator = 315,

        /// <summary>
        /// 诗人
        /// </summary>
        Bard = 322,

        /// <summary>
        /// 游苍旋律
        /// </summary>
        Minstrel = 323,

        /// <summary>
        /// 云游诗人
        /// </summary>
        WanderingMinstrel = 324,

        /// <summary>
        /// 音契琴神
        /// </summary>
        Virtuoso = 325,

        /// <summary>
        /// 弓箭手
        /// </summary>
        Archer = 401,

        /// <summary>
        /// 射击手
        /// </summary>
        Shooter = 402,

        /// <summary>
        /// 猎人
        /// </summary>
        Hunter = 403,

        /// <summary>
        /// 神射手
        /// </summary>
        Marksman = 404,

        /// <summary>
        /// 死神
        /// </summary>
        Deadeye = 405,

        /// <summary>
        /// 游侠
        /// </summary>
        Ranger = 412,

        /// <summary>
        /// 游侠
        /// </summary>
        Scout = 413,

        /// <summary>
        /// 追踪者
        /// </summary>
        Pursuer = 414,

        /// <summary>
        /// 疾风
        /// </summary>
        Windrider = 415,

        /// <summary>
        /// 枪手
        /// </summary>
        Gunner = 422,

        /// <summary>
        /// 快枪手
        /// </summary>
        Quickdraw = 423,

        /// <summary>
        /// 火枪手
        /// </summary>
        Musketeer = 424,

        /// <summary>
        /// 枪神
        /// </summary>
        GunMaster = 425,

        /// <summary>
        /// 盗贼
        /// </summary>
        Thief = 501,

        /// <summary>
        /// 义贼
        /// </summary>
        GentleRogue = 502,

        /// <summary>
        /// 罗宾汉
        /// </summary>
        Robin = 503,

        /// <summary>
        /// 妙手匠
        /// </summary>
        SilentArtisan = 504,

        /// <summary>
        /// 幽灵
        /// </summary>
        Phantom = 505,

        /// <summary>
        /// 剑客
        /// </summary>
        Swordsman = 512,

        /// <summary>
        /// 剑术家
        /// </summary>
        Swordfighter = 513,

        /// <summary>
        /// 剑豪
        /// </summary>
        Blademaster = 514,

        /// <summary>
        /// 剑圣
        /// </summary>
        Kenshin = 515,

        /// <summary>
        /// 忍者
        /// </summary>
        Ninja = 522,

        /// <summary>
        /// 忍术家
        /// </summary>
        KogaNinja = 523,

        /// <summary>
        /// 暗影刺客
        /// </summary>
        Shade = 524,

        /// <summary>
        /// 刃舞者
        /// </summary>
        ShadowDancer = 525,

        /// <summary>
        /// 兽族
        /// </summary>
        Orcish = 601,

        /// <summary>
        /// 掠夺者
        /// </summary>
        Reaver = 602,

        /// <summary>
        /// 狂战士
        /// </summary>
        Berserker = 603,

        /// <summary>
        /// 霸主
        /// </summary>
        Overlord = 604,

        /// <summary>
        /// 兽皇
        /// </summary>
        Emperor = 605,

        /// <summary>
        /// 龙裔
        /// </summary>
        Dragonborn = 612,

        /// <summary>
        /// 苍龙
        /// </summary>
        Wyrm = 613,

        /// <summary>
        /// 灵龙
        /// </summary>
        Drakon = 614,

        /// <summary>
        /// 衔尾蛇
        /// </summary>
        Ouroboros = 615,

        /// <summary>
        /// 冰巨人
        /// </summary>
        IceGiant = 622,

        /// <summary>
        /// 霜巨人
        /// </summary>
        FrostGiant = 623,

        /// <summary>
        /// 寒冰领主
        /// </summary>
        FrostLord = 624,

        /// <summary>
        /// 冰霜巨人
        /// </summary>
        Titan = 625,

        /// <summary>
        /// 精灵
        /// </summary>
        Elf = 701,

        /// <summary>
        /// 高等精灵
        /// </summary>
        HighElf = 702,

        /// <summary>
        /// 精灵领主
        /// </summary>
        ElfLord = 703,

        /// <summary>
        /// 精灵王
        /// </summary>
        ElfKing = 704,

        /// <summary>
        /// 圣光精灵
        /// </summary>
        Luminary = 705,

        /// <summary>
        /// 仙女
        /// </summary>
        Fairy = 712,

        /// <summary>
        /// 树人
        /// </summary>
        Treant = 713,

        /// <summary>
        /// 绞杀者
        /// </summary>
        Strangler = 714,

        /// <summary>
        /// 世界之树
        /// </summary>
        Worldroot = 715,

        /// <summary>
        /// 卓尔
        /// </summary>
        DarkElf = 722,

        /// <summary>
        /// 卓尔精灵
        /// </summary>
        Drow = 723,

        /// <summary>
        /// 夜天神
        /// </summary>
        Nightlord = 724,

        /// <summary>
        /// 蛛后
        /// </summary>
        Lolthian = 725,

        /// <summary>
        /// 武道教官
        /// </summary>
        Instructor = 1001,
    }

}
