/*
 * Changes the target's movement-speed percentage by an amount built from the config multiplier,
 * the owner's ice damage and the stack count.
 */
using System.Collections.Generic;
using cfg.Fighter;
using UnityEngine;

/// <summary>
/// 冰道 Debuff：按施加者冰伤加成调整目标移速，随层数叠加
/// </summary>
public class IceRoadDebuff : StatAdjustBuff
{
    private Dictionary<StatisticType, float> _buffStat;


    
    public IceRoadDebuff(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration)
        : base(detail, target, owner, duration)
    {
        _buffStat = CreateBuffStat(1);
    }
    
    public override Dictionary<StatisticType, float> CreateBuffStat(int stackCount=1)
    {
        var statsDict = new Dictionary<StatisticType, float>();

var movementSpeedRate = -Detail.Mutiplier[0]*(1+Owner.CurStat.GetAttribute(StatisticType.IceDmg)/20f);
// Example: Mutiplier[0] 0.1 and owner IceDmg 10 give a rate of -0.1 × 1.5 = -0.15. The SpeedPer
// entry is then 0.15 × stackCount × the target's current SpeedBonusPer.
statsDict.Add(StatisticType.SpeedPer, -movementSpeedRate *stackCount* Target.CurStat.SpeedBonusPer);

        return statsDict;
    }

}
