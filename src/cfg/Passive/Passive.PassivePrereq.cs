namespace cfg.Passive
{
    /// <summary>
    /// Values start at 1. TargetHpLowerThanValue and TargetHpHigherThanValue compare against a
    /// threshold set in the data. TriggerInterval and LastTriggerTimeRange both depend on timing
    /// taken from the previous time the passive fired.
    /// </summary>
    public enum PassivePrereq
    {
        TriggerAmount = 1,

        RandomPercent = 2,

        TargetHasBuff = 3,

        TargetHasShield = 4,

        /// <summary>
        /// 队伍人数大于敌方
        /// </summary>
        TeamBiggerThanEnemy = 5,

        /// <summary>
        /// 队伍人数小于敌方
        /// </summary>
        TeamLessThanEnemy = 6,

        /// <summary>
        /// 生命值低于指定值
        /// </summary>
        TargetHpLowerThanValue = 7,

        /// <summary>
        /// 生命值高于指定值
        /// </summary>
        TargetHpHigherThanValue = 8,

        /// <summary>
        /// 触发间隔
        /// </summary>
        TriggerInterval = 9,

        /// <summary>
        /// 上次触发时间距现在间隔的秒数
        /// </summary>
        LastTriggerTimeRange = 10,

        /// <summary>
        /// 选择最后一次普攻/技能指向的目标
        /// </summary>
        LastTarget = 11,
    }

}
