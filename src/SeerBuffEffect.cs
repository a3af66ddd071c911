/*
 * Raises the target's ApDef by Mutiplier[0] × (1 + target ThunderDmg / 20) × base ApDef × stacks.
 */
using cfg.Fighter;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 预见者Buff效果：按目标雷伤加成提升 ApDef 属性，随层数叠加
/// </summary>
public class SeerBuffEffect : StatAdjustBuff
{
private Dictionary<StatisticType, float> _buffStat;


    public SeerBuffEffect(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration)
        : base(detail, target, owner, duration)
    {
_buffStat = CreateBuffStat(1);
    }

    public override Dictionary<StatisticType, float> CreateBuffStat(int stackCount=1)
    {
        var statsDict = new Dictionary<StatisticType, float>();
        var propertyStat = StatisticType.ApDef;
        // Example: Mutiplier 0.1, ThunderDmg 20, base ApDef 100 and 2 stacks give 0.1 × 2 × 100 ×
        // 2 = 40.
        var value=Detail.Mutiplier[0] * (1f + Target.CurStat.GetAttribute(StatisticType.ThunderDmg)/20f) * Target.BaseStat.GetAttribute(propertyStat)*stackCount;
        statsDict.Add(propertyStat, value);

        return statsDict;
    }
}
