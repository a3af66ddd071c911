/*
 * Makes the target invincible and immune to knockback while active. Apply registers one
 * "Invincible" count in BuffManager per buff instance and sets both target flags. Remove releases
 * that count and clears the flags only when BuffManager no longer reports the state as blocked.
 */
using System.Collections.Generic;
using cfg.Fighter;
using UnityEngine;

/// <summary>
/// 无敌Buff
/// </summary>
public class InvincibleBuff : IBuffEffect
{
    private bool _isInvincible;
    private GameObject _fx;

    // Buff信息
    public int BuffId => Detail.IdBuff;
    public BuffDetail Detail { get; }
    public FighterEntity Target { get; }
    public FighterEntity Owner { get; }
    public List<string> Tags { get; }
    public int StackCount { get; set; }
    public float Duration { get; set; }

    public InvincibleBuff(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration)
    {
        Detail = detail;
        Target = target;
        Owner = owner;
        Duration = duration;
    }

    /// <summary>
    /// 施加Buff
    /// </summary>
    public void Apply()
    {
        _fx = FxManager.Instance.PlayEffect(Detail.FxPath, Target);
       // The instance flag keeps a second Apply on the same buff from counting twice, which would
       // leave the state blocked after Remove.
       if (!_isInvincible)
       {
           BuffManager.Instance.IncreaseControlCount(Target, "Invincible");
       }
       _isInvincible = true;
        Target.IsInvincible = true;
        // 无敌期间忽略击退
        Target.IgnoreKnockBack = true;
    }

    /// <summary>
    /// 移除Buff
    /// </summary>
    public void Remove()
    {
        FxManager.Instance.ReturnEffect(_fx);
        // A Remove without a prior Apply, or a second Remove, changes no count and no flag.
        if (_isInvincible)
        {
            // 移除无敌效果
            _isInvincible = false;
            // The flags are plain booleans, so active buffs per target are counted: only the
            // last overlapping invincibility buff clears them.
            BuffManager.Instance.DecreaseControlCount(Target, "Invincible");
            if (!BuffManager.Instance.IsStateBlocked(Target, "Invincible"))
            {
                Target.IsInvincible = false;
                Target.IgnoreKnockBack = false;
            }
        }
    }

    public bool Update(float deltaTime)
    {
        return false;
    }

    public bool Stack(int stackCount)
    {
        StackCount = stackCount;
        return true;
    }
}
