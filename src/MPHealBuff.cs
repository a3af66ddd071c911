/*
 * Restores mana once, at Apply, by MinNum[0] + the owner's chosen stat × Mutiplier[0]. All three
 * config values are read in the constructor, and a missing entry defaults to 0. Remove does
 * nothing and Update never reports expiry.
 */
using System.Collections.Generic;
using cfg.Fighter;
using UnityEngine;

/// <summary>
/// MP 回复 Buff 效果
/// 作用：按 MinNum + PropertyStat * Mutiplier 数值补充目标 MP
/// </summary>
public class MPHealBuff : IBuffEffect
{
    public int BuffId => Detail.IdBuff;
    public BuffDetail Detail { get; }
    public FighterEntity Target { get; }
    public FighterEntity Owner { get; }
    public float Duration { get; set; }
    public int StackCount { get; set; } = 1;
    public List<string> Tags { get; } = new List<string>();

    private float _baseValue;
    private float _multiplier;
    private int _propertyStat;

    public MPHealBuff(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration)
    {
        Detail = detail;
        Target = target;
        Owner = owner;
        Duration = duration;
        _baseValue = detail.MinNum.Count > 0 ? detail.MinNum[0] : 0f;
        _multiplier = detail.Mutiplier.Count > 0 ? detail.Mutiplier[0] : 0f;
        _propertyStat = detail.PropertyStat.Count > 0 ? detail.PropertyStat[0] : 0;
    }

    public void Apply()
    {
float ownerStatBonus = 0f;
        // A stat id of 0, or no owner, leaves only the base value. Example: base 20, owner stat 50
        // and multiplier 0.4 give 20 + 20 = 40.
        if (_propertyStat > 0 && Owner != null)
        {
ownerStatBonus = Owner.CurStat.GetAttribute((StatisticType)_propertyStat) * _multiplier;
        }

        float totalMp = _baseValue + ownerStatBonus;
        // The new total is current Mana plus the amount, passed to SetMp.
        Target.SetMp(Target.Mana + totalMp);
    }

    public void Remove()
    {
    }

    public bool Update(float deltaTime) => false;

    public bool Stack(int stackCount) => true;
}
