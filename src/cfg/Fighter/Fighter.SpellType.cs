namespace cfg.Fighter
{
    /// <summary>
    /// Spells 1 to 6 form the base set. From 7 onward the names mostly append a class name to a
    /// base spell, such as Strike_Cleric, and each of those is its own id. Entries cannot be
    /// renumbered without changing what existing table rows refer to.
    /// </summary>
    public enum SpellType
    {
        /// <summary>
        /// 雷击
        /// </summary>
        Strike = 1,

        /// <summary>
        /// 治疗术
        /// </summary>
        Heal = 2,

        /// <summary>
        /// 寒冰波
        /// </summary>
        IceBlast = 3,

        /// <summary>
        /// 藤蔓索
        /// </summary>
        Vine = 4,

        /// <summary>
        /// 冰刺术
        /// </summary>
        Spikes = 5,

        /// <summary>
        /// 恶魔爪
        /// </summary>
        DemonClaw = 6,

        // 20240909-以下从7开始
        /// <summary>
        /// 雷震子
        /// </summary>
        Strike_Cleric = 7,

        /// <summary>
        /// 雷神之怒
        /// </summary>
        Strike_Bishop = 8,

        /// <summary>
        /// 召唤兽术：死亡云拳
        /// </summary>
        DemonClaw_Summoner = 9,

        /// <summary>
        /// 送葬雷震斩
        /// </summary>
        ThunderStrike = 10,

        /// <summary>
        /// 爆裂烈焰箭
        /// </summary>
        ArrowRain_End = 11,

        /// <summary>
        /// 死亡藤蔓索
        /// </summary>
        HugeVine = 12,

        /// <summary>
        /// 地裂岩脊术
        /// </summary>
        RockFall = 13,

        /// <summary>
        /// 契约·喷流拳
        /// </summary>
        DemonClaw_Pactbearer = 14,

        /// <summary>
        /// 魔法爆轰
        /// </summary>
        HellExplosion = 15,

        Nightlord_Strike = 16,
    }

}
