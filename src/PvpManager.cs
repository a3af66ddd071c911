/*
 * Runs a PvP challenge as a chain of team-versus-team rounds. SetChallengeData supplies the
 * opponent's teams, fighters and equipment, and SetData then takes the player's team ids and
 * builds the first own and enemy line-ups. _ownTeamNum and _enemyTeamNum index into those two
 * sides. After each round ProcessBattleData advances one counter and carries battle state forward,
 * so it must run before PlayBattleResult, which reads the advanced counters to choose the
 * final-win, final-loss or next-round animations. GetContinueBattle stops once either side runs
 * out of teams or SetForceEnd was called, and enemy fighters are built as fresh copies so the
 * challenge data itself is not changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

/// <summary>
/// PVP战斗管理器
/// </summary>
public class PvpManager : BaseStageManager
{
    /// <summary>
    /// Player team ids in play order; _ownTeamNum indexes into this list.
    /// </summary>
    private List<int> _currentTeamIds = new();

    /// <summary>
    /// Enemy fighters for the current round, rebuilt from the challenge data each time the enemy
    /// side advances, and set to null once an enemy team is beaten.
    /// </summary>
    private List<FighterObject> _currentEnemyTeam = new();

    /// <summary>
    /// Number of enemy teams to beat, taken from the challenge team count, or 3 when no challenge
    /// data has been set.
    /// </summary>
    private int _maxTeamNum = 3;

    /// <summary>
    /// 己方当前队伍
    /// </summary>
    private int _ownTeamNum;

    /// <summary>
    /// 敌方当前队伍
    /// </summary>
    private int _enemyTeamNum;

    /// <summary>
    /// Opponent data from SetChallengeData. Reset leaves these fields in place, so they must be set
    /// before SetData for the enemy count and line-ups to use them.
    /// </summary>
    private List<FighterTeam> _challengeTeams;
    private List<FighterObject> _challengeFighters;
    private List<EquipmentObject> _challengeEquipments;

    private bool _isForceEnd;

    public override void SetData(int showTeamIndex, int chapterIndex, List<int> teamIds)
    {
        // Clearing progress first discards the round counters and enemy team left over from any
        // earlier challenge before the new line-ups are built.
        Reset();
        _showTeamIndex = showTeamIndex;
        _currentTeamIds = new List<int>(teamIds);
        // _challengeTeams survives Reset, so this reads the count given by an earlier
        // SetChallengeData and falls back to 3 without it.
        _maxTeamNum = _challengeTeams?.Count ?? 3;
        // With no team ids the method stops here, leaving _curFighterTeams as it was and building
        // no enemy team.
        if (_currentTeamIds.Count == 0)
        {
            Debug.LogError("[PvpManager] teamIds is empty, cannot start battle.");
            return;
        }

        _curFighterTeams.Clear();

        // Marks Health and Mana as NaN for every member of every chosen team, not only the first
        // one, which matches the NaN values given to freshly built enemy copies.
        foreach (var teamId in teamIds)
        {
            var team = FighterManager.Instance.GetTeam(teamId.ToString());
            if (team != null)
            {
                foreach (var fighterId in team.TeamMembersId)
                {
                    var fighter = FighterManager.Instance.GetFighter(fighterId);
                    if (fighter != null)
                    {
                        fighter.Health = float.NaN;
                        fighter.Mana = float.NaN;
                    }
                }
            }
        }

        // Both counters are 0 after Reset, so these two calls load the first own team and the
        // first enemy team.
        _curFighterTeams = GetTeamFighters(_currentTeamIds[_ownTeamNum]);

        _currentEnemyTeam = BuildEnemyTeam(_enemyTeamNum);
    }

    /// <summary>
    /// 设置挑战数据（阵容/侍从/装备）
    /// </summary>
    public void SetChallengeData(List<FighterTeam> teams, List<FighterObject> fighters, List<EquipmentObject> equipments)
    {
        _challengeTeams = teams;
        _challengeFighters = fighters;
        _challengeEquipments = equipments;
        _maxTeamNum = teams?.Count ?? 3;
    }

    public override void SpawnFighters()
    {
        SpawnFighterManager.Instance.SpawnAllFighters(_curFighterTeams, _currentEnemyTeam, _showTeamIndex);

        // The own skill id falls back to -1 when the team id is not found. The enemy skill comes
        // from the challenge team at the current enemy index, and is -1 when that index is past
        // the list.
        FighterTeam team = FighterManager.Instance.GetTeam(_currentTeamIds[_ownTeamNum].ToString());
        PlayerBattleSkillManager.Instance.Initialize(_showTeamIndex, team != null ? team.PlayerSkillId : -1, _currentTeamIds[_ownTeamNum]);
 
        int enemAsSkillId = (_challengeTeams != null && _enemyTeamNum < _challengeTeams.Count)
            ? _challengeTeams[_enemyTeamNum].PlayerSkillId
            : -1;
        EnemyBattleSkillManager.Instance.InitializeWithSkillId(_showTeamIndex, enemAsSkillId);
    }

    public override void SetUIInfo()
    {
        // MaxTeam shows the enemy team count. OwnTeamId falls back to 0 once every own team has
        // lost and _ownTeamNum has moved past the end of the id list.
        StageInfo info = new()
        {
            Chapter = 0,
            DisplayText = "PVP",
            Progress = -1f,
            Status = 1,
            MaxTeam = _maxTeamNum,
            LeftTeamNum = _ownTeamNum,
            RightTeamNum = _enemyTeamNum,
            OwnTeamId = _ownTeamNum >= _currentTeamIds.Count ? 0 : _currentTeamIds[_ownTeamNum],
            ShowTeamIndex = _showTeamIndex,
            StageType = StageManagerType.Pvp,
            Area = 0,
            Section = 0
        };

        GetPanelBattle().SetStageUIExternal(info);
        BackgroundManager.Instance.SetBackground(_showTeamIndex, 15);
    }

    public override void SetDropItem()
    {
        return;
    }

    /// <summary>
    /// Only sets a flag: the round in progress is not interrupted, but the next GetContinueBattle
    /// call returns Stop.
    /// </summary>
    public override void SetForceEnd()
    {
        _isForceEnd = true;
    }

    /// <remarks>
    /// PvP: only play the BattleStart intro animation on the very first round
    /// (both teams at index 0). Later rounds jump straight into the repeated
    /// BattleStartRepeat sequence.
    /// </remarks>
    public override async UniTask PlayStartAnim()
    {
        if (_ownTeamNum == 0 && _enemyTeamNum == 0)
        {
            PanelBattle panel = GetPanelBattle();
            panel.StopBattleAnim("BattleEnd");
            await panel.PlayBattleAnim("BattleStart");
        }
        else
        {
            await GetPanelBattle().PlayBattleAnim("BattleStartRepeat");
        }

        _ = _isForceEnd;
    }

    /// <summary>
    /// Example: with 2 own teams and 3 enemy teams, two losses bring _ownTeamNum to 2 and the run
    /// stops, and three wins bring _enemyTeamNum to 3 and it stops too. A force end stops the run
    /// whatever the counts are.
    /// </summary>
    public override ContinueBattleStatus GetContinueBattle()
    {
        bool ownTeamsRemain = _ownTeamNum < _currentTeamIds.Count;
        bool enemyTeamsRemain = _enemyTeamNum < _maxTeamNum;
        if (_isForceEnd || !(ownTeamsRemain && enemyTeamsRemain))
        {
            return ContinueBattleStatus.Stop;
        }
        return ContinueBattleStatus.Continue;
    }

    /// <summary>
    /// 从挑战数据（侍从+道具）构建敌方队伍，使用副本（不修改原始数据）
    /// </summary>
    /// <param name="enemyTeamNum">敌方队伍编号</param>
    /// <returns>敌方队伍成员列表</returns>
    private List<FighterObject> BuildEnemyTeam(int enemyTeamNum)
    {
        // An index past the challenge teams, or no challenge data at all, yields an empty enemy
        // team instead of an error.
        if (_challengeTeams == null || enemyTeamNum >= _challengeTeams.Count)
        {
            return new List<FighterObject>();
        }

        List<FighterObject> enemyFighters = new List<FighterObject>();
        if (_challengeTeams[enemyTeamNum] == null)
        {
            return enemyFighters;
        }

        FighterTeam teamToUse = _challengeTeams[enemyTeamNum];
        if (teamToUse?.TeamMembersId == null)
        {
            return enemyFighters;
        }

        // Each member id is looked up in _challengeFighters, and the first match wins. Empty ids
        // and ids with no matching fighter are skipped, so the team can end up smaller than its
        // member list.
        foreach (string fighterId in teamToUse.TeamMembersId)
        {
            if (string.IsNullOrEmpty(fighterId))
                continue;

            var sourceFighter = _challengeFighters?.FirstOrDefault(f => f.id == fighterId);
            if (sourceFighter == null)
                continue;

            // Every call makes new copies with new ids, so an enemy team built for a later index
            // starts from the stored stats and not from any battle state.
            var battleFighter = CreateBattleFighterCopy(sourceFighter);
            enemyFighters.Add(battleFighter);
        }

        return enemyFighters;
    }

    /// <summary>
    /// 创建侍从战斗副本：深拷贝侍从 + 3个装备（可变）
    /// </summary>
    private FighterObject CreateBattleFighterCopy(FighterObject source)
    {
        // The copy gets a new Guid id, no team slot (-1) and NaN Health and Mana. Passive skill
        // configs and talent stats are assigned as they are, not rebuilt.
        FighterObject enemyFighter = new FighterObject()
        {
            id = System.Guid.NewGuid().ToString(),
            Type = source.Type,
            Level = source.Level,
            Name = source.Name,
            Experience = source.Experience,
            Team = -1,
            TeamPosition = -1,
            Health = float.NaN,
            Mana = float.NaN,
            isDead = false,
            PassiveSkillConfigs = source.PassiveSkillConfigs,
            TalentStat = source.TalentStat
        };

        // Each occupied slot gets its own equipment copy; an empty slot stays empty on the copy.
        if (source.Weapon != null)
        {
            enemyFighter.SetLocalEquip(EquipPart.Weapon, CreateEquipmentCopy(source.Weapon));
        }

        if (source.Armor != null)
        {
            enemyFighter.SetLocalEquip(EquipPart.Armor, CreateEquipmentCopy(source.Armor));
        }

        if (source.Accessory != null)
        {
            enemyFighter.SetLocalEquip(EquipPart.Accessory, CreateEquipmentCopy(source.Accessory));
        }

        return enemyFighter;
    }

    /// <summary>
    /// 创建装备浅拷贝（可变）
    /// </summary>
    private EquipmentObject CreateEquipmentCopy(EquipmentObject source)
    {
        // Id, level and rarity go through the constructor, and the uuid is the hash of a new Guid.
        // CurrentEquipFighterId is copied unchanged, so it still names the source fighter.
        EquipmentObject enemyEquipment = new EquipmentObject(source.Id, source.Level, source.Rare);
        enemyEquipment.uuid = System.Guid.NewGuid().GetHashCode();
        enemyEquipment.PassiveIndex = source.PassiveIndex;
        enemyEquipment.LegendPassiveIndex = source.LegendPassiveIndex;
        enemyEquipment.CurrentEquipFighterId = source.CurrentEquipFighterId;

        // Attribute lists are rebuilt from new EquipAttr entries, so changes to the copy do not
        // reach the source. A missing or empty source list leaves whatever the constructor set.
        if (source.BaseStat?.Attributes != null && source.BaseStat.Attributes.Count > 0)
        {
            enemyEquipment.BaseStat.Attributes = new List<EquipAttr>();
            foreach (var attr in source.BaseStat.Attributes)
            {
                enemyEquipment.BaseStat.Attributes.Add(new EquipAttr(attr.Type, attr.Value, attr.Rare));
            }
        }

        if (source.BaseStat?.ExtraAttr != null && source.BaseStat.ExtraAttr.Count > 0)
        {
            enemyEquipment.BaseStat.ExtraAttr = new List<EquipAttr>();
            foreach (var attr in source.BaseStat.ExtraAttr)
            {
                enemyEquipment.BaseStat.ExtraAttr.Add(new EquipAttr(attr.Type, attr.Value, attr.Rare));
            }
        }

        return enemyEquipment;
    }

    public override void ProcessBattleData(BattleResult battleResult, BattleRecord record)
    {
        HandleBattleData(battleResult, record);
    }

    public override async UniTask PlayBattleResult(BattleResult battleResult, BattleRecord record, CancellationToken cancellationToken = default)
    {
        await HandleBattleResult(battleResult, record, cancellationToken);
    }

    private void HandleBattleData(BattleResult battleResult, BattleRecord record)
    {
        // On a win the enemy index advances, and the own team keeps its post-battle Health, Mana
        // and death state for the next round while the next enemy team is built fresh. After the
        // last enemy team HandlePvpWin is called, no new team is built and _currentEnemyTeam stays
        // null.
        bool isWin = battleResult.Win;
        if (isWin)
        {
            _currentEnemyTeam = null;
            
            _enemyTeamNum++;
            if (_enemyTeamNum >= _maxTeamNum)
                HandlePvpWin();
            else
            {
                UpdateFighterObjects(battleResult.Fighters);
                _currentEnemyTeam = BuildEnemyTeam(_enemyTeamNum);
            }
        }
        else
        {
            // On a loss both sides' battle state is written back first, so the surviving enemy
            // team keeps its damage into the next round. The next own team is then loaded if one
            // remains; for example, with team ids [4, 7], losing with team 4 brings in team 7.
            UpdateFighterObjects(battleResult.Fighters, battleResult.Enemies);
            _ownTeamNum++;
            if (_ownTeamNum < _currentTeamIds.Count)
            {
                _curFighterTeams = GetTeamFighters(_currentTeamIds[_ownTeamNum]);
            }
        }
    }

    private async UniTask HandleBattleResult(BattleResult battleResult, BattleRecord record, CancellationToken cancellationToken = default)
    {
        bool isWin = battleResult.Win;
        PanelBattle panel = GetPanelBattle();
        
        // HandleBattleData has already advanced the counters, so _enemyTeamNum at the maximum
        // means the last enemy team just fell and _ownTeamNum at the list count means the last own
        // team just lost. Any other result only plays BattleEnd before the next round.
        if (isWin && _enemyTeamNum >= _maxTeamNum)
        {
            // The UI is refreshed so the panel shows the final counts before the end animations
            // and the countdown run.
            SetUIInfo();
            AudioManager.Instance.PlayBattleEffect("Audio/Effect/victory", _showTeamIndex, 1);
            await panel.PlayBattleAnim("BattleWin");
            await panel.PlayBattleAnim("BattleEnd");
            await panel.CountDownToCampExternal();
        }
        else if (!isWin && _ownTeamNum >= _currentTeamIds.Count)
        {
            SetUIInfo();
            await panel.PlayBattleAnim("BattleLose");
            cancellationToken.ThrowIfCancellationRequested();
            await panel.PlayBattleAnim("BattleEnd");
            await panel.CountDownToCampExternal();
        }
        else
        {
            await panel.PlayBattleAnim("BattleEnd");
        }
    }

    private void HandlePvpWin()
    {
    }

    public override async UniTask PlayPostBattleResult(BattleResult result, BattleRecord record, CancellationToken cancellationToken = default)
    {
        // A fixed 500 ms pause after each result. Cancelling the token ends the wait with a
        // cancellation exception.
        await UniTask.Delay(500, cancellationToken: cancellationToken);
    }

    /// <summary>
    /// PVE版本需要额外更新敌方战斗队伍
    /// </summary>
    private void UpdateFighterObjects(List<FighterEntity> fighterEntities = null,
        List<FighterEntity> enemyEntities = null)
    {
        // Battle entities are matched to stored fighters by id; entities with no match are
        // ignored.
        if (fighterEntities != null)
        {
            foreach (var fighter in fighterEntities)
            {
                var fighterObj = _curFighterTeams.Find(x => x.id == fighter.Id);
                if (fighterObj != null)
                {
                    fighterObj.Health = fighter.Health;
                    fighterObj.Mana   = fighter.Mana;
                    fighterObj.isDead = fighter.IsDead();
                }
            }
        }

        if (enemyEntities != null)
        {
            foreach (var enemy in enemyEntities)
            {
                // Enemy state is written into the objects held in _currentEnemyTeam, which the
                // next round spawns from.
                var enemyObj = _currentEnemyTeam.Find(x => x.id == enemy.Id);
                if (enemyObj != null)
                {
                    enemyObj.Health = enemy.Health;
                    enemyObj.Mana   = enemy.Mana;
                    enemyObj.isDead = enemy.IsDead();
                }
            }
        }
    }

    /// <summary>
    /// The team number serves as the string key for the team lookup. A missing team gives an empty
    /// list, and empty member ids or unknown fighters are left out.
    /// </summary>
    private List<FighterObject> GetTeamFighters(int teamNum)
    {
        List<FighterObject> teamList = new List<FighterObject>();
        FighterTeam team = FighterManager.Instance.GetTeam(teamNum.ToString());
        if (team == null)
        {
            return teamList;
        }

        foreach (string fighterId in team.TeamMembersId)
        {
            if (!string.IsNullOrEmpty(fighterId))
            {
                FighterObject fighter = FighterManager.Instance.GetFighter(fighterId);
                if (fighter != null)
                {
                    teamList.Add(fighter);
                }
            }
        }

        return teamList;
    }

    public int GetCurrentBattleChapter()
    {
        // PvP has no chapter, so this always reports -1.
        return -1;
    }

    public override void PreBattleStart()
    {
        return;
    }

    private void Reset()
    {
        // Challenge data is kept. Only progress, the chosen team ids, the enemy team, the counters
        // and the force-end flag are cleared.
        ResetProgress();
        _showTeamIndex = -1;
        _currentTeamIds.Clear();
        _currentEnemyTeam?.Clear();
        _ownTeamNum = 0;
        _enemyTeamNum = 0;
        _isForceEnd = false;

    }
}
