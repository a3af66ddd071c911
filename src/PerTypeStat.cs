/*
 * Shared list of the seven statistic types treated as per-type stats; being a static mutable List,
 * any edit affects every reader.
 */
using System.Collections.Generic;
using UnityEngine;
using cfg.Fighter;

public struct PerTypeStat
{
    public static List<StatisticType> PerType = new List<StatisticType>()
    {
        StatisticType.HpPer,
        StatisticType.ApDefPer,
        StatisticType.ApAttPer,
        StatisticType.PhyAttPer,
        StatisticType.PhyDefPer,
        StatisticType.Attspd,
        StatisticType.SpeedPer,
    };
}
