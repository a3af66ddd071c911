/*
 * Shields a fighter with a block pool sized from config. Apply hands the target StackCount times
 * the first MinNum entry, or 1 when MinNum is empty, together with two callbacks. The target
 * reports the remaining value through OnBlockUpdateValue and signals exhaustion through
 * OnBlockBreak, which zeroes the count and asks BuffManager to remove this buff. Update reports
 * true once the remaining count is zero or below, and Remove returns the visual effect and
 * unregisters the block from the target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using cfg.Fighter;

/// <summary>
/// 通用格挡Buff基类（支持层数绑定格挡值，核心：格挡值 = 层数 × 配置单层格挡值）
/// </summary>
public class BlockBuff : IBuffEffect
{
    #region 接口属性实现
    public int BuffId => Detail.IdBuff;
    public BuffDetail Detail { get; set; }
    public FighterEntity Target { get; set; }
    public FighterEntity Owner { get; set; }
    public List<string> Tags { get; set; }
    public int StackCount { get; set; } = 1; // Buff层数
    public float Duration { get; set; }
    public virtual bool CanBlockDamage => true;
    #endregion

    #region 格挡核心属性
    protected int _totalBlockCount;    // 总格挡值（store）
    protected int _remainingBlockCount;// 剩余格挡值
    protected float _blockProb = 1f;    // 格挡概率
    protected GameObject _fx;
    #endregion

  

    #region 构造函数
    public BlockBuff(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration)
    {
        Detail = detail;
        Target = target;
        Owner = owner;
        Duration = duration;
        _blockProb = 1;
        // This is the per-stack block value; for example, MinNum [30] with StackCount 2 gives 60
        // in Apply.
        _totalBlockCount = Detail.MinNum.Count > 0 ? (int)Detail.MinNum[0] : 1;
    }
    #endregion

    #region 接口方法实现
    public virtual void Apply()
    {
        // 播放特效
        _fx = FxManager.Instance.PlayEffect(Detail.FxPath, Target);
        // 【核心】计算总格挡值 = 层数 × 单层配置值
        Target.AddBlock(this, _totalBlockCount * StackCount, OnBlockBreak, OnBlockUpdateValue);
    }
    bool _isRemoving = false;
    public virtual void Remove()
    {
        // The flag makes a nested Remove call made during the body return at once, so one outer
        // call returns the effect and unregisters the block a single time.
        if(_isRemoving) return;
        _isRemoving = true;
        // 停止特效
        FxManager.Instance.ReturnEffect(_fx);
        Target.RemoveBlock(this);
        _isRemoving = false;
    }

    public virtual bool Update(float deltaTime)
    {
        return _remainingBlockCount <= 0;
    }

    public bool Stack(int stackCount)
    {
        return true;
    }
    #endregion

    #region 核心格挡/护盾逻辑
    /// <summary>
    /// 格挡值耗尽时的回调
    /// </summary>
    protected virtual void OnBlockBreak()
    {
        _remainingBlockCount = 0;
        // 通知BuffManager移除自己
        BuffManager.Instance.RemoveBuff(Target, BuffId, Owner); ;
    }

    protected virtual void OnBlockUpdateValue(HitParam param, int val, FighterEntity hitEntity)
    { 
        _remainingBlockCount = val;
    }

    /// <summary>
    /// 判断是否格挡成功（概率判定）
    /// </summary>
    public bool IsBlockSuccessful()
    {
        return UnityEngine.Random.Range(0f, 1f) < _blockProb;
    }
    #endregion
}
