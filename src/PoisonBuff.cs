/*
 * Deals poison damage once per second at a rate fixed at construction by CombatEquation. Update
 * accumulates frame time on a living target and applies one tick per full second, carrying the
 * remainder. Stack returns false and leaves both the rate and StackCount unchanged, so repeated
 * applications do not make this buff stronger.
 */
using System.Collections.Generic;
using cfg.Fighter;

/// <summary>
/// 中毒Buff
/// </summary>
public class PoisonBuff : IBuffEffect
{
    private float _dmg;
    private float _accumulatedTime;
    private const float _interval = 1f; // 固定1秒间隔
    private UnityEngine.GameObject _fx;

    // 实现接口属性
    public int BuffId => Detail.IdBuff;
    public BuffDetail Detail { get; }
    public FighterEntity Target { get; }
    public FighterEntity Owner { get; }
    public List<string> Tags { get; set; }
    public int StackCount { get; set; }
    public float Duration { get; set; }

    public PoisonBuff(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration)
    {
        Detail = detail;
        Target = target;
        Owner = owner;
        Duration = duration;
        _dmg = CombatEquation.CalculatePoisonPerSecond(target, owner, Detail);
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
        // A dead target accumulates no time, so time spent dead does not count toward the next
        // tick.
        if (Target.IsDead()) return false;

        _accumulatedTime += deltaTime;

        // 每秒执行一次伤害
        if (_accumulatedTime >= _interval)
        {
            PerformPercentDamage();
            // Subtracting keeps the fractional remainder; for example, frames of 0.7 s give 0.7,
            // then 1.4, which ticks and leaves 0.4.
            _accumulatedTime -= _interval;
        }
        return false;
    }

    public bool Stack(int stackCount)
    {
        return false;
    }

    /// <summary>
    /// 执行单次中毒伤害
    /// </summary>
    private void PerformPercentDamage()
    {
        float baseDmg = _dmg;
        Target.PerformDot(baseDmg, DamageSourceType.Poison);// 后续不重新计算
    }
}
