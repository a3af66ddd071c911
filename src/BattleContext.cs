using System.Linq;

/// <summary>
/// 单条伤害记录（含暴击分离数据）
/// </summary>
public struct DamageEntry
{
    public DamageSourceType Type;
    public float Value;           // 含暴击的值
    public float ValueNoCrit;     // 不含暴击的基础值

    public DamageEntry(DamageSourceType type, float value, float valueNoCrit = 0f)
    {
        Type = type;
        Value = value;
        ValueNoCrit = valueNoCrit;
    }
}

/// <summary>
/// 伤害分类明细（混合伤害架构：DamageBreakdown 为唯一真相源）
/// </summary>
public struct DamageBreakdown
{
    /// <summary>
    /// 各类伤害条目
    /// </summary>
    public System.Collections.Generic.List<DamageEntry> Damages;

    /// <summary>
    /// 是否暴击
    /// </summary>
    public bool IsCritical;

    /// <summary>
    /// 总伤害（计算属性）
    /// </summary>
    public float TotalDamage => Damages?.Sum(x => x.Value) ?? 0f;

    /// <summary>
    /// 总伤害（不含暴击，计算属性）
    /// </summary>
    public float TotalDamageNoCrit => Damages?.Sum(x => x.ValueNoCrit) ?? 0f;

    /// <summary>
    /// 是否为混合伤害（有多种伤害类型）
    /// </summary>
    public bool HasMultipleTypes => Damages != null && Damages.Count > 1;

    /// <summary>
    /// 主要伤害类型（伤害值最高的那种）
    /// </summary>
    public DamageSourceType MainType
    {
        get
        {
            // An empty breakdown reports Physical as its main type.
            if (Damages == null || Damages.Count == 0) return DamageSourceType.Physical;
            // On a tie, OrderByDescending is stable, so the earliest added entry wins.
            return Damages.OrderByDescending(x => x.Value).First().Type;
        }
    }

    public DamageBreakdown(bool isCritical = false)
    {
        Damages = new System.Collections.Generic.List<DamageEntry>();
        IsCritical = isCritical;
    }

    /// <summary>
    /// 添加伤害到指定类型（无暴击时使用）
    /// </summary>
    public void AddDamage(DamageSourceType type, float damage)
    {
        if (Damages == null)
            Damages = new System.Collections.Generic.List<DamageEntry>();

        Damages.Add(new DamageEntry(type, damage, damage));
    }

    /// <summary>
    /// 添加带暴击的伤害（含和不含暴击两份数据）
    /// </summary>
    public void AddDamageWithCrit(DamageSourceType type, float damage, float damageNoCrit)
    {
        if (Damages == null)
            Damages = new System.Collections.Generic.List<DamageEntry>();

        Damages.Add(new DamageEntry(type, damage, damageNoCrit));
    }

    /// <summary>
    /// 获取指定类型的伤害
    /// </summary>
    public float GetDamage(DamageSourceType type)
    {
        if (Damages == null) return 0f;
        return Damages.Where(x => x.Type == type).Sum(x => x.Value);
    }

    /// <summary>
    /// 获取指定类型的不含暴击伤害
    /// </summary>
    public float GetDamageNoCrit(DamageSourceType type)
    {
        if (Damages == null) return 0f;
        return Damages.Where(x => x.Type == type).Sum(x => x.ValueNoCrit);
    }

    /// <summary>
    /// 应用护盾抵消（按比例减少各类伤害，含/不含暴击同步扣减）
    /// </summary>
    /// <returns>剩余护盾量</returns>
    public float ApplyShield(float shieldAmount)
    {
        float total = TotalDamage;
        // With no damage, the shield is returned untouched.
        if (total <= 0) return shieldAmount;

        float absorbed = 0f;
        // The ratio is capped at 1, so a shield larger than the damage only absorbs the total. For
        // example, shield 30 against damage 60 gives ratio 0.5, so 30 is absorbed and 0 returned.
        float ratio = System.Math.Min(shieldAmount / total, 1f);

        for (int i = 0; i < Damages.Count; i++)
        {
            float reduce = Damages[i].Value * ratio;
            float newValue = System.Math.Max(0f, Damages[i].Value - reduce);
            // The no-crit value is reduced by the same absolute amount as the crit value, not by
            // the ratio, and clamped at 0.
            float newValueNoCrit = System.Math.Max(0f, Damages[i].ValueNoCrit - reduce);
            Damages[i] = new DamageEntry(Damages[i].Type, newValue, newValueNoCrit);
            absorbed += reduce;
        }

        return shieldAmount - absorbed;
    }

