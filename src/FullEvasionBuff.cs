/*
 * Forces full evasion on the target and counts its own duration down. When time runs out, Update
 * calls Remove and returns true. The _active flag makes Remove run its work only once, so a later
 * Remove from the caller does nothing.
 */
using System.Collections.Generic;
using cfg.Fighter;
using UnityEngine;

/// <summary>
/// 完全闪避 Buff：持续期间目标强制闪避（ForceFullEvasion=true），到时自动移除。
/// </summary>
public class FullEvasionBuff : IBuffEffect
{
    public int BuffId => Detail.IdBuff;
    public BuffDetail Detail { get; }
    public FighterEntity Target { get; }
    public FighterEntity Owner { get; }
    public float Duration { get; set; }
    public List<string> Tags { get; } = new List<string>();
    public int StackCount { get; set; } = 1;

    private bool _active;
    private GameObject _fx;

    public FullEvasionBuff(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration)
    {
        Detail = detail;
        Target = target;
        Owner = owner;
        Duration = duration;
    }

    public void Apply()
    {
        _fx = FxManager.Instance.PlayEffect(Detail.FxPath, Target);
        _active = true;
        Target.ForceFullEvasion = true;
    }

    public void Remove()
    {
        // A second call, or a call without a prior Apply, is skipped, so the effect is not
        // returned twice and the flag is not cleared twice.
        if (_active)
        {
            FxManager.Instance.ReturnEffect(_fx);
            _fx = null;
            _active = false;
            Target.ForceFullEvasion = false;
        }
    }

    public bool Update(float deltaTime)
    {
        // Example: Duration 0.5 with deltaTime 0.6 gives -0.1, which removes the buff and reports
        // expiry in the same call.
        Duration -= deltaTime;
        if (Duration <= 0f)
        {
            Remove();
            return true;
        }
        return false;
    }

    public bool Stack(int stackCount)
    {
        StackCount = stackCount;
        return true;
    }
}
