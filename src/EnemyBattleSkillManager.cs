/*
 * Holds at most one buff skill per team slot (three slots) for an enemy or PVP-defending side,
 * loaded from BattleBuffDetail config either through a chapter's area or directly by skill id.
 * Per-team cooldown, remaining-use and in-battle state live in dictionaries separate from the
 * skill object. Callers fill a slot, call SetInBattle(true) to reset charges, then drive Update
 * each frame. Update counts the cooldown down and fires the skill whenever it is ready and the
 * team's AI is enabled. Firing spends a charge, restarts the cooldown and hands the skill to
 * PlayerBattleSkillManager to apply its effect.
 */
using System.Collections.Generic;
using cfg.Fighter;
using cfg.Combat;
using UnityEngine;

public class EnemyBattleSkillManager
{
    private static EnemyBattleSkillManager _instance;
    /// <summary>
    /// Indexed directly by team index, so valid indices are 0 to 2 and any other index throws. A
    /// null slot means the team has no skill, and every per-team method then returns early or
    /// false.
    /// </summary>
    private PlayerBattleSkill[] _skills = new PlayerBattleSkill[3];
    /// <summary>
    /// Keyed by team index; a missing entry reads as not in battle, so Update does nothing for a
    /// team until SetInBattle(true) is called for it.
    /// </summary>
    private readonly Dictionary<int, bool> _teamInBattle = new();
    private readonly Dictionary<int, float> _teamRemainingCooldown = new();
    private readonly Dictionary<int, int> _teamRemainingUseCount = new();

    public static EnemyBattleSkillManager Instance => _instance ?? (_instance = new EnemyBattleSkillManager());

    public void Initialize(int showTeamIndex, int chapter)
    {
        // Only this team's slot is cleared, but the three lines below wipe cooldown, charge and
        // in-battle state for every team, so a team already fighting stops updating until
        // SetInBattle is called again.
        _skills[showTeamIndex] = null;
        _teamInBattle.Clear();
        _teamRemainingCooldown.Clear();
        _teamRemainingUseCount.Clear();

        if (chapter < 0)
        {
            InitializeWithSkillId(showTeamIndex, chapter);
            return;
        }

        ChapterDetail chapterCfg = LubanManager.Instance.GetChapterDetail(chapter);
        if (chapterCfg == null)
        {
            Debug.LogError($"无法加载 ChapterDetail: chapter={chapter}");
            return;
        }

        int region = chapterCfg.Area;
        // Area 0 leaves the slot null, so enemies in that chapter get no skill.
        if (region == 0)
        {
            Debug.Log("[EnemyBattleSkillManager] Region 0, 不使用技能");
            return;
        }

        BattleBuffDetail buffDetail = LubanManager.Instance.GetBattleBuffDetail(region);
        if (buffDetail == null)
        {
            Debug.LogError($"[EnemyBattleSkillManager] 无法加载 BattleBuff 配置: region={region}");
            return;
        }

        // RemainingCooldown and RemainingUseCount are set on the object, but readiness is judged
        // from the per-team dictionaries, not from these fields.
        _skills[showTeamIndex] = new PlayerBattleSkill
        {
            SkillId = buffDetail.RegionID,
            CdTime = buffDetail.CdTime,
            BuffTime = buffDetail.BuffTime,
            UseCount = buffDetail.UseCount,
            RemainingCooldown = 0f,
            RemainingUseCount = buffDetail.UseCount,
            BuffType = buffDetail.BuffType,
            Parameter = buffDetail.Parameter,
            BuffId = buffDetail.BuffID
        };
    }

    /// <summary>
    /// PVP 对手守方技能初始化（skillId 映射 BattleBuffDetail.RegionID）
    /// </summary>
    public void InitializeWithSkillId(int showTeamIndex, int skillId)
    {
        // A non-positive id means no defending skill; called directly, this leaves the slot
        // holding whatever it held before.
        if (skillId <= 0)
        {
            Debug.Log("[EnemyBattleSkillManager] PVP skillId <= 0, 跳过");
            return;
        }

        BattleBuffDetail b = LubanManager.Instance.GetBattleBuffDetail(skillId);
        if (b == null)
        {
            Debug.LogError($"[EnemyBattleSkillManager] PVP 无法加载 BattleBuff: skillId={skillId}");
            return;
        }

        _skills[showTeamIndex] = new PlayerBattleSkill
        {
            SkillId = b.RegionID,
            CdTime = b.CdTime,
            BuffTime = b.BuffTime,
            UseCount = b.UseCount,
            RemainingCooldown = 0f,
            RemainingUseCount = b.UseCount,
            BuffType = b.BuffType,
            Parameter = b.Parameter,
            BuffId = b.BuffID
        };
    }

