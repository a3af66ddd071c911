namespace cfg.Passive
{
    /// <summary>
    /// None is 0, meaning no trigger. The OnCalculate entries 4 to 6 fire on the side that starts
    /// the attack. Entries 19 to 21 are their counterparts for the defending side, so a passive has
    /// to pick the side that matches its effect.
    /// </summary>
    public enum PassiveTrigger
    {
        None = 0,

        OnBattleStart = 1,

        OnBattleEnd = 2,

        OnDeath = 3,

        /// <summary>
        /// 计算任意攻击时（发起方）
        /// </summary>
        OnCalculateAnyAttack = 4,

        /// <summary>
        /// 计算普攻攻击时（发起方）
        /// </summary>
        OnCalculateAttack = 5,

        /// <summary>
        /// 计算技能攻击时（发起方）
        /// </summary>
        OnCalculateAbility = 6,

        /// <summary>
        /// 首次命中目标时（发起方）
        /// </summary>
        OnAnyAttackFirstHitTarget = 7,

        /// <summary>
        /// 普攻首次命中目标时（发起方）
        /// </summary>
        OnAttackFirstHitTarget = 8,

        /// <summary>
        /// 技能首次命中目标时（发起方）
        /// </summary>
        OnAbilityFirstHitTarget = 9,

        /// <summary>
        /// 生命发生改变时
        /// </summary>
        OnHpChanged = 10,

        /// <summary>
        /// 施法攻击时（普攻/技能）
        /// </summary>
        OnCastingAttack = 11,

        /// <summary>
        /// 施法技能时
        /// </summary>
        OnCastingAbility = 12,

        /// <summary>
        /// 根据被动触发总计时长
        /// </summary>
        OnTimeRange = 13,

        /// <summary>
        /// 击杀目标时
        /// </summary>
        OnKill = 14,

        /// <summary>
        /// 助攻击杀目标时
        /// </summary>
        OnAssistKill = 15,

        /// <summary>
        /// 受到任意命中时
        /// </summary>
        OnGetAnyHit = 16,

        /// <summary>
        /// 受到来自普通攻击时
        /// </summary>
        OnGetAttackHit = 17,

        /// <summary>
        /// 受到来自技能时
        /// </summary>
        OnGetAbilityHit = 18,

        /// <summary>
        /// 受到任意命中时（防守方）
        /// </summary>
        OnCalculateAnyHit = 19,

        /// <summary>
        /// 受到来自普通攻击时（防守方）
        /// </summary>
        OnCalculateAttackHit = 20,

        /// <summary>
        /// 受到来自技能时（防守方）
        /// </summary>
        OnCalculateAbilityHit = 21,

        /// <summary>
        /// 受到暴击时
        /// </summary>
        OnDamageHitCritical = 22,

        /// <summary>
        /// 受到暴击攻击时
        /// </summary>
        OnDamageAttackHitCritical = 23,

        /// <summary>
        /// 每次普通攻击受到伤害
        /// </summary>
        OnEveryAttackTick = 24,

        /// <summary>
        /// 每次技能攻击受到伤害
        /// </summary>
        OnEveryAbilityTick = 25,

        /// <summary>
        /// 闪避时
        /// </summary>
        OnGetHitMiss = 26,

        /// <summary>
        /// 每次普通攻击攻击目标时
        /// </summary>
        OnEveryAnyAttackHit = 27,

        /// <summary>
        /// 每次体积发生改变时
        /// </summary>
        OnVolumeChange = 28,

        /// <summary>
        /// 受到的普攻/技能首次暴击时             
        /// </summary>
        OnGetDamageHitCritical = 29,

        /// <summary>
        /// 前摇释放技能前
        /// </summary>
        OnPreCastingAbility = 30,
    }

    /// <summary>
    /// Tick stacking either counts every tick or only the first tick. Entries 3 and 4 narrow this
    /// further to repeated hits on the same target.
    /// </summary>
    public enum StackType
    {
        NoStack = 0,

        StackEveryTick = 1,

        StackFirstTick = 2,

        StackSameTargetEveryTick = 3,

        StackSameTargetFirstTick = 4,
    }

}
