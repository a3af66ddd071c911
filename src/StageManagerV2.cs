/*
 * Stage managers drive a battle run on one battle panel. BaseStageManager holds the shared state:
 * the shown panel index and the current own fighter list. It also provides helpers that build
 * enemy teams from config ids, carry health between fights and roll drop chances. BossStageManager
 * plays one boss chapter as a series of enemy waves against a series of the player's teams.
 * SetData resets everything and builds the first pairing, and SpawnFighters puts that pairing on
 * the field. ProcessBattleData must run before PlayBattleResult, because the result animation
 * reads the wave and team counters that ProcessBattleData has just advanced. GetContinueBattle
 * reports Stop once either side runs out or a forced end is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Cysharp.Threading.Tasks;
using cfg.Fighter;
using cfg.Item;
using DG.Tweening;
using cfg.Reward;
using Random = System.Random;
using cfg.EquipmentReward;
using System.Threading;

/// <summary>
/// Every virtual hook here does nothing by default, and GetContinueBattle returns Stop, so a plain
/// base stage never loops into another fight.
/// </summary>
public class BaseStageManager
{
    /// <summary>
    /// A value of -1 means no panel is shown. GetPanelBattle only returns a panel for indices 0 to
    /// 2.
    /// </summary>
    protected int _showTeamIndex = -1;
    protected int _curStageProgress = 0;
    protected int _curStageMaxProgress = 0;
    /// <summary>
    /// Holds the objects returned by FighterManager.GetFighter for the own team now fighting. Later
    /// steps write Health, Mana and isDead directly on these entries.
    /// </summary>
    protected List<FighterObject> _curFighterTeams = new List<FighterObject>();
    protected int _callIndex = 0;

    public void SetCallIndex(int index)
    {
        _callIndex = index;
    }

    public int GetTeamIndex()
    {
        return _showTeamIndex;
    }

    public PanelBattle GetPanelBattle()
    {
        if (0 <= _showTeamIndex && 2 >= _showTeamIndex)
        {
            return UIManager.Instance.GetMainMenuController()
            .GetPanelBattle(_showTeamIndex);
        }
        return null;
    }
    
    /// <summary>
    /// Unlike GetPanelBattle, this passes any index through without a range check.
    /// </summary>
    protected PanelBattle GetTeamPanelBattle(int teamIndex)
    {
        return UIManager.Instance.GetMainMenuController().GetPanelBattle(teamIndex);
    }

    public virtual void EnterStage(int stageIndex, List<int> stageTeam)
    {
    }

    public virtual void SetData(int showTeamIndex, int stageIndex, List<int> stageTeam)
    {

    }

    public virtual void SpawnFighters()
    {

    }

    public virtual void SetUIInfo()
    {
    }

    public virtual void SetDropItem()
    {
    }

    public virtual void StartGame()
    {
    }

    public virtual async UniTask OnBattleEnd(BattleResult result, BattleRecord record)
    {
    }

    public virtual void ProcessBattleData(BattleResult result, BattleRecord record)
    {
    }

    public virtual async UniTask PlayBattleResult(BattleResult result, BattleRecord record, CancellationToken cancellationToken = default)
    {
    }
    public virtual async UniTask PlayPostBattleResult(BattleResult result, BattleRecord record, CancellationToken cancellationToken = default)
    {
    }

    public virtual ContinueBattleStatus GetContinueBattle()
    {
        return ContinueBattleStatus.Stop;
    }

    public virtual async UniTask PlayStartAnim()
    {

    }

    public virtual void SetForceEnd()
    {

    }

    /// <summary>
    /// An enemy is added only when one is created, so empty slots leave the team shorter than the
    /// number of calls.
    /// </summary>
    protected void AddEnemyToTeam(
            List<FighterObject> enemyTeam,
            int enemyId,
            int level,
            int passiveId,
            List<int> equipList,
            int talent,
            int equipRarity,
            float enemyHpBuff = 0
        )
    {
        FighterObject fighter = GetEnemyFighterObject(
            enemyId, level, passiveId, equipList, talent, equipRarity, enemyHpBuff
        );
        
        if (fighter != null)
        {
            enemyTeam.Add(fighter);
        }
    }

    /// <summary>
    /// Same as the overload above, but the new enemy can take over state from the fighter at the
    /// same position in previousTeam.
    /// </summary>
    protected void AddEnemyToTeam(
        List<FighterObject> enemyTeam,
        int enemyId,
        int level,
        int passiveId,
        List<int> equipList,
        int talent,
        int equipRarity,
        float enemyHpBuff,
        List<FighterObject> previousTeam,
        int index
    )
    {
        FighterObject fighter = GetEnemyFighterObject(
            enemyId, level, passiveId, equipList, talent, equipRarity, enemyHpBuff, previousTeam, index
        );
        
        if (fighter != null)
        {
            enemyTeam.Add(fighter);
        }
    }

    protected FighterObject GetEnemyFighterObject(
        int fighterId, 
        int level, 
        int passiveId, 
        List<int> equipmentsIds, 
        int talent,
        int equipRarity,
        float enemyHpBuff = 0
    )
    {
        // An id of 0 or -1 marks an empty slot and yields null instead of a fighter.
        if (fighterId == 0 || fighterId == -1)
        {
            return null;
        }

        return FighterObject.CreateEnemyFighter(
            fighterId,
            level, 
            passiveId, 
            equipmentsIds,
            talent,
            equipRarity,
            enemyHpBuff
        );
    } 

    protected FighterObject GetEnemyFighterObject(
        int fighterId, 
        int level, 
        int passiveId, 
        List<int> equipmentsIds, 
        int talent,
        int equipRarity,
        float enemyHpBuff, 
        List<FighterObject> previousTeam,
        int index
    )
    {
        if (fighterId == 0 || fighterId == -1)
        {
            return null;
        }

        FighterObject element = FighterObject.CreateEnemyFighter(
            fighterId,
            level, 
            passiveId, 
            equipmentsIds,
            talent,
            equipRarity,
            enemyHpBuff
        );

        if (element == null)
        {
            return null;
        }
        // State is carried over only when index falls inside previousTeam and the fighter there
        // has the same Type. For example, index 2 holding a fighter of the same Type with 40
        // Health makes the new enemy start at 40 and keep its Mana and death flag.
        if (previousTeam != null && index >= 0 && index < previousTeam.Count)
        {
            FighterObject previousFighter = previousTeam[index];
            if (previousFighter != null && previousFighter.Type == element.Type)
            {
                element.Health = previousFighter.Health;
                element.Mana = previousFighter.Mana;
                element.isDead = previousFighter.isDead;
            }
        }

        return element;
    }

    /// <summary>
    /// Each entity is matched to a team entry by id. Health and Mana are set to the same NaN values
    /// that ResetFightersHealth writes, and only the death flag is copied from the battle.
    /// </summary>
    protected void UpdateFighterObjects(List<FighterEntity> fighterEntities)
    {
        foreach (FighterEntity fighter in fighterEntities)
        {
            FighterObject fighterObj = _curFighterTeams.Find(x => x.id == fighter.Id);
            fighterObj.Health = float.NaN;
            fighterObj.Mana = float.NaN;
            fighterObj.isDead = fighter.IsDead();
        }
    }

    /// <summary>
    /// Compares a fresh uniform draw in the range 0 to 1 against probability. A value of 0.25
    /// succeeds when the draw is below 0.25, 1 or more always succeeds, and 0 or less never does.
    /// </summary>
    protected static bool CheckSuccess(float probability)
    {
        var random = new Random();
        return random.NextDouble() < probability;
    }

    /// <summary>
    /// The list is cleared first, so a missing team leaves it empty instead of holding the previous
    /// team.
    /// </summary>
    public void RefreshCurrentTeamFighters(int teamIndex)
    {
        _curFighterTeams.Clear();
        
        FighterTeam team = FighterManager.Instance.GetTeam(teamIndex.ToString());
        if (team == null)
        {
            return;
        }
        
        foreach (string fighterId in team.TeamMembersId)
        {
            FighterObject fighter = FighterManager.Instance.GetFighter(fighterId);
            if (fighter != null)
            {
                _curFighterTeams.Add(fighter);
            }
        }
        ResetFightersHealth();
    }

    protected void ResetFightersHealth()
    {
        foreach (FighterObject fighter in _curFighterTeams)
        {
            if (fighter != null)
            {
                fighter.Health = float.NaN;
                fighter.Mana = float.NaN;
            }
        }
    }

    /// <summary>
    /// Only the progress counter and the fighter list are reset. _curStageMaxProgress and the shown
    /// index keep their values.
    /// </summary>
    protected void ResetProgress()
    {
        _curStageProgress = 0;
        _curFighterTeams.Clear();
    }

    public virtual void PreBattleStart()
    {
    }
}

// Boss关卡管理器
public class BossStageManager : BaseStageManager
{
    // 战队相关
    private int _ownTeamNum = 0;
    /// <summary>
    /// _ownTeamNum indexes _currentTeamIds (the player team fighting now) and _enemyTeamNum indexes
    /// the boss config's EnemyTeam waves. _maxTeamNum is the wave count, which also caps how many
    /// own teams can be used.
    /// </summary>
    private int _enemyTeamNum = 0;
    private int _maxTeamNum = 0;

    private List<int> _currentTeamIds = new List<int>();
    private List<FighterObject> _currentEnemyTeam = new List<FighterObject>();
    
    /// <summary>
    /// Makes sure the pre-battle dialog for the last wave plays at most once per SetData.
    /// </summary>
    private bool _hasPlayedLastEnemyDialog = false;

    private bool _isForceEnd = false;

    private ChapterDetail _chapterDetail;
    private ChapterBossDetail _bossDetail;

    /// <summary>
    /// Reset runs first, so both counters start at 0. Every team in teamIds gets its members'
    /// Health and Mana set to NaN, but only the first team is loaded as the fighting team. teamIds
    /// must be non-empty, and each listed team must exist, because the lookups below are
    /// dereferenced directly.
    /// </summary>
    public override void SetData(int showTeamIndex, int chapterIndex, List<int> teamIds)
    {
        Reset();
        _showTeamIndex = showTeamIndex;
        _chapterDetail = LubanManager.Instance.GetChapterDetail(chapterIndex);
        _bossDetail = LubanManager.Instance.GetChapterBossDetail(chapterIndex);
        _currentTeamIds = new List<int>(teamIds);
        _maxTeamNum = _bossDetail.EnemyTeam.Count;

        _curFighterTeams.Clear();
        foreach (int teamId in teamIds)
        {
            var teamMembers = FighterManager.Instance.GetTeam(teamId.ToString()).TeamMembersId;
            
            foreach (string memberId in teamMembers)
            {
                FighterObject fighterObj = FighterManager.Instance.GetFighter(memberId);
                if (fighterObj != null)
                {
                    fighterObj.Health = float.NaN;
                    fighterObj.Mana = float.NaN;
                }
            }
        }
        _curFighterTeams = GetTeamFighters(_currentTeamIds[_ownTeamNum]);
        _currentEnemyTeam = BuildBossEnemyTeam(_enemyTeamNum);
    }

    /// <summary>
    /// On the last wave the first right-side fighter is switched to boss mode. For example, with 3
    /// waves this happens when _enemyTeamNum is 2.
    /// </summary>
    public override void SpawnFighters()
    {
        SpawnFighterManager.Instance.SpawnAllFighters(_curFighterTeams, _currentEnemyTeam, _showTeamIndex);
        if (_enemyTeamNum == (_maxTeamNum - 1))
        {
            FighterEntity enemyFighter = CombatManager.Instance.GetFighterWithIndex(TeamSide.Right, 0, _showTeamIndex);
            if (enemyFighter != null)
            {
                enemyFighter.SetUpBossMode();
            }
        }
        FighterTeam team = FighterManager.Instance.GetTeam(_currentTeamIds[_ownTeamNum].ToString());
        PlayerBattleSkillManager.Instance.Initialize(_showTeamIndex, team.PlayerSkillId, _currentTeamIds[_ownTeamNum]);
        EnemyBattleSkillManager.Instance.Initialize(_showTeamIndex, _chapterDetail.IdChapter);
    }

    /// <summary>
    /// OwnTeamId falls back to 0 once the own index passes the wave count or the team list. This
    /// lets the UI still be built after the last own team has lost.
    /// </summary>
    public override void SetUIInfo()
    {
        StageInfo stageInfo = new StageInfo { 
            Chapter = _chapterDetail.IdChapter,
            DisplayText = $"{_chapterDetail.Area} - {_chapterDetail.Section} - {"Boss"}",
            Progress = -1,
            Status = 1,
            MaxTeam = _maxTeamNum,
            LeftTeamNum = _ownTeamNum,
            RightTeamNum = _enemyTeamNum,
            OwnTeamId = (_ownTeamNum >= _maxTeamNum || _ownTeamNum >= _currentTeamIds.Count) ? 0 : _currentTeamIds[_ownTeamNum],
            ShowTeamIndex = _showTeamIndex,
            StageType = StageManagerType.Boss,
            Area = _chapterDetail.Area,
            Section = _chapterDetail.Section
        };

        GetPanelBattle().SetStageUIExternal(stageInfo);

        BackgroundManager.Instance.SetBackground(_showTeamIndex, stageInfo.Chapter);
    }

    public override void SetDropItem()
    {
    }

    public override void SetForceEnd()
    {
        _isForceEnd = true;
    }

    /// <summary>
    /// Only a fresh run, with both counters at 0, stops a leftover BattleEnd animation and plays
    /// the full start. Every later pairing plays the repeat animation instead.
    /// </summary>
    public override async UniTask PlayStartAnim()
    {
        if (_ownTeamNum == 0 && _enemyTeamNum == 0)
        {
            PanelBattle panelBattle = GetPanelBattle();
            panelBattle.StopBattleAnim("BattleEnd");
            await panelBattle.PlayBattleAnim("BattleStart");
        }
        else
        {
            await GetPanelBattle().PlayBattleAnim("BattleStartRepeat");
        }
    }

    /// <summary>
    /// With 3 waves and 2 own teams, two losses push _ownTeamNum to 2, which is not below the team
    /// count, so the run stops. Winning all 3 waves pushes _enemyTeamNum to 3 and also stops it.
    /// </summary>
    public override ContinueBattleStatus GetContinueBattle()
    {
        bool isOwnTeamInRange = _ownTeamNum < _maxTeamNum && _ownTeamNum < _currentTeamIds.Count;
        bool isEnemyTeamInRange = _enemyTeamNum < _maxTeamNum;
        if (_isForceEnd || !isOwnTeamInRange || !isEnemyTeamInRange)
        {
            return ContinueBattleStatus.Stop;
        }

        return ContinueBattleStatus.Continue;
    }

    /// <summary>
    /// Builds the wave from four fixed enemy slots in its EnemyDetail. Each slot takes the wave's
    /// Level, the first entry of its passive list (or 0 when that list is empty), its equipment
    /// list, and the talent and rarity shared by the whole wave.
    /// </summary>
    private List<FighterObject> BuildBossEnemyTeam(int enemyTeamNum)
    {
        ChapterBossDetail bossDetail = _bossDetail;
        List<FighterObject> enemyTeam = new List<FighterObject>();
        
        Team enemyTeamDetail = bossDetail.EnemyTeam[enemyTeamNum];
        
        EnemyDetail enemyInfo = LubanManager.Instance.GetEnemyDetail(enemyTeamDetail.Id);
        int talent = enemyInfo.Talent;
        int equipRarity = enemyInfo.EquipRarity;
        AddEnemyToTeam(
            enemyTeam,
            enemyInfo.Enemy1ID,
            enemyTeamDetail.Level,
            enemyInfo.EquipPasssive1ID.Count > 0 ? enemyInfo.EquipPasssive1ID[0] : 0,
            enemyInfo.Equip1ID,
            talent,
            equipRarity
        );

        AddEnemyToTeam(
            enemyTeam,
            enemyInfo.Enemy2ID,
            enemyTeamDetail.Level,
            enemyInfo.EquipPasssive2ID.Count > 0 ? enemyInfo.EquipPasssive2ID[0] : 0,
            enemyInfo.Equip2ID,
            talent,
            equipRarity
        );

        AddEnemyToTeam(
            enemyTeam,
            enemyInfo.Enemy3ID,
            enemyTeamDetail.Level,
            enemyInfo.EquipPasssive3ID.Count > 0 ? enemyInfo.EquipPasssive3ID[0] : 0,
            enemyInfo.Equip3ID,
            talent,
            equipRarity
        );

        AddEnemyToTeam(
            enemyTeam,
            enemyInfo.Enemy4ID,
            enemyTeamDetail.Level,
            enemyInfo.EquipPasssive4ID.Count > 0 ? enemyInfo.EquipPasssive4ID[0] : 0,
            enemyInfo.Equip4ID,
            talent,
            equipRarity
        );

        return enemyTeam;
    }

    public override void ProcessBattleData(BattleResult battleResult, BattleRecord record)
    {
        HandleBattleData(battleResult, record);
    }

    public override async UniTask PlayBattleResult(BattleResult battleResult, BattleRecord record, CancellationToken cancellationToken = default)
    {
        await HandleBattleResult(battleResult, record, cancellationToken);
    }

    // 处理战斗数据
    private void HandleBattleData(BattleResult battleResult, BattleRecord record)
    {
        bool win = battleResult.Win;
        RecordBossBattleEvent(win, record);
        // On a win, the next wave is built fresh. The single-argument UpdateFighterObjects call
        // binds to this class's overload, because C# prefers an applicable method declared in the
        // derived class. As a result, surviving own fighters carry their real Health and Mana into
        // the next wave. After the final wave, _currentEnemyTeam stays null and the rewards are
        // granted.
        if (win)
        {
            ClearRewardUI();

            _currentEnemyTeam = null;
            _enemyTeamNum++;
            if (_enemyTeamNum >= _maxTeamNum)
            {
                HandleBossWin();
            }
            else
            {
                UpdateFighterObjects(battleResult.Fighters);
                _currentEnemyTeam = BuildBossEnemyTeam(_enemyTeamNum);
            }
        }
        else
        {
            // On a loss, both sides' state is saved before the next team replaces
            // _curFighterTeams, since the own update searches the list that just fought. The enemy
            // wave is not rebuilt, so it keeps the damage it took.
            UpdateFighterObjects(battleResult.Fighters, battleResult.Enemies);
            _ownTeamNum++;
            if (_ownTeamNum < _maxTeamNum && _ownTeamNum < _currentTeamIds.Count)
            {
                _curFighterTeams = GetTeamFighters(_currentTeamIds[_ownTeamNum]);
            }
        }
    }

    // 处理战斗结果
    private async UniTask HandleBattleResult(BattleResult battleResult, BattleRecord record, CancellationToken cancellationToken = default)
    {
        bool win = battleResult.Win;
        PanelBattle panel = GetPanelBattle();
        if (win)
        {
            if (_enemyTeamNum >= _maxTeamNum)
            {
                // Refreshes the stage info so the panel shows the final counters before the
                // victory animations.
                SetUIInfo();
                AudioManager.Instance.PlayBattleEffect("Audio/Effect/victory", _showTeamIndex);
                await panel.PlayBattleAnim("BossWin");
                cancellationToken.ThrowIfCancellationRequested();

                await panel.PlayBattleAnim("BossReward");
                cancellationToken.ThrowIfCancellationRequested();

                panel.StartAutoPlayWaitTimerExternal();
            }
            else
            {
                await panel.PlayBattleAnim("BattleEnd");
                cancellationToken.ThrowIfCancellationRequested();
            }
        }
        else
        {
            // The run is lost only when no own team remains, using the same two limits as
            // GetContinueBattle.
            if (_ownTeamNum >= _maxTeamNum || _ownTeamNum >= _currentTeamIds.Count)
            {
                SetUIInfo();
                await panel.PlayBattleAnim("BossLose");
                cancellationToken.ThrowIfCancellationRequested();

                await panel.CountDownToCampExternal();
            }
            else
            {
                await panel.PlayBattleAnim("BattleEnd");
                cancellationToken.ThrowIfCancellationRequested();
            }
        }
    }
    
    /// <summary>
    /// Experience is granted first, then item rewards, then the boss completion is passed on for
    /// unlocking.
    /// </summary>
    private void HandleBossWin()
    {
        AddExpToTeams(_bossDetail.ExpReward);
        
        // 分配奖励物品到背包
        HandleBossReward();
        
        HandleUnlockMap();
    }
    
    /// <summary>
    /// Each material entry is rolled on its own, and a successful item is added right away. Its
    /// count is also summed per id for display, so two successful entries for one id with 3 and 2
    /// show as 5.
    /// </summary>
    private void HandleBossReward()
    {
        // 初始化
        Dictionary<int, double> rewardMaterials = new Dictionary<int, double>();
        List<EquipmentObject> rewardEquipments = new List<EquipmentObject>();
        
        // Boss奖励
        foreach (var reward in _bossDetail.RewardListMaterial)
        {
            if (CheckSuccess(reward.Probability))
            {
                ItemManager.Instance.AddItem(reward.Id, reward.Num, true);
                
                // 添加到rewardItems列表
                if (rewardMaterials.ContainsKey(reward.Id))
                {
                    rewardMaterials[reward.Id] += reward.Num;
                }
                else
                {
                    rewardMaterials.Add(reward.Id, reward.Num);
                }
            }
        }
        
        int equipPreLevel = _bossDetail.ChapLevel;
        
        // 装备奖励
        foreach (var reward in _bossDetail.RewardEquipment)
        {
            // probability是权重，不用除100
            if (EquipAttrProbCalculator.IsRandomGreaterThan(reward.Probability))
            {
                for (int i = 0; i < reward.Num; i++)
                {
                    EquipmentObject equipment = new EquipmentObject(reward.Id, equipPreLevel, EquipAttrProbCalculator.SelectIndexByWeight(_bossDetail.RewardEqRarity));
                    ItemManager.Instance.AddEquipment(equipment, true);
                    
                    // 添加到rewardItems列表
                    rewardEquipments.Add(equipment);
                }
            }
        }
        
        // The post level comes from the next chapter's boss config, capped at MAX_CHAPTER. On the
        // last chapter, the pre and post levels therefore come from the same entry.
        int equipPostLevel = LubanManager.Instance.GetChapterBossDetail(Math.Min(_bossDetail.IdChapter + 1, GlobalConfig.MAX_CHAPTER)).ChapLevel;
        
        // 创建奖励并发送到UI
        BattleReward battleReward = new BattleReward
        {
            MaterialRewards = rewardMaterials,
            EquipRewards = rewardEquipments,
            Mode = BATTLE_REWARD_DISPLAY_MODE.SingleUpgrade,
            EquipPreLevel = equipPreLevel,
            EquipPostLevel = equipPostLevel
        };
        
        PanelBattle panel = GetTeamPanelBattle(_showTeamIndex);
        panel?.SetBattleRewardUIExternal(battleReward);
    }

    private void HandleUnlockMap()
    {
        PlayerDataManager.Instance.HandleBossCompleteUnlock(_bossDetail.IdChapter);
    }

    /// <summary>
    /// Enemy ids are filled only on a win, so a loss reports an empty list. Slots with ids 0 or -1
    /// are still listed.
    /// </summary>
    private void RecordBossBattleEvent(bool isWin, BattleRecord record)
    {
        List<int> EnemyIds = new List<int>();
        if (isWin)
        {
            Team enemyTeamDetail = _bossDetail.EnemyTeam[_enemyTeamNum];
            EnemyDetail enemyInfo = LubanManager.Instance.GetEnemyDetail(enemyTeamDetail.Id);
            EnemyIds.Add(enemyInfo.Enemy1ID);
            EnemyIds.Add(enemyInfo.Enemy2ID);
            EnemyIds.Add(enemyInfo.Enemy3ID);
            EnemyIds.Add(enemyInfo.Enemy4ID);
        }

        // An out-of-range own index is logged and clamped to the last team. This also changes
        // _ownTeamNum for later steps, not just for this event.
        if (_ownTeamNum >= _currentTeamIds.Count || _ownTeamNum < 0)
        {
            Debug.LogError($"Own Team num error: {_ownTeamNum} {record.ToString()}");
            _ownTeamNum = _currentTeamIds.Count - 1;
        }

        // 触发战斗结束事件
        EventManager.Instance.InvokeEvent(EventType.OnStageCompleted, new Dictionary<string, object>
        {
            { "IsWin", isWin },
            { "Stage", _bossDetail.IdChapter },
            { "IsBoss", true },
            { "StageIndex", _enemyTeamNum },
            { "EnemyId", EnemyIds },
            { "Record", record },
            { "TeamIndex", _currentTeamIds[_ownTeamNum] },
        });
    }

    /// <summary>
    /// _chapterDetail and _currentEnemyTeam are not cleared here. SetData replaces both right after
    /// calling this.
    /// </summary>
    private void Reset()
    {
        ResetProgress();

        _showTeamIndex = -1;
        _bossDetail = null;
        _currentTeamIds.Clear();
        _ownTeamNum = 0;
        _enemyTeamNum = 0;
        _maxTeamNum = 0;
        _hasPlayedLastEnemyDialog = false;
        _isForceEnd = false;
    }

    /// <summary>
    /// Every team listed for the run gets the full amount, including teams that lost. Teams or
    /// fighters that cannot be found are skipped.
    /// </summary>
    private void AddExpToTeams(long exp)
    {
        foreach (int teamId in _currentTeamIds)
        {
            var teamMembers = FighterManager.Instance.GetTeam(teamId.ToString())?.TeamMembersId;
            if (teamMembers != null)
            {
                foreach (string memberId in teamMembers)
                {
                    FighterObject fighter = FighterManager.Instance.GetFighter(memberId);
                    fighter?.AddExperience(exp);
                }
            }
        }
    }

    /// <summary>
    /// The team must exist, because its member list is read without a null check. Unknown member
    /// ids are left out.
    /// </summary>
    private List<FighterObject> GetTeamFighters(int teamNum)
    {
        List<FighterObject> fightersTeam = new List<FighterObject>();
        
        FighterTeam team = FighterManager.Instance.GetTeam(teamNum.ToString());
        
        foreach (string fighterId in team.TeamMembersId)
        {
            FighterObject fighter = FighterManager.Instance.GetFighter(fighterId);
            if (fighter != null)
            {
                fightersTeam.Add(fighter);
            }
        }

        return fightersTeam;
    }

    private void UpdateFighterObjects(List<FighterEntity> fighterEntities = null, List<FighterEntity> enemyEntities = null)
    {
        // 更新己方英雄状态
        if (fighterEntities != null)
        {
            foreach (FighterEntity fighter in fighterEntities)
            {
                FighterObject fighterObj = _curFighterTeams.Find(x => x.id == fighter.Id);
                if (fighterObj != null)
                {
                    // The buff count is read before the state copy. Any buffs left after a fight
                    // are only logged, not removed.
                    int buffCount = fighter.GetActiveBuffCount();
                    fighterObj.Health = fighter.Health;
                    fighterObj.Mana = fighter.Mana;
                    fighterObj.isDead = fighter.IsDead();
                    
                    if (buffCount > 0)
                    {
                        Debug.LogWarning($"[BossStageManager] Fighter {fighter.Id} has {buffCount} active buffs after battle!");
                    }
                }
            }
        }
        
        // 更新敌方英雄状态
        if (enemyEntities != null)
        {
            foreach (FighterEntity enemy in enemyEntities)
            {
                // Enemies are matched by id within the current wave. Entities with no match are
                // ignored.
                FighterObject enemyObj = _currentEnemyTeam.Find(x => x.id == enemy.Id);
                if (enemyObj != null)
                {
                    enemyObj.Health = enemy.Health;
                    enemyObj.Mana = enemy.Mana;
                    enemyObj.isDead = enemy.IsDead();
                }
            }
        }
    }

    /// <summary>
    /// Sends an empty reward set to the panel found via GetTeamPanelBattle with the current own
    /// team id. This clears the previous wave's reward display.
    /// </summary>
    private void ClearRewardUI()
    {
        BattleReward battleReward = new BattleReward 
        {
            MaterialRewards = new Dictionary<int, double>(),
            EquipRewards = new List<EquipmentObject>()
        };
        
        PanelBattle panel = GetTeamPanelBattle(_currentTeamIds[_ownTeamNum]);
        panel?.SetBattleRewardUIExternal(battleReward);
    }

    /// <summary>
    /// Returns 0 when no boss config is loaded, for example before SetData or after Reset.
    /// </summary>
    public int GetCurrentBattleChapter()
    {
        if (_bossDetail != null)
        {
            return _bossDetail.IdChapter;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Fires the pause dialog check once, right before the last wave's fight, and the flag stops
    /// repeats after own-team losses on that wave.
    /// </summary>
    public override void PreBattleStart()
    {
        if (
            _enemyTeamNum == (_maxTeamNum - 1) && 
            !_hasPlayedLastEnemyDialog
            )
        {
            _hasPlayedLastEnemyDialog = true;
            PauseDialogManager.Instance.CheckPauseDialogBattle(_bossDetail.IdChapter, _showTeamIndex);
        }
    }
}
