using System;

/// <summary>
/// 格挡对象，存储格挡的额外信息
/// </summary>
[Serializable]
public class BlockObject
{
    /// <summary>
    /// 创建该对象的Buff
    /// </summary>
    public BlockBuff SourceBuff;
    
    /// <summary>
    /// 这个格挡壳子当前的数值
    /// </summary>
    public int Value;
    
    /// <summary>
    /// Fired only through InvokeOnBreakAction; depletion alone never raises it.
    /// </summary>
    public event Action OnBreakAction;
    public event Action<HitParam, int, FighterEntity> OnUpdateValueAction;
    
    /// <summary>
    /// 判断格挡是否已耗尽
    /// </summary>
    public bool IsDepleted => Value <= 0;

    /// <summary>
    /// 传入 HitParam 更新格挡数值
    /// </summary>
    public void InvokeUpdateValue(HitParam param, int value, FighterEntity hitFighter)
    {
        // Only announces the change; Value is never modified here, so listeners or the caller must
        // update it.
        OnUpdateValueAction?.Invoke(param, value, hitFighter);
    }

    public void InvokeOnBreakAction()
    {
        OnBreakAction?.Invoke();
    }
    
    /// <summary>
    /// 清理所有事件监听器
    /// </summary>
    public void ClearEvents()
    {
        // Assigning null is allowed only inside the declaring class; outside code can only add or
        // remove handlers.
        OnBreakAction = null;
        OnUpdateValueAction = null;
    }
}
