/*
 * Deals periodic damage. The constructor computes a per-second amount through CombatEquation.
 * Update adds frame time and, on each full one-second interval, damages a living target with a
 * source type cast from the first PropertyRelatser entry. Stack recomputes the base rate and
 * multiplies it by the new stack count. Update returns false on every call, unlike the block and
 * shield buffs.
 */
using System.Collections.Generic;
using cfg.Fighter;

/// <summary>
/// 持续伤害Buff
/// </summary>
public class DotBuff: IBuffEffect
{
    private float _dps;
    private float _interval = 1f;
    private float _elapsedTime;
    private UnityEngine.GameObject _fx;
    private UnityEngine.GameObject _hitEffect;
    public int BuffId => Detail.IdBuff;
    public BuffDetail Detail { get; }
    public FighterEntity Target { get; }
    public FighterEntity Owner { get; }
    public List<string> Tags { get; }
    public int StackCount { get; }
    /// <summary>
    /// 持续时间，单位：秒
    /// </summary>
    public float Duration { get; set; }

    public DotBuff(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration)
    {
        Detail = detail;
        Target = target;
        Owner = owner;
        Duration = duration;
        _dps = CombatEquation.CalculateDotDamagePerSecond(target, owner, detail);

    }

    public void Apply()
    {
        _fx = FxManager.Instance.PlayEffect(Detail.FxPath, Target);
        _elapsedTime = 0;
    }

    public void Remove()
    {
        FxManager.Instance.ReturnEffect(_fx);
    }

    public bool Update(float deltaTime)
    {
        _elapsedTime += deltaTime;
        // At most one tick fires per call and the remainder carries over; for example, frames of
        // 0.4 s give 0.4, 0.8, then 1.2, which ticks and leaves 0.2.
        if (_elapsedTime >= _interval)
        {
            // 判空，避免Target已销毁仍执行扣血
            if (!Target.IsDead())
                Target.PerformDot(_dps, (DamageSourceType)Detail.PropertyRelatser[0]);
            _elapsedTime -= _interval;
        }
        return false;
    }

    public bool Stack(int stackCount)
    {
        // The rate is recomputed from current stats rather than scaled from the old value, so a
        // stack count of 3 gives three times the fresh base rate.
        _dps = CombatEquation.CalculateDotDamagePerSecond(Target, Owner, Detail) * stackCount;
        return true;
    }
}
