/*
 * A stat-adjust debuff whose visual effect follows its layer count. Stack records the count, then
 * removes and reapplies, so Apply plays the path matching the new count.
 */
using System.Collections;
using System.Collections.Generic;
using cfg.Fighter;
using UnityEngine;

/// <summary>
/// 幻术师Debuff叠加：按当前层数切换对应特效
/// 最大为5层
/// </summary>
public class PhantomDeBuffStackEffect : StatAdjustBuff
{
private List<string> _fxPaths;

    public PhantomDeBuffStackEffect(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration)
        : base(detail,target, owner, duration)
    {
// StackCount indexes this list directly, so it must stay within 0 to 5.
_fxPaths = new List<string>{ "", "Buff/Phantom_Debuff1", "Buff/Phantom_Debuff2", "Buff/Phantom_Debuff3","Buff/Phantom_Debuff4", "Buff/Phantom_Debuff5" };
StackCount = 1;
    }


    public override void Apply()
    {
        _fx = FxManager.Instance.PlayEffect(_fxPaths[StackCount], Target);
    }        

    public override bool Stack(int stackCount)
    {
StackCount = stackCount;
// Remove runs first so the effect for the previous layer is returned before the new one plays.
Remove();
Apply();
        
        return true;
    }

}
