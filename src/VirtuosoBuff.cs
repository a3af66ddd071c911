/*
 * Gives the target bonuses based on its attack range. Every target gets movement speed scaled by
 * its base SpeedPer and a flat light-damage bonus. Melee targets also get a flat knockback bonus,
 * and ranged targets get attack speed and energy gain scaled by base stats. Each change is
 * recorded with its fighter and value, so Remove can reverse exactly what Apply added. A target
 * already dead at Apply gets only the visual effect.
 */
using System.Collections.Generic;
using cfg.Fighter;
using UnityEngine;

/// <summary>
/// 演奏者 Buff 效果：不叠加。
/// 所有角色获得移速加成与光属性伤害加成；近战额外获得击退加成，远程额外获得攻速与回能加成。
/// 数值依次取自 Mutiplier[0..4]。
/// </summary>
public class VirtuosoBuff : IBuffEffect
{
    private GameObject _fx;

    public int BuffId => Detail.IdBuff;
    public BuffDetail Detail { get; }
    public FighterEntity Target { get; }
    public FighterEntity Owner { get; }
    public float Duration { get; set; }
    /// <summary>
    /// These read the config on every access, and a missing index yields 0, which skips that bonus.
    /// </summary>
    private float _moveSpeedBonus =>Detail.Mutiplier.Count > 0 ? Detail.Mutiplier[0] : 0f;
    private float _meleeKnockBack =>Detail.Mutiplier.Count > 1 ? Detail.Mutiplier[1] : 0f;
    private float _rangedAttackSpeed =>Detail.Mutiplier.Count > 2 ? Detail.Mutiplier[2] : 0f;
    private float _rangedEnergyGain =>Detail.Mutiplier.Count > 3 ? Detail.Mutiplier[3] : 0f;
    private float _lightDamageBonus =>Detail.Mutiplier.Count > 4 ? Detail.Mutiplier[4] : 0f;
    public int StackCount { get; set; } = 1;// 不堆叠
    public List<string> Tags { get; } = new List<string>();

    /// <summary>
    /// Three lists hold the changes to undo: stat boosts, elemental bonuses and knockback.
    /// </summary>
    private List<(FighterEntity target, StatisticType stat, float value)> _appliedBuffs = new List<(FighterEntity, StatisticType, float)>();
    private List<(FighterEntity target, DamageSourceType type, float value)> _appliedElemental = new List<(FighterEntity, DamageSourceType, float)>();
    private List<(FighterEntity target, float value)> _appliedKnockBack = new List<(FighterEntity, float)>();

    public VirtuosoBuff(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration)
    {
        Detail = detail;
        Target = target;
        Owner = owner;
        Duration = duration;//Duration字段单位为s
    }

    public virtual void Apply()
    {
        _fx = FxManager.Instance.PlayEffect(Detail.FxPath, Target);


        if (Target.IsDead())
        {
return;
        }


        if (_moveSpeedBonus != 0f)
        {
// Example: a bonus of 0.1 with base SpeedPer 1.0 adds 0.1.
var absVal = _moveSpeedBonus * Target.BaseStat.GetAttribute(StatisticType.SpeedPer);
Target.AddBuffBoost(StatisticType.SpeedPer, absVal);
_appliedBuffs.Add((Target, StatisticType.SpeedPer, absVal));
        }
        // Melee means not IsLongRange; its knockback value is added as is, without scaling.
        if (!Target.IsLongRange&&_meleeKnockBack != 0)
        {
_appliedKnockBack.Add((Target, _meleeKnockBack));
Target.AddKnockBackBonus(_meleeKnockBack);
        }
        if (Target.IsLongRange)
        {
if (_rangedAttackSpeed != 0f)
{
var val = _rangedAttackSpeed * Target.BaseStat.GetAttribute(StatisticType.Attspd);
Target.AddBuffBoost(StatisticType.Attspd, val);
_appliedBuffs.Add((Target, StatisticType.Attspd, val));
}

if (_rangedEnergyGain != 0f)
{
var val = _rangedEnergyGain * Target.BaseStat.GetAttribute(StatisticType.MpGet);
Target.AddBuffBoost(StatisticType.MpGet, val);
_appliedBuffs.Add((Target, StatisticType.MpGet, val));
}
        }
        if(_lightDamageBonus != 0f)
        {
var addVal = _lightDamageBonus;
Target.AddElementalDamageBonus(DamageSourceType.Light, addVal);
_appliedElemental.Add((Target, DamageSourceType.Light, addVal));
        }
    }

    public void Remove()
    {
FxManager.Instance.ReturnEffect(_fx);

        // Entries for fighters that are now dead are skipped rather than reverted.
        foreach (var (b, stat, val) in _appliedBuffs)
        {
if (!b.IsDead())
            {
b.RemoveBuffBoost(stat, val);
            }
        }
        

        foreach (var (who, val) in _appliedKnockBack)
        {
            if (!who.IsDead())
            {
who.AddKnockBackBonus(-val);
            }
        }

        foreach (var (who, type, val) in _appliedElemental)
        {
            if (!who.IsDead())
            {
who.RemoveElementalDamageBonus(type, val);
            }
        }
    }

    public bool Update(float deltaTime) => false;

    /// <summary>
    /// Returns false, so an incoming stack does not change this instance.
    /// </summary>
    public bool Stack(int stackCount) => false;
}
