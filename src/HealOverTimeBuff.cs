/*
 * Heals the target once per second. The per-second amount comes from CalculateHealPerSecond at
 * construction and again whenever Stack changes the stack count. Update accumulates frame time and
 * calls PerformHeal each time a full interval is reached. Update always returns false, and a dead
 * target neither heals nor accumulates time.
 */
using System.Collections.Generic;
using cfg.Fighter;

/// <summary>
/// 持续治疗Buff
/// </summary>
public class HealOverTimeBuff : IBuffEffect
{
    private float _healPerSecond;
    private float _accumulatedTime;
    private const float _interval = 1f; // 固定1秒间隔
    private UnityEngine.GameObject _fx;

    public int BuffId => Detail.IdBuff;
    public BuffDetail Detail { get; }
    public FighterEntity Target { get; }
    public FighterEntity Owner { get; }
    public List<string> Tags { get; }
    public int StackCount { get; private set; } = 1;
    public float Duration { get; set; }

    public HealOverTimeBuff(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration)
    {
        Detail = detail;
        Target = target;
        Owner = owner;
        Duration = duration;
        _healPerSecond = CalculateHealPerSecond();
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
        // Returning before accumulation means time spent dead is not banked toward a later tick.
        if (Target.IsDead()) return false;

        _accumulatedTime += deltaTime;

        // 每秒执行一次治疗
        if (_accumulatedTime >= _interval)
        {
            PerformHeal();
            // Subtracting instead of resetting keeps the leftover fraction, so uneven frame times
            // do not slow the tick rate.
            _accumulatedTime -= _interval;
        }

        return false;
    }

    public bool Stack(int stackCount)
    {
        StackCount = stackCount;
        _healPerSecond = CalculateHealPerSecond();  // 重新计算治疗量
        return true;
    }

    /// <summary>
    /// 执行单次治疗
    /// </summary>
    public virtual void PerformHeal()
    {
        Target.PerformHeal(-_healPerSecond); // 负数表示治疗
    }

    /// <summary>
    /// 计算每秒治疗量
    /// </summary>
    protected virtual float CalculateHealPerSecond()
    {
        float add = Detail.MinNum.Count > 0 ? Detail.MinNum[0] : 0;
        // With no Mutiplier entry the ratio defaults to 0, that is only the flat amount per
        // tick.
        float ratio = Detail.Mutiplier.Count > 0 ? Detail.Mutiplier[0] : 0;
        // Example: MinNum [10], Mutiplier [0.02], MaxHealth 1000, HealBonus 0.5 and 2 stacks give
        // (10 + 0.02 × 1000 × 1.5) × 2 = 80; HealBonus scales only the max-health part, not the
        // flat amount.
        return (add + ratio * Target.CurStat.MaxHealth * (1 + Target.CurStat.HealBonus)) * StackCount;
    }
}
