/*
 * Turns on guaranteed critical hits for the target in Apply and turns them off in Remove. It uses
 * a single flag with no count.
 */
using cfg.Fighter;

/// <summary>
/// 必暴 Buff 效果
/// 作用：持续时间内必定暴击。
/// </summary>
public class MustCriticalBuff : IBuffEffect
{
    public int BuffId => Detail.IdBuff;
    public BuffDetail Detail { get; }
    public FighterEntity Target { get; }
    public FighterEntity Owner { get; }
    public float Duration { get; set; }
    public int StackCount { get; set; } = 1;
    public System.Collections.Generic.List<string> Tags { get; } = new System.Collections.Generic.List<string>();

    public MustCriticalBuff(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration)
    {
        Detail = detail;
        Target = target;
        Owner = owner;
        Duration = duration;
    }

    public void Apply()
    {
        Target.MustCritical = true;
    }

    public void Remove()
    {
        Target.MustCritical = false;
    }

    public bool Update(float deltaTime) => false;

    /// <summary>
    /// Accepts any stack request without changing StackCount or the flag.
    /// </summary>
    public bool Stack(int stackCount) => true;
}
