/// <summary>
/// Sizes a shield at construction from the owner's base spell attack and light damage plus a flat
/// minimum. It then scales it by the owner's current heal bonus and the target's current healed
/// bonus; exactly two multipliers are required.
/// </summary>
public class TemplarBuffEffect : ShieldBuff
{
    public TemplarBuffEffect(cfg.Fighter.BuffDetail detail, FighterEntity target, FighterEntity owner, float duration) : base(detail, target, owner, duration)
    {
        if (Detail.Mutiplier.Count != 2)
        {
            throw new System.ArgumentException("Templar buff multipliers is not equal to 2: " + Detail.Mutiplier.Count);
        }

        // Example: multipliers [0.5, 100], ApAtt 200, LightDmg 0.3 and minimum 20 give 150. With
        // HealBonus 0.1 and HealedBonus 0 that becomes 165.
        ShieldAmount = Detail.Mutiplier[0] * Owner.BaseStat.GetAttribute(cfg.Fighter.StatisticType.ApAtt)
            + Detail.Mutiplier[1] * Owner.BaseStat.GetAttribute(cfg.Fighter.StatisticType.LightDmg);
        ShieldAmount += Detail.MinNum.Count > 0 ? Detail.MinNum[0] : 0f;
        ShieldAmount *= 1f + owner.CurStat.HealBonus;
        ShieldAmount *= 1f + target.CurStat.HealedBonus;
    }
}
