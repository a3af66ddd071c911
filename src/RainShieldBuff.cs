/*
 * A block buff with a guaranteed block. Its block count comes from MinNum[0] cut to an int, or 1
 * when MinNum is empty; for example, 2.7 gives 2.
 */
using cfg.Fighter;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 风暴屏障Buff效果：必定免疫敌方伤害若干次（次数取 MinNum[0]，默认1次）
/// </summary>
public class RainShieldBuff : BlockBuff
{
    public RainShieldBuff(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration) : base(detail, target, owner, duration)
    {
        this._blockProb = 1.0f;
        this._totalBlockCount = (detail.MinNum.Count>0?(int)detail.MinNum[0]:1);
    }
}
