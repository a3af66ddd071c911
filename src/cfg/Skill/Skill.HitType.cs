namespace cfg.Skill
{
    /// <summary>
    /// Numbering starts at 1, so the zero value is not a valid hit type.
    /// </summary>
    public enum HitType
    {
        /// <summary>
        /// 选中目标数
        /// </summary>
        NumberTarget = 1,

        /// <summary>
        /// AOE(Projectile扩散）
        /// </summary>
        Aoe = 2,
    }

}
