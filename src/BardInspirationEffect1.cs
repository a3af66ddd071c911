/// <summary>
/// Builds, once at construction, a table mapping each configured stat to a bonus. Each bonus is the
/// configured minimum times the target's own base value of that stat, plus a flat term taken from
/// the owner's spell attack and light damage.
/// </summary>
public class BardInspirationEffect1 : StatAdjustBuff
{
    System.Collections.Generic.Dictionary<cfg.Fighter.StatisticType, float> _buffStat = new();
    public BardInspirationEffect1(cfg.Fighter.BuffDetail detail, FighterEntity target, FighterEntity owner, float duration) : base(detail, target, owner, duration)  
    {
        _buffStat = CreateBuffStat(owner);
    }
    private System.Collections.Generic.Dictionary<cfg.Fighter.StatisticType, float> CreateBuffStat(FighterEntity owner, int stackCount = 1)
    {
        System.Collections.Generic.Dictionary<cfg.Fighter.StatisticType, float> buffStat = new();
        // If a stat is listed twice in PropertyStat, Add throws and construction fails.
        for (int i = 0; i < Detail.PropertyStat.Count; i++)
        {
            cfg.Fighter.StatisticType statType = (cfg.Fighter.StatisticType)Detail.PropertyStat[i];
            float baseValue = Detail.MinNum.Count > i ? Detail.MinNum[i] : 0f;
            // Example: ApAttack 200 and LightDamage 0.5 give 200 / 100 * 1.5 * 0.01 = 0.03. That
            // flat amount is added to every listed stat and is not multiplied by stackCount.
            float apValue = (float)(owner.BaseStat.ApAttack / 100f * (1f + owner.BaseStat.LightDamage) * 0.01);
            float result = baseValue * Target.BaseStat.GetAttribute(statType) * stackCount + apValue;
            buffStat.Add(statType, result);
        }
        return buffStat;
    }
}
