/*
 * Serializable save records for timed exploration runs: ExploreSaveData holds a list of
 * ExploreDeployInfo entries, one per deployed team, each carrying its stage, team, timing and
 * rewards fixed when the run starts. Timing is measured against a caller-supplied current time:
 * elapsed is current minus StartTime, and a run is finished once elapsed reaches Duration.
 * Equipment rewards are stored as ExploreEquipReward entries of config id, count and probability.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 探索装备奖励条目(序列化存档用)
/// </summary>
[Serializable]
public class ExploreEquipReward
{
    public int Id;           // 装备配置ID
    public int Num;          // 数量
    public float Probability; // 该品质的概率

    public ExploreEquipReward() { }
    /// <summary>
    /// Plain field copy with no validation of count or probability.
    /// </summary>
    public ExploreEquipReward(int id, int num, float probability)
    {
        Id = id;
        Num = num;
        Probability = probability;
    }
}

/// <summary>
/// 探索部署信息(单个探索队伍的实例)
/// </summary>
[Serializable]
public class ExploreDeployInfo
{
    public int StageId;              // 探索关卡ID
    public int TeamIndex;            // 使用的队伍索引(1-5)
    public float StartTime;          // 开始时间戳
    public float Duration;           // 探索时长(秒)
    public bool RewardClaimed;       // 奖励是否已领取
    public bool RewardReady;         // 奖励是否已待领取
    
    // 运行时固化的奖励(开始探索时从配置表计算出确定的数值)
    public double GoldReward;
    public double ExpReward;
    public double ExpBookReward;
    
    // 材料奖励
    public List<ExploreRewardItem> MaterialRewards = new List<ExploreRewardItem>();
    
    // 装备奖励
    public List<ExploreEquipReward> EquipRewards = new List<ExploreEquipReward>();
    public List<float> RarityWeights = new List<float>();  // 品质概率列表（用于计算装备奖励）

    // 累积奖励字段
    public float AccumulatedTime = 0f;      // 已累积的实际时间
    public double AccumulatedGold = 0;       // 已累积的金币
    public double AccumulatedBook = 0;       // 已累积的魔能书
    public double AccumulatedExp = 0;        // 已累积的经验

    public ExploreDeployInfo() { }

    /// <summary>
    /// Both reward flags start false; reward amounts and lists are left at their defaults for the
    /// caller to fill.
    /// </summary>
    public ExploreDeployInfo(int stageId, int teamIndex, float startTime, float duration)
    {
        StageId = stageId;
        TeamIndex = teamIndex;
        StartTime = startTime;
        Duration = duration;
        RewardClaimed = false;
        RewardReady = false;
    }

    /// <summary>
    /// 获取已经过的时间
    /// </summary>
    public float GetElapsedTime(float currentTime)
    {
        // Not clamped, so a current time earlier than StartTime yields a negative value.
        return currentTime - StartTime;
    }

    /// <summary>
    /// 获取剩余时间
    /// </summary>
    public float GetRemainingTime(float currentTime)
    {
        // Clamped only at zero: with StartTime 100, Duration 60 and current 130 this gives 30; at
        // current 200 it gives 0 rather than -40.
        return Mathf.Max(0, Duration - GetElapsedTime(currentTime));
    }

    /// <summary>
    /// 该探索是否已完成时间倒计时
    /// </summary>
    public bool IsTimeUp(float currentTime)
    {
        // Uses >=, so with StartTime 100 and Duration 60 the run counts as done exactly at current
        // 160.
        return GetElapsedTime(currentTime) >= Duration;
    }
}

/// <summary>
/// 探索存档数据(包含所有探索部署信息)
/// </summary>
[Serializable]
public class ExploreSaveData
{
    public List<ExploreDeployInfo> DeployList = new List<ExploreDeployInfo>();
}
