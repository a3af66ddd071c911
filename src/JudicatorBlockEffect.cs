/*
 * A block buff that never absorbs damage and has an unlimited block count (-1). On each block
 * update it rolls a chance based on the owner's thunder damage. On success it records the
 * remaining count and, unless the hit skips on-hit passes, puts buff 73 on the attacker for 5
 * seconds with this buff's owner as source.
 */
using cfg.Fighter;
using DG.Tweening;
using System;
using UnityEngine;

/// <summary>
/// 审判者格挡Buff效果：不抵挡伤害，格挡次数不限
/// 
/// 格挡时按概率（10% + 雷伤×0.1%）对攻击者附加 Buff 73，持续5s
/// </summary>
public class JudicatorBlockEffect : BlockBuff
{

    private bool _isRemoving = false;
    public JudicatorBlockEffect(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration)
        : base(detail, target, owner, duration)
    {
        this.Detail = detail;
        this.Target = target;
        this.Owner = owner;
        this.Duration = duration;

        this._blockProb = 1.0f;
        this._totalBlockCount = -1;
    }

    public override bool CanBlockDamage => false;

    public override bool Update(float deltaTime)
    {
        return false;
    }

    private bool CanTrigger()
    {
        // Percent chance = 10 + 0.1 × ThunderDmg. For example, ThunderDmg 50 gives 15, which is
        // compared as 0.15 against Random.value.
        var trigProb = 1 * (10 + 0.1f * Owner.CurStat.GetAttribute(StatisticType.ThunderDmg));
        return UnityEngine.Random.value <= trigProb/100f;
    }

    protected override void OnBlockUpdateValue(HitParam param, int val, FighterEntity hitEntity)
    {
        if(hitEntity == null)
        {
            return;
        }

        if (!CanTrigger())
        {
            return;
        }

        // The remaining count is updated only after a successful roll.
        _remainingBlockCount = val;

        // 伤害来自反击或弹反时，跳过，不触发反击
        if (param.IgnoreOnHitPass)
        {
            return;
        }

        // 受击后对攻击者 hitEntity 执行反击
        TriggerDeflect(hitEntity);
    }

    private void TriggerDeflect(FighterEntity entity)
    {
        var detail = LubanManager.Instance.GetBuffDetail(73);
        // The attacker receives the buff, and Owner is passed as its source.
        BuffManager.Instance.AddBuff(entity, Owner, detail, 5f);

    }
}
