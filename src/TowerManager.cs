/*
 * Runs battles on one tower floor, read from config by level. SetData resets state, loads the
 * floor detail, sets Health and Mana of every chosen team to NaN, loads the first team and builds
 * the first enemy wave. A floor with StageType 1 is a boss floor with one wave per EnemyIDAndLevel
 * entry; any other floor is a single battle. ProcessBattleData records the outcome, advances the
 * wave or own-team counter and grants rewards, and the two result methods then choose animations
 * from those advanced counters, so that order must hold. GetContinueBattle chooses between another
 * boss wave, stopping, or moving to the next floor in auto mode, based on the last result.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

/// <summary>
/// 锻炼战斗管理器
/// </summary>
public class TowerManager : BaseStageManager
{
    /// <summary>
    /// Chosen team ids in play order; null after Reset until SetData fills it again.
    /// </summary>
    private List<int> _currentTeamIds;

    private List<FighterObject> _currentEnemyTeam;

    /// <summary>
    /// _ownTeamNum counts own teams lost and _enemyTeamNum counts enemy waves beaten; each also
    /// indexes its own list.
    /// </summary>
    private int _ownTeamNum;

    private int _enemyTeamNum;

    /// <summary>
    /// 最大敌方队伍数量
    /// </summary>
    private int _maxTeamNum;

    /// <summary>
    /// 锻炼明细
    /// </summary>
    private cfg.EndGame.TowerDetail _towerDetail;

    /// <summary>
    /// 当前难度
    /// </summary>
    private int _curLevel;
    /// <summary>
    /// A floor counts as a boss floor when its StageType is 1; with no floor loaded this is false.
    /// </summary>
    private bool _isBossLevel => _towerDetail != null && _towerDetail.StageType == 1;

    /// <summary>
    /// The level counts as last once it reaches the number of tower detail entries; for example,
    /// with 50 entries level 50 is last and level 49 is not.
    /// </summary>
    private bool _isLastLevel => _towerDetail != null && _curLevel >= LubanManager.Instance.GetAllTowerDetail().Count;

    /// <summary>
    /// Own teams run out at the wave count or at the number of chosen teams, whichever comes first.
    /// For example, a 2-wave boss with 3 teams stops after 2 losses, and the third team is never
    /// used.
    /// </summary>
    private bool _ownTeamsExhausted => _ownTeamNum >= _maxTeamNum || _ownTeamNum >= _currentTeamIds.Count;

    /// <summary>
    /// Reset touches neither flag, so auto mode and the last result carry over into the next
    /// SetData. Only SetAutoBattle and ClearAutoBattle change the auto flag.
    /// </summary>
    private bool _isAutoBattle = false;
    private bool _lastBattleWasWin = false;

    /// <summary>
    /// 设置自动战斗状态
    /// </summary>
    public void SetAutoBattle(bool auto)
    {
        _isAutoBattle = auto;
    }

    /// <summary>
    /// 是否开启自动战斗
    /// </summary>
    public bool IsAutoBattle => _isAutoBattle;
    /// <summary>
    /// Holds a team id taken from _currentTeamIds, not a position in that list; it is -1 after
    /// Reset.
    /// </summary>
    private int _currentTeamIndex = -1;


    public override void SetData(int showTeamIndex, int level, List<int> teamIds)
    {
        Reset();
        _showTeamIndex = showTeamIndex;
        // The floor detail must be loaded before _isBossLevel is read below, because that property
        // depends on it.
        _towerDetail = LubanManager.Instance.GetTowerDetail(level);
        _curLevel = level;
        _currentTeamIds = new(teamIds);
        if (_isBossLevel)
        {
            // Boss floor: one wave per EnemyIDAndLevel entry. _maxTeamNum also limits own teams in
            // HandleBossBattleData, so losses allowed are at most the wave count.
            _maxTeamNum = _towerDetail.EnemyIDAndLevel.Count;
            _ownTeamNum = 0;
            _enemyTeamNum = 0;
        }
        else
        {
            _maxTeamNum = 1;
            _ownTeamNum = 0;
            _enemyTeamNum = 0;
        }

        // Every chosen team's members get NaN Health and Mana, not only the first team's.
        foreach (var teamId in teamIds)
        {
            FighterTeam curFighterTeam = FighterManager.Instance.GetTeam(teamId.ToString());
            foreach (var fighterId in curFighterTeam.TeamMembersId)
            {
                FighterObject fighter = FighterManager.Instance.GetFighter(fighterId);

                if (fighter != null)
                {
                    fighter.Health = float.NaN;
                    fighter.Mana = float.NaN;
                }
            }
        }

        // The first chosen team becomes the active line-up, and its id is stored in
        // _currentTeamIndex.
        _curFighterTeams.Clear();
        int selectTeamIndex = _currentTeamIds[0];
        var teamFighters = FighterManager.Instance.GetTeam(selectTeamIndex.ToString()).TeamMembersId;
        foreach (var fighterId in teamFighters)
        {
            var fighter = FighterManager.Instance.GetFighter(fighterId);
            if(fighter != null)
            {
                _curFighterTeams.Add(fighter);
            }
        }
        ResetFightersHealth();
        _currentTeamIndex = selectTeamIndex;


        // Both counters are 0 here, so this builds the floor's first wave.
        _currentEnemyTeam = BuildRoutineEnemyTeam();
    }

    public override void SpawnFighters()
    {
        // Spawning calls BuildRoutineEnemyTeam again for the current wave index instead of reusing
        // _currentEnemyTeam.
        var enemyTeam = BuildRoutineEnemyTeam();
        SpawnFighterManager.Instance.SpawnAllFighters(_curFighterTeams, enemyTeam, _showTeamIndex);

        FighterTeam team = FighterManager.Instance.GetTeam(_currentTeamIndex.ToString());
        PlayerBattleSkillManager.Instance.Initialize(_showTeamIndex, team.PlayerSkillId, _currentTeamIndex);
    }

    /// <summary>
    /// Applies the floor's buff, keyed by its IdLayer, to this show team's player executor, and
    /// does nothing without a floor or an executor. PlayStartAnim calls it after every start
    /// animation, so it runs once per round.
    /// </summary>
    private void ApplyTowerBuff()
    {
        if (_towerDetail != null)
        {
            var executor = PlayerBattleSkillManager.Instance.GetPlayerExecutor(_showTeamIndex);
            if (executor != null)
            {
                executor.ApplyTowerBuff(_towerDetail.IdLayer, _showTeamIndex);
            }
        }
    }

    public override void SetUIInfo()
    {
        // Requires a loaded floor, because the title, chapter and background all come from its
        // IdLayer.
        StageInfo info = new()
        {
            Chapter = _towerDetail.IdLayer,
            DisplayText = $"Tower - {_towerDetail.IdLayer}",
            Progress = -1f,
            Status = 1,
            StageType = StageManagerType.Tower,
            MaxTeam = _maxTeamNum,
            LeftTeamNum = _ownTeamNum,
            RightTeamNum = _enemyTeamNum,
            OwnTeamId = _currentTeamIndex,
            ShowTeamIndex = _showTeamIndex
        };

        GetPanelBattle()?.SetStageUIExternal(info);
        BackgroundManager.Instance.SetBackgroundTower(_showTeamIndex, _towerDetail.IdLayer);
    }

    public override void SetDropItem()
    {
        return;
    }

    public override async UniTask PlayStartAnim()
    {
        // Only the first round of a floor, with both counters at 0, plays the full BattleStart
        // intro. Later boss waves and own-team changes play BattleStartRepeat.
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

        ApplyTowerBuff();
    }

    public override void ProcessBattleData(BattleResult battleResult, BattleRecord record)
    {
        HandleBattleData(battleResult, record);
    }

    public override async UniTask PlayBattleResult(BattleResult battleResult, BattleRecord record, CancellationToken cancellationToken = default)
    {
        await HandleBattleResult(battleResult.Win, record, cancellationToken);
    }

    public override async UniTask PlayPostBattleResult(BattleResult battleResult, BattleRecord record, CancellationToken cancellationToken = default)
    {
        await HandlePostBattleResult(battleResult.Win, record, cancellationToken);
    }

    public override ContinueBattleStatus GetContinueBattle()
    {
        // Boss关卡：敌方队伍还有剩余则继续
        if (_isBossLevel)
        {
            // 敌方队伍数量满足就返回停止战斗
            bool enemyTeamsRemain = _enemyTeamNum < _maxTeamNum && !_ownTeamsExhausted;
            // Example: a 3-wave boss with 2 teams continues after one wave win and one loss
            // (_enemyTeamNum 1, _ownTeamNum 1), and stops once _enemyTeamNum reaches 3 or
            // _ownTeamNum reaches 2.
            if (enemyTeamsRemain)
                return ContinueBattleStatus.Continue;
            else
                return ContinueBattleStatus.Stop;
        }
        else
        {
            // Normal floors never chain in manual mode. In auto mode they stop at the last level,
            // before a boss floor and after a loss, and otherwise return AutoNextLevel.
            if (!_isAutoBattle)
                return ContinueBattleStatus.Stop;

            if (_towerDetail != null)
            {
                if (_isLastLevel)
                    return ContinueBattleStatus.Stop;

                // A next floor that cannot be found is treated as not a boss floor, so this check
                // lets the run continue.
                var nextTower = LubanManager.Instance.GetTowerDetail(_curLevel + 1);
                if (nextTower != null && nextTower.StageType == 1)
                    return ContinueBattleStatus.Stop;

                if (!_lastBattleWasWin)
                    return ContinueBattleStatus.Stop;

                return ContinueBattleStatus.AutoNextLevel;
            }

            return ContinueBattleStatus.Stop;
        }
    }

    /// <summary>
    /// Builds the wave at _enemyTeamNum, which must be below the EnemyIDAndLevel count; normal
    /// floors always use entry 0. Four slots are filled from the enemy config, each taking the
    /// first of its equipment passive ids or 0 when that list is empty, and all share the wave
    /// level, talent, equipment rarity and the floor's HP buff.
    /// </summary>
    private List<FighterObject> BuildRoutineEnemyTeam()
    {
        List<FighterObject> enemyTeam = new List<FighterObject>();
        
        cfg.Fighter.Team enemyTeamInfo = _towerDetail.EnemyIDAndLevel[_enemyTeamNum];
        var enemyDetail = LubanManager.Instance.GetEnemyDetail(enemyTeamInfo.Id);

        int talent = enemyDetail.Talent;
        int equipRarity = enemyDetail.EquipRarity;
        float hpBuff = _towerDetail.HpBuff;
        
        AddEnemyToTeam(enemyTeam, enemyDetail.Enemy1ID, enemyTeamInfo.Level, enemyDetail.EquipPasssive1ID.Count > 0 ? enemyDetail.EquipPasssive1ID[0] : 0, enemyDetail.Equip1ID, talent, equipRarity, hpBuff);
        AddEnemyToTeam(enemyTeam, enemyDetail.Enemy2ID, enemyTeamInfo.Level, enemyDetail.EquipPasssive2ID.Count > 0 ? enemyDetail.EquipPasssive2ID[0] : 0, enemyDetail.Equip2ID, talent, equipRarity, hpBuff);
        AddEnemyToTeam(enemyTeam, enemyDetail.Enemy3ID, enemyTeamInfo.Level, enemyDetail.EquipPasssive3ID.Count > 0 ? enemyDetail.EquipPasssive3ID[0] : 0, enemyDetail.Equip3ID, talent, equipRarity, hpBuff);
        AddEnemyToTeam(enemyTeam, enemyDetail.Enemy4ID, enemyTeamInfo.Level, enemyDetail.EquipPasssive4ID.Count > 0 ? enemyDetail.EquipPasssive4ID[0] : 0, enemyDetail.Equip4ID, talent, equipRarity, hpBuff);

        return enemyTeam;
    }

    private void HandleBattleData(BattleResult battleResult, BattleRecord record)
    {
        bool isWin = battleResult.Win;
        // Saved for GetContinueBattle, which refuses to auto-advance after a loss.
        _lastBattleWasWin = isWin;

        // The event is recorded before any counter moves, because it reads the wave at the current
        // _enemyTeamNum; after the final boss wave that index would be past the list.
        RecordTowerBattleEvent(isWin, record);

        if (_isBossLevel)
            HandleBossBattleData(battleResult);
        else
            HandleNormalBattleData(isWin);
    }

    private void HandleNormalBattleData(bool isWin)
    {
        // On a normal floor a win grants the rewards and unlocks the level at once. A loss changes
        // nothing, so a retry faces the same wave.
        if (isWin)
            HandleTowerWin();
    }

    /// <summary>
    /// 锻炼关卡战斗数据处理
    /// PVE - 支持多回合
    /// </summary>
    private void HandleBossBattleData(BattleResult battleResult)
    {
        if (battleResult.Win)
        {
            // The reward display is emptied on every wave win. Rewards are granted only when the
            // final wave falls, through HandleTowerWin.
            ClearRewardUI();
            _currentEnemyTeam = null;
            //敌方队伍索引移动至下个队伍
            _enemyTeamNum++;

            if (_enemyTeamNum >= _maxTeamNum)
                HandleTowerWin();
            else
            {
                // Own fighters keep their post-battle state into the next wave, and the next wave
                // is built fresh.
                UpdateFighterObjects(battleResult.Fighters);
                _currentEnemyTeam = BuildRoutineEnemyTeam();
            }
        }
        else
        {
            // Both sides' state is written back, so the enemy wave keeps its damage when the next
            // own team takes over.
            UpdateFighterObjects(battleResult.Fighters, battleResult.Enemies);

            _ownTeamNum++;

            // Own teams are limited by the wave count and by _currentTeamIds.Count.
            if (_ownTeamsExhausted)
            {
                // Boss关卡失败时，刷新按钮状态并让其在战斗结束后立即开启
                EventManager.Instance.InvokeEvent(EventType.RefreshBattleState);
            }
            else
            {
                // The next team id becomes both the active line-up and _currentTeamIndex, which
                // the spawn, UI and event code read.
                _curFighterTeams = GetTeamFighters(_currentTeamIds[_ownTeamNum]);
                _currentTeamIndex = _currentTeamIds[_ownTeamNum];
            }
        }
    }

    /// <summary>
    /// 锻炼战斗流程1 - 战斗动画和基础流程
    /// </summary>
    private async UniTask HandleBattleResult(bool isWin, BattleRecord record,
        CancellationToken cancellationToken = default)
    {
        PanelBattle panel = GetPanelBattle();
        
        // ProcessBattleData has already advanced the counters, so _enemyTeamNum at the maximum
        // means the final boss wave just fell and _ownTeamsExhausted means no own team is left.
        // Intermediate boss rounds only play BattleEnd, and a cancellation check follows each
        // await.
        if (isWin)
        {
            AudioManager.Instance.PlayBattleEffect("Audio/Effect/victory", _showTeamIndex, 1);
            if (_isBossLevel)
            {
                if (_enemyTeamNum >= _maxTeamNum)
                {
                    SetUIInfo();
                    await panel.PlayBattleAnim("BossWin");
                    cancellationToken.ThrowIfCancellationRequested();
                    await panel.PlayBattleAnim("BossReward");
                    cancellationToken.ThrowIfCancellationRequested();
                }
                else
                {
                    await panel.PlayBattleAnim("BattleEnd");
                    cancellationToken.ThrowIfCancellationRequested();
                }
            }
            else
            {
                await panel.PlayBattleAnim("BattleWin");
                cancellationToken.ThrowIfCancellationRequested();
            }
        }
        else
        {
            if (_isBossLevel)
            {
                if (_ownTeamsExhausted)
                {
                    SetUIInfo();
                    await panel.PlayBattleAnim("BossLose");
                    cancellationToken.ThrowIfCancellationRequested();
                }
                else
                {
                    await panel.PlayBattleAnim("BattleEnd");
                    cancellationToken.ThrowIfCancellationRequested();
                }
            }
            else
            {
                await panel.PlayBattleAnim("BattleLose");
                cancellationToken.ThrowIfCancellationRequested();
            }
        }
    }

    private async UniTask HandlePostBattleResult(bool isWin, BattleRecord record, CancellationToken cancellationToken = default)
    {
        PanelBattle panel = GetPanelBattle();
        
        // The chest and reward sequence plays only for normal-floor wins; boss floors show their
        // reward through BossReward instead.
        if (isWin && !_isBossLevel)
        {
            AudioManager.Instance.PlayBattleEffect("Audio/Effect/chest_open", _showTeamIndex, 1);
            await panel.PlayBattleAnim("RewardOpen");
            cancellationToken.ThrowIfCancellationRequested();
            await panel.PlayEndDropRewardAnim();
            cancellationToken.ThrowIfCancellationRequested();
            await panel.PlayBattleAnim("ShowReward");
            cancellationToken.ThrowIfCancellationRequested();
            await panel.PlayBattleRewardAnim();
            cancellationToken.ThrowIfCancellationRequested();
        }

        // BattleEnd plays here for every normal-floor result; boss floors played theirs, if any,
        // in HandleBattleResult.
        if (!_isBossLevel)
        {
            await panel.PlayBattleAnim("BattleEnd");
            cancellationToken.ThrowIfCancellationRequested();
        }

        // Example: manual mode on a normal floor, or auto mode with a boss floor next, ends the
        // show-team selection, and so does auto mode after any loss, boss floors included. An auto
        // win on a normal floor with a normal floor next, and any manual boss-floor result, skip
        // this.
        if ((!_isAutoBattle || IsNextLevelBoss()) && !_isBossLevel
            || (_isAutoBattle && !isWin))
        {
            GlobalStageManager.Instance.ForceEndSelectShowTeam(_showTeamIndex);
            // 普通关卡或自动模式非上一次战斗获胜刷新按钮状态；
            // 自动战斗的普通关卡不立即刷新，由BattleEnd消息在CentralUI黑屏后统一刷新
            EventManager.Instance.InvokeEvent(EventType.RefreshBattleState);
        }

    }

    /// <summary>
    /// 检查下一个关卡是否是Boss关卡
    /// </summary>
    /// <returns>如果下一个关卡是Boss关卡返回true，否则返回false</returns>
    private bool IsNextLevelBoss()
    {
        // Applies the same StageType 1 test as _isBossLevel to the floor at _curLevel + 1. A
        // missing next floor, or no current floor, counts as not boss.
        if (_towerDetail == null)
        {
            return false;
        }
        cfg.EndGame.TowerDetail nextTowerDetail = LubanManager.Instance.GetTowerDetail(_curLevel + 1);
        return nextTowerDetail != null && nextTowerDetail.StageType == 1;
    }


    private void HandleTowerWin()
    {
        HandleTowerReward();
        HandleUnlockTowerLevel();
    }

    private void HandleTowerReward()
    {
        Dictionary<int, double> materialRewards = new Dictionary<int, double>();
        List<EquipmentObject> equipRewards = new List<EquipmentObject>();
        // Each material is added to the inventory and summed per item index for the display, so
        // duplicate entries add up; for example, amounts 10 and 5 for the same index show as 15.
        foreach (var item in _towerDetail.RewardListMaterial)
        {
            ItemManager.Instance.AddItem(item.Index, item.Amount, true);
            if (materialRewards.ContainsKey(item.Index))
            {
                materialRewards[item.Index] += item.Amount;
            }
            else
            {
                materialRewards.Add(item.Index, item.Amount);
            }
        }

        // Equipment rewards take the floor's ChapLevel as their level. An item whose config has
        // EqRarity 1 gets rarity 5 instead of the listed rarity.
        int equipLevel = _towerDetail.ChapLevel;

        foreach (var item in _towerDetail.RewardListEquipment)
        {
            int rarity = item.Rarity;
            var equipDetail = LubanManager.Instance.GetEquipmentDetail(item.Id);
            if (equipDetail != null && equipDetail.EqRarity == 1)
            {
                rarity = 5;
            }
            EquipmentObject equip = new EquipmentObject(item.Id, equipLevel, rarity);
            ItemManager.Instance.AddEquipment(equip, true);

            equipRewards.Add(equip);
        }

        long towerBaseGold = _towerDetail.GoldReward;
        // Gold passes through the show team's income bonus, and the bonus-adjusted amount is both
        // added and shown. Experience is the floor's ExpBookReward, unchanged.
        long towerGold = CombatManager.Instance.ApplyBattleGoldIncomeBonus(_showTeamIndex, towerBaseGold);
        PlayerDataManager.Instance.AddGold(towerGold);
        PlayerDataManager.Instance.AddExp(_towerDetail.ExpBookReward);

        BattleReward reward = new BattleReward()
        {
            MaterialRewards = materialRewards,
            EquipRewards = equipRewards,
            GoldAmount = towerGold,
            ExpAmount = _towerDetail.ExpBookReward,
            Mode = 2
        };

        // The reward panel is chosen by _showTeamIndex.
        GetTeamPanelBattle(_showTeamIndex)?.SetBattleRewardUIExternal(reward);
    }

    private void HandleUnlockTowerLevel()
    {
        // The floor is marked complete before the event fires, so listeners see the updated
        // progress.
        PlayerDataManager.Instance.CompleteTowerLevel(_towerDetail.IdLayer);

        EventManager.Instance.InvokeEvent(EventType.OnCompleteTowerLevel);
    }

    private void RecordTowerBattleEvent(bool isWin, BattleRecord record)
    {
        List<int> enemyId = new List<int>();
        // Enemy ids are sent only for wins, and a loss sends an empty list. TeamIndex carries the
        // team id held in _currentTeamIndex.
        if (isWin)
        {
            cfg.Fighter.Team enemyTeamInfo = _towerDetail.EnemyIDAndLevel[_enemyTeamNum];
            var enemyDetail = LubanManager.Instance.GetEnemyDetail(enemyTeamInfo.Id);
            enemyId.Add(enemyDetail.Enemy1ID);
            enemyId.Add(enemyDetail.Enemy2ID);
            enemyId.Add(enemyDetail.Enemy3ID);
            enemyId.Add(enemyDetail.Enemy4ID);
        }

        EventManager.Instance.InvokeEvent(EventType.OnStageCompleted, new Dictionary<string, object>()
        {
            { "IsWin", isWin },
            { "Tower", _towerDetail.IdLayer },
            { "EnemyId", enemyId },
            { "Record", record },
            { "TeamIndex", _currentTeamIndex }
        });
    }

    private void Reset()
    {
        ResetProgress();
        _towerDetail = null;
        // _currentTeamIds and _currentEnemyTeam end up null, so SetData must assign them again
        // before anything reads them.
        _currentTeamIds?.Clear();
        _currentEnemyTeam?.Clear();
        _currentTeamIds = null;
        _currentEnemyTeam = null;
        _ownTeamNum = 0;
        _enemyTeamNum = 0;
        _maxTeamNum = 0;
        _currentTeamIndex = -1;
    }

    /// <summary>
    /// 清除自动战斗状态，下次战斗自动变为手动
    /// </summary>
    public void ClearAutoBattle()
    {
        _isAutoBattle = false;
    }

    /// <summary>
    /// The team id becomes the string key for the lookup, and fighters that cannot be found are
    /// left out.
    /// </summary>
    private List<FighterObject> GetTeamFighters(int teamNum)
    {
        List<FighterObject> teamList = new List<FighterObject>();
        FighterTeam team = FighterManager.Instance.GetTeam(teamNum.ToString());
        foreach (string fighterId in team.TeamMembersId)
        {
            FighterObject fighter = FighterManager.Instance.GetFighter(fighterId);

            if (fighter != null)
            {
                teamList.Add(fighter);
            }
        }

        return teamList;
    }

    /// <summary>
    /// PVE版本需要额外更新敌方战斗队伍
    /// </summary>
    private void UpdateFighterObjects(List<FighterEntity> fighterEntities = null,
        List<FighterEntity> enemyEntities = null)
    {
        // Stored objects are matched to battle entities by id; entities with no match are skipped.
        if (fighterEntities != null)
        {
            foreach (var fighter in fighterEntities)
            {
                var fighterObject = _curFighterTeams.Find(x => x.id == fighter.Id);
                if (fighterObject != null)
                {
                    fighterObject.Health = fighter.Health;
                    fighterObject.Mana = fighter.Mana;
                    fighterObject.isDead = fighter.IsDead();
                }
            }
        }

        if (enemyEntities != null)
        {
            foreach (var enemy in enemyEntities)
            {
                var enemyObject = _currentEnemyTeam.Find(x => x.id == enemy.Id);
                if (enemyObject != null)
                {
                    enemyObject.Health = enemy.Health;
                    enemyObject.Mana = enemy.Mana;
                    enemyObject.isDead = enemy.IsDead();
                }
            }
        }
    }

    /// <summary>
    /// 清空可能存在的掉落显示
    /// </summary>
    private void ClearRewardUI()
    {
        // Sends an empty reward to the panel of _currentTeamIndex, which clears any reward still
        // shown from an earlier win.
        BattleReward reward = new BattleReward()
        {
            MaterialRewards = new Dictionary<int, double>(),
            EquipRewards = new List<EquipmentObject>(),
            Mode = 2
        };
        GetTeamPanelBattle(_currentTeamIndex)?.SetBattleRewardUIExternal(reward);
    }

    public int GetCurrentBattleChapter()
    {
        // Reports the floor's IdLayer, or 0 before a floor is loaded or after Reset.
        if (_towerDetail != null)
            return _towerDetail.IdLayer;
        return 0;
    }
}
