/*
 * Runs idle exploration. A team is sent to a cleared stage, earns a batch of gold, exp and exp
 * books each 60-second cycle, and those totals are later claimed or paid out on recall. The shared
 * state is _deployMap (stage id to deploy info) and _teamToStageMap (team index to stage id),
 * which DeployTeam, RecallTeam and LoadFromSave always update together. FixedUpdate drives
 * TickDeployments about once per second, and claims turn accumulated totals into player currency,
 * items and fighter experience. Save and load round-trip the deploy map through two parallel
 * lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 探索管理器
/// 继承 MonoBehaviour 单例
/// 管理探索关卡的编队派遣、撤回和收益领取
/// </summary>
public class ExploreManager : MonoBehaviour
{
    /*
    ┌──────────────────────────────────────────────────┐
    │               ExploreManager 调用链               │
    │                                                  │
    │  [初始化]                                         │
    │  OnEnable() → 注册 OnNewDay + UpdateBuildingLevel │
    │                                                  │
    │  [升级时刷新旧卡奖励]                              │
    │  OnBuildingLevelUpdated() → 等级检查              │
    │    └→ RefreshAllDeployRewards() → 重算所有出发探险队奖励 │
    │       └→ InvokeEvent(RefreshExploreDeploy)         │
    │                                                  │
    │  [每日重启]                                       │
    │  OnNewDayStarted()                               │
    │    └→ InvokeEvent(RefreshExploreDeploy)           │
    │                                                  │
    │  [派遣]                                           │
    │  DeployTeam(stageId, teamIndex)                   │
    │    ├→ CacheReward() 缓存奖励                      │
    │    ├→ 标记队伍 State=Explore                     │
    │    ├→ InvokeEvent(RefreshExploreDeploy)            │
    │    └→ InvokeEvent(RefreshTeam)                    │
    │                                                  │
    │  [撤回]                                           │
    │  RecallTeam(stageId)                              │
    │    ├→ ClaimReward() 自动领取累计收益              │
    │    ├→ 还原队伍 State=Idle                        │
    │    ├→ InvokeEvent(RefreshExploreDeploy)            │
    │    └→ InvokeEvent(RefreshTeam)                    │
    │                                                  │
    │  [领取收益]                                       │
    │  ClaimReward(stageId)                             │
    │    ├→ AddGoldSilent() + AddExpSilent()            │
    │    ├→ ItemManager.AddItem() 材料奖励              │
    │    ├→ ApplyFighterExp() 武将经验奖励              │
    │    ├→ InvokeEvent(RefreshGoldCurrency)             │
    │    ├→ InvokeEvent(RefreshExpCurrency)              │
    │    ├→ InvokeEvent(RefreshMaterial)                │
    │    ├→ InvokeEvent(RefreshCharacter)               │
    │    └→ InvokeEvent(RefreshExploreDeploy)            │
    │                                                  │
    │  [存档加载]                                       │
    │  LoadFromSave()                                   │
    │    ├→ _deployMap ← _deployInfos + _deployStages   │
    │    ├→ _teamToStageMap ← 反向映射                  │
    │    └→ InvokeEvent(RefreshExploreDeploy)            │
    └──────────────────────────────────────────────────┘
    */
    // ==================== 单例 ====================
    private static ExploreManager _instance;
    /// <summary>
    /// Looks for an instance in the scene first and only builds a new persistent GameObject when
    /// none exists, so callers get a manager even before any Awake has run.
    /// </summary>
    public static ExploreManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<ExploreManager>();
                if (_instance == null)
                {
                    GameObject obj = new GameObject("ExploreManager");
                    _instance = obj.AddComponent<ExploreManager>();
                    DontDestroyOnLoad(obj);
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Keeps the first instance alive across scene loads and destroys any later duplicate
    /// GameObject, so only one manager ticks deployments.
    /// </summary>
    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (_instance != this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// The registration is undone in OnDisable, so a disabled manager receives no new-day or
    /// building-level events.
    /// </summary>
    void OnEnable()
    {
        EventManager.Instance.RegisterEvent(EventType.OnNewDay, OnNewDayStarted);
        EventManager.Instance.RegisterEvent(EventType.UpdateBuildingLevel, OnBuildingLevelUpdated);
    }

    void OnDisable()
    {
        EventManager.Instance.RemoveEvent(EventType.OnNewDay, OnNewDayStarted);
        EventManager.Instance.RemoveEvent(EventType.UpdateBuildingLevel, OnBuildingLevelUpdated);
    }

    /// <summary>
    /// 探险队升级时刷新所有出发探险队奖励
    /// </summary>
    private void OnBuildingLevelUpdated()
    {
        // Rewards are recomputed only for a non-negative Explore building level, because
        // GetCurrencyBonus looks up the upgrade row by that level.
        int level = PlayerDataManager.Instance.GetBuildingLevel(cfg.Camp.BuildingType.Explore);
        if (level < 0) return;

        RefreshAllDeployRewards();
    }

    /// <summary>
    /// 重新计算并缓存所有出发中关卡的奖励数值
    /// </summary>
    public void RefreshAllDeployRewards()
    {
        // Only the per-cycle rates are rewritten. Totals already accumulated stay at the old
        // rates, and the new bonus applies from the next completed cycle on.
        foreach (var deploy in _deployMap.Values)
        {
            CacheReward(deploy);
        }

        EventManager.Instance.InvokeEvent(EventType.RefreshExploreDeploy);
    }

    // ==================== 计时回调 ====================

    private const float DeployDuration = 60f;
    /// <summary>
    /// Carries leftover fixed-step time between calls. Subtracting the interval instead of zeroing
    /// it keeps the remainder, so 1.02 s becomes 0.02 s.
    /// </summary>
    private float _tickAcc;
    private const float TickInterval = 1f;

    /// <summary>
    /// 物理帧计时，每累计满 1 秒检查一次各探索关卡的收益
    /// </summary>
    
    void FixedUpdate()
    {
        // At most one check runs per physics step, even if more than a second has piled up. The
        // excess is worked off on later steps.
        _tickAcc += Time.fixedDeltaTime;
        if (_tickAcc < TickInterval) return;

        // Time.time is the same clock that DeployTeam and ClaimReward write into StartTime, so
        // every deployment is compared on one time base.
        TickDeployments(Time.time);
        _tickAcc -= TickInterval;
    }

    /// <summary>
    /// Only asks listeners to redraw; no deployment data changes on a new day.
    /// </summary>
    private void OnNewDayStarted()
    {
        EventManager.Instance.InvokeEvent(EventType.RefreshExploreDeploy);
    }

    /// <summary>
    /// 检查所有出发中探索关卡是否完成
    /// </summary>
    private void TickDeployments(float currentTime)
    {
        bool anyUpdated = false;

        foreach (var kvp in _deployMap)
        {
            ExploreDeployInfo deploy = kvp.Value;
            // IsTimeUp decides for each deployment whether a cycle has ended. Each tick pays at
            // most one cycle per deployment, so a backlog is paid out one cycle per second.
            if (!deploy.IsTimeUp(currentTime)) continue;

            // 每满一个 Duration 产生一份产量
            deploy.StartTime += deploy.Duration;
            // StartTime has just been advanced by one whole Duration instead of being reset to
            // now, so time that overran the cycle counts toward the next one. AccumulatedTime
            // grows in Duration steps, which AccumulateMaterialRewards later divides back into a
            // cycle count.
            deploy.AccumulatedTime += deploy.Duration;
            deploy.AccumulatedGold += deploy.GoldReward;
            deploy.AccumulatedBook += deploy.ExpBookReward;
            deploy.AccumulatedExp += deploy.ExpReward;

            anyUpdated = true;

            // 触发单关完成事件
            EventManager.Instance.InvokeEvent(EventType.OnExploreRewardReady, deploy.StageId);

            // 每轮奖励到期，推送飘字通知
            var data = new Dictionary<string, object>
            {
                { "Stage", deploy.StageId }
            };
            EventManager.Instance.InvokeEvent(EventType.OnExploreTickReward, data);
        }

        if (anyUpdated)
        {
            // A single refresh covers all stages and is raised after the loop, only if at least
            // one stage paid out.
            EventManager.Instance.InvokeEvent(EventType.RefreshExploreDeploy);
        }
    }

    // ==================== 工具方法 ====================

    private int RollRarity(List<int> rarityWeights)
    {
        if (rarityWeights == null || rarityWeights.Count == 0) return 1;
        int totalWeight = 0;
        foreach (int w in rarityWeights) totalWeight += w;
        if (totalWeight <= 0) return 1;

        int roll = UnityEngine.Random.Range(0, totalWeight);
        int cumulative = 0;
        for (int i = 0; i < rarityWeights.Count; i++)
        {
            cumulative += rarityWeights[i];
            if (roll < cumulative)
                return i + 1;
        }
        return 1;
    }

    private bool CheckProbability(float probability)
    {
        if (probability >= 1f) return true;
        if (probability <= 0f) return false;
        return UnityEngine.Random.value < probability;
    }

    /// <summary>
    /// 缓存关卡的奖励数值（编队时调用）
    /// </summary>
    private void CacheReward(ExploreDeployInfo deploy)
    {
        // When the stage has no explore config, the deploy is left untouched and keeps whatever
        // rates it already had.
        cfg.Stage.ExploreDetail detail = LubanManager.Instance.GetExploreDetail(deploy.StageId);
        if (detail == null) return;

        float currencyBonus = GetCurrencyBonus();

        // Each rate is scaled by the building bonus and rounded once here. For example, base 100
        // gold with a 0.25 bonus gives RoundToInt(125) = 125 gold per cycle.
        deploy.GoldReward = Mathf.RoundToInt(detail.GoldReward * (1f + currencyBonus));
        deploy.ExpReward = Mathf.RoundToInt(detail.ExpReward * (1f + currencyBonus));
        deploy.ExpBookReward = Mathf.RoundToInt(detail.ExpBookReward * (1f + currencyBonus));

        // The material list is cleared before rebuilding, so a refresh after an upgrade does not
        // duplicate entries.
        deploy.MaterialRewards.Clear();
        if (detail.RewardListMaterial != null)
        {
            foreach (var item in detail.RewardListMaterial)
            {
                deploy.MaterialRewards.Add(new ExploreRewardItem(item.Id, item.Num, item.Probability));
            }
        }

        // A new list is stored rather than the config's own, so later changes to the deploy's
        // weights do not reach the config data.
        deploy.RarityWeights = detail.RewardEqRarity != null ? new List<float>(detail.RewardEqRarity) : new List<float>();
    }

    // ==================== 编队派遣 ====================

    /// <summary>
    /// 获取当前最大出发队伍数（来自探险队建筑等级）
    /// </summary>
    public int GetMaxDeployTeamCount()
    {
        // Falls back to one team when the building has no level or no upgrade row matches it.
        int level = PlayerDataManager.Instance.GetBuildingLevel(cfg.Camp.BuildingType.Explore);
        if (level < 0) return 1;
        var detail = LubanManager.Instance.GetBuildingUpgradeDetail(level);
        return detail?.EDeployTeam ?? 1;
    }

    /// <summary>
    /// 获取当前货币加成系数（来自探险队建筑等级）
    /// </summary>
    public float GetCurrencyBonus()
    {
        // Unlike GetMaxDeployTeamCount, the level is used as-is. A level with no upgrade row
        // yields a zero bonus.
        int level = PlayerDataManager.Instance.GetBuildingLevel(cfg.Camp.BuildingType.Explore);
        var detail = LubanManager.Instance.GetBuildingUpgradeDetail(level);
        return detail?.ECurrencyBonus ?? 0f;
    }

    /// <summary>
    /// 派遣单支队伍到探索关卡
    /// </summary>
    public bool DeployTeam(int stageId, int teamIndex)
    {
        // The checks run in order: stage cleared, team not already out, stage free, team has a
        // member. The first failure logs and returns false before any state changes.
        var clearedList = PlayerDataManager.Instance.GetCompleteStageBossList();
        if (!clearedList.Contains(stageId))
        {
            Debug.LogWarning($"ExploreManager: Stage {stageId} is not cleared, cannot deploy.");
            return false;
        }

        if (IsTeamDeployed(teamIndex))
        {
            Debug.LogWarning($"ExploreManager: Team {teamIndex} is already deployed on stage {GetTeamDeployedStage(teamIndex)}.");
            return false;
        }

        if (IsStageDeployed(stageId))
        {
            Debug.LogWarning($"ExploreManager: Stage {stageId} already has a team deployed.");
            return false;
        }

        if (!FighterManager.Instance.CheckValidTeam(teamIndex.ToString()))
        {
            Debug.LogWarning($"ExploreManager: Team {teamIndex} has no valid fighters.");
            return false;
        }

        // 自动撤回最早出发的队伍（当前已出发数 >= 探索队上限时）
        int maxDeploy = GetMaxDeployTeamCount();
        // While the cap is reached, the deployment with the earliest StartTime is recalled, with
        // its rewards claimed. For example, with a cap of 2 and two teams out, one recall happens
        // before the new team is added.
        while (_deployMap.Count >= maxDeploy)
        {
            RecallOldestTeam();
        }

        // StartTime is the current Time.time, so the first cycle completes DeployDuration (60 s)
        // from now.
        ExploreDeployInfo deploy = new ExploreDeployInfo(stageId, teamIndex, Time.time, DeployDuration);

        CacheReward(deploy);

        // Both maps are written together so lookups by stage and by team stay consistent.
        _deployMap[stageId] = deploy;
        _teamToStageMap[teamIndex] = stageId;

        FighterTeam fighterTeam = FighterManager.Instance.GetTeam(teamIndex.ToString());
        // The team is only flagged Explore when its object exists; the deploy is recorded either
        // way.
        if (fighterTeam != null)
        {
            fighterTeam.State = TeamState.Explore;
        }

        EventManager.Instance.InvokeEvent(EventType.RefreshExploreDeploy);
        EventManager.Instance.InvokeEvent(EventType.RefreshTeam);

        return true;
    }

    /// <summary>
    /// 自动撤回最早出发的探险队，用于派遣时队伍数已达上限的情况
    /// </summary>
    private void RecallOldestTeam()
    {
        // Picks the smallest StartTime. Ticking and ClaimReward both move StartTime forward, so
        // this is the deployment whose current cycle began first, not necessarily the first one
        // sent out.
        if (_deployMap.Count == 0) return;

        int oldestStageId = -1;
        float oldestStartTime = float.MaxValue;

        foreach (var kvp in _deployMap)
        {
            if (kvp.Value.StartTime < oldestStartTime)
            {
                oldestStartTime = kvp.Value.StartTime;
                oldestStageId = kvp.Key;
            }
        }

        // oldestStageId stays -1 only if no StartTime is below float.MaxValue.
        if (oldestStageId != -1)
        {
            RecallTeam(oldestStageId);
            Debug.Log($"ExploreManager: Auto-recalled oldest team from stage {oldestStageId} due to max deploy limit.");
        }
    }

    // ==================== 撤回 ====================

    /// <summary>
    /// 撤回指定关卡的探索队伍
    /// 自动领取累计收益后再撤回
    /// </summary>
    public bool RecallTeam(int stageId)
    {
        if (!_deployMap.TryGetValue(stageId, out ExploreDeployInfo info))
        {
            return false;
        }

        // Pending totals are claimed while the deploy is still in _deployMap, because ClaimReward
        // looks the stage up there and returns false once it is removed.
        if (info.AccumulatedGold > 0 || info.AccumulatedBook > 0 || info.AccumulatedExp > 0)
        {
            ClaimReward(stageId);
        }

        FighterTeam fighterTeam = FighterManager.Instance.GetTeam(info.TeamIndex.ToString());
        // The team is reset only if it is still in Explore state, so a team already switched to
        // another state keeps that state. ShowTeamIndex is cleared to -1 along with it.
        if (fighterTeam != null && fighterTeam.State == TeamState.Explore)
        {
            fighterTeam.State = TeamState.Idle;
            fighterTeam.ShowTeamIndex = -1;
        }

        // Removing the entry from both maps frees the stage and the team for a new DeployTeam
        // call.
        _teamToStageMap.Remove(info.TeamIndex);
        _deployMap.Remove(stageId);

        EventManager.Instance.InvokeEvent(EventType.RefreshExploreDeploy);
        EventManager.Instance.InvokeEvent(EventType.RefreshTeam);

        return true;
    }

    /// <summary>
    /// 根据队伍索引撤回探索队伍
    /// </summary>
    public bool RecallTeamByTeamIndex(int teamIndex)
    {
        // Goes through the reverse map, so callers need only the team index; an undeployed team
        // returns false.
        if (!_teamToStageMap.TryGetValue(teamIndex, out int stageId))
        {
            return false;
        }

        return RecallTeam(stageId);
    }

    /// <summary>
    /// 强制撤回指定显示编号关联的所有探索队伍（领取收益后撤回）
    /// </summary>
    public void ForceRecallTeamsByShowTeamIndex(int showTeamIndex)
    {
        // Stage ids are collected first because RecallTeam removes entries from _deployMap, and
        // changing that dictionary while enumerating it would throw.
        List<int> toRecall = new List<int>();
        foreach (var kvp in _deployMap)
        {
            var team = FighterManager.Instance.GetTeam(kvp.Value.TeamIndex.ToString());
            if (team != null && team.ShowTeamIndex == showTeamIndex)
            {
                toRecall.Add(kvp.Key);
            }
        }
        foreach (int stageId in toRecall)
        {
            RecallTeam(stageId);
        }
    }

    // ==================== 领取收益 ====================

    /// <summary>
    /// 一键领取所有已出发探索关卡的收益
    /// </summary>
    public bool ClaimAllRewards()
    {
        // Totals from every stage are summed first and credited with one call per currency, item
        // and fighter, so listeners see one update instead of one per stage.
        double totalGold = 0;
        double totalBook = 0;
        Dictionary<int, double> materialBuffer = new Dictionary<int, double>();
        Dictionary<FighterObject, double> fighterExpMap = new Dictionary<FighterObject, double>();

        foreach (var kvp in _deployMap)
        {
            ExploreDeployInfo deploy = kvp.Value;
            if (deploy.AccumulatedGold <= 0 && deploy.AccumulatedBook <= 0 && deploy.AccumulatedExp <= 0) continue;

            totalGold += deploy.AccumulatedGold;
            totalBook += deploy.AccumulatedBook;

            if (deploy.AccumulatedExp > 0)
            {
                AccumulateFighterExp(deploy.TeamIndex, deploy.AccumulatedExp, fighterExpMap);
            }

            // Material amounts are derived from AccumulatedTime, so this must run before the time
            // is zeroed below.
            AccumulateMaterialRewards(deploy, materialBuffer);

            deploy.AccumulatedGold = 0;
            deploy.AccumulatedBook = 0;
            deploy.AccumulatedExp = 0;
            deploy.AccumulatedTime = 0;

            // 一键领取时不需要重置StartTime，因为领取后用户可能继续等待其他关卡
        }

        if (totalGold > 0)
        {
            PlayerDataManager.Instance.AddGoldSilent(totalGold);
        }
        if (totalBook > 0)
        {
            PlayerDataManager.Instance.AddExpSilent(totalBook);
        }
        foreach (var kvp in materialBuffer)
        {
            if (kvp.Value > 0)
            {
                ItemManager.Instance.AddItem(kvp.Key, kvp.Value, false);
            }
        }
        // Passing false suppresses per-fighter events; ApplyFighterExp then raises
        // RefreshCharacter and RefreshCharacterBaseInfo once.
        ApplyFighterExp(fighterExpMap, false);

        // The result is false only when no stage had anything to pay out, and in that case no
        // refresh events fire.
        bool hasReward = totalGold > 0 || totalBook > 0 || materialBuffer.Count > 0 || fighterExpMap.Count > 0;
        if (hasReward)
        {
            EventManager.Instance.InvokeEvent(EventType.RefreshGoldCurrency);
            EventManager.Instance.InvokeEvent(EventType.RefreshExpCurrency);
            EventManager.Instance.InvokeEvent(EventType.RefreshMaterial);
            EventManager.Instance.InvokeEvent(EventType.RefreshExploreDeploy);
        }

        return hasReward;
    }

    /// <summary>
    /// 领取指定关卡的累计收益
    /// 发放货币奖励、材料奖励、武将经验奖励
    /// </summary>
    public bool ClaimReward(int stageId)
    {
        // Returns false for an unknown stage, or for one with no gold, books or exp, and leaves
        // the deployment untouched.
        if (!_deployMap.TryGetValue(stageId, out ExploreDeployInfo deploy))
        {
            return false;
        }

        if (deploy.AccumulatedGold <= 0 && deploy.AccumulatedBook <= 0 && deploy.AccumulatedExp <= 0)
        {
            Debug.LogWarning($"ExploreManager: No accumulated reward on stage {stageId}.");
            return false;
        }

        Dictionary<int, double> materialBuffer = new Dictionary<int, double>();
        Dictionary<FighterObject, double> fighterExpMap = new Dictionary<FighterObject, double>();

        if (deploy.AccumulatedExp > 0)
        {
            AccumulateFighterExp(deploy.TeamIndex, deploy.AccumulatedExp, fighterExpMap);
        }

        // Material drops are derived from AccumulatedTime before it is reset below.
        AccumulateMaterialRewards(deploy, materialBuffer);

        if (deploy.AccumulatedGold > 0)
        {
            PlayerDataManager.Instance.AddGoldSilent(deploy.AccumulatedGold);
        }
        if (deploy.AccumulatedBook > 0)
        {
            PlayerDataManager.Instance.AddExpSilent(deploy.AccumulatedBook);
        }
        foreach (var kvp in materialBuffer)
        {
            if (kvp.Value > 0)
            {
                ItemManager.Instance.AddItem(kvp.Key, kvp.Value, false);
            }
        }
        // Passing true lets each fighter raise its own events.
        ApplyFighterExp(fighterExpMap, true);

        deploy.AccumulatedGold = 0;
        deploy.AccumulatedBook = 0;
        deploy.AccumulatedExp = 0;
        deploy.AccumulatedTime = 0;
        // StartTime restarts at now, so the part of a cycle already under way is dropped and the
        // next yield comes a full Duration after the claim.
        deploy.StartTime = Time.time;

        EventManager.Instance.InvokeEvent(EventType.RefreshGoldCurrency);
        EventManager.Instance.InvokeEvent(EventType.RefreshExpCurrency);
        EventManager.Instance.InvokeEvent(EventType.RefreshMaterial);
        EventManager.Instance.InvokeEvent(EventType.RefreshCharacter);
        EventManager.Instance.InvokeEvent(EventType.RefreshExploreDeploy);

        return true;
    }

    /// <summary>
    /// 根据已累计时间计算材料奖励并汇总到临时缓冲
    /// </summary>
    private void AccumulateMaterialRewards(ExploreDeployInfo deploy, Dictionary<int, double> materialBuffer)
    {
        if (deploy.MaterialRewards == null || deploy.MaterialRewards.Count == 0)
        {
            return;
        }

        // Drops are computed, not rolled: cycles = round(AccumulatedTime / Duration), at least 1,
        // and each item gives round(cycles × Probability) × Num. For example, 180 s at 60 s per
        // cycle is 3 cycles; an item with probability 0.3 and Num 5 gets round(0.9) = 1 drop, so 5
        // units.
        int fightCount = Mathf.Max(1, Mathf.RoundToInt(deploy.AccumulatedTime / deploy.Duration));
        foreach (var item in deploy.MaterialRewards)
        {
            if (item.Probability <= 0) continue;
            int dropTimes = Mathf.RoundToInt(fightCount * item.Probability);
            if (dropTimes <= 0) continue;
            double dropAmount = dropTimes * (double)item.Num;
            // Amounts for the same item id from several stages add up in the shared buffer.
            if (materialBuffer.ContainsKey(item.Id))
            {
                materialBuffer[item.Id] += dropAmount;
            }
            else
            {
                materialBuffer[item.Id] = dropAmount;
            }
        }
    }

    /// <summary>
    /// 汇总队伍成员的探索经验到临时缓冲
    /// </summary>
    private void AccumulateFighterExp(int teamIndex, double totalExp, Dictionary<FighterObject, double> fighterExpMap)
    {
        // Each fighter found for a non-empty member id gets the full totalExp, not a share. A
        // fighter reached through several teams has the amounts summed.
        FighterTeam team = FighterManager.Instance.GetTeam(teamIndex.ToString());
        if (team == null) return;

        foreach (string fighterId in team.TeamMembersId)
        {
            if (string.IsNullOrEmpty(fighterId)) continue;
            FighterObject fighter = FighterManager.Instance.GetFighter(fighterId);
            if (fighter != null)
            {
                if (fighterExpMap.ContainsKey(fighter))
                {
                    fighterExpMap[fighter] += totalExp;
                }
                else
                {
                    fighterExpMap[fighter] = totalExp;
                }
            }
        }
    }

    /// <summary>
    /// 批量将经验中增加到所有相关武将活跃数据上
    /// </summary>
    private void ApplyFighterExp(Dictionary<FighterObject, double> fighterExpMap, bool raiseEvents)
    {
        if (fighterExpMap == null || fighterExpMap.Count == 0) return;

        foreach (var kvp in fighterExpMap)
        {
            var fighter = kvp.Key;
            if (fighter == null) continue;

            if (raiseEvents)
            {
                fighter.AddExperience(kvp.Value, true);
            }
            else
            {
                fighter.AddExperience(kvp.Value, false);
            }
        }

        // In silent mode the character views are refreshed once, after all fighters have been
        // updated.
        if (!raiseEvents)
        {
            EventManager.Instance.InvokeEvent(EventType.RefreshCharacter);
            EventManager.Instance.InvokeEvent(EventType.RefreshCharacterBaseInfo);
        }
    }

    /// <summary>
    /// 给队伍成员增加经验
    /// </summary>
    private void AddExpToTeam(int teamIndex, double totalExp)
    {
        FighterTeam team = FighterManager.Instance.GetTeam(teamIndex.ToString());
        if (team == null) return;

        List<FighterObject> members = new List<FighterObject>();
        foreach (string fighterId in team.TeamMembersId)
        {
            if (string.IsNullOrEmpty(fighterId)) continue;
            FighterObject fighter = FighterManager.Instance.GetFighter(fighterId);
            if (fighter != null)
            {
                members.Add(fighter);
            }
        }

        if (members.Count == 0) return;

        foreach (var fighter in members)
        {
            fighter.AddExperience(totalExp, true);
        }
    }

    // ==================== 状态查询 ====================

    /// <summary>
    /// 检查关卡是否已有探索队伍
    /// </summary>
    public bool IsStageDeployed(int stageId)
    {
        return _deployMap.ContainsKey(stageId);
    }

    /// <summary>
    /// 检查队伍是否已派遣探索
    /// </summary>
    public bool IsTeamDeployed(int teamIndex)
    {
        return _teamToStageMap.ContainsKey(teamIndex);
    }

    /// <summary>
    /// 获取队伍派遣的关卡ID
    /// </summary>
    public int GetTeamDeployedStage(int teamIndex)
    {
        // -1 means the team has no deployment.
        if (_teamToStageMap.TryGetValue(teamIndex, out int stageId))
        {
            return stageId;
        }
        return -1;
    }

    /// <summary>
    /// 获取关卡的队伍索引
    /// </summary>
    public int GetStageDeployedTeam(int stageId)
    {
        // -1 means the stage has no team deployed.
        if (_deployMap.TryGetValue(stageId, out ExploreDeployInfo info))
        {
            return info.TeamIndex;
        }
        return -1;
    }

    /// <summary>
    /// 获取关卡已探索的分钟数（秒数向下取整后的分钟部分）
    /// </summary>
    public int GetStageExploreMinutes(int stageId)
    {
        if (!_deployMap.TryGetValue(stageId, out ExploreDeployInfo info)) return 0;
        // Hours are dropped. For example, 3780 seconds gives 3780 % 3600 = 180, then 180 / 60 = 3
        // minutes.
        return ((int)info.AccumulatedTime % 3600) / 60;
    }

    /// <summary>
    /// 获取关卡的派遣信息
    /// </summary>
    public ExploreDeployInfo GetStageDeployInfo(int stageId)
    {
        if (_deployMap.TryGetValue(stageId, out ExploreDeployInfo info))
        {
            return info;
        }
        return null;
    }

    /// <summary>
    /// 获取已缓存的关卡奖励数据
    /// </summary>
    public ExploreRewardData GetCachedReward(int stageId)
    {
        // Returns null when the stage has no deployment. Otherwise the result holds new lists, so
        // adding or removing items on it leaves the deploy's own lists unchanged.
        if (!_deployMap.TryGetValue(stageId, out ExploreDeployInfo info)) return null;

        return new ExploreRewardData
        {
            GoldReward = info.GoldReward,
            ExpReward = info.ExpReward,
            ExpBookReward = info.ExpBookReward,
            MaterialRewards = new List<ExploreRewardItem>(info.MaterialRewards),
            EquipRewards = new List<ExploreEquipReward>(info.EquipRewards),
            RarityWeights = new List<float>(info.RarityWeights)
        };
    }

    /// <summary>
    /// 获取所有已派遣的关卡ID列表
    /// </summary>
    public List<int> GetDeployedStageList()
    {
        // A new list is returned, so callers can keep it while deployments are added or recalled.
        return new List<int>(_deployMap.Keys);
    }

    /// <summary>
    /// 检查所有已出发的队伍中是否至少有一支拥有可领取的奖励
    /// </summary>
    public bool HasAnyAccumulatedReward()
    {
        foreach (var kvp in _deployMap)
        {
            ExploreDeployInfo info = kvp.Value;
            if (info.AccumulatedGold > 0 || info.AccumulatedBook > 0 || info.AccumulatedExp > 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 获取所有出发中的派遣信息（只读副本）
    /// </summary>
    public Dictionary<int, ExploreDeployInfo> GetAllDeployInfo()
    {
        // The dictionary is new, but its values are the live ExploreDeployInfo objects, so
        // changing a returned entry changes the manager's state.
        return new Dictionary<int, ExploreDeployInfo>(_deployMap);
    }

    // ==================== 存档 ====================

#pragma warning disable IDE0090
    private Dictionary<int, ExploreDeployInfo> _deployMap = new Dictionary<int, ExploreDeployInfo>();
    /// <summary>
    /// Reverse index of _deployMap from team index to stage id; each entry mirrors one deploy's
    /// TeamIndex.
    /// </summary>
    private Dictionary<int, int> _teamToStageMap = new Dictionary<int, int>();
#pragma warning restore IDE0090

    /// <summary>
    /// 获取存档数据
    /// </summary>
    public (List<int> stages, List<ExploreDeployInfo> infos) GetAllDeploysForSave()
    {
        // The two lists are parallel: stages[i] is the key for infos[i], in dictionary enumeration
        // order.
        var stages = new List<int>();
        var infos = new List<ExploreDeployInfo>();
        foreach (var kvp in _deployMap)
        {
            stages.Add(kvp.Key);
            infos.Add(kvp.Value);
        }
        return (stages, infos);
    }

    /// <summary>
    /// 从存档加载数据
    /// </summary>
    public void LoadFromSave(List<int> stages, List<ExploreDeployInfo> infos)
    {
        // Existing deployments are dropped first, so loading replaces the current state rather
        // than merging into it.
        _deployMap.Clear();
        _teamToStageMap.Clear();

        if (stages != null && infos != null)
        {
            float now = Time.time;
            // The pairs are read by index up to stages.Count, so infos must be at least as long as
            // stages.
            for (int i = 0; i < stages.Count; i++)
            {
                int stageId = stages[i];
                var info = infos[i];
                // A saved Duration of zero or less falls back to 60 s.
                float duration = info.Duration > 0 ? info.Duration : DeployDuration;
                info.Duration = duration;
                // The saved StartTime belongs to an earlier run's Time.time clock, so it is
                // rebuilt as now minus the part of a cycle already done. AccumulatedTime normally
                // grows in whole Durations, so for example 180 % 60 = 0 and the next cycle starts
                // fresh from now.
                info.StartTime = now - info.AccumulatedTime % duration;
                _deployMap[stageId] = info;
                _teamToStageMap[info.TeamIndex] = stageId;
            }
        }

        // 同步队伍状态为出发中，移除不存在的队伍
        var orphanIds = new List<int>();
        // Orphans are only collected inside this loop and removed afterward, because the
        // dictionary cannot be modified while it is enumerated.
        foreach (var kvp in _deployMap)
        {
            var team = FighterManager.Instance.GetTeam(kvp.Value.TeamIndex.ToString());
            if (team != null)
            {
                team.State = TeamState.Explore;
            }
            else
            {
                orphanIds.Add(kvp.Key);
            }
        }
        foreach (int stageId in orphanIds)
        {
            int teamIndex = _deployMap[stageId].TeamIndex;
            _deployMap.Remove(stageId);
            _teamToStageMap.Remove(teamIndex);
            Debug.LogWarning($"ExploreManager: Team {teamIndex} not found on load, removed orphaned deploy for stage {stageId}.");
        }

        // Listeners are refreshed even when nothing was loaded.
        EventManager.Instance.InvokeEvent(EventType.RefreshExploreDeploy);
    }
}
