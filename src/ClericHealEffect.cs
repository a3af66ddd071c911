/// <summary>
/// Heal over time whose per-second amount is computed at construction from the target's base Hp and
/// the owner's spell attack and light damage, then multiplied by the stack count.
/// </summary>
public class ClericHealEffect : HealOverTimeBuff
{
    private float _healPerSecond;

    public ClericHealEffect(cfg.Fighter.BuffDetail detail, FighterEntity target, FighterEntity owner, float duration) : base(detail, target, owner, duration)
    {
        _healPerSecond = CalculateHealPerSecond();
    }

    protected override float CalculateHealPerSecond()
    {
        if (Detail.Mutiplier.Count != 3)
        {
            throw new System.ArgumentException("Cleric Heal buff multipliers is not equal to 3: " + Detail.Mutiplier.Count);
        }

        // Example: multipliers [0.05, 0.5, 1], target Hp 1000, ApAtt 100 and LightDmg 0.2 give 50
        // + 50 * 1.2 = 110. A missing MinNum adds 0, and two stacks give 220.
        float healValue = Detail.Mutiplier[0] * Target.BaseStat.GetAttribute(cfg.Fighter.StatisticType.Hp)
            + Detail.Mutiplier[1] * Owner.BaseStat.GetAttribute(cfg.Fighter.StatisticType.ApAtt)
            * (1f + Detail.Mutiplier[2] * Owner.BaseStat.GetAttribute(cfg.Fighter.StatisticType.LightDmg));

        float minNum = Detail.MinNum.Count > 0 ? Detail.MinNum[0] : 0f;
        
        return (healValue + minNum) * StackCount;
    }  
}
