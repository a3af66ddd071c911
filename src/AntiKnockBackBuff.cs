/*
 * Grants knockback immunity and CC immunity through a static per-fighter reference count shared by
 * every instance of this class. Apply increments the target's count and sets both flags. Remove
 * decrements it and clears the flags only when it reaches zero. For example, two overlapping buffs
 * take the count to 2; removing the first leaves it at 1 with the flags still set, and removing
 * the second deletes the entry and clears them.
 */
using cfg.Fighter;
using UnityEngine;

/// <summary>
/// 反击退 Buff 效果
/// 作用：持续时间内免疫击退且免疫控制类技能
/// </summary>
public class AntiKnockBackBuff : IBuffEffect
{
    public int BuffId => Detail.IdBuff;
    public BuffDetail Detail { get; }
    public FighterEntity Target { get; }
    public FighterEntity Owner { get; }
    public float Duration { get; set; }
    public int StackCount { get; set; } = 1;
    public System.Collections.Generic.List<string> Tags { get; } = new System.Collections.Generic.List<string>();

    private GameObject _fx;
    /// <summary>
    /// Shared across all instances and keyed by fighter; an entry exists only while its count is
    /// above zero.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<FighterEntity, int> _refCount =
        new System.Collections.Generic.Dictionary<FighterEntity, int>();

    public AntiKnockBackBuff(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration)
    {
        Detail = detail;
        Target = target;
        Owner = owner;
        Duration = duration;
    }

    public void Apply()
    {
        // A null target skips both the effect and the count, so a later Remove has nothing to
        // undo.
        if (Target == null)
            return;

        _fx = FxManager.Instance.PlayEffect(Detail.FxPath, Target);

        if (!_refCount.ContainsKey(Target))
            _refCount[Target] = 0;
        _refCount[Target]++;

        // 无论层数多少，只要有至少一个反击退 buff 就持续生效
        if (_refCount[Target] >= 1)
        {
Target.IgnoreKnockBack = true;
Target.ImmuneCC = true;
        }
    }

    public void Remove()
    {
        FxManager.Instance.ReturnEffect(_fx);

        if (Target == null)
            return;

        // With no entry for the target, Remove changes neither the flags nor the dictionary.
        if (_refCount.TryGetValue(Target, out int count))
        {
            count--;
            if (count <= 0)
            {
                _refCount.Remove(Target);
                Target.IgnoreKnockBack = false;
                Target.ImmuneCC = false;
            }
            else
            {
_refCount[Target] = count;
            }
        }
    }

    public bool Update(float deltaTime) => false;

    public bool Stack(int stackCount) => true;
}
