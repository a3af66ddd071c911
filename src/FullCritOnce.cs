/*
 * Timed buff: on Apply it plays its effect and sets the target's FullCrit and FullCritOnce flags.
 * Update subtracts deltaTime from Duration and calls Remove at zero or below, and Remove returns
 * the effect and clears both flags. The _active flag lets Remove act only once and makes Update
 * report finished after removal.
 */
using System.Collections.Generic;
using cfg.Fighter;
using UnityEngine;

public class FullCritOnce : IBuffEffect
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

    public FullCritOnce(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration)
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
        // 将目标的 FullCrit 设置为 true
        Target.FullCrit = true;
        Target.FullCritOnce = true;
    }

    public void Remove()
    {
        if(_active)
        {
            FxManager.Instance.ReturnEffect(_fx);
            _fx = null;
            _active = false;
            Target.FullCrit = false;
            Target.FullCritOnce = false;
        }
    }

    public bool Update(float deltaTime)
    {
        if(!_active) return true;
        Duration -= deltaTime;
        if(Duration <= 0 )
        {
            Remove();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Overwrites the count rather than adding to it and always returns true; Duration is not
    /// refreshed.
    /// </summary>
    public bool Stack(int stackCount)
    {
        // 刷新层数
        StackCount = stackCount;
        return true;
    }
}
