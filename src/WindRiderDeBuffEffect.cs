/*
 * A stat-adjust debuff that counts layers. When a Stack call reaches 5 or more, it resets the
 * count to 0 and puts buff 62 on the target for 5 seconds, with the same owner as source.
 */
using cfg.Fighter;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 御风者Debuff效果：
/// 叠加至5层时清零层数，并对目标附加 Buff 62，持续5s
/// </summary>
public class WindRiderDeBuffEffect : StatAdjustBuff
{
private FighterEntity _target;
    private FighterEntity _owner;

    public WindRiderDeBuffEffect(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration):
base(detail, target, owner, duration)    
    {
_target = target;
_owner = owner;
    }



    public override bool Stack(int stackCount)
    {
StackCount = stackCount;

// Example: a stack of 4 only records 4, while a stack of 5 records 5, resets to 0 and applies buff
// 62.
if(StackCount >= 5)
{
StackCount = 0;
var debuffDetail = LubanManager.Instance.GetBuffDetail(62);
BuffManager.Instance.AddBuff(_target,_owner,debuffDetail,5f);
}            

        
        return true;
    }


}
