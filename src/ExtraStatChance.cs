/*
 * Holds a weight and a statistic type that pair a multiplier with the stat it applies to.
 */
using UnityEngine;
using cfg.Fighter;

public class ExtraStatChance
{
    public float Weight { get; set; }              // 权重（概率的倍率，不是绝对概率）
    public StatisticType Type { get; set; }         // 属性类型

    public ExtraStatChance(float weight, StatisticType type)
    {
        Weight = weight;
        Type = type;
    }

}
