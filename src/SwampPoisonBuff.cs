/*
 * Deals poison damage through PerformDot once per full second. The damage per tick is fixed in the
 * constructor, so later stat changes on either side do not alter it. Update never reports expiry
 * and Stack returns false, so duration and refresh are handled outside this class.
 */
using System.Collections.Generic;
using cfg.Fighter;
using UnityEngine;

/// <summary>
/// 沼泽毒 buff：每秒对目标造成一次毒伤。
/// 伤害在创建时计算：(Mutiplier[0] × 目标最大生命 + 我方总攻/4) × (1 + 我方毒伤/4)，
/// 再经目标防御与毒抗（扣除我方毒穿/4）减免。
/// </summary>
public class SwampPoisonBuff : IBuffEffect
{
    private float _dmg;
    private float _accumulatedTime;
    private const float _interval = 1f;

    private GameObject _fx;

    public int BuffId => Detail.IdBuff;
    public BuffDetail Detail { get; }
    public FighterEntity Target { get; }
    public FighterEntity Owner { get; }
    public List<string> Tags { get; set; }
    public int StackCount { get; set; }
    public float Duration { get; set; }

    public SwampPoisonBuff(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration)
    {
        Detail = detail;
        Target = target;
        Owner = owner;
        Duration = duration;
        // Target and Owner must be assigned before this call, because CalcDmg reads both.
        _dmg = CalcDmg(detail);
    }

    public void Apply()
    {
        _fx = FxManager.Instance.PlayEffect(Detail.FxPath, Target);
        _accumulatedTime = 0;
    }

    public void Remove()
    {
FxManager.Instance.ReturnEffect(_fx);
    }

    public bool Update(float deltaTime)
    {
        // A dead target accumulates no time.
        if (Target.IsDead())
            return false;

        _accumulatedTime += deltaTime;
        if (_accumulatedTime >= _interval)
        {
            Target.PerformDot(_dmg, DamageSourceType.Poison);
            // Leftover time carries into the next tick; at most one tick fires per call.
            _accumulatedTime -= _interval;
        }
        return false;
    }

    public bool Stack(int stackCount) => false;

    private float CalcDmg(BuffDetail detail)
    {
        // A missing multiplier defaults to 1% of max health.
        float baseDamage = (detail.Mutiplier.Count > 0 ? detail.Mutiplier[0] : 0.01f) * Target.CurStat.MaxHealth;

        var members = CombatManager.Instance.GetTeamMembers(Owner.Team, true, Owner.BattleTeamIndex);
        float sumAp = 0, sumPoisonDmg = 0, sumPoisonPen = 0;
        foreach (var m in members)
        {
            if (m.IsDead()) continue;
            sumAp += m.CurStat.ApAttack;
            sumPoisonDmg += m.CurStat.PoisonDamage;
            sumPoisonPen += m.CurStat.PoisonPenetration;
        }
        // The sums are divided by a fixed 4, not by the number of living members, so two living
        // members contribute half their total.
        float avgAp = sumAp / 4f;
        float avgPoisonDmgPct = sumPoisonDmg / 4f;
        float avgPoisonPenPct = sumPoisonPen / 4f;

        // 基础伤害 = (基础值 + 总攻/4) × (1 + 我方毒伤/4)
        baseDamage += avgAp;
        // Example: base 50 plus averaged AP 30 gives 80, and × (1 + 0.2) gives 96.
        baseDamage *= (1f + avgPoisonDmgPct);

        // 目标防御减免与毒抗减免
        float targetAp = Target.CurStat.ApDefense;
        // Example: ApDefense 100 against 200 from the level and config terms gives 1 - 100/300 ≈
        // 0.67.
        float defensePct = 1f - targetAp / (targetAp + Owner.CurStat.level * GlobalConfig.CombatEquationAlpha + GlobalConfig.CombatEquationBeta);
        // Resistance minus averaged penetration, floored at 0. For example, 0.3 - 0.1 leaves a 0.8
        // multiplier.
        float penetrationPct = 1f - Mathf.Max(0f, Target.CurStat.PoisonResistance - avgPoisonPenPct);

        return baseDamage * defensePct * penetrationPct;
    }
}
