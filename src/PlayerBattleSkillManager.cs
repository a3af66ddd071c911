/*
 * Keeps one configured battle skill for each of three team slots (0–2) and drives its cooldown,
 * use count, automatic casting and opening and passive effects. Initialize fills a slot and, on
 * its first call, creates the executors and subscribes to auto-toggle events. SetInBattle(true)
 * resets the slot's counters and fires any opening skill. Update is then called per frame and per
 * slot: it ticks the cooldown, tries an automatic cast, and re-runs passive effects. All per-slot
 * runtime state lives in dictionaries keyed by slot index; a missing entry means zero cooldown and
 * the skill's full UseCount.
 */
using System.Linq;
using System.Collections.Generic;
using cfg.Combat;
using UnityEngine;

/// <summary>
/// 玩家战斗技能管理系统
/// 按小队加载技能配置,管理技能的CD和触发
/// </summary>
public class PlayerBattleSkillManager
{
    #region 单例实例
    private static PlayerBattleSkillManager _instance;
    /// <summary>
    /// 获取PlayerBattleSkillManager单例实例
    /// </summary>
    public static PlayerBattleSkillManager Instance
    {
        // Created lazily on first access and shared for the rest of the program's run.
        get { return _instance ?? (_instance = new PlayerBattleSkillManager()); }
    }
    #endregion

    #region 私有字段
    /// <summary>
    /// These arrays are indexed by slot and have a fixed length of 3. Most methods do not
    /// range-check, so an index outside 0–2 throws.
    /// </summary>
    PlayerBattleSkill[] _skills = new PlayerBattleSkill[3];
    int[] _skillIds = new int[3];
    private readonly Dictionary<int, bool> _teamInBattle = new Dictionary<int, bool>();
    private readonly Dictionary<int, float> _teamRemainingCooldown = new Dictionary<int, float>();
    private readonly Dictionary<int, int> _teamRemainingUseCount = new Dictionary<int, int>();
    /// <summary>
    /// A value of -1 marks a slot with no team. IsAutoEnabledForTeam treats any id of 0 or less as
    /// having no auto setting.
    /// </summary>
    int[] _teamIds = new int[] { -1, -1, -1 };
    /// <summary>
    /// Overrides that take precedence over the team's own AutoTrigger flag once set. Entries are
    /// never removed here, not even by Initialize.
    /// </summary>
    private readonly Dictionary<int, bool> _autoEnabledByTeam = new Dictionary<int, bool>();

    private bool _autoSkillUnlocked;
    #endregion

    #region 公共方法

    /// <summary>
    /// Does not check bounds: both lists stay empty until the first Initialize, so any call before
    /// that throws.
    /// </summary>
    PlayerSkillExecutor GetExecutor(bool isPlayerSide, int teamIndex)
    {
        if (isPlayerSide)
            return _playerExecutors[teamIndex];
        else
            return _enemyExecutors[teamIndex];
    }

    private bool _autoSkillInitialized;
    List<PlayerSkillExecutor> _playerExecutors = new List<PlayerSkillExecutor>();
    List<PlayerSkillExecutor> _enemyExecutors = new List<PlayerSkillExecutor>();
    /// <summary>
    /// 初始化技能系统,根据指定的skillId加载对应技能
    /// </summary>
    /// <param name="showTeamIndex">显示的小队索引(0,1,2),用于UI显示</param>
    /// <param name="skillId">指定的技能ID,为-1时不加载技能</param>
    /// <param name="teamId">小队ID</param>
    public void Initialize(int showTeamIndex, int skillId, int teamId)
    {
        // Clears the slot's previous skill and counters first, so an id of -1, or a config that
        // fails to load, leaves the slot empty.
        _skills[showTeamIndex] = null;
        _skillIds[showTeamIndex] = -1;
        _teamIds[showTeamIndex] = teamId;
        _teamInBattle.Remove(showTeamIndex);
        _teamRemainingCooldown.Remove(showTeamIndex);
        _teamRemainingUseCount.Remove(showTeamIndex);

        if(skillId != -1)
        {
            _skillIds[showTeamIndex] = skillId;
            LoadSkill(showTeamIndex);
        } 

        // Refreshed on every Initialize and every Update call, so unlocking takes effect without
        // reinitialising.
        _autoSkillUnlocked = PlayerDataManager.Instance.GetStageBossCompleteState(1);

        // The guard keeps the event from being registered more than once. It also creates exactly
        // three executors per side, one for each slot index.
        if (!_autoSkillInitialized)
        {
            _autoSkillInitialized = true;
            for (int i = 0; i < 3; i++)
            {
                if (_playerExecutors.Count <= i)
                    _playerExecutors.Add(new PlayerSkillExecutor() { IsPlayerSide = true,TeamIndex = i });
                if (_enemyExecutors.Count <= i)
                    _enemyExecutors.Add(new PlayerSkillExecutor() { IsPlayerSide = false, TeamIndex = i });
            }
            EventManager.Instance.RegisterEvent<(int teamIndex, bool isAuto)>(EventType.AutoAbilityChanged, OnAutoAbilityChanged);
        }
    }