    public void Update(float deltaTime, int teamIndex)
    {
        if (!_teamInBattle.GetValueOrDefault(teamIndex, false))
        {
            return;
        }

        if (_skills[teamIndex] == null)
        {
            return;
        }

        // Example: a cooldown of 0.3 with deltaTime 0.5 becomes 0, never negative, so readiness
        // only needs cooldown <= 0.
        float cooldown = _teamRemainingCooldown.GetValueOrDefault(teamIndex, 0f);
        cooldown = Mathf.Max(0f, cooldown - deltaTime);
        _teamRemainingCooldown[teamIndex] = cooldown;

        // Runs every frame, so the skill fires on the first frame it becomes ready.
        TryAutoTriggerSkill(teamIndex);
    }

    private void TryAutoTriggerSkill(int teamIndex)
    {
        if (_skills[teamIndex] == null)
        {
            return;
        }

        CombatManager.BattleTeamState teamState = CombatManager.Instance.GetTeamState(teamIndex);
        // A missing team state counts as AI enabled; only an explicit AIEnabled of false blocks
        // automatic use.
        if (teamState != null && !teamState.AIEnabled)
        {
            return;
        }

        if (IsSkillReadyForTeam(teamIndex))
        {
            TriggerEnemySkillForTeam(teamIndex);
        }
    }

    private bool IsSkillReadyForTeam(int teamIndex)
    {
        if (_skills[teamIndex] == null)
        {
            return false;
        }

        float cooldown = _teamRemainingCooldown.GetValueOrDefault(teamIndex, 0f);
        // Without an entry the full UseCount is assumed. Example: UseCount 2, CdTime 10: the first
        // use leaves 1 charge and a 10 s cooldown, ten seconds of Updates later it fires again and
        // leaves 0, and it then stays unready for the rest of the battle.
        int remainingUseCount = _teamRemainingUseCount.GetValueOrDefault(teamIndex, _skills[teamIndex].UseCount);

        return cooldown <= 0f && remainingUseCount > 0;
    }

    public void SetInBattle(bool inBattle, int teamIndex)
    {
        _teamInBattle[teamIndex] = inBattle;

        // Entering battle refills charges and clears the cooldown; leaving only clears the flag,
        // so Update stops but the counts stay as they were.
        if (inBattle)
        {
            ResetUseCountForTeam(teamIndex);
        }
    }

    private void ResetUseCountForTeam(int teamIndex)
    {
        if (_skills[teamIndex] == null)
        {
            return;
        }

        _teamRemainingUseCount[teamIndex] = _skills[teamIndex].UseCount;
        _teamRemainingCooldown[teamIndex] = 0f;
    }

    public PlayerBattleSkill GetCurrentSkill(int teamIndex)
    {
        return _skills[teamIndex];
    }

    public void OnBattleEnd(int teamIndex)
    {
        // Only the cooldown is reset; charges and the in-battle flag are left untouched.
        _teamRemainingCooldown[teamIndex] = 0f;
    }

    /// <summary>
    /// 为特定队伍触发敌人技能
    /// </summary>
    public void TriggerEnemySkillForTeam(int teamIndex)
    {
        if (_skills[teamIndex] == null)
        {
            return;
        }

        // These checks repeat those in TryAutoTriggerSkill because this method is public and can
        // be called directly.
        CombatManager.BattleTeamState teamState = CombatManager.Instance.GetTeamState(teamIndex);
        if (teamState != null && !teamState.AIEnabled)
        {
            return;
        }

        if (!IsSkillReadyForTeam(teamIndex))
        {
            return;
        }

        // State is spent before the effect runs, so an exception thrown by the effect still
        // consumes the charge and starts the cooldown.
        _teamRemainingUseCount[teamIndex]--;
        _teamRemainingCooldown[teamIndex] = _skills[teamIndex].CdTime;

        // 与 Player 技能逻辑一致：调用 PlayerBattleSkillManager 执行技能效果
        PlayerBattleSkillManager.Instance.ExecuteSkillEffectForEnemy(_skills[teamIndex], teamIndex);
    }
}
