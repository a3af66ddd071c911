/// <summary>
/// One-shot mana drain: Apply plays the effect and lowers the target's mana by a fraction of its
/// current max mana. Remove only returns the effect, so the drained mana is not given back.
/// </summary>
public class MinusEnergyBuff : IBuffEffect
{
    private UnityEngine.GameObject _fx;
    public int BuffId => Detail.IdBuff;
    public cfg.Fighter.BuffDetail Detail { get; }
    public FighterEntity Target { get; }
    public FighterEntity Owner { get; }
    public System.Collections.Generic.List<string> Tags { get; }
    public int StackCount { get; set; }
    public float Duration { get; set; }
    public float MinusPercent { get; set; }

    public MinusEnergyBuff(cfg.Fighter.BuffDetail detail, FighterEntity target, FighterEntity owner, float duration)
    {
        Detail = detail;
        Target = target;
        Owner = owner;
        Duration = duration;
        StackCount = 1;
        // Mutiplier[0] is read unchecked, so an empty list throws here.
        MinusPercent = detail.Mutiplier[0];
    }
    public virtual void Apply()
    {
        _fx = FxManager.Instance.PlayEffect(Detail.FxPath, Target);
        // Example: Mana 80, MaxMana 100 and MinusPercent 0.3 set mana to 50.
        Target.SetMp(Target.Mana - Target.CurStat.MaxMana * MinusPercent);
    }

    public void Remove()
    {
        FxManager.Instance.ReturnEffect(_fx);
        OnBuffRemove();
    }

    public bool Update(float deltaTime)
    {
        return false;
    }

    /// <summary>
    /// Stacking is refused and StackCount stays 1.
    /// </summary>
    public bool Stack(int stackCount)
    {
        return false;
    }

    protected virtual void OnBuffRemove()
    {
    }
}
