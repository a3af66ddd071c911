/*
 * Keeps every active buff per fighter, keyed by buff id and source fighter. Alongside it are a
 * remaining-time table and per-state control counters, and all three are created and dropped
 * together for a target. Hit effects roll their chances and call AddBuff, which scales the
 * duration, resolves repeats by the detail's RepeatType, applies the buff, starts its timer and
 * shows its icon. FixedUpdate ticks each buff and its timer every physics step and removes
 * finished ones through RemoveBuff, the path that calls a buff's Remove. Query methods read the
 * same tables to count buffs, stacks and debuffs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Profiling;
using cfg.Fighter;

/// <summary>
/// Buff管理器，负责Buff的添加、移除和生命周期管理
/// </summary>
public class BuffManager : MonoBehaviour
{
    // 存储每个实体的Buff
    Dictionary<FighterEntity, Dictionary<(int, FighterEntity), IBuffEffect>> _entityBuffs
        = new Dictionary<FighterEntity, Dictionary<(int, FighterEntity), IBuffEffect>>();

    // Buff计时器：每个Buff的剩余持续时间
    Dictionary<FighterEntity, Dictionary<(int, FighterEntity), float>> _buffTimers
        = new Dictionary<FighterEntity, Dictionary<(int, FighterEntity), float>>();

    // 控制Buff计数器：用于处理多个控制Buff叠加时的状态更新
    Dictionary<FighterEntity, Dictionary<string, int>> _controlStateCounts
        = new Dictionary<FighterEntity, Dictionary<string, int>>();

    private static BuffManager _instance;

    /// <summary>
    /// Created on a new GameObject the first time it is read; all buff tables live on that one
    /// component.
    /// </summary>
    public static BuffManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("BuffManager").AddComponent<BuffManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Checks up to three numbered slots in the effect's params. One random number is drawn for the
    /// whole call, and a failed probability roll returns from the method, so later slots are not
    /// tried either. A slot without HitBuffProb applies its OnHitBuff without a roll.
    /// </summary>
    public static void HandleHitBuff(SkillEffect effect, FighterEntity owner, FighterEntity target)
    {
        var param = effect.Param;
        float random = UnityEngine.Random.Range(0f, 1f);
        for (int idx = 1; idx <= 3; idx++)
        {
            if (param.TryGetValue($"HitBuffProb{idx}", out var prob))
            {
                float finalProb = prob;
                param.TryGetValue($"BuffExtraProb{idx}", out var bonusProb);
                param.TryGetValue($"BuffExtraProbBase{idx}", out var bonusType);
                if (System.Enum.IsDefined(typeof(StatisticType), bonusType))
                {
                    // Probability is in percent, plus a bonus scaled by one of the owner's base
                    // stats. For example, HitBuffProb 30, BuffExtraProb 10 and a stat of 2 give
                    // 50, which is a 0.5 chance.
                    finalProb += bonusProb * owner.BaseStat.GetAttribute((StatisticType)bonusType);
                }
                // The roll passes when random is at or below finalProb / 100. With finalProb 50
                // and random 0.6, it fails and the call ends.
                if (finalProb / 100 < random)
                {
                    return;
                }
            }
            if (param.TryGetValue($"OnHitBuff{idx}", out var buffId))
            {
                var buffDetail = LubanManager.Instance.GetBuffDetail(buffId);
                if (param.TryGetValue($"HitBuffDuration{idx}", out var buffDuration))
                {
                    // Param durations are in hundredths of a second: 250 becomes 2.5 s.
                    Instance.AddBuff(target, owner, buffDetail, buffDuration / 100f);
                }
                else
                {
                    // Without a duration param, the default float.MinValue tells AddBuff to use
                    // the configured Duration.
                    Instance.AddBuff(target, owner, buffDetail);
                }
            }
        }
    }

    /// <summary>
    /// 为实体添加Buff
    /// </summary>
    /// <param name="target">目标实体</param>
    /// <param name="owner">Buff来源实体</param>
    /// <param name="detail">Buff配置详情</param>
    /// <param name="duration">Buff持续时间（秒），不传则使用配置时长</param>
    public void AddBuff(FighterEntity target, FighterEntity owner, cfg.Fighter.BuffDetail detail, float duration = float.MinValue, SkillEffect effect = null)
    {
        // debuff免疫检查
        if (detail.Type == 2 && target.ConsumeDebuffBlock())
        {
            // When ConsumeDebuffBlock returns true for a type 2 buff, nothing is applied. This
            // check comes before the duration is computed.
            return;
        }

        int buffId = detail.IdBuff;
        // With ForceNoOwner, the owner part of the key is null, so the same buff from different
        // sources shares one entry and one timer. Otherwise each source gets its own entry.
        // RemoveBuff must then be given null to find it.
        var key = (buffId, detail.ForceNoOwner ? null : owner);

        InitTargetContainers(target);

        var buffs = _entityBuffs[target];
        // float.MinValue is the sentinel for no duration passed; a zero or negative value passed
        // explicitly is kept as it is.
        float currentDuration = duration == float.MinValue ? detail.Duration : duration;

        // 计算最终持续时间
        duration = CalculateBuffDuration(owner, target, detail, currentDuration);
        // A debuff reduced to no duration is negated rather than applied.
        if (detail.Type == 2 && duration <= 0f)
        {
            return;
        }

        // 检查是否已存在相同Buff
        if (buffs.TryGetValue(key, out var buff))
        {
            // 根据RepeatType处理重复添加
            if (detail.RepeatType == 0) // 0:不可重复生效
            {
                // RepeatType 0 keeps the existing instance and its timer untouched. Any RepeatType
                // other than 0 or 1 takes the stacking branch below.
                return;
            }
            else if (detail.RepeatType == 1) // 1:可重复生效并刷新持续时间
            {
                // Runs the old instance's Remove, then falls through to create a fresh instance
                // with a full timer.
                RemoveBuff(target, buffId, key.Item2);
            }
            else // 2:可重复生效但不刷新持续时间
            {
                // Stacks cap at MaxStack; the timer keeps its remaining time.
                buff.Stack(Mathf.Min(buff.StackCount + 1, detail.MaxStack));
                return; // 直接返回，不需要重新创建
            }
        }

        // 创建并应用新Buff
        var newBuff = BuffFactory.CreateBuff(detail, target, owner, duration, effect);
        // The buff is applied before it is stored, so anything Apply does will not yet find it in
        // the tables. Its timer then holds the scaled duration, and float.MaxValue for permanent
        // buffs does not reach zero in practice.
        newBuff.Apply();

        // 保存到字典
        buffs[key] = newBuff;

        // 初始化Buff计时器
        _buffTimers[target][key] = duration;

        // 显示Buff图标
        if (detail.IconPath != null)
        {
            // The icon goes straight to the team's battle panel when the main menu controller
            // provides one. Otherwise an event carries the (target, path) pair to whatever handles
            // ShowBuffIcon.
            int teamIndex = target.BattleTeamIndex;
            var panel = UIManager.Instance.GetMainMenuController()?.GetPanelBattle(teamIndex);
            if (panel != null)
            {
                panel.ShowBuffIconExternal(target, detail.IconPath);
            }
            else
            {
                // 场景内无 PanelBattle，通过事件系统转发
                EventManager.Instance.InvokeEvent(EventType.ShowBuffIcon, (target, detail.IconPath));
            }
        }
    }

    // 添加Buff实例的重载方法
    public void AddBuff(FighterEntity target, IBuffEffect buff, float duration = float.MaxValue, string iconPath = null)
    {
        if (target == null || buff == null) return;

        // This overload takes a prebuilt instance: there is no duration scaling, no debuff block
        // and no ForceNoOwner check. The default float.MaxValue keeps the buff until it is
        // removed, since subtracting a step leaves that value unchanged.
        int buffId = buff.BuffId;
        FighterEntity owner = buff.Owner;
        var key = (buffId, owner);

        InitTargetContainers(target);
        var buffs = _entityBuffs[target];

        // 检查是否已存在相同Buff
        if (buffs.TryGetValue(key, out var existingBuff))
        {
            // 已存在则增加层数
            existingBuff.Stack(Mathf.Min(existingBuff.StackCount + 1, buff.StackCount));
            // On a repeat, the incoming instance is discarded and never applied. The stored one's
            // stack becomes min(current + 1, incoming StackCount): with 2 stacks and an incoming 5
            // it rises to 3, while an incoming 1 sets it to 1.
            _buffTimers[target][key] = duration; // 重置持续时间
            return;
        }

        // 应用Buff
        buff.Apply();

        // 保存到字典
        buffs[key] = buff;

        // 初始化计时器
        _buffTimers[target][key] = duration;

        // 显示Buff图标（优先用传入的 iconPath，其次从 buff.Detail 获取）
        if (string.IsNullOrEmpty(iconPath))
            iconPath = buff.Detail?.IconPath;
        // An empty iconPath argument falls back to the buff's Detail icon; with neither, no icon
        // is shown.
        if (!string.IsNullOrEmpty(iconPath))
        {
            int teamIndex = target.BattleTeamIndex;
            var panel = UIManager.Instance.GetMainMenuController()?.GetPanelBattle(teamIndex);
            if (panel != null)
            {
                panel.ShowBuffIconExternal(target, iconPath);
            }
            else
            {
                EventManager.Instance.InvokeEvent(EventType.ShowBuffIcon, (target, iconPath));
            }
        }
    }

    /// <summary>
    /// 添加带参数的塔Buff实例
    /// </summary>
    public void AddBuff(FighterEntity target, TowerBuffBase buff, float duration, string iconPath, List<float> param)
    {
        if (target == null || buff == null) return;

        // Copies the list so later changes to the caller's list do not reach the buff. param must
        // not be null, since the List constructor throws on null.
        buff.Param = new List<float>(param);
        // The cast selects the IBuffEffect overload instead of calling this one again.
        AddBuff(target, (IBuffEffect)buff, duration, iconPath);
    }

    /// <summary>
    /// 移除实体上的指定Buff
    /// </summary>
    /// <param name="target">目标实体</param>
    /// <param name="buffId">Buff配置ID</param>
    /// <param name="owner">Buff来源实体</param>
    public void RemoveBuff(FighterEntity target, int buffId, FighterEntity owner)
    {
        // The key must match exactly, so the owner must be the same reference used when the buff
        // was added, or null for ForceNoOwner buffs.
        var key = (buffId, owner);

        // Does nothing when the target or the key is unknown.
        if (!_entityBuffs.TryGetValue(target, out var buffs) ||
            !buffs.TryGetValue(key, out var buff))
            return;

        // 调用Buff的移除逻辑
        buff.Remove();

        // 从字典中移除
        buffs.Remove(key);

        // 移除计时器
        _buffTimers[target].Remove(key);
    }

    public void ClearDebuffs(FighterEntity target)
    {
        if (target is null) return;

        if (!_entityBuffs.TryGetValue(target, out var buffs))
            return;

        // Keys are gathered first because RemoveBuff edits the dictionary, which would break the
        // foreach.
        var debuffKeys = new List<(int, FighterEntity)>();
        foreach (var ((buffId, owner), buff) in buffs)
        {
            // Type 2 is the debuff kind, as in AddBuff and GetDurationMultiplier; entries without
            // a Detail are never cleared.
            if (buff?.Detail != null && buff.Detail.Type == 2)
            {
                debuffKeys.Add((buffId, owner));
            }
        }

        // 移除收集到的Debuff
        foreach (var (buffId, buffOwner) in debuffKeys)
        {
            RemoveBuff(target, buffId, buffOwner);
        }
    }

    /// <summary>
    /// 清除目标上的控制buff（BuffType=4 CC + BuffType=110 定身）
    /// </summary>
    public void ClearControlBuffs(FighterEntity target)
    {
        if (target is null || !target) return;

        if (!_entityBuffs.TryGetValue(target, out var buffs))
            return;

        var controlKeys = new List<(int, FighterEntity)>();
        foreach (var ((buffId, owner), buff) in buffs)
        {
            if (buff?.Detail != null)
            {
                // Selection is by BuffType, not by Type, so a control buff is cleared whether or
                // not it counts as a debuff.
                if (buff.Detail.BuffType == (int)BuffType.Cc || buff.Detail.BuffType == (int)BuffType.Fear) // CC控制类、定身眩晕
                {
                    controlKeys.Add((buffId, owner));
                }
            }
        }

        foreach (var (buffId, buffOwner) in controlKeys)
        {
            RemoveBuff(target, buffId, buffOwner);
        }
    }

    /// <summary>
    /// Buff更新（处理持续时间）
    /// </summary>
    void FixedUpdate()
    {
        // Runs once per physics step, so timers count fixed-step time.
        float deltaTime = Time.fixedDeltaTime;

        // 遍历所有实体的Buff
        foreach (var entity in new List<FighterEntity>(_entityBuffs.Keys))
        {
            // 检查实体是否已销毁
            if (entity is null || !_entityBuffs.ContainsKey(entity))
            {
                // 清理已销毁实体的Buff记录
                CleanupEntityData(entity);
                // CleanupEntityData returns at once for null, so a null key is only skipped here.
                continue;
            }

            var buffs = _entityBuffs[entity];
            // The empty fallback means that buffs without a timer table still get their Update
            // calls but never expire by time.
            var timers = _buffTimers.ContainsKey(entity) ? _buffTimers[entity] : new Dictionary<(int, FighterEntity), float>();
            var toRemove = new List<(int, FighterEntity)>();

            // 遍历该实体的所有Buff
            foreach (var kvp in buffs.ToList()) // ToList避免集合修改异常
            {
                var key = kvp.Key;
                var buff = kvp.Value;

                // 调用Buff的更新逻辑
                try
                {
                    // When Update returns true, the buff has ended itself and is queued for
                    // removal without its timer being touched.
                    if (buff != null && buff.Update(deltaTime))
                    {
                        toRemove.Add(key);
                        continue;
                    }
                }
                catch (System.Exception e)
                {
                    // A throwing buff is logged and kept, and its timer is not advanced on that
                    // step.
                    Debug.LogError($"Error updating buff {key.Item1} on {entity}: {e}");
                    continue;
                }

                // 检查Buff是否过期
                if (timers.TryGetValue(key, out float remainingTime))
                {
                    // A timer already at or below zero is not decremented or used for removal, so
                    // only Update or an explicit removal can end that buff.
                    if (remainingTime <= 0f)
                        continue;

                    // 更新剩余时间
                    remainingTime -= deltaTime;
                    // Example: 0.05 s left with a 0.02 s step leaves 0.03. Two steps later the
                    // value reaches zero or less and the buff is queued.
                    timers[key] = remainingTime;

                    // 移除过期的Buff
                    if (remainingTime <= 0f)
                    {
                        toRemove.Add(key);
                    }
                }
            }

            // 批量移除过期的Buff
            foreach (var kvp in toRemove)
            {
                // Removal waits until every buff of the fighter has been updated, so a buff
                // removed this step still got its Update call.
                RemoveBuff(entity, kvp.Item1, kvp.Item2);
            }
        }
    }

    /// <summary>
    /// 检查实体是否拥有指定Buff
    /// </summary>
    public bool HasBuff(FighterEntity target, int buffId)
    {
        if (!_entityBuffs.TryGetValue(target, out var buffs))
            return false;

        // Matches the id from any owner.
        foreach (var key in buffs.Keys)
        {
            if (key.Item1 == buffId)
                return true;
        }

        return false;
    }

    public bool HasAnyBuff(FighterEntity target)
    {
        if (!_entityBuffs.TryGetValue(target, out var buffs))
            return false;
        return buffs.Count > 0;
    }

    /// <summary>
    /// 实体当前的 Buff 数量（每个施加者的同一 Buff 单独计数）
    /// </summary>
    public int GetActiveBuffCount(FighterEntity target)
    {
        // Counts entries, not stacks, so one buff id from two sources counts twice.
        return _entityBuffs.TryGetValue(target, out var buffs) ? buffs.Count : 0;
    }

    public bool HasAnyDebuff(FighterEntity target)
    {
        if (!_entityBuffs.TryGetValue(target, out var buffs))
            return false;
        bool has = false;
        foreach (var buff in buffs.Values)
        {
            if (buff.Detail != null && buff.Detail.Type == 2)
                has = true;
        }
        return has;
    }

    /// <summary>
    /// 获取指定Buff的当前层数
    /// </summary>
    public int GetBuffStack(FighterEntity target, int buffId)
    {
        if (!_entityBuffs.TryGetValue(target, out var buffs))
            return 0;

        int stack = 0;
        // Sums stacks over all owners: entries with 2 and 3 stacks give 5.
        foreach (var (key, buff) in buffs)
        {
            if (key.Item1 == buffId)
            {
                stack += buff.StackCount;
            }
        }
        return stack;
    }

    public FighterEntity SelectMostDebuffed(IEnumerable<FighterEntity> candidates)
    {
        if (candidates == null) return null;
        FighterEntity best = null;
        // Starting at -1 lets the first non-null candidate win even with zero debuffs. A later
        // candidate replaces it only with strictly more debuff stacks, so ties keep the earlier
        // one: candidates A 0, B 3 and C 3 return B.
        int bestCount = -1;
        foreach (var c in candidates)
        {
            if (c is null) continue;
            int debuffCount = 0;
            if (_entityBuffs.TryGetValue(c, out var buffs))
            {
                foreach (var buff in buffs.Values)
                {
                    if (buff != null && buff.Detail != null && buff.Detail.Type == 2)
                        debuffCount += buff.StackCount;
                }
            }
            if (debuffCount > bestCount)
            {
                bestCount = debuffCount;
                best = c;
            }
        }
        return best;
    }

    public FighterEntity SelectMostDebuffedInScene(int? teamIndex = null)
    {
        FighterEntity best = null;
        int bestCount = -1;
        // Only fighters that have been given buff tables are considered, in dictionary order. A
        // null teamIndex includes every team.
        foreach (var entity in _entityBuffs.Keys)
        {
            if (entity is null) continue;
            if (teamIndex.HasValue && entity.BattleTeamIndex != teamIndex.Value) continue;
            int debuffCount = 0;
            if (_entityBuffs.TryGetValue(entity, out var buffs))
            {
                foreach (var buff in buffs.Values)
                {
                    if (buff != null && buff.Detail != null && buff.Detail.Type == 2)
                        debuffCount += buff.StackCount;
                }
            }
            if (debuffCount > bestCount)
            {
                bestCount = debuffCount;
                best = entity;
            }
        }
        return best;
    }

    #region 辅助方法
    /// <summary>
    /// 初始化目标实体的Buff容器
    /// </summary>
    void InitTargetContainers(FighterEntity target)
    {
        // All three tables are created together, which RemoveBuff and IncreaseControlCount rely on
        // when they index them directly.
        if (!_entityBuffs.ContainsKey(target))
        {
            _entityBuffs[target] = new Dictionary<(int, FighterEntity), IBuffEffect>();
            _buffTimers[target] = new Dictionary<(int, FighterEntity), float>();
            _controlStateCounts[target] = new Dictionary<string, int>();
        }
    }

    /// <summary>
    /// 清理实体的Buff数据（实体销毁时调用）
    /// </summary>
    public void CleanupEntityData(FighterEntity target)
    {
        if (target is null) return;

        // 移除并清理该实体的所有Buff
        if (_entityBuffs.TryGetValue(target, out var buffs))
        {
            // Each buff goes through RemoveBuff so that its Remove runs before the target's tables
            // are dropped.
            foreach (var buffKey in new List<(int, FighterEntity)>(buffs.Keys))
            {
                RemoveBuff(target, buffKey.Item1, buffKey.Item2);
            }
        }

        _entityBuffs.Remove(target);
        _buffTimers.Remove(target);
        _controlStateCounts.Remove(target);
    }

    /// <summary>
    /// 计算Buff最终持续时间
    /// </summary>
    float CalculateBuffDuration(FighterEntity owner, FighterEntity target, cfg.Fighter.BuffDetail detail, float baseDuration)
    {
        // The buff is permanent, as float.MaxValue with no multiplier, only when both the
        // configured and the passed duration are zero or less. A positive configured duration with
        // 0 passed gives 0.
        if (detail.Duration <= 0f && baseDuration <= 0f)
        {
            return float.MaxValue;
        }

        var durationMultiplier = GetDurationMultiplier(owner, target, detail);
        return baseDuration * durationMultiplier;
    }

    /// <summary>
    /// 计算持续时间修正值
    /// </summary>
    float GetDurationMultiplier(FighterEntity owner, FighterEntity target, cfg.Fighter.BuffDetail detail)
    {
        float multiplier = 1f;

        // 根据不同状态修正持续时间
        switch (detail.Type)
        {
            case 1: // 增益状态
                // Buff example: target BuffGetDurationBonus 0.2 and owner BuffHitDurationBonus 0.1
                // give 1.3; a null owner adds nothing.
                multiplier *= 1f + target.CurStat.BuffGetDurationBonus
                    + (owner?.CurStat.BuffHitDurationBonus ?? 0f);
                break;
            case 2: // 减益状态
                // Resistance lowers the multiplier. FinalResistance 1.2 with no owner bonus gives
                // −0.2, which the clamp turns into 0, and AddBuff then drops the debuff.
                multiplier *= 1f - target.CurStat.FinalResistance
                    + (owner?.CurStat.DebuffHitDurationBonus ?? 0f);
                break;
        }
        // Types other than 1 and 2 keep a multiplier of 1, and the clamp prevents a negative
        // duration.
        return Mathf.Max(multiplier, 0f);
    }
    #endregion

    #region 控制状态管理
    /// <summary>
    /// 增加控制状态计数
    /// </summary>
    public void IncreaseControlCount(FighterEntity target, string stateName)
    {
        if (target is null) return;

        // 确保初始化
        InitTargetContainers(target);

        var counts = _controlStateCounts[target];
        if (!counts.ContainsKey(stateName))
        {
            counts[stateName] = 0;
        }
        // A counter per state name lets overlapping control effects share one state. Two increases
        // need two decreases before IsStateBlocked turns false.
        counts[stateName]++;
    }

    /// <summary>
    /// 减少控制状态计数
    /// </summary>
    public void DecreaseControlCount(FighterEntity target, string stateName)
    {
        if (target is null || !_controlStateCounts.ContainsKey(target))
            return;

        var counts = _controlStateCounts[target];
        if (counts.ContainsKey(stateName))
        {
            // Unknown targets and state names are ignored, and the count never goes below zero, so
            // an extra decrease cannot cancel a later increase.
            counts[stateName]--;
            if (counts[stateName] < 0)
            {
                counts[stateName] = 0; // 防止负数
            }
        }
    }

    /// <summary>
    /// 获取控制状态计数
    /// </summary>
    public int GetControlCount(FighterEntity target, string stateName)
    {
        if (target is null || !_controlStateCounts.TryGetValue(target, out var counts))
            return 0;

        if (counts.TryGetValue(stateName, out int count))
            return count;

        return 0;
    }

    /// <summary>
    /// 检查控制状态是否被封锁
    /// </summary>
    public bool IsStateBlocked(FighterEntity target, string stateName)
    {
        return GetControlCount(target, stateName) > 0;
    }
    #endregion

    public void ClearAllBuffs(int showTeam)
    {
        foreach (var entity in new List<FighterEntity>(_entityBuffs.Keys))
        {
            // Only fighters of the given team are cleared. Their buffs are removed one by one so
            // that each Remove runs, and then their three tables are dropped, as in
            // CleanupEntityData.
            if (entity.BattleTeamIndex == showTeam)
            {
                if (_entityBuffs.TryGetValue(entity, out var buffs))
                {
                    foreach (var buffKey in new List<(int, FighterEntity)>(buffs.Keys))
                    {
                        RemoveBuff(entity, buffKey.Item1, buffKey.Item2);
                    }
                }
                _entityBuffs.Remove(entity);
                _buffTimers.Remove(entity);
                _controlStateCounts.Remove(entity);
            }
        }
    }
}
