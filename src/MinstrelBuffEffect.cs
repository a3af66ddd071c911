/// <summary>
/// Fills the inherited stat table at construction with per-stat bonuses. Each bonus is the
/// configured minimum plus a multiplier times the owner's light damage, all scaled by the target's
/// own base value of that stat.
/// </summary>
public class MinstrelBuffEffect : StatAdjustBuff
{
    public MinstrelBuffEffect(cfg.Fighter.BuffDetail detail, FighterEntity target, FighterEntity owner, float duration) : base(detail, target, owner, duration)
    {
        _buffStat = CreateBuffStat(owner);
    }
    private System.Collections.Generic.Dictionary<cfg.Fighter.StatisticType, float> CreateBuffStat(FighterEntity owner, int stackCount = 1)
    {
        System.Collections.Generic.Dictionary<cfg.Fighter.StatisticType, float> buffStat = new();
        for (int i = 0; i < Detail.PropertyStat.Count; i++)
        {
            cfg.Fighter.StatisticType statType = (cfg.Fighter.StatisticType)Detail.PropertyStat[i];
            float baseValue = Detail.MinNum.Count > i ? Detail.MinNum[i] : 0f;
            float apValue = Detail.Mutiplier.Count > i ? Detail.Mutiplier[i] * owner.BaseStat.LightDamage : 0f;
            // Example: minimum 0.1, multiplier 0.2, LightDamage 0.5 and target base 100 give (0.1
            // + 0.1) * 100 = 20.
            float result = (baseValue + apValue) * Target.BaseStat.GetAttribute(statType) * stackCount;
            buffStat.Add(statType, result);
        }
        return buffStat;
    }
}