    /// <summary>
    /// 加载技能(根据技能ID从配置表加载)
    /// </summary>
    private void LoadSkill(int showTeamIndex)
    {
        // 从配置加载技能
        BattleBuffDetail config = LubanManager.Instance.GetBattleBuffDetail(_skillIds[showTeamIndex]);
        if (config == null)
        {
            Debug.LogError($"无法加载 BattleBuff 配置表");
            return;
        }

        // Records the config's RegionID as collected and skips ids already in the list. Nothing is
        // recorded when player data is unavailable.
        var collectedIds = PlayerDataManager.Instance?.PlayerData?.CollectedBattleBuffIds;
        if (collectedIds != null && !collectedIds.Contains(config.RegionID))
        {
            collectedIds.Add(config.RegionID);
        }

        // SkillId comes from RegionID rather than the requested id, so the SkillId checks
        // elsewhere compare against RegionID values.
        _skills[showTeamIndex] = new PlayerBattleSkill
        {
            SkillId = config.RegionID,
            CdTime = config.CdTime,
            BuffTime = config.BuffTime,
            UseCount = config.UseCount,
            RemainingCooldown = 0f,
            RemainingUseCount = config.UseCount,
            BuffType = config.BuffType,
            Parameter = config.Parameter,
            BuffId = config.BuffID
        };
    }

    /// <summary>
    /// Restores the full use count and clears the cooldown. SetInBattle calls it at the start of
    /// each battle.
    /// </summary>
    private void ResetUseCountForTeam(int showTeamIndex)
    {
        if (_skills[showTeamIndex] == null)
            return;

        _teamRemainingUseCount[showTeamIndex] = _skills[showTeamIndex].UseCount;
        _teamRemainingCooldown[showTeamIndex] = 0f;
    }

    /// <summary>
    /// 每帧更新技能CD和被动技能状态
    /// </summary>
    /// <param name="deltaTime">帧间隔时间</param>
    public void Update(float deltaTime, int showTeamIndex)
    {
        // All later steps are skipped while the slot is out of battle or empty, so cooldowns
        // freeze between battles.
        _autoSkillUnlocked = PlayerDataManager.Instance.GetStageBossCompleteState(1);
        if (!_teamInBattle.GetValueOrDefault(showTeamIndex, false))
            return;
        
        if (_skills[showTeamIndex] == null)
            return;
        
        // 更新冷却时间（按小队存储）
        float remainingCooldown = _teamRemainingCooldown.GetValueOrDefault(showTeamIndex, 0f);
        // Clamped at zero. For example, 0.3 s remaining with a deltaTime of 0.5 gives 0, not -0.2.
        remainingCooldown = Mathf.Max(0, remainingCooldown - deltaTime);
        _teamRemainingCooldown[showTeamIndex] = remainingCooldown;
        
        // 自动施法
        TryAutoTriggerSkill(showTeamIndex);

        // 更新处于持续buff状态的技能效果
        UpdatePassiveSkills(deltaTime, showTeamIndex);
    }

    /// <summary>
    /// 尝试自动触发技能(满足条件时自动释放)
    /// </summary>
    private void TryAutoTriggerSkill(int showTeamIndex)
    {
        // Automatic casting needs four things: the unlock flag, a loaded skill, auto enabled for
        // the slot, and the skill being ready. TriggerSkill then applies its own further checks.
        if (!_autoSkillUnlocked)
            return;

        if (_skills[showTeamIndex] == null)
            return;

        if (!IsAutoEnabledForTeam(showTeamIndex))
            return;

        // 检查技能是否满足自动施法条件
        if (IsSkillReadyForTeam(showTeamIndex))
        {
            TriggerSkill(showTeamIndex);
        }
    }

