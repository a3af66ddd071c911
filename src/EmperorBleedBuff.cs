/*
 * Deals bleed damage through PerformDot once per full second. Each tick is 5% of the target's max
 * health at that moment. Apply plays the effect and resets the timer. Update never reports expiry,
 * so ending the buff is left to the caller.
 */
using System.Collections.Generic;
using cfg.Fighter;
using UnityEngine;

/// <summary>
/// 皇帝流血 Buff 效果
/// 作用：每秒对目标造成最大生命值 5% 的流血伤害（走 PerformDot）
/// </summary>
public class EmperorBleedBuff : IBuffEffect
{
    public int BuffId => Detail.IdBuff;
    public BuffDetail Detail { get; }
    public FighterEntity Target { get; }
    public FighterEntity Owner { get; }
    public float Duration { get; set; }
    public int StackCount { get; set; } = 1;
    public List<string> Tags { get; } = new List<string>();

    private float _elapsedTime = 0f;
    private const float _interval = 1f;

    private GameObject _fx;

    public EmperorBleedBuff(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration)
    {
        Detail = detail;
        Target = target;
        Owner = owner;
        Duration = duration;
    }

    public void Apply()
    {
        _fx = FxManager.Instance.PlayEffect(Detail.FxPath, Target);
        _elapsedTime = 0f;
    }

    public void Remove()
    {
FxManager.Instance.ReturnEffect(_fx);
    }

    public bool Update(float deltaTime)
    {
        // A dead target accumulates no time, so no ticks are queued while it is dead.
        if (Target.IsDead())
            return false;

        _elapsedTime += deltaTime;
        if (_elapsedTime >= _interval)
        {
            float dmg = 0.05f * Target.CurStat.MaxHealth;
            Target.PerformDot(dmg, DamageSourceType.Bleed);
            // The overshoot carries over. For example, 0.6 + 0.6 = 1.2 ticks once and keeps 0.2.
            // Only one tick fires per call, even if deltaTime covers several seconds.
            _elapsedTime -= _interval;
        }
        return false;
    }

    public bool Stack(int stackCount) => true;
}
