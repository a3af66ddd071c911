using UnityEngine;
using System.Collections.Generic;
using cfg.Skill;

/// <summary>
/// 玩家战斗技能数据
/// 仅运行时使用，不参与配置表解析
/// </summary>
public class PlayerBattleSkill
{
    /// <summary>
    /// 技能 ID，对应 cfg.Skill.SkillDetail.Id
    /// </summary>
    public int SkillId;

    /// <summary>
    /// 冷却时间（秒）
    /// </summary>
    public float CdTime;

    /// <summary>
    /// 增益效果持续时间（秒）
    /// </summary>
    public float BuffTime;

    /// <summary>
    /// 运行时冷却剩余时间（秒）
    /// </summary>
    public float RemainingCooldown;

    /// <summary>
    /// 技能使用次数
    /// </summary>
    public int UseCount;

    /// <summary>
    /// 运行时剩余使用次数
    /// 用于控制技能可用性：>0 可用，=0 禁用
    /// </summary>
    public int RemainingUseCount;

    /// <summary>
    /// 增益类型列表
    /// </summary>
    public List<int> BuffType;

    /// <summary>
    /// 增益参数列表
    /// </summary>
    public List<float> Parameter;

    /// <summary>
    /// 增益配置 ID
    /// </summary>
    public int BuffId;

    // 辅助方法
    /// <summary>
    /// 检查技能是否处于可用状态
    /// 条件：冷却剩余时间 <= 0 AND 剩余次数 > 0
    /// </summary>
    public bool IsReady => RemainingCooldown <= 0 && RemainingUseCount > 0;

    /// <summary>
    /// 获取冷却百分比（0~1）
    /// 用于 UI 冷却显示
    /// </summary>
    public float RemainingCooldownPercent => CdTime > 0 ? RemainingCooldown / CdTime : 0f;
}
