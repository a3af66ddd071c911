/*
 * One shield per source buff, holding the remaining absorb value and two events. Changing Value
 * raises nothing by itself; callers must call InvokeUpdateValue or InvokeOnBreakAction.
 */
using System;

/// <summary>
/// 表示一个护盾实例。
/// 单个BUFF的护盾，伤害软量，一个敌人吃不同技能的护盾时获得多个本Obj.
/// </summary>
[Serializable]
public class ShieldObject
{
    /// <summary>来源BUFF效果实例（用于标识护盾来源）</summary>
    public IBuffEffect SourceBuff;

    /// <summary>当前护盾值（可吸收的伤害量）</summary>
    public float Value;

    /// <summary>护盾是否已耗尽</summary>
    public bool IsDepleted => Value <= 0f;

    /// <summary>护盾破碎时触发的回调</summary>
    public event Action OnBreakAction;

    /// <summary>护盾值改变时触发的回调（传入新护盾值）</summary>
    public event Action<float> OnUpdateValueAction;

    /// <summary>触发护盾值改变回调</summary>
    public void InvokeUpdateValue(float value) => OnUpdateValueAction?.Invoke(value);

    /// <summary>手动触发护盾破碎事件</summary>
    public void InvokeOnBreakAction() => OnBreakAction?.Invoke();

    /// <summary>清除所有事件订阅</summary>
    public void ClearEvents()
    {
        // Assigning null drops every handler at once, after which both Invoke methods do nothing.
        OnBreakAction = null;
        OnUpdateValueAction = null;
    }
}
