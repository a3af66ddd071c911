namespace cfg.Fighter
{
    /// <summary>
    /// 技巧分类
    /// </summary>
    public enum SpellCategory
    {
        /// <summary>
        /// 攻击
        /// </summary>
        Damage = 1,

        /// <summary>
        /// 治疗
        /// </summary>
        Heal = 2,

        /// <summary>
        /// 强化
        /// </summary>
        Buff = 3,

        /// <summary>
        /// 侵蚀
        /// </summary>
        Debuff = 4,

        /// <summary>
        /// 位移
        /// </summary>
        Movement = 5,

        /// <summary>
        /// The categories run from 1 to 6 with no zero entry, so a field left at the default zero
        /// does not name any category.
        /// </summary>
        Summon = 6,
    }

}
