/*
 * Marks the target as sniped in Apply and clears the mark in Remove. Update never reports expiry,
 * and Stack accepts requests without changing anything.
 */
using System.Collections.Generic;
using cfg.Fighter;

/// <summary>
/// 狙击标记 Buff 效果
/// 作用：持续时间内将目标标记为被狙击（isSniped）
/// </summary>
public class SniperMarkBuff : IBuffEffect
{
    public int BuffId => Detail.IdBuff;
    public BuffDetail Detail { get; }
    public FighterEntity Target { get; }
    public FighterEntity Owner { get; }
    public float Duration { get; set; }
    public int StackCount { get; set; } = 1;
    public List<string> Tags { get; } = new List<string>();

    public SniperMarkBuff(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration)
    {
        Detail = detail;
        Target = target;
        Owner = owner;
        Duration = duration;
    }

    public void Apply()
    {
Target.isSniped = true;
    }

    public void Remove()
    {
Target.isSniped = false;
    }

    public bool Update(float deltaTime) => false;

    public bool Stack(int stackCount) => true;
}
