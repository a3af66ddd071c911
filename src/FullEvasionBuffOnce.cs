/*
 * Timed buff: on Apply it plays its effect and sets the target's ForceFullEvasion and
 * ForceFullEvasionOnce flags. Update counts Duration down and calls Remove at zero or below, and
 * Remove returns the effect and clears both flags only while _active is set.
 */
using System.Collections.Generic;
using cfg.Fighter;
using UnityEngine;

public class FullEvasionBuffOnce : IBuffEffect
{
    private bool _active;
    private GameObject _fx;
    public int BuffId => Detail.IdBuff;
    public BuffDetail Detail { get; }
    public FighterEntity Target { get; }
    public FighterEntity Owner { get; }
    public float Duration { get; set; }
    public List<string> Tags { get; } = new();

    public int StackCount { get; set; } = 1;

    public FullEvasionBuffOnce(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration)
    {
        Detail = detail;
        Target = target;
        Owner = owner;
        Duration = duration;
    }

    public void Apply()
    {
        // 播放附加特效
        _fx = FxManager.Instance.PlayEffect(Detail.FxPath, Target, false);
        _active = true;
        Target.ForceFullEvasion = true;
        Target.ForceFullEvasionOnce = true;
    }

    public void Remove()
    {
        if (_active)
        {
            FxManager.Instance.ReturnEffect(_fx);
            _fx = null;
            _active = false;
            Target.ForceFullEvasion = false;
            Target.ForceFullEvasionOnce = false;
        }
    }

    public bool Update(float deltaTime)
    {
        // Counts down regardless of _active, so calls after expiry keep returning true while
        // Remove does nothing.
        Duration -= deltaTime;
        if (Duration <= 0)
        {
            Remove();
            return true;
        }

        return false;
    }

    public bool Stack(int stackCount)
    {
        // Overwrites the count and returns true; Duration is left as it is.
        StackCount = stackCount;
        return true;
    }
}
