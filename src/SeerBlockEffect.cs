/*
 * A block buff that never absorbs damage and has no block limit. On each block update it records
 * the count and time. If the attacker is a hero, it interrupts that hero's current skill and plays
 * the owner's hit animation when the owner is idle and not under control. Unless the hit skips
 * on-hit passes, it then casts a deflect skill chosen by the owner's stack of buff 68.
 */
using cfg.Fighter;
using DG.Tweening;
using System;
using UnityEngine;

/// <summary>
/// 预见者格挡Buff效果：不抵挡伤害，仅在格挡计数更新时触发
/// 
/// 被英雄攻击时打断其当前技能，并在空闲时播放受击动作
/// 按 Owner 身上 Buff 68 的层数触发对应的弹反技能
/// </summary>
public class SeerBlockEffect : BlockBuff
{
    private bool _isRemoving = false;
    private float _lastTriggerTime;
    private bool _isTriggeringDeflect = false;

    public SeerBlockEffect(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration)
        : base(detail, target, owner, duration)
    {
        this.Detail = detail;
        this.Target = target;
        this.Owner = owner;
        this.Duration = duration;

        this._blockProb = 1.0f;
        this._totalBlockCount = -1;
        this._lastTriggerTime = 0f;
    }

    public override bool CanBlockDamage => false;

    public override bool Update(float deltaTime)
    {
        return false;
    }

    protected override void OnBlockUpdateValue(HitParam param, int val, FighterEntity hitEntity)
    {
        // Without an attacker or an owner, nothing is recorded or triggered.
        if (hitEntity == null || Owner == null)
        {
            return;
        }

        _remainingBlockCount = val;
        _lastTriggerTime = Time.time;

        var entityInfo = LubanManager.Instance.GetCharacterDetail(hitEntity.GetCharacterType());
        // Only fighters whose character detail is of type FighterGameHero are interrupted; a
        // missing detail skips this step.
        if (entityInfo!=null && entityInfo.Type==FighterType.FighterGameHero)
        {
SkillCastManager.Instance.InterruptCurrentSkill(hitEntity);
            if (Owner.Stage == State.Idle && !Owner.IsInControl)
            {
Owner.ForcePerformHitAnim();
            }            
        }

        // 伤害来自反击或弹反时，跳过，不触发反击
        if (param.IgnoreOnHitPass)
        {
            return;
        }

        // 受击后触发弹反
        TriggerDeflect();
    }

    private void TriggerDeflect()
    {
        // Blocks nested deflects while ExecuteSkill is still running for this instance.
        if (_isTriggeringDeflect)
        {
            return;
        }

        // 按 Owner 身上 Buff 68 的层数选择弹反技能（3142/3143/3144），其余层数不触发弹反
        int seerFateLevel = BuffManager.Instance.GetBuffStack(Owner, 68);
        SkillDetail deflectDetail;

        // Layers 1, 2 and 3 map to skills 3142, 3143 and 3144. Zero layers or more than three cast
        // nothing.
        switch (seerFateLevel)
        {
case 1:
deflectDetail = LubanManager.Instance.GetSkillDetail(3142);
break;
case 2:
deflectDetail = LubanManager.Instance.GetSkillDetail(3143);
break;
case 3:
deflectDetail = LubanManager.Instance.GetSkillDetail(3144);
break;
default:
    return;
        }

        if (deflectDetail == null || Owner == null)
        {
return;
        }

        _isTriggeringDeflect = true;
        // The finally block resets the guard even if the cast throws, so later blocks can still
        // deflect.
        try
        {
SkillCastManager.Instance.ExecuteSkill(Owner, deflectDetail);
        }
        finally
        {
_isTriggeringDeflect = false;
        }
    }    
}
