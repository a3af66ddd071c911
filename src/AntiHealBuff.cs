/*
 * Blocks healing on the target while active. Apply plays the configured effect, raises the
 * target's shared "AntiHeal" count in BuffManager and clears CanHeal. Remove returns the effect
 * and lowers that count. Update never reports expiry, so ending the buff is left to whoever drives
 * it.
 */
using System.Collections.Generic;
using cfg.Fighter;
using UnityEngine;

/// <summary>
/// 禁疗效果：持续期间禁止回复生命
/// 使用 FighterEntity.CanHeal 属性实现
/// </summary>
public class AntiHealBuff : IBuffEffect
{
    private float _reduction;

    private GameObject _fx;

    public int BuffId => Detail.IdBuff;
    public BuffDetail Detail { get; }
    public FighterEntity Target { get; }
    public FighterEntity Owner { get; }
    public float Duration { get; set; }
    public List<string> Tags { get; } = new List<string>();
    public int StackCount { get; set; } = 1;

    public AntiHealBuff(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration)
    {
        Detail = detail;
        Target = target;
        Owner = owner;
        Duration = duration;
    }

    public void Apply()
    {
_fx = FxManager.Instance.PlayEffect(Detail.FxPath, Target);
        // Counts overlapping anti-heal buffs per target.
        BuffManager.Instance.IncreaseControlCount(Target, "AntiHeal");
        Target.CanHeal = false;
    }

    public void Remove()
    {
FxManager.Instance.ReturnEffect(_fx);
        // Healing is re-enabled only when the last anti-heal buff on the target is removed.
        BuffManager.Instance.DecreaseControlCount(Target, "AntiHeal");
        // After the decrement, a target that is still blocked keeps CanHeal false; only a fully
        // cleared count turns healing back on.
        if (BuffManager.Instance.IsStateBlocked(Target, "AntiHeal"))
        {
            return;
        }
        Target.CanHeal = true;
    }

    public bool Update(float deltaTime) => false;

    /// <summary>
    /// Records the new layer count only; the healing block is the same at any layer.
    /// </summary>
    public bool Stack(int stackCount)
    {
        StackCount = stackCount;
        return true;
    }
}
