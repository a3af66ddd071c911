/*
 * Applies crowd-control states chosen by the config's CcType. The static table maps each control
 * kind to the state names it blocks, and the constructor copies the matching set. Apply plays the
 * effect and, unless the target is invincible, raises a per-target counter in BuffManager for each
 * state and recomputes the target flag from it. Remove lowers the same counters, but only if Apply
 * actually took hold. Because the flags follow shared counters, overlapping control buffs on one
 * target release a state only when the last of them is removed.
 */
using System.Collections.Generic;
using cfg.Fighter;

/// <summary>
/// Buff基类：状态控制
/// </summary>
public class ControlBuff : IBuffEffect
{
    // 控制类型枚举
    private enum ControlType
    {
        Stun = 1,     // 不可移动，不可攻击，不可施法
        Disarm = 2,   // 不可攻击
        Silence = 3,  // 不可施法
        Root = 4,      // 不可移动
        Freeze = 5    // 不可以移动，不可攻击，不可施法
    }
    // 控制状态映射
    private static Dictionary<ControlType, HashSet<string>> _controlStateMap;
    // 静态构造函数初始化状态映射
    static ControlBuff()
    {
        // Stun and Freeze block the same four states and differ only by type value, while Disarm,
        // Silence and Root each block one.
        _controlStateMap = new Dictionary<ControlType, HashSet<string>>
        {
            { ControlType.Stun, new HashSet<string>
                {
                   "CanMove",
                   "CanAttack",
                   "CanCastSkill",
                   "IsInControl"
                }
            },
            { ControlType.Disarm, new HashSet<string>
                {
                   "CanAttack"
                }
            },
            { ControlType.Silence, new HashSet<string>
                    {
                        "CanCastSkill"
                    }
            },
            { ControlType.Root,  new HashSet<string> 
                    {
                         "CanMove"
                    }
            },
            { ControlType.Freeze, new HashSet<string>
                {
                        "CanMove",
                        "CanAttack",
                        "CanCastSkill",
                        "IsInControl"
                }
            }
        };
    }

    // 标记当前是否进行控制
    private bool _isControlling;
    // 存储受影响的状态集合
    private ControlType _controlType;
    private HashSet<string> _affectedStates = new HashSet<string>();
    private UnityEngine.GameObject _fx;
    // Buff信息
    public int BuffId => Detail.IdBuff;
    public BuffDetail Detail { get; }
    public FighterEntity Target { get; }
    public FighterEntity Owner { get; }
    public List<string> Tags { get; } = new List<string>();
    public int StackCount { get; set; }
    public float Duration { get; set; }


    public ControlBuff(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration)
    {
        Detail = detail;
        Target = target;
        Owner = owner;
        Duration = duration;
        // A CcType with no entry in the table leaves _affectedStates empty, so Apply and Remove
        // touch no flags.
        _controlType = (ControlType)detail.CcType;

        if (_controlStateMap.TryGetValue(_controlType, out var states))
        {
            _affectedStates = new HashSet<string>(states);
        }
    }
    /// <summary>
    /// 施加Buff
    /// </summary>
    public void Apply()
    {
        _fx = FxManager.Instance.PlayEffect(Detail.FxPath, Target);
        // An invincible target still gets the visual effect, but _isControlling stays false, so
        // Remove later skips the counter decrement and the counters stay balanced.
        if (Target.IsInvincible) return;

        _isControlling = true;
        ApplyControlEffect();

        // 混混控的统一播放
        if (_controlType == ControlType.Stun || _controlType == ControlType.Freeze)
        {
            // Only the two full-lockdown kinds play the target's control animation, for the whole
            // buff duration.
            Target.PlayCcAni(Duration);
        }
    }

    /// <summary>
    /// 移除Buff
    /// </summary>
    public void Remove()
    {
        FxManager.Instance.ReturnEffect(_fx);
        // Only a buff whose Apply raised the counters lowers them here.
        if (_isControlling)
        {
            // 移除控制效果
            RemoveControlEffect();
            _isControlling = false;
        }
    }

    public bool Update(float deltaTime)
    {
        return false;
    }
    public bool Stack(int stackCount)
    {
        StackCount = stackCount;
        return true;
    }

    /// <summary>
    /// 施加控制效果
    /// </summary>
    private void ApplyControlEffect()
    {
        if (_affectedStates == null && _controlStateMap.TryGetValue(_controlType, out var states))
        {
            _affectedStates = new HashSet<string>(states);
        }

        // Example: two stuns on one target raise CanMove's count to 2; removing one leaves 1, so
        // CanMove stays false until the second is removed.
        foreach (var state in _affectedStates)
        {
            // 防止相同Buff重复添加，计数的方法
            BuffManager.Instance.IncreaseControlCount(Target, state);
            // The flag is true only when the count is zero or below, so any active control on this
            // state keeps it false.
            SetState(state, BuffManager.Instance.GetControlCount(Target, state) <= 0);
        }
    }

    /// <summary>
    /// 移除控制效果
    /// </summary>
    private void RemoveControlEffect()
    {
        if (_affectedStates == null && _controlStateMap.TryGetValue(_controlType, out var states))
        {
            _affectedStates = new HashSet<string>(states);
        }

        foreach (var state in _affectedStates)
        {
            // 防止相同Buff重复添加，计数的方法
            BuffManager.Instance.DecreaseControlCount(Target, state);
            SetState(state, BuffManager.Instance.GetControlCount(Target, state) <= 0);
        }
    }
    /// <summary>
    /// 设置角色状态
    /// </summary>
    /// <param name="stateName"></param>
    /// <param name="value"></param>
    private void SetState(string stateName, bool value)
    {
        switch (stateName)
        {
            case nameof(FighterEntity.CanMove):
                Target.CanMove = value;
                break;
            case nameof(FighterEntity.CanAttack):
                Target.CanAttack = value;
                break;
            case nameof(FighterEntity.CanCastSkill):
                Target.CanCastSkill = value;
                break;
            case nameof(FighterEntity.IsInControl):
                // IsInControl runs the other way: it is true while the count is positive.
                Target.IsInControl = !value;
                break;
            default:
                UnityEngine.Debug.LogWarning($"未处理的状态：{stateName}");
                break;
        }
    }
}
