/*
 * Builds a per-stat bonus table once, in the constructor, from the config arrays, the caster's
 * current stats and the target's base stats. Later changes to those stats do not alter the stored
 * values.
 */
using cfg.Fighter;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 圣罚者 Buff 效果：按施加者对应属性提升目标的各项属性加成。
/// </summary>
public class CrusaderBuffEffect : StatAdjustBuff
{
private Dictionary<StatisticType, float> _buffStat;

private FighterEntity _caster;
    

    public CrusaderBuffEffect(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration)
        : base(detail, target, owner, duration)
    {
        // _caster must be set before CreateBuffStat runs, because the formula reads it.
        this._caster = owner;
        _buffStat = CreateBuffStat(owner);
    }

    public Dictionary<StatisticType, float> CreateBuffStat(FighterEntity owner)
    {
        var statsDict = new Dictionary<StatisticType, float>();
        // MinNum + (Mutiplier + 施加者属性×0.1) × 目标基础属性
        for (int i = 0; i < Detail.PropertyStat.Count; i++)
        {
var stat = (StatisticType)Detail.PropertyStat[i];
// A MinNum list shorter than PropertyStat yields 0 for the missing entries. Mutiplier is indexed
// without a check, so it must be at least as long as PropertyStat.
var minNum = Detail.MinNum.Count > i ? Detail.MinNum[i] : 0f;
var formulaMutiplier = Detail.Mutiplier[i]+_caster.CurStat.GetAttribute(stat)*0.1f;
// Example: Mutiplier 0.2 and caster stat 3 give 0.2 + 0.3 = 0.5; with MinNum 10 and target base
// 100, the value is 10 + 0.5 × 100 = 60.
var value = minNum + formulaMutiplier * Target.BaseStat.GetAttribute(stat);

// A stat listed twice in PropertyStat makes Dictionary.Add throw.
statsDict.Add(stat, value);
        }
        return statsDict;
    }
}
