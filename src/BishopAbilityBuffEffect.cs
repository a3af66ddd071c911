/// <summary>
/// Grants the target a shield plus flat physical and spell defence boosts, both sized at
/// construction from the owner's spell attack and light damage. Apply adds the defence boosts after
/// the base shield is applied. OnShieldBreak subtracts exactly those amounts and empties the table,
/// so a repeated break removes nothing more.
/// </summary>
public class BishopAbilityBuffEffect : ShieldBuff
{
    private System.Collections.Generic.Dictionary<cfg.Fighter.StatisticType, float> _buffStat = new();
    public BishopAbilityBuffEffect(cfg.Fighter.BuffDetail detail, FighterEntity target, FighterEntity owner, float duration) : base(detail, target, owner, duration)
    {
        if (Detail.Mutiplier.Count != 4)
        {
            throw new System.ArgumentException("Bishop buff multipliers is not equal to 4: " + Detail.Mutiplier.Count);
        }

        // Example: multipliers [2, 0.5, ...], ApAtt 100 and LightDmg 0.4 give 2 * 100 * (1 + 0.2)
        // = 240, then MinNum[0] is added if present.
        ShieldAmount = Detail.Mutiplier[0] * Owner.BaseStat.GetAttribute(cfg.Fighter.StatisticType.ApAtt)
            * (1f + Detail.Mutiplier[1] * Owner.BaseStat.GetAttribute(cfg.Fighter.StatisticType.LightDmg));
        ShieldAmount += Detail.MinNum.Count > 0 ? Detail.MinNum[0] : 0f;

        FighterStat.CreateStat();
        // Example: Mutiplier[2] 0.2, Mutiplier[3] 0.5, LightDmg 0.4 and no MinNum[1] give 0.2 *
        // 1.2 = 0.24, so a target PhyDef of 50 gains 12.
        float mult = Detail.Mutiplier[2] * (1 + Detail.Mutiplier[3] * Owner.BaseStat.GetAttribute(cfg.Fighter.StatisticType.LightDmg));
        mult += Detail.MinNum.Count > 1 ? Detail.MinNum[1] : 0f;
        _buffStat.Add(cfg.Fighter.StatisticType.PhyDef, mult * Target.BaseStat.GetAttribute(cfg.Fighter.StatisticType.PhyDef));
        _buffStat.Add(cfg.Fighter.StatisticType.ApDef, mult * Target.BaseStat.GetAttribute(cfg.Fighter.StatisticType.ApDef));
    }

    public override void Apply()
    {
        base.Apply();
        foreach (var buff in _buffStat)
            Target.AddBuffBoost(buff.Key, buff.Value);
    }

    protected override void OnShieldBreak()
    {
        base.OnShieldBreak();
        foreach (var buff in _buffStat)
            Target.RemoveBuffBoost(buff.Key, buff.Value);
        ShieldAmount = 0f;
        _buffStat.Clear();
    }
}
