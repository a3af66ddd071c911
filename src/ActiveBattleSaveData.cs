using System;
using System.Collections.Generic;

/// <summary>
/// 存储单次活跃战斗的状态，用于强制自动战斗恢复
/// </summary>
[Serializable]
public class ActiveBattleSaveData
{
    /// <summary>
    /// 正在进行的队伍ShowTeamIndex
    /// </summary>
    public int ShowTeamIndex;

    /// <summary>
    /// 关卡类型
    /// </summary>
    public int StageType;

    /// <summary>
    /// 关卡索引
    /// </summary>
    public int StageIndex;

    /// <summary>
    /// 队伍index列表
    /// </summary>
    public List<int> TeamIndices = new List<int>();
}
