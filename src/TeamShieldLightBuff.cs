/*
 * Sizes a shield from the living members of the owner's team and adds a temporary light-damage
 * stat with a fixed id for the buff's duration. Remove calls OnShieldBreak (empty here) if shield
 * remains, then removes the shield and the temp stat by that id.
 */
using cfg.Fighter;
using UnityEngine;

/// <summary>
/// 全队护盾+光伤 Buff：
///
/// shield = 队伍平均攻击 × Detail.Mutiplier[0] × (1 + 队伍平均光伤)
/// 同时为目标附加临时光伤加成（数值为队伍平均光伤），持续时间与 Buff 相同，移除时按 id 清除。
/// </summary>
public class TeamShieldLightBuff : ShieldBuff
{
    private float _lightBonus;
    /// <summary>
    /// Every instance uses this same id, so Remove on one clears the temp stat by that shared id.
    /// </summary>
    private const int TempStatId = -9999; // 临时加成独立 id

    public TeamShieldLightBuff(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration)
        : base(detail, target, owner, duration)
    {
// 计算队伍均值（仅 AP/Light）
var teamMembers = CombatManager.Instance.GetTeamMembers(owner.Team, true, owner.BattleTeamIndex);
float totalAp = 0f, totalLight = 0f;
foreach (var m in teamMembers)
{
    if (m.IsDead()) continue;
    totalAp += m.CurStat.ApAttack;
    totalLight += m.CurStat.LightDamage;
}
float avgAp = totalAp / 4f;
// A fixed divisor of 4 is used, as in the shield formula. Example: AP total 400 and light total
// 0.4 give 100 and 0.1; with Mutiplier 2 the shield is 100 × 2 × 1.1 = 220.
float avgLight = totalLight / 4f;

// 护盾 = 平均攻击 × Mutiplier[0] × (1 + 平均光伤)
ShieldAmount = avgAp * detail.Mutiplier[0] * (1f + avgLight);
_lightBonus = avgLight;
    }

    protected override void OnShieldBreak()
    {
    }

    public override void Apply()
    {
        Target.AddShield(this, ShieldAmount, OnShieldBreak, OnShieldUpdateValue);
        Target.AddOrUpdateTempStat(TempStatId, StatisticType.LightDmg, _lightBonus, Duration, canRefreshTime: false, canStackValue: false);
    }

    public override void Remove()
    {
        if (ShieldAmount > 0)
        {
OnShieldBreak();
        }
        Target.RemoveShield(this);
        Target.RemoveTempStat(TempStatId, StatisticType.LightDmg);
    }
}
