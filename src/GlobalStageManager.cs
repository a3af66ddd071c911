/*
 * Coordinates battles for three display slots, indexed 0 to 2, each running at most one stage of
 * type Normal, Boss, Hell, Tower or Pvp at a time. EnterStage and EnterPvpStage end whatever the
 * slot or any slot sharing a team was running, record the slot's type and teams, and start an
 * async sequence: spawn, UI, start animation, then CombatManager.StartGame. BattleEnded starts a
 * coroutine that plays the result screens and then restarts, advances or stops the stage. Each
 * slot's cancellation source, coroutine handles and flags are reset together so stale async work
 * stops. Normal, Boss and Hell battles are mirrored into PlayerData.ActiveBattles so they can be
 * resumed from a save.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

public class GlobalStageManager : MonoBehaviour
{
    /// <summary>
    /// One manager of each type per slot. Reset replaces all five for a slot with new instances, so
    /// references to them must not be held across a reset.
    /// </summary>
    private Dictionary<int, NormalStageManager> _normals = new Dictionary<int, NormalStageManager>();
    private Dictionary<int, BossStageManager> _bosses = new Dictionary<int, BossStageManager>();
    private Dictionary<int, HellStageManager> _hells = new Dictionary<int, HellStageManager>();
    private Dictionary<int, TowerManager> _towers = new Dictionary<int, TowerManager>();
    private Dictionary<int, PvpManager> _pvps = new Dictionary<int, PvpManager>();

    /// <summary>
    /// One source per slot. Every entry, battle end and reset cancels, disposes and replaces it, so
    /// a token taken earlier reports cancellation once the slot has moved on.
    /// </summary>
    private Dictionary<int, CancellationTokenSource> _ctsPool = new Dictionary<int, CancellationTokenSource>();

    /// <summary>
    /// Handles are kept so Reset, EnterStage and BattleEnded can stop an older result flow before
    /// starting a new one.
    /// </summary>
    private Dictionary<int, Coroutine> _endingCoroutines = new Dictionary<int, Coroutine>();
    private Dictionary<int, Coroutine> _battleResultCoroutines = new Dictionary<int, Coroutine>();

    /// <summary>
    /// StageManagerType.None marks an idle slot; most methods skip or return early for such slots.
    /// </summary>
    private Dictionary<int, StageManagerType> _curTypes = new Dictionary<int, StageManagerType>();
    /// <summary>
    /// Set during entry and cleared after StartGame in BeganStage; EnterStage uses it to reject
    /// repeated entry requests for the same slot.
    /// </summary>
    private Dictionary<int, bool> _isEnteringStages = new Dictionary<int, bool>();
    private Dictionary<int, bool> _isExitingStages = new Dictionary<int, bool>();
    /// <summary>
    /// Every slot's value is set to 0 in Awake, and BeganStage passes it to the manager's
    /// SetCallIndex.
    /// </summary>
    private Dictionary<int, int> _stageCallIndexMap = new Dictionary<int, int>();
    /// <summary>
    /// Team numbers fighting in each slot; ResetTeamStates and the overlap checks read it, and the
    /// entry methods replace it with a copy of the caller's list.
    /// </summary>
    private Dictionary<int, List<int>> _battleTeamNumsMap = new Dictionary<int, List<int>>();

    private int _stageCallIndex;

    private static GlobalStageManager _instance;
    public static GlobalStageManager Instance
    {
        get
        {
            // Lazily creates a host GameObject on first access when no instance exists yet.
            if (_instance == null)
            {
                GameObject gameObject = new GameObject("GlobalStageManager");
                // AddComponent on a new active object runs Awake during the call, so every
                // dictionary is filled before the instance is returned.
                _instance = gameObject.AddComponent<GlobalStageManager>();
            }
            return _instance;
        }
    }


    private void Awake()
    {
        // Only keys 0, 1 and 2 are created, so any other slot index makes the dictionary indexers
        // used throughout this class throw KeyNotFoundException.
        for (int i = 0; i < 3; i++)
        {
            _normals[i] = new NormalStageManager();
            _bosses[i] = new BossStageManager();
            _hells[i] = new HellStageManager();
            _towers[i] = new TowerManager();
            _pvps[i] = new PvpManager();
            _ctsPool[i] = new CancellationTokenSource();
            _curTypes[i] = StageManagerType.None;
            _isEnteringStages[i] = false;
            _isExitingStages[i] = false;
            _battleTeamNumsMap[i] = new List<int>();
            _stageCallIndexMap[i] = 0;
        }
    }
    public BaseStageManager GetStageManager(int showTeamIndex, StageManagerType stageManagerType)
    {
        // None, or any unlisted type, maps to null, so callers that dereference the result must
        // pass one of the five battle types.
        return stageManagerType switch
        {
            StageManagerType.Normal => _normals[showTeamIndex],
            StageManagerType.Boss => _bosses[showTeamIndex],
            StageManagerType.Tower => _towers[showTeamIndex],
            StageManagerType.Hell => _hells[showTeamIndex],
            StageManagerType.Pvp => _pvps[showTeamIndex],
            _ => null,
        };
    }
    //恢复默认
    public void Reset(int showTeamIndex)
    {
        // Cancelling first ends BeganStage or StartPvpBattle at their next cancellation check
        // before the slot's state is wiped.
        _ctsPool[showTeamIndex]?.Cancel();
        _ctsPool[showTeamIndex]?.Dispose();
        _ctsPool[showTeamIndex] = new CancellationTokenSource();

        // ContainsKey guards the first reset, because these two maps get no entries in Awake.
        if (_endingCoroutines.ContainsKey(showTeamIndex) && _endingCoroutines[showTeamIndex] != null)
        {
            StopCoroutine(_endingCoroutines[showTeamIndex]);
            _endingCoroutines[showTeamIndex] = null;
        }

        if (_battleResultCoroutines.ContainsKey(showTeamIndex) && _battleResultCoroutines[showTeamIndex] != null)
        {
            StopCoroutine(_battleResultCoroutines[showTeamIndex]);
            _battleResultCoroutines[showTeamIndex] = null;
        }

        _curTypes[showTeamIndex] = StageManagerType.None;
        _isEnteringStages[showTeamIndex] = false;
        _isExitingStages[showTeamIndex] = false;
        // The list is emptied without setting its teams back to Idle; callers that need that run
        // ResetTeamStates before Reset.
        _battleTeamNumsMap[showTeamIndex].Clear();

        // New instances discard any per-stage data, such as tower auto-battle, held by the old
        // managers.
        _normals[showTeamIndex] = new NormalStageManager();
        _bosses[showTeamIndex] = new BossStageManager();
        _hells[showTeamIndex] = new HellStageManager();
        _towers[showTeamIndex] = new TowerManager();
        _pvps[showTeamIndex] = new PvpManager();
        // Removes this slot's saved entry, so a reset slot is not resumed from a save.
        ClearActiveBattleFromPlayerData(showTeamIndex);

        SpawnFighterManager.Instance.ClearActiveFighters(showTeamIndex);
    }

    public void ResetAll()
    {
        // Runs for all three slots, recalling explore teams and freeing battle teams before the
        // slot itself is cleared.
        for (int i = 0; i < 3; i++)
        {
            ExploreManager.Instance.ForceRecallTeamsByShowTeamIndex(i);
            // Must precede Reset, because Reset empties the team list that this method walks.
            ResetTeamStates(i);
            Reset(i);
        }
    }
    /// <summary>
    /// 重置单个 showTeam 的 TeamState
    /// </summary>
    private void ResetTeamStates(int showTeamIndex)
    {
        // Teams are looked up by their number as a string; numbers with no matching team are
        // skipped.
        foreach (var teamNum in _battleTeamNumsMap[showTeamIndex])
        {
            var team = FighterManager.Instance.GetTeam(teamNum.ToString());
            if (team != null)
            {
                team.State = TeamState.Idle;
                team.ShowTeamIndex = -1;
            }
        }
        _battleTeamNumsMap[showTeamIndex].Clear();
    }

    /// <summary>
    /// PvP 专用：挑战队数据由调用方直接传入，不依赖 FighterManager 全局存储
    /// </summary>
    public void EnterPvpStage(int showTeamIndex, List<int> teamIds, List<FighterTeam> challengeTeams, List<FighterObject> challengeFighters, List<EquipmentObject> challengeEquipments)
    {
        // Gives the new battle a fresh token; Reset may replace it again below.
        _ctsPool[showTeamIndex]?.Cancel();
        _ctsPool[showTeamIndex]?.Dispose();
        _ctsPool[showTeamIndex] = new CancellationTokenSource();

        // PvP 不复用多数情况的 EnterStage，避免把极影切成 Tower / Boss 页面
        ForceEndOtherShowTeamIfTeamInBattle(teamIds, showTeamIndex);
        // Ends this slot's current battle, including an earlier Pvp battle, before the new
        // challenge data is loaded.
        if (_curTypes[showTeamIndex] != StageManagerType.None)
        {
            ForceEndSelectShowTeam(showTeamIndex);
        }

        // Fetched after the force-end because Reset puts a new PvpManager into the slot.
        PvpManager pvp = _pvps[showTeamIndex];
        pvp.SetChallengeData(challengeTeams, challengeFighters, challengeEquipments);
        // Stage index is always 0 here. Pvp neither sets the entering flag nor writes a save
        // entry.
        pvp.SetData(showTeamIndex, 0, teamIds);

        _curTypes[showTeamIndex] = StageManagerType.Pvp;
        // Copied so later changes to the caller's list do not alter the slot's team set.
        _battleTeamNumsMap[showTeamIndex] = new List<int>(teamIds);

        foreach (int teamNum in _battleTeamNumsMap[showTeamIndex])
        {
            var team = FighterManager.Instance.GetTeam(teamNum.ToString());
            if (team != null)
            {
                team.State = TeamState.Battle;
                team.ShowTeamIndex = showTeamIndex;
            }
        }

        // Read after any Reset above, so it belongs to the source currently stored for this slot.
        CancellationToken token = _ctsPool[showTeamIndex].Token;
        PanelBattle panelBattle = UIManager.Instance.GetMainMenuController().GetPanelBattle(showTeamIndex);
        if (panelBattle != null)
        {
            panelBattle.gameObject.SetActive(true);
            panelBattle.SetStageType(StageManagerType.Pvp);
        }

        EventManager.Instance.InvokeEvent(EventType.RefreshBattleState);
        EventManager.Instance.InvokeEvent(EventType.RefreshTeam);

        // The token can only be cancelled here if code run since it was taken, such as the panel
        // setup or the event handlers, ended or reset this slot.
        if (token.IsCancellationRequested) return;

        StartPvpBattle(pvp, showTeamIndex, token);
    }

    /// <summary>
    /// Async void, so every exception is caught here; cancellation is only checked after the start
    /// animation finishes, because that await has no cancellation attached.
    /// </summary>
    private async void StartPvpBattle(PvpManager pvp, int showTeamIndex, CancellationToken token)
    {
        try
        {
            pvp.SpawnFighters();
            pvp.SetUIInfo();
            await pvp.PlayStartAnim();

            if (token.IsCancellationRequested) return;

            CombatManager.Instance.StartGame(showTeamIndex);
        }
        catch (System.OperationCanceledException)
        {
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Enter sequence: evict other slots sharing a team, mark entering, replace the token, end this
    /// slot's old battle unless a tower auto-run is advancing, stop result coroutines, record type
    /// and teams, then set up the manager, save and start BeganStage without awaiting it.
    /// </summary>
    public void EnterStage(int showTeamIndex, StageManagerType stageManagerType, int stageIndex, List<int> teamNum)
    {
        // Demo 模式锁定远征
        if (GlobalConfig.IsDemo && stageManagerType == StageManagerType.Tower)
        {
            return;
        }

        // 校验 TowerDetail 是否存在
        if (stageManagerType == StageManagerType.Tower)
        {
            // An unknown tower level returns before any slot state has changed.
            var detail = LubanManager.Instance.GetTowerDetail(stageIndex);
            if (detail == null)
            {
                Debug.LogError($"Tower level {stageIndex} 不存在，无法进入战斗！");
                return;
            }
        }

        // 重复点击保护：如果正在进入战斗，忽略新的进入请求
        if (_isEnteringStages[showTeamIndex])
        {
            // Boss/Hell 结束后可能调用 EnterStage 开始下一轮
            // 下一轮开始时原 Boss 应该已经标记清理
            if (_curTypes[showTeamIndex] == StageManagerType.Boss)
            {
            }
            else
            {
                // While entering, only a slot whose current type is Boss lets a new request
                // through; every other type is ignored.
                return;
            }
        }

        PanelBattle currentPanelBattle = UIManager.Instance.GetMainMenuController()?.GetPanelBattle(showTeamIndex);
        // Stops any result or post-battle UI still running on this slot's panel before new battle
        // UI starts.
        currentPanelBattle?.CancelPostBattleUiFlow();
        // Any other slot that uses one of these teams is fully ended, so a team never fights in
        // two slots.
        ForceEndOtherShowTeamIfTeamInBattle(teamNum, showTeamIndex);

        _isEnteringStages[showTeamIndex] = true;

        _ctsPool[showTeamIndex]?.Cancel();
        _ctsPool[showTeamIndex]?.Dispose();
        _ctsPool[showTeamIndex] = new CancellationTokenSource();
        // Clears CombatManager's force-ended mark for this slot so the new battle is not treated
        // as already ended.
        CombatManager.Instance.ResetForceEnded(showTeamIndex);

        // Tower 自动挑战继续下一级时，保留阶段状态避免闪烁
        bool isTowerAutoBattleSameStage = stageManagerType == StageManagerType.Tower &&
            _curTypes[showTeamIndex] == StageManagerType.Tower &&
            _towers[showTeamIndex] != null &&
            _towers[showTeamIndex].GetCurrentBattleChapter() != stageIndex &&
            _towers[showTeamIndex].IsAutoBattle;

        // The tower flag is true only when a Tower slot in auto-battle moves to a different level,
        // for example from 7 to 8; then the old stage is not ended. Re-entering level 7 gives
        // false and ends the slot, as does any other type change. Reset here also clears the
        // entering flag set above.
        if (_curTypes[showTeamIndex] != StageManagerType.None && !isTowerAutoBattleSameStage)
        {
            ResetTeamStates(showTeamIndex);
            ForceEndSelectShowTeam(showTeamIndex);
        }


        // Stops a running BattleEndedCoroutine and its result coroutine so they cannot act on the
        // new stage.
        if (_endingCoroutines.ContainsKey(showTeamIndex) && _endingCoroutines[showTeamIndex] != null)
        {
            StopCoroutine(_endingCoroutines[showTeamIndex]);
            _endingCoroutines[showTeamIndex] = null;
        }

        if (_battleResultCoroutines.ContainsKey(showTeamIndex) && _battleResultCoroutines[showTeamIndex] != null)
        {
            StopCoroutine(_battleResultCoroutines[showTeamIndex]);
            _battleResultCoroutines[showTeamIndex] = null;
        }

        _curTypes[showTeamIndex] = stageManagerType;
        _battleTeamNumsMap[showTeamIndex] = new List<int>(teamNum);

        // Teams are marked Battle and bound to this slot; ResetTeamStates reverses this later.
        foreach (int teamNumber in _battleTeamNumsMap[showTeamIndex])
        {
            var team = FighterManager.Instance.GetTeam(teamNumber.ToString());
            if (team != null)
            {
                team.State = TeamState.Battle;
                team.ShowTeamIndex = showTeamIndex;
            }
        }

        // Needs a non-None type, since GetStageManager returns null for None.
        GetStageManager(showTeamIndex, stageManagerType).SetData(showTeamIndex, stageIndex, teamNum);
        EventManager.Instance.InvokeEvent(EventType.RefreshBattleState);
        EventManager.Instance.InvokeEvent(EventType.ClearLootWindow);
        // Only Normal, Boss and Hell are written; this replaces any earlier save entry for the
        // slot.
        MirrorActiveBattleToPlayerData(showTeamIndex, stageManagerType, stageIndex, teamNum);


        // Run without awaiting; if cancelled, it stops at its next check and leaves the entering
        // flag set.
        BeganStage(showTeamIndex, _ctsPool[showTeamIndex].Token).Forget();
    }

    private async UniTask BeganStage(int showTeamIndex, CancellationToken cancellationToken)
    {
        // The manager is chosen from the slot's current type when this runs, so a restart through
        // BattleEndedCoroutine reuses the same manager.
        BaseStageManager manager = GetStageManager(showTeamIndex, _curTypes[showTeamIndex]);

        // Boss/Hell 重新开始时必须先彻底清空旧怪
        SpawnFighterManager.Instance.ClearActiveFighters(showTeamIndex);

        // Checks between steps stop a superseded entry by throwing OperationCanceledException, so
        // no half-built stage reaches StartGame.
        cancellationToken.ThrowIfCancellationRequested();

        // Always passes 0 here, since each slot's value is only ever set in Awake.
        manager.SetCallIndex(_stageCallIndexMap[showTeamIndex]);
        manager.SpawnFighters();

        cancellationToken.ThrowIfCancellationRequested();

        manager.SetUIInfo();
        manager.SetDropItem();

        cancellationToken.ThrowIfCancellationRequested();

        // AttachExternalCancellation makes the await end as soon as the token is cancelled, even
        // if the animation itself keeps running.
        await manager.PlayStartAnim().AttachExternalCancellation(cancellationToken);

        cancellationToken.ThrowIfCancellationRequested();

        manager.PreBattleStart();
        CombatManager.Instance.StartGame(showTeamIndex);

        // Reached only after StartGame succeeds; this is the only async path that clears the flag.
        _isEnteringStages[showTeamIndex] = false;

        EventManager.Instance.InvokeEvent(EventType.StartBattle);
    }

    public void BattleEnded(BattleResult result, BattleRecord record, int teamIndex, int showTeamIndex)
    {

        // The exiting flag is set before the idle check below.
        _isExitingStages[showTeamIndex] = true;
        // An idle slot has nothing to finish, so no result flow starts.
        if (!_curTypes.ContainsKey(showTeamIndex) || _curTypes[showTeamIndex] == StageManagerType.None)
        {
            return;
        }

        // Cancelling stops any BeganStage or result playback still using the old token; the result
        // flow below uses the new one.
        _ctsPool[showTeamIndex]?.Cancel();
        _ctsPool[showTeamIndex]?.Dispose();
        _ctsPool[showTeamIndex] = new CancellationTokenSource();

        if (_endingCoroutines.TryGetValue(showTeamIndex, out var endingCoroutine) && _endingCoroutines[showTeamIndex] != null)
        {
            StopCoroutine(endingCoroutine);
            _endingCoroutines[showTeamIndex] = null;
        }

        if (_battleResultCoroutines.TryGetValue(showTeamIndex, out var battleResultCoroutine) && _battleResultCoroutines[showTeamIndex] != null)
        {
            StopCoroutine(battleResultCoroutine);
            _battleResultCoroutines[showTeamIndex] = null;
        }

        // The handle is saved so a later Reset or EnterStage can stop this flow.
        var coroutine = StartCoroutine(BattleEndedCoroutine(result, record, teamIndex, showTeamIndex));
        _endingCoroutines[showTeamIndex] = coroutine;
    }

    public IEnumerator BattleEndedCoroutine(BattleResult result, BattleRecord record, int teamIndex, int showTeamIndex)
    {
        if (_curTypes[showTeamIndex] == StageManagerType.None)
        {
            yield return null; ;
        }

        // Taken after the idle check; GetStageManager returns null if the slot is None.
        BaseStageManager manager = GetStageManager(showTeamIndex, _curTypes[showTeamIndex]);

        // Panel is looked up by teamIndex, while every other lookup in this coroutine uses
        // showTeamIndex.
        UIManager.Instance.GetMainMenuController().GetPanelBattle(teamIndex)?.OnBattleEndExternal(result.Win);

        // Battle data is processed before any result UI, then a 500 ms pause precedes the result
        // screen.
        manager.ProcessBattleData(result, record);
        yield return UniTask.Delay(500).ToCoroutine();
        // Stored in the result map so Reset or a new entry can stop it; the token is this slot's
        // current one, so a later replacement cancels playback.
        _battleResultCoroutines[showTeamIndex] = StartCoroutine(manager.PlayBattleResult(result, record, _ctsPool[showTeamIndex].Token).ToCoroutine());
        yield return _battleResultCoroutines[showTeamIndex];
        // Cleared once the main result screen ends, before the post-battle screen runs.
        _isExitingStages[showTeamIndex] = false;
        yield return UniTask.Delay(100).ToCoroutine();
        _battleResultCoroutines[showTeamIndex] = StartCoroutine(manager.PlayPostBattleResult(result, record, _ctsPool[showTeamIndex].Token).ToCoroutine());
        yield return _battleResultCoroutines[showTeamIndex];
        EventManager.Instance.InvokeEvent(EventType.RefreshBattleState);
        // 处理继续挑战/跳层逻辑
        var continueStatus = manager.GetContinueBattle();
        // GetContinueBattle decides between restarting, advancing a tower level, or stopping.
        if (continueStatus == ContinueBattleStatus.Continue)
        {
            // Set before the restart so EnterStage requests made during it are filtered by the
            // entering guard.
            _isEnteringStages[showTeamIndex] = true;
            // Boss/Hell 是同 stage 重开，保留原有行为（先清空旧怪再生成新怪）
            yield return BeganStage(showTeamIndex, _ctsPool[showTeamIndex].Token).ToCoroutine();
        }
        else if (continueStatus == ContinueBattleStatus.AutoNextLevel)
        {
            // Tower 自动挑战跳转下一层 - 不清空，直接进入新关卡
            int currentChapter = GetCurrentBattleChapter(showTeamIndex);
            int totalLevels = LubanManager.Instance.GetAllTowerDetail().Count;
            // Example: at level 10 of 10 tower levels, next is 11, which exceeds the total, so
            // auto-battle stops; at level 9, next is 10 and play continues.
            int nextChapter = currentChapter + 1;

            // 检查是否已超出最高层级
            if (nextChapter > totalLevels)
            {
                // 超过最高层级，停止自动挑战
                Debug.Log($"Tower 已达最高层 {totalLevels}，停止自动战斗");
                UIManager.Instance.GetMainMenuController().GetPanelBattle(teamIndex)?.ResetCharCom();
                _towers[showTeamIndex].ClearAutoBattle();
                yield break;
            }

            // A copy is passed because EnterStage can clear the slot's current list through
            // ResetTeamStates and then store its argument as the new list.
            List<int> autoBattleTeams = new List<int>(_battleTeamNumsMap[showTeamIndex]);
            // Cleared so the entering guard in EnterStage, which only lets Boss through, does not
            // drop this request.
            _isEnteringStages[showTeamIndex] = false;
            EnterStage(showTeamIndex, StageManagerType.Tower, nextChapter, autoBattleTeams);
            // Applies to whichever tower manager the slot holds after EnterStage, which is a new
            // instance if EnterStage reset the slot.
            _towers[showTeamIndex].SetAutoBattle(true);
        }
        else
        {
            // No continuation, so the panel's character display is reset and a tower auto-run is
            // cleared.
            UIManager.Instance.GetMainMenuController().GetPanelBattle(teamIndex)?.ResetCharCom();
            if (_curTypes[showTeamIndex] == StageManagerType.Tower)
            {
                _towers[showTeamIndex].ClearAutoBattle();
            }
        }
    }
    public List<int> GetCurrentBattleChapters()
    {
        // Always three entries, one per slot in order 0 to 2; idle slots give 0.
        List<int> chapters = new List<int>();
        chapters.Add(GetCurrentBattleChapter(0));
        chapters.Add(GetCurrentBattleChapter(1));
        chapters.Add(GetCurrentBattleChapter(2));
        return chapters;
    }
    public List<int> GetBattleTeamNums(int showTeamIndex)
    {
        // Returns a copy, so callers cannot change the slot's team set; unknown or null entries
        // give an empty list.
        if (_battleTeamNumsMap.TryGetValue(showTeamIndex, out var teams) && teams != null)
        {
            return new List<int>(teams);
        }
        return new List<int>();
    }

    public int GetCurrentBattleChapter(int showTeamIndex)
    {
        // Throws for slot indexes outside 0 to 2; None returns 0.
        StageManagerType stageManagerType = _curTypes[showTeamIndex];

        if (stageManagerType == StageManagerType.Normal)
        {
            return _normals[showTeamIndex].GetCurrentBattleChapter();
        }
        else if (stageManagerType == StageManagerType.Boss)
        {
            return _bosses[showTeamIndex].GetCurrentBattleChapter();
        }
        else if (stageManagerType == StageManagerType.Hell)
        {
            return _hells[showTeamIndex].GetCurrentBattleChapter();
        }
        else if (stageManagerType == StageManagerType.Tower)
        {
            return _towers[showTeamIndex].GetCurrentBattleChapter();
        }
        else if (stageManagerType == StageManagerType.Pvp)
        {
            return _pvps[showTeamIndex].GetCurrentBattleChapter();
        }

        return 0;
    }
    public List<StageManagerType> GetCurrentStageTypes()
    {
        // One entry per slot, read straight from the dictionary's values.
        return _curTypes.Values.ToList();
    }

    public StageManagerType GetCurrentStageType(int showTeamIndex)
    {
        return _curTypes[showTeamIndex];
    }

    /// <summary>
    /// 获取当前远征阶段
    /// </summary>
    /// <param name="showTeamIndex">小队组索引</param>
    /// <returns>远征阶段，0=未进入</returns>
    public int GetCurrentTowerLevel(int showTeamIndex)
    {
        if (_curTypes[showTeamIndex] == StageManagerType.Tower)
        {
            return _towers[showTeamIndex].GetCurrentBattleChapter();
        }
        return 0;
    }

    /// <summary>
    /// Save entries win when PlayerData has any; otherwise resume data is built from the live
    /// slots.
    /// </summary>
    public List<BattleResumeSaveData> GetBattleResumeSaveData()
    {
        List<BattleResumeSaveData> resumeDatas = new List<BattleResumeSaveData>();

        PlayerData playerData = PlayerDataManager.Instance?.PlayerData;
        if (playerData != null && playerData.ActiveBattles != null && playerData.ActiveBattles.Count > 0)
        {
            foreach (ActiveBattleSaveData activeBattle in playerData.ActiveBattles)
            {
                // Entries with an out-of-range slot, no teams, an unsaved stage type or a stage
                // index below 1 are skipped.
                if (activeBattle == null || activeBattle.ShowTeamIndex < 0 || activeBattle.ShowTeamIndex >= 3)
                {
                    continue;
                }

                if (activeBattle.TeamIndices == null || activeBattle.TeamIndices.Count == 0)
                {
                    continue;
                }

                if (!IsSupportedPersistentStageType((StageManagerType)activeBattle.StageType))
                {
                    continue;
                }

                if (activeBattle.StageIndex <= 0)
                {
                    continue;
                }

                resumeDatas.Add(new BattleResumeSaveData
                {
                    ShowTeamIndex = activeBattle.ShowTeamIndex,
                    StageType = (StageManagerType)activeBattle.StageType,
                    StageIndex = activeBattle.StageIndex,
                    TeamIndices = new List<int>(activeBattle.TeamIndices),
                });
            }
            // Returns here even if every saved entry was filtered out, so the live slots are not
            // used as a fallback in that case.
            return resumeDatas;
        }

        // Runtime fallback, used when no save entries exist or PlayerData is unavailable.
        for (int showTeamIndex = 0; showTeamIndex < 3; showTeamIndex++)
        {
            if (TryCreateBattleResumeData(showTeamIndex, out BattleResumeSaveData resumeData))
            {
                resumeDatas.Add(resumeData);
            }
        }

        return resumeDatas;
    }

    private void MirrorActiveBattleToPlayerData(int showTeamIndex, StageManagerType stageManagerType, int stageIndex, List<int> teamIndices)
    {
        // Tower and Pvp battles are never written to the save.
        if (!IsSupportedPersistentStageType(stageManagerType))
        {
            return;
        }

        PlayerData playerData = PlayerDataManager.Instance?.PlayerData;
        if (playerData == null)
        {
            return;
        }

        if (playerData.ActiveBattles == null)
        {
            playerData.ActiveBattles = new List<ActiveBattleSaveData>();
        }

        // Walks backwards so RemoveAt does not skip the entry after a removed one; afterwards the
        // slot has at most one entry.
        for (int i = playerData.ActiveBattles.Count - 1; i >= 0; i--)
        {
            if (playerData.ActiveBattles[i] != null && playerData.ActiveBattles[i].ShowTeamIndex == showTeamIndex)
            {
                playerData.ActiveBattles.RemoveAt(i);
            }
        }

        playerData.ActiveBattles.Add(new ActiveBattleSaveData
        {
            ShowTeamIndex = showTeamIndex,
            StageType = (int)stageManagerType,
            StageIndex = stageIndex,
            TeamIndices = teamIndices != null ? new List<int>(teamIndices) : new List<int>(),
        });
    }

    private void ClearActiveBattleFromPlayerData(int showTeamIndex)
    {
        // Missing PlayerData or an absent list leaves nothing to remove.
        PlayerData playerData = PlayerDataManager.Instance?.PlayerData;
        if (playerData == null || playerData.ActiveBattles == null)
        {
            return;
        }

        for (int i = playerData.ActiveBattles.Count - 1; i >= 0; i--)
        {
            if (playerData.ActiveBattles[i] != null && playerData.ActiveBattles[i].ShowTeamIndex == showTeamIndex)
            {
                playerData.ActiveBattles.RemoveAt(i);
            }
        }
    }

    public List<BattleResumeSaveData> GetPlayerDataActiveBattlesAsResume()
    {
        // Uses the same filters as GetBattleResumeSaveData but never falls back to the live slots,
        // so it can be empty while battles are running.
        List<BattleResumeSaveData> resumeDatas = new List<BattleResumeSaveData>();

        PlayerData playerData = PlayerDataManager.Instance?.PlayerData;
        if (playerData == null || playerData.ActiveBattles == null)
        {
            return resumeDatas;
        }

        foreach (ActiveBattleSaveData activeBattle in playerData.ActiveBattles)
        {
            if (activeBattle == null || activeBattle.ShowTeamIndex < 0 || activeBattle.ShowTeamIndex >= 3)
            {
                continue;
            }

            if (activeBattle.TeamIndices == null || activeBattle.TeamIndices.Count == 0)
            {
                continue;
            }

            if (!IsSupportedPersistentStageType((StageManagerType)activeBattle.StageType))
            {
                continue;
            }

            if (activeBattle.StageIndex <= 0)
            {
                continue;
            }

            resumeDatas.Add(new BattleResumeSaveData
            {
                ShowTeamIndex = activeBattle.ShowTeamIndex,
                StageType = (StageManagerType)activeBattle.StageType,
                StageIndex = activeBattle.StageIndex,
                TeamIndices = new List<int>(activeBattle.TeamIndices),
            });
        }

        return resumeDatas;
    }

    public void RestoreBattleResumeData(List<BattleResumeSaveData> resumeDatas)
    {
        // Null or empty input returns without resetting, so running battles are kept.
        if (resumeDatas == null || resumeDatas.Count == 0)
        {
            return;
        }

        // 存档恢复路径统一走 ResetAll，再按 ShowTeam 顺序重进战斗，避免沿用当前运行时的旧阶段状态
        ResetAll();

        // Entries are entered in slot order; OrderBy is stable, so two entries for one slot keep
        // their input order and the later one ends the earlier.
        foreach (BattleResumeSaveData resumeData in resumeDatas.OrderBy(data => data.ShowTeamIndex))
        {
            // Checked after the reset, so a slot whose entry fails validation stays idle.
            if (!IsValidResumeData(resumeData))
            {
                continue;
            }

            EnterStage(resumeData.ShowTeamIndex, resumeData.StageType, resumeData.StageIndex, new List<int>(resumeData.TeamIndices));
        }
    }

    private bool TryCreateBattleResumeData(int showTeamIndex, out BattleResumeSaveData resumeData)
    {
        resumeData = null;

        // Only live Normal, Boss and Hell slots with a chapter of at least 1 and a non-empty team
        // list produce resume data.
        StageManagerType stageType = _curTypes[showTeamIndex];
        if (!IsSupportedPersistentStageType(stageType))
        {
            return false;
        }

        int stageIndex = GetCurrentBattleChapter(showTeamIndex);
        if (stageIndex <= 0)
        {
            return false;
        }

        if (!_battleTeamNumsMap.TryGetValue(showTeamIndex, out List<int> battleTeamNums) || battleTeamNums == null || battleTeamNums.Count == 0)
        {
            return false;
        }

        resumeData = new BattleResumeSaveData
        {
            ShowTeamIndex = showTeamIndex,
            StageType = stageType,
            StageIndex = stageIndex,
            TeamIndices = new List<int>(battleTeamNums),
        };

        return true;
    }

    private bool IsValidResumeData(BattleResumeSaveData resumeData)
    {
        if (resumeData == null)
        {
            return false;
        }

        if (resumeData.ShowTeamIndex < 0 || resumeData.ShowTeamIndex >= 3)
        {
            return false;
        }

        if (!IsSupportedPersistentStageType(resumeData.StageType))
        {
            return false;
        }

        if (resumeData.StageIndex <= 0)
        {
            return false;
        }

        if (resumeData.TeamIndices == null || resumeData.TeamIndices.Count == 0)
        {
            return false;
        }

        // A boss or hell stage already recorded as complete is not resumed.
        if (resumeData.StageType == StageManagerType.Boss)
        {
            if (PlayerDataManager.Instance.GetStageBossCompleteState(resumeData.StageIndex))
            {
                return false;
            }
        }
        else if (resumeData.StageType == StageManagerType.Hell)
        {
            if (PlayerDataManager.Instance.GetStageHellCompleteState(resumeData.StageIndex))
            {
                return false;
            }
        }

        // Each distinct team must exist and have at least one non-empty member id; one failing
        // team rejects the whole entry.
        foreach (int teamIndex in resumeData.TeamIndices.Distinct())
        {
            FighterTeam team = FighterManager.Instance.GetTeam(teamIndex.ToString());
            if (team == null || team.TeamMembersId == null)
            {
                return false;
            }

            bool hasAvailableMember = team.TeamMembersId.Any(memberId => !string.IsNullOrEmpty(memberId));
            if (!hasAvailableMember)
            {
                return false;
            }
        }

        return true;
    }

    private bool IsSupportedPersistentStageType(StageManagerType stageType)
    {
        // The stage types whose battles are saved and can be resumed.
        return stageType == StageManagerType.Normal || stageType == StageManagerType.Boss || stageType == StageManagerType.Hell;
    }

    /// <summary>
    /// 获取指定 ShowTeam 的当前章节号（用于冲突检测）
    /// </summary>
    private int GetShowTeamChapter(int showTeamIndex)
    {
        // Tower and Pvp slots report 0 here, so chapter conflict checks only match Normal, Boss
        // and Hell.
        switch (_curTypes[showTeamIndex])
        {
            case StageManagerType.Normal: return _normals[showTeamIndex].GetCurrentBattleChapter();
            case StageManagerType.Boss: return _bosses[showTeamIndex].GetCurrentBattleChapter();
            case StageManagerType.Hell: return _hells[showTeamIndex].GetCurrentBattleChapter();
            default: return 0;
        }
    }

    /// <summary>
    /// 模拟强制其他激活 showTeam 后检查同章节冲突（用于强制进入前预判）
    /// </summary>
    public bool SimulateChapterConflictAfterForceEnd(int stageIndex, int enterShowTeam, List<int> enterTeamNums)
    {
        // Keeps only active slots that would survive the force-end, meaning those sharing no team
        // with the entering teams, together with their chapter; enterTeamNums must not be null.
        Dictionary<int, int> virtualChapters = new Dictionary<int, int>();
        for (int i = 0; i < 3; i++)
        {
            if (i == enterShowTeam) continue;
            if (_curTypes[i] == StageManagerType.None) continue;
            bool overlap = enterTeamNums.Any(t => _battleTeamNumsMap[i].Contains(t));
            if (!overlap)
            {
                virtualChapters[i] = GetShowTeamChapter(i);
            }
        }
        // Starts at 1 for the entering slot. Example: entering chapter 5 while slot 1 is on
        // chapter 5 with different teams gives 2, so false; if slot 1 shared a team it would be
        // ended instead, leaving 1, so true.
        int count = 1;
        foreach (int ch in virtualChapters.Values)
        {
            if (ch == stageIndex) count++;
        }
        // True means no conflict remains after the simulated force-end.
        return count <= 1;
    }

    /// <summary>
    /// 模拟强制其他 Tower 激活后检查 Tower 冲突
    /// </summary>
    public bool SimulateTowerConflictAfterForceEnd(int enterShowTeam, List<int> enterTeamNums)
    {
        // Counts other Tower slots that would survive because they share no team with the entering
        // teams.
        int virtualCount = 0;
        for (int i = 0; i < 3; i++)
        {
            if (i == enterShowTeam) continue;
            if (_curTypes[i] != StageManagerType.Tower) continue;
            bool overlap = enterTeamNums.Any(t => _battleTeamNumsMap[i].Contains(t));
            if (!overlap)
            {
                virtualCount++;
            }
        }
        // True only when no such Tower slot remains, keeping one tower battle at a time.
        return virtualCount + 1 <= 1;
    }

    /// <summary>
    /// 检查是否有其他 showTeam 正在同一章节战斗（Chapter 级别检测）
    /// </summary>
    public bool IsAnyTeamInChapterBattle(int chapter, int excludeShowTeam)
    {
        for (int i = 0; i < 3; i++)
        {
            // Any active slot counts, but Tower and Pvp report chapter 0, so they match only when
            // chapter is 0.
            if (i == excludeShowTeam) continue;
            if (_curTypes[i] != StageManagerType.None)
            {
                if (GetShowTeamChapter(i) == chapter) return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 基于队伍列表检查：如果任何一个 team 正在参与其他激活战斗，则强制结束该 showTeam
    /// </summary>
    private void ForceEndOtherShowTeamIfTeamInBattle(List<int> teamNums, int excludeShowTeam)
    {
        // Evicts every other active slot that shares a team; slots with no shared team keep
        // running.
        for (int j = 0; j < 3; j++)
        {
            if (j == excludeShowTeam) continue;
            if (_curTypes[j] == StageManagerType.None) continue;

            bool overlap = teamNums.Any(t => _battleTeamNumsMap[j].Contains(t));
            if (overlap)
            {
                // Team states are reset before Reset empties the slot's team list, then combat,
                // explore teams, spawned fighters and combat state are cleared.
                ResetTeamStates(j);
                CombatManager.Instance.ForceEndTeamByShowTeam(j);
                ExploreManager.Instance.ForceRecallTeamsByShowTeamIndex(j);
                Reset(j);
                _curTypes[j] = StageManagerType.None;
                _battleTeamNumsMap[j].Clear();
                SpawnFighterManager.Instance.ClearActiveFighters(j);
                CombatManager.Instance.ClearTeamBattleState(j);
            }
        }
    }

    /// <summary>
    /// Full stop for one slot: teams go Idle, combat is force-ended, explore teams recalled, and
    /// all slot state reset.
    /// </summary>
    public void ForceEndSelectShowTeam(int index)
    {
        ResetTeamStates(index);
        CombatManager.Instance.ForceEndTeamByShowTeam(index);
        ExploreManager.Instance.ForceRecallTeamsByShowTeamIndex(index);
        Reset(index);
        _curTypes[index] = StageManagerType.None;
        _battleTeamNumsMap[index].Clear();
        SpawnFighterManager.Instance.ClearActiveFighters(index);
        CombatManager.Instance.ClearTeamBattleState(index);
    }

    /// <summary>
    /// 强制结束其他 showTeam：
    /// 1. 已经占用同一章节的
    /// 2. 或者正在参与当前进入team的
    /// </summary>
    public void ForceEndOtherShowTeamsInSameChapter(int stageIndex, int enterShowTeam, List<int> enterTeamNums)
    {
        if (enterTeamNums == null)
        {
            // A null list is treated as empty, so only the chapter match can end a slot.
            enterTeamNums = new List<int>();
        }

        for (int i = 0; i < 3; i++)
        {
            if (i == enterShowTeam) continue;
            if (_curTypes[i] == StageManagerType.None) continue;

            bool hasCurrentTeamInOtherShowTeam = enterTeamNums.Any(t => _battleTeamNumsMap[i].Contains(t));
            // Tower and Pvp slots give chapter 0 here, so they are ended only when they share a
            // team, or when stageIndex is 0.
            bool sameChapter = GetShowTeamChapter(i) == stageIndex;

            // A slot is ended if it shares a team or is on the same chapter; otherwise it keeps
            // running.
            if (!hasCurrentTeamInOtherShowTeam && !sameChapter) continue;

            ResetTeamStates(i);
            CombatManager.Instance.ForceEndTeamByShowTeam(i);
            ExploreManager.Instance.ForceRecallTeamsByShowTeamIndex(i);
            Reset(i);
            _curTypes[i] = StageManagerType.None;
            _battleTeamNumsMap[i].Clear();
            SpawnFighterManager.Instance.ClearActiveFighters(i);
            CombatManager.Instance.ClearTeamBattleState(i);
        }
    }

    public bool GetIsEntering(int showTeamIndex)
    {
        // Throws for slot indexes outside 0 to 2, like the other per-slot getters.
        return _isEnteringStages[showTeamIndex];
    }

    public bool GetIsExiting(int showTeamIndex)
    {
        // Set when BattleEnded is called and cleared after the main result screen in
        // BattleEndedCoroutine, as well as by Reset.
        return _isExitingStages[showTeamIndex];
    }
}