    public bool IsAutoEnabledForTeam(int showTeamIndex)
    {
        if (showTeamIndex < 0 || showTeamIndex >= _teamIds.Length)
            return false;

        // The stored override wins. Without one, the value comes from the team's AutoTrigger,
        // looked up by team id as a string.
        if (_autoEnabledByTeam.TryGetValue(showTeamIndex, out var value))
            return value;

        int teamId = _teamIds[showTeamIndex];
        if (teamId <= 0)
            return false;

        var team = FighterManager.Instance.GetTeam(teamId.ToString());
        return team != null && team.AutoTrigger;
    }

    public void SetAutoEnabled(int showTeamIndex, bool isAuto)
    {
        if (showTeamIndex < 0 || showTeamIndex >= _teamIds.Length)
            return;

        _autoEnabledByTeam[showTeamIndex] = isAuto;
    }

    private void OnAutoAbilityChanged((int teamIndex, bool isAuto) data)
    {
        SetAutoEnabled(data.teamIndex, data.isAuto);
    }

    /// <summary>
    /// Only the player list's size is checked. Initialize fills both lists to the same size, so the
    /// enemy index is valid too.
    /// </summary>
    public void OnForceEndBattle(int teamIndex)
    {
        if (_playerExecutors.Count <= teamIndex)
            return;
        _playerExecutors[teamIndex]?.StopAllSkills();
        _enemyExecutors[teamIndex]?.StopAllSkills();
    }

    private void UpdatePassiveSkills(float deltaTime, int showTeamIndex)
    {
        if (_skills[showTeamIndex] == null)
            return;

        // Runs on every Update frame while in battle, with no cooldown or use-count check.
        if (_skills[showTeamIndex].BuffType.Contains(4)) // 被动技能持续生效
        {
            ExecutePassiveSkillEffect(_skills[showTeamIndex], showTeamIndex);
        }
    }

    private void ExecutePassiveSkillEffect(PlayerBattleSkill skill, int teamIndex)
    {
        // Skill 8 executes on every call. Skill 12 executes only while some living left-side
        // member of this team has a Health-to-MaxHealth ratio below 0.5. Other ids do nothing
        // here.
        if (skill.SkillId == 8)
        {
            GetExecutor(true, teamIndex).ExecuteSkill(skill, teamIndex);
        }
        if (skill.SkillId == 12)
        {
            if (CombatManager.Instance.GetTeamMembers(TeamSide.Left, true, teamIndex).Any(t => !t.IsDead() && t.Health / t.CurStat.MaxHealth < 0.5f))
            {
                GetExecutor(true, teamIndex).ExecuteSkill(skill, teamIndex);
            }
        }
    }

    /// <summary>
    /// 设置战斗状态,触发开场技能
    /// </summary>
    /// <param name="inBattle">是否在战斗中</param>
    public void SetInBattle(bool inBattle, int teamIndex)
    {
        // Setting the flag to false only stops Update; it does not stop running executors
        // (OnBattleEnd and OnForceEndBattle do that).
        _teamInBattle[teamIndex] = inBattle;
        if (inBattle)
        {
            // The reset must come before the opening skill so the new battle starts with full uses
            // and no cooldown.
            ResetUseCountForTeam(teamIndex);
            TriggerOpeningSkills(teamIndex);
        }
    }

    /// <summary>
    /// 触发开场技能
    /// </summary>
    private void TriggerOpeningSkills(int showTeamIndex)
    {
        if (_skills[showTeamIndex] == null)
            return;

        if (_skills[showTeamIndex].BuffType.Contains(3)) // 开局技能
        {
            ExecuteSkillEffect(_skills[showTeamIndex], showTeamIndex);
        }
    }

