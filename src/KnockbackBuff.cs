/*
 * Adds a knockback bonus of Mutiplier[0] × layers to the target. _appliedValue tracks what is
 * currently on the target, so Stack adds only the difference and Remove subtracts exactly the
 * tracked amount.
 */
using System.Collections.Generic;
using cfg.Fighter;
using UnityEngine;

/// <summary>
/// 击退加成 Buff：按 Mutiplier[0] × 层数提供击退加成，持续时间结束后自动移除
/// </summary>
public class KnockbackBuff : IBuffEffect
{
    private GameObject _fx;
    private float _baseValue;
    private float _appliedValue;

    public int BuffId => Detail.IdBuff;
    public BuffDetail Detail { get; }
    public FighterEntity Target { get; }
    public FighterEntity Owner { get; }
    public float Duration { get; set; }
    public int StackCount { get; set; } = 1; // 单层
    public List<string> Tags { get; } = new List<string>();

    public KnockbackBuff(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration)
    {
        Detail = detail;
        Target = target;
        Owner = owner;
        Duration = duration;
        // A missing config value gives 0, which makes Apply, Stack and Remove leave the bonus
        // untouched.
        _baseValue = Detail.Mutiplier.Count > 0 ? Detail.Mutiplier[0] : 0f;
        _appliedValue = _baseValue * StackCount;
    }

    public void Apply()
    {
        _fx = FxManager.Instance.PlayEffect(Detail.FxPath, Target);

        // A dead target still gets the visual effect but no bonus.
        if (Target.IsDead())
            return;

        if (_appliedValue != 0f)
        {
Target.AddKnockBackBonus(_appliedValue);
        }
    }

    public void Remove()
    {
FxManager.Instance.ReturnEffect(_fx);

        if (!Target.IsDead() && _appliedValue != 0f)
        {
Target.AddKnockBackBonus(-_appliedValue);
        }
    }

    public bool Update(float deltaTime)
    {
        // Counts down its own duration. Returning true reports expiry, and BuffManager then removes
        // the buff.
        Duration -= deltaTime;
        if (Duration <= 0f)
        {
            return true;
        }
        return false;
    }

    public bool Stack(int stackCount)
    {
        float newAppliedValue = _baseValue * stackCount;
        // Example: base 0.2 going from 1 to 3 layers gives a new value of 0.6 and a delta of +0.4.
        float delta = newAppliedValue - _appliedValue;

        if (!Target.IsDead() && delta != 0f)
        {
Target.AddKnockBackBonus(delta);
        }

        // The tracked value moves even when the target is dead and the delta was not applied.
        _appliedValue = newAppliedValue;
        StackCount = stackCount;
        return true;
    }
}
