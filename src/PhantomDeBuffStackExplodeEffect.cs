/*
 * On Apply, reads the target's stack count of buff 78 from BuffManager. Remove and OnBuffRemove
 * are empty, Update never reports expiry, and Stack returns false. Apply, Stack and OnBuffRemove
 * are virtual so subclasses can replace them.
 */
using System.Collections;
using System.Collections.Generic;
using cfg.Fighter;
using Unity.VisualScripting;
using UnityEngine;

/// <summary>
/// 幻术师Debuff叠加满后的效果：施加时查询目标身上 Buff 78 的层数
/// </summary>
public class PhantomDeBuffStackExplodeEffect : IBuffEffect
{
public int BuffId => Detail.IdBuff;

public BuffDetail Detail { get; }

public FighterEntity Target { get; }

public FighterEntity Owner { get; }

public List<string> Tags { get; }
public int StackCount { get; set; }
public float Duration { get; set; }

public PhantomDeBuffStackExplodeEffect(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration)
    {
Detail = detail;
Target = target;
Owner = owner;
Duration = duration;
StackCount = 1;
    }


    public virtual void Apply()
    {
        var curDebuff = BuffManager.Instance.GetBuffStack(Target, 78);
    }


public void Remove()
{
}

public bool Update(float deltaTime) => false;

    public virtual bool Stack(int stackCount)
    {
        return false;
    }


    protected virtual void OnBuffRemove()
    {
    }

}
