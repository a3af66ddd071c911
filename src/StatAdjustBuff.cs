/*
 * Raises target stats for the buff's lifetime. CreateBuffStat turns the config into one additive
 * amount per stat, and Apply adds each amount to the target. Remove takes back exactly the same
 * amounts before calling the OnBuffRemove hook. Stack takes back the current amounts, rebuilds
 * them for the new stack count and applies again.
 */
using System.Collections.Generic;
using cfg.Fighter;
using UnityEngine;

/// <summary>
/// 属性加法Buff
/// </summary>
public class StatAdjustBuff : IBuffEffect
{
    // 使用字典存储关联状态
    protected Dictionary<StatisticType, float> _buffStat;
    protected GameObject _fx;
    // 实现接口属性
    public int BuffId => Detail.IdBuff;
    public BuffDetail Detail { get; }
    public FighterEntity Target { get; }
    public FighterEntity Owner { get; }
    public List<string> Tags { get; }
    public int StackCount { get; set; }
    public float Duration { get; set; }

    public StatAdjustBuff(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration)
    {
        Detail = detail;
        Target = target;
        Owner = owner;
        Duration = duration;
        _buffStat = CreateBuffStat();
        StackCount = 1;
    }

    public virtual void Apply()
    {
        _fx = FxManager.Instance.PlayEffect(Detail.FxPath, Target);
        if (_buffStat == null)
        {
            // A null table is rebuilt at a stack count of 1.
            _buffStat = CreateBuffStat();
        }
        foreach (var kv in _buffStat)
        {
            Target.AddBuffBoost(kv.Key, kv.Value);
        }
    }

    public void Remove()
    {
        FxManager.Instance.ReturnEffect(_fx);
        // 移除当前Buff添加的属性数值
        // 移除属性加成
        foreach (var kv in _buffStat)
        {
            // The stored amounts are used rather than recomputed, so the removal matches what was
            // added even if base stats have changed since.
            Target.RemoveBuffBoost(kv.Key, kv.Value);
        }
        OnBuffRemove();
    }

    public bool Update(float deltaTime)
    {
        return false;
    }
    public virtual bool Stack(int stackCount)
    {
        // 第一步：先Target.RemoveBuffBoost移除上一次的属性加成
        foreach (var kv in _buffStat)
        {
            // This must run before _buffStat is replaced, because only the old table holds what
            // was added.
            Target.RemoveBuffBoost(kv.Key, kv.Value);
        }
        // 第二步：重新加上新计算的加成
        StackCount = stackCount;
        _buffStat = CreateBuffStat(StackCount);
        // Apply also plays the visual effect again, so the previous effect is returned first
        // and _fx keeps only the newest.
        FxManager.Instance.ReturnEffect(_fx);
        Apply();
        return true;
    }

    // 创建Buff属性
    public virtual Dictionary<StatisticType, float> CreateBuffStat(int stackCount = 1)
    {
        Dictionary<StatisticType, float> buffStat = new Dictionary<StatisticType, float>();
        for (int i = 0; i < Detail.PropertyStat.Count; i++)
        {
            var stat = (StatisticType)Detail.PropertyStat[i];
            float baseValue = (Detail.MinNum.Count > i) ? Detail.MinNum[i] : 0f;
            // Mutiplier is indexed directly, so it needs at least as many entries as PropertyStat,
            // while MinNum may be shorter and its missing entries count as 0.
            float ratio = Detail.Mutiplier[i];

            // 实际增加值 = (固定值 + 比例 * Target基础属性) * 层数
            float addValue = (baseValue + ratio * Target.BaseStat.GetAttribute(stat)) * stackCount;

            // A stat listed twice in PropertyStat makes Dictionary.Add throw an ArgumentException.
            buffStat.Add(stat, addValue);
        }
        return buffStat;
    }

    protected virtual void OnBuffRemove() { }
}
