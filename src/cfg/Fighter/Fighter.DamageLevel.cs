namespace cfg.Fighter
{
    /// <summary>
    /// 伤害类型
    /// </summary>
    public enum DamageType
    {
        /// <summary>
        /// 物理
        /// </summary>
        Physics = 1,

        /// <summary>
        /// 火
        /// </summary>
        Fire = 2,

        /// <summary>
        /// 流体
        /// </summary>
        Ice = 3,

        /// <summary>
        /// 电磁
        /// </summary>
        Thunder = 4,

        /// <summary>
        /// 圣
        /// </summary>
        Light = 5,

        /// <summary>
        /// 暗
        /// </summary>
        Dark = 6,

        /// <summary>
        /// 自然
        /// </summary>
        Poison = 7,

        /// <summary>
        /// 治疗
        /// </summary>
        Heal = 8,
    }

}