    /// <summary>
    /// 触发技能执行
    /// </summary>
    /// <returns>是否触发成功</returns>
    public bool TriggerSkill(int showTeamIndex)
    {
        if (_skills[showTeamIndex] == null)
        {
            return false;
        }
            
        // A team state with AI disabled blocks the cast; a missing team state does not.
        var teamState = CombatManager.Instance.GetTeamState(showTeamIndex);
        if (teamState != null && !teamState.AIEnabled)
            return false;
        
        // 排除开场技能(BuffType == 3)和插槽技能(BuffType == 4)
        if (_skills[showTeamIndex].BuffType.Contains(3) || _skills[showTeamIndex].BuffType.Contains(4))
        {
            return false;
        }
        
        // 检查是否就绪
        float remainingCooldown = _teamRemainingCooldown.GetValueOrDefault(showTeamIndex, 0f);
        // Falls back to the full UseCount when no count is stored, matching IsSkillReadyForTeam.
        int remainingCount = _teamRemainingUseCount.GetValueOrDefault(showTeamIndex, _skills[showTeamIndex].UseCount);
        if (remainingCooldown > 0 || remainingCount <= 0)
        {
            Debug.Log($"技能 {_skills[showTeamIndex].SkillId} 还未就绪: 冷却={remainingCooldown:F1}s, 次数={remainingCount}");
            return false;
        }
        
        // 扣除使用次数,重置冷却(按小队)
        _teamRemainingUseCount[showTeamIndex] = remainingCount - 1;
        _teamRemainingCooldown[showTeamIndex] = _skills[showTeamIndex].CdTime;
        
        ExecuteSkillEffect(_skills[showTeamIndex], showTeamIndex);
        
        // Notifies the battle panel only after the effect has run; the notification is skipped if
        // the menu controller or panel is missing.
        var panelBattle = UIManager.Instance.GetMainMenuController()?.GetPanelBattle(showTeamIndex);
        panelBattle?.OnSkillTriggeredExternal();
        
        return true;
    }

    /// <summary>
    /// 执行技能效果
    /// </summary>
    private void ExecuteSkillEffect(PlayerBattleSkill skill, int teamIndex)
    {
        GetExecutor(true, teamIndex).ExecuteSkill(skill, teamIndex);
    }

    /// <summary>
    /// Runs the given skill through the enemy-side executor and bypasses all cooldown and use-count
    /// bookkeeping.
    /// </summary>
    public void ExecuteSkillEffectForEnemy(PlayerBattleSkill skill, int teamIndex)
    {
        GetExecutor(false, teamIndex).ExecuteSkill(skill, teamIndex);
    }
    
    public PlayerSkillExecutor GetPlayerExecutor(int teamIndex)
    {
        return _playerExecutors[teamIndex];
    }

    #endregion

    #region 属性访问

    /// <summary>
    /// 获取当前技能
    /// </summary>
    public PlayerBattleSkill GetCurrentSkills(int showTeamIndex)
    {
        return _skills[showTeamIndex];
    }

    /// <summary>
    /// 获取当前技能的CD时间
    /// </summary>
    public float GetCdTime(int showTeamIndex)
    {
        // An empty slot reports a cooldown length of 0.
        return _skills[showTeamIndex]?.CdTime ?? 0;
    }

    /// <summary>
    /// 获取当前技能剩余冷却时间
    /// </summary>
    public float GetRemainingCooldown(int teamIndex)
    {
        return _teamRemainingCooldown.GetValueOrDefault(teamIndex, 0f);
    }

    /// <summary>
    /// 检查技能是否就绪
    /// </summary>
    public bool IsSkillReadyForTeam(int showTeamIndex)
    {
        if (_skills[showTeamIndex] == null)
            return false;
        
        float remainingCooldown = _teamRemainingCooldown.GetValueOrDefault(showTeamIndex, 0f);
        int remainingCount = _teamRemainingUseCount.GetValueOrDefault(showTeamIndex, _skills[showTeamIndex].UseCount);
        // Uses the same rules as TriggerSkill's readiness check, but does not look at buff type or
        // team AI state.
        return remainingCooldown <= 0 && remainingCount > 0;
    }

    /// <summary>
    /// 获取技能剩余使用次数
    /// </summary>
    public int GetRemainingCount(int showTeamIndex)
    {
        // An empty slot falls back to a count of 0.
        return _teamRemainingUseCount.GetValueOrDefault(showTeamIndex, _skills[showTeamIndex]?.UseCount ?? 0);
    }

    public int GetTeamIdForTeam(int showTeamIndex)
    {
        if (showTeamIndex < 0 || showTeamIndex >= _teamIds.Length)
            return -1;

        return _teamIds[showTeamIndex];
    }

    /// <summary>
    /// Clears the cooldown and stops both executors but leaves the in-battle flag and remaining
    /// uses untouched.
    /// </summary>
    public void OnBattleEnd(int showTeamIndex)
    {
        _teamRemainingCooldown[showTeamIndex] = 0f;
        _playerExecutors[showTeamIndex]?.StopAllSkills();
        _enemyExecutors[showTeamIndex]?.StopAllSkills();
    }

    #endregion
}
