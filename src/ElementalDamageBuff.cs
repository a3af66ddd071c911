/// <summary>
/// Adds per-element damage bonuses to the target for the buff's lifetime. The bonus table is built
/// at construction. Apply pushes it onto the target alongside a visual effect, and Remove takes
/// back the same stored amounts. Stack withdraws the current amounts, rebuilds the table for the
/// new stack count and reapplies it, so the target holds only one copy of this buff's bonus at a
/// time.
/// </summary>
public class ElementalDamageBuff : IBuffEffect
{
    private System.Collections.Generic.Dictionary<DamageSourceType, float> _elementalBonus;
    private UnityEngine.GameObject _fx;

    public int BuffId => Detail.IdBuff;
    public cfg.Fighter.BuffDetail Detail { get; }
    public FighterEntity Target { get; }
    public FighterEntity Owner { get; }
    public System.Collections.Generic.List<string> Tags { get; }
    public int StackCount { get; set; }
    public float Duration { get; set; }

    public ElementalDamageBuff(cfg.Fighter.BuffDetail detail, FighterEntity target, FighterEntity owner, float duration)
    {
        Detail = detail;
        Target = target;
        Owner = owner;
        Duration = duration;
        _elementalBonus = CreateElementalBonus();
        StackCount = 1;
    }

    public void Apply()
    {
        _fx = FxManager.Instance.PlayEffect(Detail.FxPath, Target);
        if (_elementalBonus == null)
            _elementalBonus = CreateElementalBonus();

        foreach (var boost in _elementalBonus)
            Target.AddElementalDamageBonus(boost.Key, boost.Value);
    }

    public void Remove()
    {
        FxManager.Instance.ReturnEffect(_fx);
        foreach (var boost in _elementalBonus)
            Target.RemoveElementalDamageBonus(boost.Key, boost.Value);

        OnBuffRemove();
    }

    public bool Update(float deltaTime)
    {
        return false;
    }

    /// <summary>
    /// The old amounts must be removed before _elementalBonus is replaced, because afterwards they
    /// could no longer be subtracted. The effect is returned here because Apply plays a fresh one.
    /// </summary>
    public bool Stack(int stackCount)
    {
        foreach (var boost in _elementalBonus)
            Target.RemoveElementalDamageBonus(boost.Key, boost.Value);

        StackCount = stackCount;
        _elementalBonus = CreateElementalBonus(StackCount);
        FxManager.Instance.ReturnEffect(_fx);
        Apply();
        return true;
    }

    /// <summary>
    /// Mutiplier is indexed without a length check, so it needs at least as many entries as
    /// PropertyStat. Example: minNum 0.1, multiplier 0.5, attribute 0.2 and three stacks give (0.1
    /// + 0.1) * 3 = 0.6.
    /// </summary>
    private System.Collections.Generic.Dictionary<DamageSourceType, float> CreateElementalBonus(int stackCount = 1)
    {
        System.Collections.Generic.Dictionary<DamageSourceType, float> elementalBonus = new();
        for (int i = 0; i < Detail.PropertyStat.Count; i++)
        {
            DamageSourceType damageSourceType = (DamageSourceType)Detail.PropertyStat[i];
            float minNum = Detail.MinNum.Count > i ? Detail.MinNum[i] : 0f;
            float multiplier = Detail.Mutiplier[i];
            float result = (minNum + multiplier * Target.BaseStat.GetAttribute((cfg.Fighter.StatisticType)damageSourceType)) * stackCount;
            elementalBonus.Add(damageSourceType, result);
        }
        return elementalBonus;
    }

    protected virtual void OnBuffRemove()
    {
    }
}