    /// <summary>
    /// 移除暴击加成（部分技能免疫暴击时调用）
    /// </summary>
    public void RemoveCritBonus()
    {
        if (Damages == null) return;
        for (int i = 0; i < Damages.Count; i++)
            Damages[i] = new DamageEntry(Damages[i].Type, Damages[i].ValueNoCrit, Damages[i].ValueNoCrit);
    }

    /// <summary>
    /// 应用穿透（按比例削减所有类型伤害，同时削减 ValueNoCrit）
    /// </summary>
    public void ApplyPenetration(float penMinus)
    {
        if (Damages == null) return;
        // penMinus is a fraction: 0.2 scales every entry by 0.8. Values above 1 would flip the
        // sign.
        float factor = 1f - penMinus;
        for (int i = 0; i < Damages.Count; i++)
            Damages[i] = new DamageEntry(Damages[i].Type, Damages[i].Value * factor, Damages[i].ValueNoCrit * factor);
    }
}
/// <summary>
/// 伤害计算参数
/// </summary>
public struct HitParam
{
    #region 攻击方信息

    /// <summary>
    /// 伤害明细（必需，混合伤害架构主数据）
    /// 未赋值时会导致伤害为 0
    /// </summary>
    public DamageBreakdown DamageBreakdown;

    /// <summary>
    /// 是否暴击
    /// 默认 false
    /// </summary>
    public bool IsCritical;

    /// <summary>
    /// 是否为技能伤害
    /// true=技能伤害，false=普通攻击伤害
    /// 默认 false，用于区分伤害类型
    /// </summary>
    public bool IsAbility;

    /// <summary>
    /// 命中时间戳（可选，用于统计和动画时序）
    /// 默认 0
    /// </summary>
    public int HitFrame;

    /// <summary>
    /// 吸血百分比（可选，用于计算生命偷取）
    /// 默认 0
    /// 范围：0.0f-1.0f（0%-100%）
    /// </summary>
    public float BloodStealPercent;

    #endregion

    #region 目标方信息

    /// <summary>
    /// 攻击者实体（可选，用于击退方向计算）
    /// 默认 null，不应用击退效果
    /// </summary>
    public FighterEntity Attacker;

    /// <summary>
    /// 受击方实体（可选，用于战报统计）
    /// 默认 null
    /// </summary>
    public FighterEntity Receiver;

    /// <summary>
    /// 是否忽略击退效果（可选，用于特定技能）
    /// 默认 false，应用击退效果
    /// true=不产生击退，受击方位置不变
    /// </summary>
    public bool IgnoreKnockBack;

    /// <summary>
    /// 是否忽略受击时效果（可选，用于特定技能）
    /// 默认 false，应用受击时事件（如反弹、转移等被动）
    /// true=绕过 PassiveManager.OnHitPass，直接处理伤害
    /// </summary>
    public bool IgnoreOnHitPass;

    /// <summary>
    /// 是否为远程攻击（可选，用于计算呼吸伤害）
    /// 默认 false
    /// </summary>
    public bool IsLongRange;

    /// <summary>
    /// 是否为额外攻击（无人机、神殿守卫等后续附加攻击）
    /// 默认 false
    /// </summary>
    public bool IsExtraAttack;

    /// <summary>
    /// 击退方向（可选，用于 IgnoreKnockBack=false 时）
    /// 默认 Vector2.zero，使用 Attacker 和 Receiver 的位置计算方向
    /// </summary>
    public UnityEngine.Vector2 KnockBackDirection;

    #endregion

    #region 构造函数

    /// <summary>
    /// 构造函数（所有字段取默认值，伤害明细需另行赋值）
    /// </summary>
    public HitParam(float damage)
    {
        // The damage argument is not stored; the breakdown must be filled separately, or the hit
        // deals 0.
        DamageBreakdown = default;
        IsCritical = false;
        HitFrame = 0;
        Attacker = null;
        IsLongRange = false;
        IsAbility = false;
        IgnoreKnockBack = false;
        IgnoreOnHitPass = false;
        KnockBackDirection = UnityEngine.Vector2.zero;
        IsExtraAttack = false;
        Receiver = null;
        BloodStealPercent = 0f;
    }

    #endregion
}
