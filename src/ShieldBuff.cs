/*
 * Adds an absorbing shield to the target. Apply plays the effect, starts the "Buff" state on every
 * Animator under it and registers ShieldAmount with the target, along with a callback that keeps
 * ShieldAmount current. Update reports true once ShieldAmount falls to zero or below. Remove plays
 * the break animation if shield remains, unregisters the shield from the target and returns the
 * effect 0.6 s later so the animation can still be seen.
 */
using System.Collections.Generic;
using UnityEngine;
using cfg.Fighter;

/// <summary>
/// 通用护盾Buff基类
/// </summary>
public class ShieldBuff : IBuffEffect
{
    #region 接口属性实现
    public int BuffId => Detail.IdBuff;
    public BuffDetail Detail { get; }
    public FighterEntity Target { get; }
    public FighterEntity Owner { get; }
    public List<string> Tags { get; set; }
    public int StackCount { get; set; } = 1; // Buff层数
    public float Duration { get; set; }
    #endregion

    #region 护盾核心属性
    /// <summary>
    /// This must be set before Apply, because the constructor leaves it at 0 and Apply registers
    /// this value with the target.
    /// </summary>
    public float ShieldAmount;
    private GameObject _fx;
    #endregion
    Animator[] _shieldAnims;

    #region 构造函数
    public ShieldBuff(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration)
    {
        Detail = detail;
        Target = target;
        Owner = owner;
        Duration = duration;
    }
    #endregion

    #region 接口方法实现
    public virtual void Apply()
    {
        // 播放特效
        _fx = FxManager.Instance.PlayEffect(Detail.FxPath, Target, false);
        _shieldAnims = _fx.GetComponentsInChildren<Animator>();
        foreach (var item in _shieldAnims)
        {
            item?.Play("Buff");
        }
        Target.AddShield(this, ShieldAmount, OnShieldBreak, OnShieldUpdateValue);
    }

    bool _isRemoving = false;
    public virtual void Remove()
    {
        if (_isRemoving) return;
        _isRemoving = true;
        // 停止特效
        if (ShieldAmount > 0)
        {
            // OnShieldBreak here only switches animations and does not change ShieldAmount.
            OnShieldBreak();
        }
        Target.RemoveShield(this);
        CoroutineHelper.Instance.PlayCoroutine(() => { FxManager.Instance.ReturnEffect(_fx); }, 0.6f);
        _isRemoving = false;
    }

    public virtual bool Update(float deltaTime)
    {
        return ShieldAmount <= 0;
    }

    public virtual bool Stack(int stackCount)
    {
        return false;
    }
    #endregion

    #region 核心护盾逻辑
    /// <summary>
    /// 护盾值耗尽时的回调
    /// </summary>
    protected virtual void OnShieldBreak()
    {
        int hash = Animator.StringToHash("Break");
        foreach (var item in _shieldAnims)
        {
            // Animators without a "Break" state on layer 0 keep their current animation.
            if (item.HasState(0, hash))
            {
                item.Play("Break");
            }
        }
    }
    protected virtual void OnShieldUpdateValue(float val)
    {
        ShieldAmount = val;
    }

    #endregion
}
