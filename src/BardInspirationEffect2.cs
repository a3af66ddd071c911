/// <summary>
/// Builds, once at construction, a table of per-stat bonuses for the target. Each bonus is the
/// configured minimum times the target's base value of that stat, plus a flat term from the owner's
/// spell attack and light damage divided by 200.
/// </summary>
public class BardInspirationEffect2 : StatAdjustBuff
{
    System.Collections.Generic.Dictionary<cfg.Fighter.StatisticType, float> _buffStat = new();
    public BardInspirationEffect2(cfg.Fighter.BuffDetail detail, FighterEntity target, FighterEntity owner, float duration) : base(detail, target, owner, duration)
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
            // Example: ApAttack 200 and LightDamage 0.5 give 200 / 200 * 1.5 * 0.01 = 0.015. It is
            // the same for every stat and is not scaled by stackCount.
            float apValue = (float)(owner.BaseStat.ApAttack / 200f * (1f + owner.BaseStat.LightDamage) * 0.01);
            float result = baseValue * Target.BaseStat.GetAttribute(statType) * stackCount + apValue;
            buffStat.Add(statType, result);
        }
        return buffStat;
    }
}
