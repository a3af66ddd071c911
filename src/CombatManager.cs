/*
 * Runs up to three independent auto-battles side by side, each in its own BattleTeamState slot
 * chosen by teamIndex, and keeps the player's per-rarity auto-loot choices in PlayerPrefs. A
 * battle is set up with RegisterFighter and started with StartGame. StartGame launches a per-slot
 * coroutine that, after every physics step, updates fighters, minions, turrets and remains, snaps
 * drifting units back, flushes deferred minion removals and checks whether a side is wiped out.
 * Update advances each slot's battle timer and countdown UI. A timeout or a wipe goes through
 * DelayedEndGame into EndGame, which builds the result and record and then calls StopCombat to
 * tear the slot down. Skills and other systems find targets through the lookup helpers, which all
 * filter the same per-slot lists, and ForceEndTeamByShowTeam cuts a battle short.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CombatManager : MonoBehaviour
{
    /// <summary>
    /// Largest vertical drift, in world units, a unit may have from its cached starting position
    /// before RestoreUnitPositionIfNeeded snaps it back; a drift of exactly 5 is still allowed.
    /// </summary>
    private const float MaxAllowedYDelta = 5f;

    /// <summary>
    /// Mutable state for one battle slot: the lists the combat loop iterates and the target queries
    /// read, plus flags for timing and ending. ClearTeamBattleState replaces the whole object
    /// rather than resetting its fields.
    /// </summary>
    public class BattleTeamState
    {
        public BattleRecord Record;
        public bool InGame;
        /// <summary>
        /// True while a DelayedEndGame coroutine is waiting. CheckVictory and TriggerTimeoutFail
        /// return early while it is set, so only one end sequence is pending at a time.
        /// </summary>
        public bool IsVictoryDelaying;
        /// <summary>
        /// Set by ForceEndTeamByShowTeam; a DelayedEndGame that wakes up and sees it skips EndGame
        /// and clears it. StartGame and ResetForceEnded also clear it.
        /// </summary>
        public bool ForceEnded;
        /// <summary>
        /// Winner chosen when the end delay began; DelayedEndGame passes it to EndGame after the
        /// wait.
        /// </summary>
        public TeamSide PendingWinner;
        /// <summary>
        /// Handle of the running CombatCoroutine so StartGame, EndGame and ForceEndTeamByShowTeam
        /// can stop it.
        /// </summary>
        public Coroutine CombatCoroutine;
        /// <summary>
        /// Sum of positive bonuses added during the battle; StartGame resets it to 0 and
        /// GetBattleGoldIncomeMultiplier turns it into 1 + bonus.
        /// </summary>
        public float GoldIncomeBonus;
        /// <summary>
        /// Seconds since StartGame, advanced per rendered frame by Update only while InGame is
        /// true.
        /// </summary>
        public float BattleElapsed;
        public bool ShowingEndCountDown;

        /// <summary>
        /// Latches the timeout so TriggerTimeoutFail fires once, even though Update keeps calling
        /// UpdateBattleTimer until InGame turns false.
        /// </summary>
        public bool TimeoutFailTriggered;

        /// <summary>
        /// Main fighters; CheckAllDead and the remain-count comparisons only look at these lists,
        /// never at minions.
        /// </summary>
        public List<FighterEntity> LeftFighters = new List<FighterEntity>();
        public List<FighterEntity> RightFighters = new List<FighterEntity>();

        /// <summary>
        /// Summoned units, capped at MaxMinionsPerTeam per side and removed through the deferred
        /// pending-removal set.
        /// </summary>
        public List<FighterEntity> LeftMinions = new List<FighterEntity>();
        public List<FighterEntity> RightMinions = new List<FighterEntity>();

        public List<TurretEntity> LeftTurrets = new List<TurretEntity>();
        public List<TurretEntity> RightTurrets = new List<TurretEntity>();
        /// <summary>
        /// Character types of right-side minions, one entry per spawn with repeats kept;
        /// ReadyRecord copies them into the record only on a win.
        /// </summary>
        public List<int> SpawnedEnemyMinionIds = new List<int>();
        /// <summary>
        /// When false the combat loop skips all unit behaviour but still checks victory.
        /// </summary>
        public bool AIEnabled = true;

        /// <summary>
        /// World positions cached when units are registered, used as the reference for Y-drift
        /// restoring; entries are removed with their units and cleared when combat stops.
        /// </summary>
        public Dictionary<Component, Vector3> DefaultPositions = new Dictionary<Component, Vector3>();

        /// <summary>
        /// Last whole second pushed to the countdown UI; -1 means nothing shown, so the next value
        /// always counts as a change.
        /// </summary>
        public int LastShownSeconds = -1;
    }

    /// <summary>
    /// Length of one battle in seconds; when it runs out TriggerTimeoutFail ends the slot as a win
    /// for the right side.
    /// </summary>
    private const float BATTLE_TOTAL_TIME = 200f;
    /// <summary>
    /// The countdown appears once the remaining time is at or below this many seconds.
    /// </summary>
    private const float END_WARNING_TIME = 10f;

    private const string AutoLootModeKey = "CombatAutoLootMode";
    /// <summary>
    /// Keys of the older sell and salvage rarity lists, read only when the V2 key is absent.
    /// </summary>
    private const string AutoSellRaresKey = "CombatAutoSellRares";
    private const string AutoSalvageRaresKey = "CombatAutoSalvageRares";
    /// <summary>
    /// Holds the AutoLootSaveData JSON; its presence means the settings are already in the current
    /// format and the older lists are ignored.
    /// </summary>
    private const string AutoLootV2Key = "CombatAutoLootV2";

    /// <summary>
    /// Raised after SetAutoLootAction or ClearAllAutoLootSettings has changed and saved the
    /// settings.
    /// </summary>
    public event System.Action OnAutoLootSettingsChanged;
    /// <summary>
    /// Loaded from PlayerPrefs and forced into 0..2 by LoadAutoLootSettings; nothing in this class
    /// changes it afterwards.
    /// </summary>
    private int _autoLootMode = 0;

    /// <summary>
    /// Maps an equipment rarity to its automatic action. None is never stored: a missing key means
    /// None.
    /// </summary>
    private readonly Dictionary<int, AutoLootAction> _autoLootByRare = new Dictionary<int, AutoLootAction>();

    /// <summary>
    /// Read-only view of the live dictionary, so later changes show through without a new call.
    /// </summary>
    public IReadOnlyDictionary<int, AutoLootAction> AutoLootByRare => _autoLootByRare;

    [System.Obsolete("已弃用：请使用 AutoLootByRare；保留该 API 仅用于兼容旧调用方，内部会按 Sell 过滤。")]
    public IReadOnlyList<int> AutoSellRares
    {
        get
        {
            // Builds a new list on each read, holding the rarities mapped to Sell in dictionary
            // enumeration order.
            var list = new List<int>();
            foreach (var kv in _autoLootByRare)
                if (kv.Value == AutoLootAction.Sell)
                    list.Add(kv.Key);
            return list;
        }
    }

    [System.Obsolete("已弃用：请使用 AutoLootByRare；保留该 API 仅用于兼容旧调用方，内部会按 Salvage 过滤。")]
    public IReadOnlyList<int> AutoSalvageRares
    {
        get
        {
            // Same as AutoSellRares but for rarities mapped to Salvage.
            var list = new List<int>();
            foreach (var kv in _autoLootByRare)
                if (kv.Value == AutoLootAction.Salvage)
                    list.Add(kv.Key);
            return list;
        }
    }

    public int AutoLootMode => _autoLootMode;

    /// <summary>
    /// Exactly three slots, created up front; slots are reset by ClearTeamBattleState, never added
    /// or removed.
    /// </summary>
    private List<BattleTeamState> _teamFighterStates = new List<BattleTeamState>
    {
        new BattleTeamState(),
        new BattleTeamState(),
        new BattleTeamState()
    };

    public BattleTeamState GetTeamState(int teamIndex)
    {
        // An index at or past the end yields null; a negative index is not guarded and throws from
        // the list indexer, so callers must pass 0 or more.
        if (_teamFighterStates.Count <= teamIndex) return null;
        return _teamFighterStates[teamIndex];
    }

    /// <summary>
    /// Per-slot result written by EndGame through SetTeamBattleResult and reset by
    /// ClearTeamBattleState.
    /// </summary>
    private List<BattleResult> _teamBattleResults = new List<BattleResult>
    {
        new BattleResult(),
        new BattleResult(),
        new BattleResult()
    };

    /// <summary>
    /// Per-slot record handed over by EndGame through SetTeamBattleRecord and reset by
    /// ClearTeamBattleState.
    /// </summary>
    private List<BattleRecord> _teamBattleRecords = new List<BattleRecord>
    {
        new BattleRecord(),
        new BattleRecord(),
        new BattleRecord()
    };

    /// <summary>
    /// Without minions this returns the state's own list, so a caller that modifies it modifies the
    /// slot. With minions it builds a new list, main fighters first and then minions. An unknown
    /// slot gives a fresh empty list.
    /// </summary>
    public List<FighterEntity> GetTeamMembers(TeamSide team, bool includeMinions, int teamIndex)
    {
        var state = GetTeamState(teamIndex);
        if (state == null) return new List<FighterEntity>();
        var mains = team == TeamSide.Left ? state.LeftFighters : state.RightFighters;
        if (!includeMinions) return mains;
        var minions = team == TeamSide.Left ? state.LeftMinions : state.RightMinions;
        var list = new List<FighterEntity>(mains.Count + minions.Count);
        list.AddRange(mains);
        list.AddRange(minions);
        return list;
    }

    /// <summary>
    /// Slot shown by the UI; only stored here, forwarded to GameDriver and returned by
    /// GetCurrentDisplayTeam.
    /// </summary>
    private int _currentDisplayTeamIndex = 0;

    /// <summary>
    /// Shared by all slots. MarkMinionForRemoval adds to it, FlushPendingMinionRemovals empties it
    /// at the end of any slot's AI tick, and RegisterFighter clears it. Being a set, marking the
    /// same minion twice is harmless.
    /// </summary>
    private readonly HashSet<FighterEntity> _pendingMinionRemovals = new HashSet<FighterEntity>();

    /// <summary>
    /// Assigned only by the Instance getter.
    /// </summary>
    private static CombatManager _instance;
    public static bool IsFirstBattle = true;

    /// <summary>
    /// Applies per side within a slot: slot 1's left side can hold 24 minions while its right side
    /// holds another 24.
    /// </summary>
    private const int MaxMinionsPerTeam = 24;

    private void Awake()
    {
        // AddComponent in the Instance getter runs Awake straight away, so settings are loaded
        // before the new instance is returned.
        LoadAutoLootSettings();
    }

    private void Update()
    {
        // Timer and skill managers tick once per rendered frame, while unit behaviour runs in the
        // fixed-step CombatCoroutine.
        for (int t = 0; t < _teamFighterStates.Count; t++)
        {
            if (_teamFighterStates[t].InGame)
            {
                UpdateBattleTimer(t, Time.deltaTime);
                PlayerBattleSkillManager.Instance.Update(Time.deltaTime, t);
                EnemyBattleSkillManager.Instance?.Update(Time.deltaTime, t);
            }
            else
            {
                // HideEndCountDown returns early when nothing is shown, so idle slots do not touch
                // the UI every frame.
                HideEndCountDown(t);
            }
        }
    }

    /// <summary>
    /// Legacy list format; the list is wrapped in an object because JsonUtility cannot serialize a
    /// bare list as the top-level value.
    /// </summary>
    private void SaveList(string key, List<int> values)
    {
        string json = JsonUtility.ToJson(new SerializableList(values));
        PlayerPrefs.SetString(key, json);
    }

    private List<int> LoadList(string key)
    {
        // A missing key, or JSON without a Values field, gives an empty list rather than null.
        if (!PlayerPrefs.HasKey(key)) return new List<int>();
        var json = PlayerPrefs.GetString(key);
        var data = JsonUtility.FromJson<SerializableList>(json);
        return data?.Values ?? new List<int>();
    }

    /// <summary>
    /// Marked serializable with a public field so JsonUtility writes and reads the list under the
    /// name Values.
    /// </summary>
    [System.Serializable]
    private class SerializableList
    {
        public List<int> Values;
        public SerializableList() { }
        public SerializableList(List<int> values) { Values = values; }
    }

    /// <summary>
    /// The map is cleared before either branch so a reload never mixes stale entries with stored
    /// ones.
    /// </summary>
    private void LoadAutoLootSettings()
    {
        _autoLootMode = PlayerPrefs.GetInt(AutoLootModeKey, 0);

        _autoLootByRare.Clear();

        if (PlayerPrefs.HasKey(AutoLootV2Key))
        {
            LoadV2FromPrefs();
        }
        else
        {
            // Legacy migration: the sell list is applied first and the salvage list then
            // overwrites, so a rarity listed in both ends up as Salvage.
            var oldSell = LoadList(AutoSellRaresKey);
            foreach (var rare in oldSell)
                if (!_autoLootByRare.ContainsKey(rare))
                    _autoLootByRare[rare] = AutoLootAction.Sell;

            var oldSalvage = LoadList(AutoSalvageRaresKey);
            foreach (var rare in oldSalvage)
                _autoLootByRare[rare] = AutoLootAction.Salvage;

            // Saving writes the V2 key, so the migration runs only once; when both legacy lists
            // are empty nothing is saved and the migration is tried again on the next load.
            if (oldSell.Count > 0 || oldSalvage.Count > 0)
                SaveAutoLootSettings();
        }

        // A stored mode such as 5 or -1 falls back to 0 in memory; the stored value stays as
        // written until the next save.
        if (_autoLootMode is < 0 or > 2)
            _autoLootMode = 0;
    }

    /// <summary>
    /// Mode and map are written together, then PlayerPrefs.Save flushes them to disk right away.
    /// </summary>
    private void SaveAutoLootSettings()
    {
        PlayerPrefs.SetInt(AutoLootModeKey, _autoLootMode);
        SaveV2ToPrefs();
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Entries are applied in stored order, so a later entry for the same rarity overrides an
    /// earlier one, and an entry whose int casts to None removes that rarity. An empty string
    /// leaves the map as it is.
    /// </summary>
    private void LoadV2FromPrefs()
    {
        var json = PlayerPrefs.GetString(AutoLootV2Key);
        if (string.IsNullOrEmpty(json)) return;
        try
        {
            var data = JsonUtility.FromJson<AutoLootSaveData>(json);
            if (data?.Entries == null) return;
            foreach (var entry in data.Entries)
            {
                if (entry == null) continue;
                var action = (AutoLootAction)entry.Action;
                if (action == AutoLootAction.None)
                    _autoLootByRare.Remove(entry.Rare);
                else
                    _autoLootByRare[entry.Rare] = action;
            }
        }
        catch (System.Exception ex)
        {
            // JsonUtility throws on malformed JSON before any entry is applied, so the map stays
            // as LoadAutoLootSettings left it and the failure is only logged.
            Debug.LogWarning($"[CombatManager] Failed to load AutoLootV2: {ex.Message}");
        }
    }

    private void SaveV2ToPrefs()
    {
        // One entry per map pair, with the action stored as its int value; since the map never
        // holds None, no None entry is written.
        var data = new AutoLootSaveData();
        foreach (var kv in _autoLootByRare)
            data.Entries.Add(new AutoLootEntry { Rare = kv.Key, Action = (int)kv.Value });
        string json = JsonUtility.ToJson(data);
        PlayerPrefs.SetString(AutoLootV2Key, json);
    }

    public AutoLootAction GetAutoLootAction(int rare)
    {
        // Rarities that were never set, or were set to None, read as None.
        return _autoLootByRare.TryGetValue(rare, out var action) ? action : AutoLootAction.None;
    }

    /// <summary>
    /// None removes the key, keeping the map free of None values. The change is saved and listeners
    /// are notified even if the action did not change.
    /// </summary>
    public void SetAutoLootAction(int rare, AutoLootAction action)
    {
        if (action == AutoLootAction.None)
            _autoLootByRare.Remove(rare);
        else
            _autoLootByRare[rare] = action;
        SaveAutoLootSettings();
        OnAutoLootSettingsChanged?.Invoke();
    }

    public void ClearAllAutoLootSettings()
    {
        // An empty map means no save and no event.
        if (_autoLootByRare.Count == 0) return;
        _autoLootByRare.Clear();
        SaveAutoLootSettings();
        OnAutoLootSettingsChanged?.Invoke();
    }

    [System.Obsolete("已弃用：请使用 SetAutoLootAction(rare, AutoLootAction.Sell/None)。")]
    public void ToggleAutoSellRare(int rare)
    {
        var cur = GetAutoLootAction(rare);
        // Switches between Sell and None; a rarity currently on Salvage becomes Sell.
        SetAutoLootAction(rare, cur == AutoLootAction.Sell ? AutoLootAction.None : AutoLootAction.Sell);
    }

    [System.Obsolete("已弃用：请使用 SetAutoLootAction(rare, AutoLootAction.Salvage/None)。")]
    public void ToggleAutoSalvageRare(int rare)
    {
        var cur = GetAutoLootAction(rare);
        // Switches between Salvage and None; a rarity currently on Sell becomes Salvage.
        SetAutoLootAction(rare, cur == AutoLootAction.Salvage ? AutoLootAction.None : AutoLootAction.Salvage);
    }

    /// <summary>
    /// For Sell or Salvage the item is processed and then removed through RemoveEquipment(equip,
    /// true), and true is returned. For None, or any other action value, the item is left alone and
    /// false is returned.
    /// </summary>
    public bool TryAutoHandleDroppedEquipment(EquipmentObject equip)
    {
        if (equip == null) return false;
        var action = GetAutoLootAction(equip.Rare);

        switch (action)
        {
            case AutoLootAction.Sell:
                ItemManager.Instance.SellEquipment(equip);
                ItemManager.Instance.RemoveEquipment(equip, true);
                return true;
            case AutoLootAction.Salvage:
                ItemManager.Instance.SalvageEquipment(new List<EquipmentObject> { equip });
                ItemManager.Instance.RemoveEquipment(equip, true);
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Reuses a slot for a new battle: every list and cache is cleared before the given units are
    /// copied in, so later changes to left or right do not reach the state. The state is not
    /// null-checked, so teamIndex must name an existing slot.
    /// </summary>
    public void RegisterFighter(List<FighterEntity> left, List<FighterEntity> right, int teamIndex)
    {
        var state = GetTeamState(teamIndex);
        // This set is shared, so pending removals of every slot are dropped here.
        _pendingMinionRemovals.Clear();
        state.LeftFighters.Clear();
        state.RightFighters.Clear();
        state.LeftMinions.Clear();
        state.RightMinions.Clear();
        state.LeftTurrets.Clear();
        state.RightTurrets.Clear();
        state.DefaultPositions.Clear();
        state.SpawnedEnemyMinionIds.Clear();

        state.LeftFighters.AddRange(left);
        state.RightFighters.AddRange(right);

        // Only live entries get the slot index and a cached position; null or destroyed entries
        // are still copied into the lists. The bool cast uses Unity's conversion, which is false
        // for a destroyed object.
        foreach (var l in left)
        {
            if (l != null && (bool)l)
            {
                l.BattleTeamIndex = teamIndex;
                CacheDefaultPosition(state, l);
            }
        }
        foreach (var r in right)
        {
            if (r != null && (bool)r)
            {
                r.BattleTeamIndex = teamIndex;
                CacheDefaultPosition(state, r);
            }
        }
    }

    public void SetCurrentDisplayTeam(int teamIndex)
    {
        _currentDisplayTeamIndex = teamIndex;
        if (GameDriver.Instance != null)
            GameDriver.Instance.SetDisplayTeamIndex(teamIndex);
    }

    public int GetCurrentDisplayTeam()
    {
        return _currentDisplayTeamIndex;
    }

    /// <summary>
    /// Disabling idles the main fighters at once; the combat loop then skips all behaviour for the
    /// slot but keeps checking victory.
    /// </summary>
    public void SetTeamAIEnabled(int showTeamIndex, bool enabled)
    {
        var state = GetTeamState(showTeamIndex);
        if (state == null) return;
        state.AIEnabled = enabled;

        if (!enabled)
        {
            SetAllFighterIdle(showTeamIndex);
        }
    }

    private void SetAllFighterIdle(int showTeamIndex)
    {
        var state = GetTeamState(showTeamIndex);
        if (state == null) return;
        foreach (var fighter in state.LeftFighters)
        {
            if (fighter != null && (bool)fighter)
                fighter.OnIdle();
        }
        foreach (var fighter in state.RightFighters)
        {
            if (fighter != null && (bool)fighter)
                fighter.OnIdle();
        }
    }

    public bool IsTeamInBattle(int teamIndex)
    {
        var state = GetTeamState(teamIndex);
        // The property pattern is false both for a missing slot and for a slot that is not in a
        // battle.
        return state is { InGame: true };
    }

    public void AddBattleGoldIncomeBonus(int teamIndex, float bonus)
    {
        var state = GetTeamState(teamIndex);
        // Zero and negative bonuses are ignored, so the bonus only grows during a battle.
        if (state == null || bonus <= 0f)
        {
            return;
        }

        state.GoldIncomeBonus += bonus;
    }

    public float GetBattleGoldIncomeMultiplier(int teamIndex)
    {
        var state = GetTeamState(teamIndex);
        // A bonus of 0.25 gives a multiplier of 1.25; a missing slot gives 1.
        return 1f + Mathf.Max(0f, state?.GoldIncomeBonus ?? 0f);
    }

    public long ApplyBattleGoldIncomeBonus(int teamIndex, long baseGold)
    {
        // Zero or negative gold is returned unchanged, without applying the multiplier.
        if (baseGold <= 0)
        {
            return baseGold;
        }

        // 200 gold with a 0.25 bonus gives 250. Mathf.Round sends halves to the even integer, so 3
        // gold at 1.5 gives 4.5 and then 4.
        return (long)Mathf.Round(baseGold * GetBattleGoldIncomeMultiplier(teamIndex));
    }

    public void ClearTeamBattleState(int teamIndex)
    {
        // Positions are cleared on the old object first; the slot then gets fresh state, result
        // and record objects. A coroutine started earlier keeps the previous state object it
        // captured.
        ClearDefaultPositions(teamIndex);
        _teamFighterStates[teamIndex] = new BattleTeamState();
        _teamBattleResults[teamIndex] = new BattleResult();
        _teamBattleRecords[teamIndex] = new BattleRecord();
    }

    public void SetTeamBattleResult(int teamIndex, BattleResult result)
    {
        _teamBattleResults[teamIndex] = result;
    }

    public void SetTeamBattleRecord(int teamIndex, BattleRecord record)
    {
        _teamBattleRecords[teamIndex] = record;
    }

    /// <summary>
    /// Lets a spawner check for room first; AddMinion checks the same cap again.
    /// </summary>
    public bool CanRegisterMinion(TeamSide team, int teamIndex)
    {
        var state = GetTeamState(teamIndex);
        if (state == null) return false;
        var minions = team == TeamSide.Left ? state.LeftMinions : state.RightMinions;
        return minions.Count < MaxMinionsPerTeam;
    }

    public void AddMinion(FighterEntity minion, int teamIndex)
    {
        if (minion == null || !minion) return;
        var state = GetTeamState(teamIndex);
        if (state == null) return;
        var minions = minion.Team == TeamSide.Left ? state.LeftMinions : state.RightMinions;
        // A full side drops the minion silently: it is neither registered nor started.
        if (minions.Count >= MaxMinionsPerTeam) { return; }

        // If the guard refuses entry for this minion's instance ID, nothing is registered. Exit
        // sits in finally so it runs after a successful Enter even if StartBattle throws.
        if (!RecursionGuard.Enter("AddMinion", minion.GetInstanceID())) return;
        try
        {
            if (minion.Team == TeamSide.Left)
                state.LeftMinions.Add(minion);
            else
                state.RightMinions.Add(minion);

            minion.BattleTeamIndex = teamIndex;
            minion.MarkRegisteredAsMinion();

            if (minion.Team == TeamSide.Right)
            {
                // Recorded once per spawn, so repeats of a character type appear several times.
                state.SpawnedEnemyMinionIds.Add(minion.GetCharacterType());
            }

            CacheDefaultPosition(state, minion);
            // StartBattle runs after the minion is in the lists, so anything it triggers can
            // already find it.
            minion.StartBattle();
        }
        finally
        {
            RecursionGuard.Exit();
        }
    }

    /// <summary>
    /// Removal is deferred because HandleFighterBehavior walks the minion lists with foreach, and
    /// removing an entry during that walk would throw InvalidOperationException. The combat loop
    /// flushes once its AI tick is done.
    /// </summary>
    public void MarkMinionForRemoval(FighterEntity minion)
    {
        if (minion == null || !minion) { return; }
        _pendingMinionRemovals.Add(minion);
    }

    /// <summary>
    /// Each minion's own BattleTeamIndex picks its slot, so whichever slot's loop flushes first
    /// also handles marks from the other slots.
    /// </summary>
    private void FlushPendingMinionRemovals()
    {
        if (_pendingMinionRemovals.Count == 0) { return; }
        foreach (var minion in _pendingMinionRemovals)
        {
            // Destroyed minions are skipped here and are not removed from their lists by this
            // method.
            if (minion == null || !minion) { continue; }
            var teamIndex = minion.BattleTeamIndex;
            var state = GetTeamState(teamIndex);
            if (state == null) { continue; }
            var list = minion.Team == TeamSide.Left ? state.LeftMinions : state.RightMinions;
            list.Remove(minion);
            state.DefaultPositions.Remove(minion);
        }
        _pendingMinionRemovals.Clear();
    }

    /// <summary>
    /// The state and turret are not null-checked. Registering a turret also caches its position and
    /// starts it.
    /// </summary>
    public void AddTurret(TurretEntity turret, int teamIndex)
    {
        var state = GetTeamState(teamIndex);
        if (turret.Team == TeamSide.Left)
        {
            state.LeftTurrets.Add(turret);
        }
        else
        {
            state.RightTurrets.Add(turret);
        }

        CacheDefaultPosition(state, turret);
        turret.StartBattle();
    }

    public void RemoveTurret(TurretEntity turret, int teamIndex)
    {
        var state = GetTeamState(teamIndex);
        if (state == null) { return; }
        if (turret.Team == TeamSide.Left)
        {
            state.LeftTurrets.Remove(turret);
        }
        else
        {
            state.RightTurrets.Remove(turret);
        }
        // Drops its cached position so the restore pass no longer considers it.
        state.DefaultPositions.Remove(turret);
    }

    /// <summary>
    /// Gives main fighters their nearest living enemy, minions included, before the coroutine's
    /// first tick; EnsureLockedTarget still revalidates targets on every AI tick.
    /// </summary>
    private void RefreshFighterLockTarget(int teamIndex)
    {
        var state = GetTeamState(teamIndex);
        if (state == null) return;
        foreach (var fighter in state.LeftFighters)
        {
            if (fighter == null || !fighter) continue;
            var target = GetNearestEnemyWorld(fighter);
            if (target == null) return;
            fighter.LockedTarget = target;
        }

        foreach (var fighter in state.RightFighters)
        {
            if (fighter == null || !fighter) continue;
            var target = GetNearestEnemyWorld(fighter);
            if (target == null) return;
            fighter.LockedTarget = target;
        }
    }

    /// <summary>
    /// Per-slot battle loop that runs after every physics step until StopCombat sets InGame to
    /// false. The state is captured once, so a slot replaced by ClearTeamBattleState is not seen by
    /// an already running loop.
    /// </summary>
    private IEnumerator CombatCoroutine(int teamIndex)
    {
        var state = GetTeamState(teamIndex);
        if (state == null) yield break;
        // One yield instruction is created once and reused on every iteration.
        var wait = new WaitForFixedUpdate();
        while (state.InGame)
        {
            try
            {
                if (state.AIEnabled)
                {
                    // Main fighters act only while both sides have at least one entry; minions and
                    // turrets act whenever their own lists are non-empty.
                    if (state.LeftFighters.Count > 0 && state.RightFighters.Count > 0)
                    {
                        HandleFighterBehavior(state.LeftFighters, teamIndex);
                        HandleFighterBehavior(state.RightFighters, teamIndex);
                    }

                    if (state.LeftMinions.Count > 0)
                    {
                        HandleFighterBehavior(state.LeftMinions, teamIndex);
                    }

                    if (state.RightMinions.Count > 0)
                    {
                        HandleFighterBehavior(state.RightMinions, teamIndex);
                    }

                    if (state.LeftTurrets.Count > 0)
                    {
                        HandleTurretBehavior(state.LeftTurrets);
                    }

                    if (state.RightTurrets.Count > 0)
                    {
                        HandleTurretBehavior(state.RightTurrets);
                    }

                    HandleRemainsBehavior(teamIndex);

                    // The position check runs after this tick's movement. The flush comes last so
                    // none of the lists iterated above changes while it is being iterated.
                    CheckAndRestoreAbnormalY(teamIndex);
                    FlushPendingMinionRemovals();
                }

                // Victory is checked even when AI is off, so a disabled slot can still end.
                CheckVictory(teamIndex);
            }
            catch (System.NullReferenceException ex)
            {
                Debug.LogWarning($"[CombatManager] NRE in combat loop for showTeam {teamIndex}: {ex.StackTrace}");
            }
            catch (MissingReferenceException ex)
            {
                Debug.LogWarning($"[CombatManager] Stale reference in combat loop for showTeam {teamIndex}: {ex.Message}");
            }
            catch (System.Exception ex)
            {
                Debug.LogException(ex);
                Debug.LogError($"[CombatManager] Combat loop stopped unexpectedly for showTeam {teamIndex}. Force-ending battle.");
                ForceEndTeamByShowTeam(teamIndex);
                // ForceEndTeamByShowTeam has already set InGame to false through StopCombat; yield
                // break leaves the loop without waiting another step.
                yield break;
            }
            
            yield return wait;
        }
    }

    private void CacheDefaultPosition(BattleTeamState state, Component unit)
    {
        if (state == null || unit == null) return;
        // Overwrites any earlier entry, so registering the same unit again moves its reference
        // point.
        state.DefaultPositions[unit] = unit.transform.position;
    }

    private void ClearDefaultPositions(int teamIndex)
    {
        GetTeamState(teamIndex)?.DefaultPositions.Clear();
    }

    private void CheckAndRestoreAbnormalY(int teamIndex)
    {
        var state = GetTeamState(teamIndex);
        // With no cached positions there is nothing to compare against.
        if (state == null || state.DefaultPositions.Count == 0) return;

        foreach (var fighter in state.LeftFighters)
        {
            if (fighter != null && fighter)
                RestoreFighterPositionIfNeeded(state, fighter);
        }
        foreach (var fighter in state.RightFighters)
        {
            if (fighter != null && fighter)
                RestoreFighterPositionIfNeeded(state, fighter);
        }
        foreach (var fighter in state.LeftMinions)
        {
            if (fighter != null && fighter)
                RestoreFighterPositionIfNeeded(state, fighter);
        }
        foreach (var fighter in state.RightMinions)
        {
            if (fighter != null && fighter)
                RestoreFighterPositionIfNeeded(state, fighter);
        }
        foreach (var turret in state.LeftTurrets)
        {
            if (turret != null && turret)
                RestoreTurretPositionIfNeeded(state, turret);
        }
        foreach (var turret in state.RightTurrets)
        {
            if (turret != null && turret)
                RestoreTurretPositionIfNeeded(state, turret);
        }
    }

    private void RestoreFighterPositionIfNeeded(BattleTeamState state, FighterEntity fighter)
    {
        // Dead units are left where they fell.
        if (fighter == null || fighter.Stage == State.Dead)
            return;
        RestoreUnitPositionIfNeeded(state, fighter);
    }

    private void RestoreTurretPositionIfNeeded(BattleTeamState state, TurretEntity turret)
    {
        if (turret == null || turret.Stage == State.Dead)
            return;
        RestoreUnitPositionIfNeeded(state, turret);
    }

    /// <summary>
    /// Example: cached y is 0 and the unit is at y 6.2, so the drift of 6.2 exceeds 5 and the whole
    /// position, x included, is reset to the cached one; at y 5 nothing changes. Inactive units and
    /// units without a cached position are skipped.
    /// </summary>
    private void RestoreUnitPositionIfNeeded(BattleTeamState state, Component unit)
    {
        if (state == null || unit == null || !unit.gameObject.activeInHierarchy)
            return;
        if (!state.DefaultPositions.TryGetValue(unit, out var defaultPos))
            return;

        var currentPos = unit.transform.position;
        if (Mathf.Abs(currentPos.y - defaultPos.y) <= MaxAllowedYDelta)
            return;

        // Velocity is zeroed both before and after the teleport so the body does not keep moving
        // with the speed it had while drifting.
        var rb = unit.GetComponent<Rigidbody2D>();
        if (rb != null)
        {
            rb.velocity = Vector2.zero;
        }

        unit.transform.position = defaultPos;

        if (rb != null)
        {
            rb.velocity = Vector2.zero;
        }
    }

    private void HandleFighterBehavior(List<FighterEntity> fighterList, int teamIndex)
    {
        foreach (var fighter in fighterList)
        {
            if (fighter == null || !fighter)
                continue;

            // Temporary stat effects run for every live unit, controlled and dummy ones included.
            // The update can destroy the unit, hence the second check below.
            fighter.UpdateTempStatEffects(Time.deltaTime);

            if (fighter == null || !fighter)
                continue;

            // Death is noticed when IsDead is true but the stage is not yet Dead. HandleDeadEvent
            // runs only if PerformDead actually moved the unit to the Dead stage.
            if (fighter.Stage != State.Dead && fighter.IsDead())
            {
                fighter.PerformDead();
                if (fighter == null || !fighter)
                    continue;

                if (fighter.Stage == State.Dead)
                {
                    HandleDeadEvent(fighter, teamIndex);
                }
                return;
            }

            // Controlled and dummy units still get stat effects and death handling, but no AI.
            if (fighter.IsInControl || fighter.IsDummy)
            {
                continue;
            }

            // Units that are attacking, casting or in any stage other than Idle or Move are left
            // to finish on their own.
            if (fighter.Stage == State.Idle || fighter.Stage == State.Move)
            {
                HandleFighterAI(fighter);
            }
        }
    }

    private void HandleTurretBehavior(List<TurretEntity> turretList)
    {
        foreach (var turret in turretList)
        {
            if (turret && turret.isActiveAndEnabled && turret.Stage != State.Dead)
            {
                turret.UpdateTurret(Time.deltaTime);
            }
        }
    }

    private void HandleRemainsBehavior(int teamIndex)
    {
        var remainsList = RemainsEntity.GetActiveSnapshot();
        if (remainsList.Count == 0)
        {
            return;
        }

        foreach (var remains in remainsList)
        {
            if (remains == null || !remains || remains.BattleTeamIndex != teamIndex)
            {
                continue;
            }
            remains.UpdateRemains(Time.deltaTime);
        }
    }


    /// <summary>
    /// Per-tick decision: refresh the target, start an ability if one is ready, then either close
    /// the distance or attack or kite, and finally run the attack cooldown while not ready.
    /// </summary>
    private void HandleFighterAI(FighterEntity fighter)
    {
        if (fighter == null || !fighter) { return; }

        EnsureLockedTarget(fighter);
        var target = fighter.LockedTarget;

        // No enemy was found anywhere, so the lock and the gap-closing flag are dropped.
        if (target == null || !target)
        {
            fighter.LockedTarget = null;
            fighter.IsClosingGap = false;
            return;
        }

        // Abilities come first; once one is queued, the move and attack branch below is skipped
        // for this tick.
        if (fighter.CanCastAbility() && !fighter.QueuedAbility)
        {
            fighter.PerformAbility();
        }

        if (!fighter.QueuedAbility && !fighter.QueuedAttack)
        {
            if (ShouldMoveForward(fighter, target))
            {
                fighter.IsClosingGap = true;
                fighter.PerformMove(false);
            }
            else
            {
                fighter.StopMove();
                fighter.IsClosingGap = false;
                
                var distance = Vector3.Distance(fighter.transform.position, target.transform.position);
                HandleAttackOrKite(fighter, distance);
                
            }
        }

        // The cooldown runs whether the unit moved, attacked or idled this tick.
        if (!fighter.ReadyToAttack())
        {
            fighter.OnAttackCoolDown();
        }
    }

    /// <summary>
    /// Hysteresis: with an attack range of 3 and a buffer of 0.5, a distance of 3.6 always moves,
    /// 3.2 keeps moving only if the unit was already closing the gap, and 2.9 stops. This avoids
    /// toggling between moving and stopping at the edge of the range.
    /// </summary>
    private bool ShouldMoveForward(FighterEntity fighter, FighterEntity target)
    {
        if (target == null) { return false; }
        var distance = Vector3.Distance(fighter.transform.position, target.transform.position);
        var attackRange = fighter.GetAttackRange();
        var hysteresisRange = attackRange + GlobalConfig.AttackRangeBuffer;

        if (distance > hysteresisRange) { return true; }

        if (fighter.IsClosingGap && distance > attackRange) { return true; }
        return false;
    }

    /// <summary>
    /// The current target is kept while it is not dead and within attack range plus buffer.
    /// Otherwise the nearest enemy inside that range is preferred, then the nearest enemy anywhere.
    /// </summary>
    public void EnsureLockedTarget(FighterEntity fighter)
    {
        var target = fighter.LockedTarget;
        var attackRange = fighter.GetAttackRange();

        if (target != null && target.Stage != State.Dead)
        {
            if (Vector3.Distance(fighter.transform.position, target.transform.position) <= attackRange + GlobalConfig.AttackRangeBuffer)
                return;
        }

        // Reset first so a target found in range does not inherit the flag from an earlier chase.
        fighter.IsClosingGap = false;

        var attackRangeTarget = GetNearestEnemyAttackRange(fighter);
        if (attackRangeTarget != null)
        {
            fighter.LockedTarget = attackRangeTarget;
        }
        else
        {
            var worldTarget = GetNearestEnemyWorld(fighter);
            fighter.LockedTarget = worldTarget;
            // Gap closing is turned on only for a far target, so ShouldMoveForward keeps advancing
            // until the unit is within its plain attack range.
            fighter.IsClosingGap = worldTarget != null;
        }
    }

    private void HandleAttackOrKite(FighterEntity fighter, float distance)
    {
        // AIType 0 never retreats: it attacks when ready and otherwise idles.
        if (fighter.AIType == 0)
        {
            if (!fighter.QueuedAttack && fighter.ReadyToAttack())
            {
                fighter.PerformAttack();
            }
            else
            {
                fighter.OnIdle();
            }
        }
        else
        {
            if (!fighter.QueuedAttack && fighter.ReadyToAttack())
            {
                fighter.PerformAttack();
            }
            else if (distance <= GlobalConfig.KiteDistance && CanRetreatTowards(fighter, fighter.LockedTarget))
            {
                // Other AI types back off when the target is within KiteDistance and there is room
                // to go.
                fighter.PerformRetreat();
            }
            else
            {
                fighter.OnIdle();
            }
        }
    }

    /// <summary>
    /// Moves away from the target along x. Retreat is allowed only if more than 0.3 units remain
    /// before the edge at x = 10 or x = -10.
    /// </summary>
    private bool CanRetreatTowards(FighterEntity fighter, FighterEntity target)
    {
        if (fighter == null || target == null) { return false; }

        var fighterX = fighter.transform.position.x;
        var targetX = target.transform.position.x;
        float desiredDirection;

        // When both share nearly the same x (within 0.01), facing decides: facing true gives -1,
        // otherwise 1.
        if (Mathf.Abs(targetX - fighterX) < 0.01f)
        {
            desiredDirection = fighter.GetCharacterFacing() ? -1f : 1f;
        }
        else
        {
            desiredDirection = Mathf.Sign(fighterX - targetX);
        }
        // The right edge uses END_WARNING_TIME, whose value is 10. Example: fighter at x 9.8 and
        // target at x 5 give direction +1 and a distance of 0.2 to the edge, so retreat is
        // refused.
        var edgeX = desiredDirection > 0 ? END_WARNING_TIME : -10f;
        var distanceToEdge = (edgeX - fighterX) * desiredDirection;

        return distanceToEdge > 0.3f;
    }

    /// <summary>
    /// Only right-side main fighters raise the drop event; minions and left-side units never do.
    /// </summary>
    private void HandleDeadEvent(FighterEntity fighter, int teamIndex)
    {
        var state = GetTeamState(teamIndex);
        if (state == null) { return; }

        if (fighter.Team == TeamSide.Right && state.RightFighters.Contains(fighter))
        {
            DropItemEvent?.Invoke(fighter, teamIndex);
        }
    }

    /// <summary>
    /// A null transform gives an empty list. Minions are included, dead units are skipped and the
    /// range is inclusive.
    /// </summary>
    public List<FighterEntity> GetFighterInRange(Transform tran, TeamSide team, float range, int teamIndex)
    {
        if (tran == null) { return new List<FighterEntity>(); }
        var fighterList = GetTeamMembers(team, true, teamIndex);
        var results = new List<FighterEntity>();

        foreach (var fighter in fighterList)
        {
            if (fighter == null || !fighter) { continue; }
            var distance = Vector3.Distance(tran.position, fighter.transform.position);
            if (distance <= range && !fighter.IsDead())
            {
                results.Add(fighter);
            }
        }
        return results;
    }

    public List<FighterEntity> GetFighterInAreaByPos(Vector3 position, TeamSide team, float range, int teamIndex)
    {
        // Same as GetFighterInRange but measured from a plain point.
        var fighterList = GetTeamMembers(team, true, teamIndex);
        var results = new List<FighterEntity>();
        foreach (var fighter in fighterList)
        {
            if (fighter == null || !fighter) { continue; }
            var distance = Vector3.Distance(position, fighter.transform.position);
            if (distance <= range && !fighter.IsDead())
            {
                results.Add(fighter);
            }
        }
        return results;
    }

    /// <summary>
    /// Looks at the opposite side of the unit's own slot, minions included. Ties keep the earlier
    /// entry because the comparison is strict, and main fighters come before minions.
    /// </summary>
    public FighterEntity GetNearestEnemyWorld(FighterEntity fighterEntity)
    {
        if (fighterEntity == null || !fighterEntity) { return null; }

        var team = fighterEntity.Team == TeamSide.Left ? TeamSide.Right : TeamSide.Left;
        var list = GetTeamMembers(team, true, fighterEntity.BattleTeamIndex);
        FighterEntity nearest = null;
        var minDistance = float.MaxValue;

        foreach (var fighter in list)
        {
            if (fighter == null || !fighter) { continue; }
            var distance = Vector3.Distance(fighterEntity.transform.position, fighter.transform.position);
            if (fighter.IsDead()) continue;
            if (distance < minDistance)
            {
                nearest = fighter;
                minDistance = distance;
            }
        }
        return nearest;
    }

    /// <summary>
    /// Uses attack range plus buffer, the same reach EnsureLockedTarget uses to keep a target.
    /// </summary>
    public FighterEntity GetNearestEnemyAttackRange(FighterEntity fighterEntity)
    {
        if (fighterEntity == null || !fighterEntity) { return null; }
        var team = fighterEntity.Team == TeamSide.Left ? TeamSide.Right : TeamSide.Left;
        var list = GetTeamMembers(team, true, fighterEntity.BattleTeamIndex);
        var attackRange = fighterEntity.GetAttackRange() + GlobalConfig.AttackRangeBuffer;
        FighterEntity nearest = null;
        var minDistance = float.MaxValue;
        foreach (var fighter in list)
        {
            if (fighter == null || !fighter) { continue; }
            var distance = Vector3.Distance(fighterEntity.transform.position, fighter.transform.position);
            if (distance > attackRange) continue;
            if (fighter.IsDead()) continue;
            if (distance < minDistance)
            {
                nearest = fighter;
                minDistance = distance;
            }
        }
        return nearest;
    }

    /// <summary>
    /// Uses the raw attack range with no buffer and returns the nearest enemies first, at most
    /// tarNum of them; tarNum of zero or less gives an empty list because Enumerable.Take returns
    /// nothing then.
    /// </summary>
    public List<FighterEntity> GetEnemies(FighterEntity fighterEntity, int tarNum)
    {
        if (fighterEntity == null || !fighterEntity) { return new List<FighterEntity>(); }
        
        var team = fighterEntity.Team == TeamSide.Left ? TeamSide.Right : TeamSide.Left;
        var list = GetTeamMembers(team, true, fighterEntity.BattleTeamIndex);
        var attackRange = fighterEntity.GetAttackRange();
        var results = new List<FighterEntity>();
        var distanceList = new List<(FighterEntity fighter, float distance)>();
        
        foreach (var fighter in list)
        {
            if (fighter == null || !fighter) { continue; }
            var distance = Vector3.Distance(fighterEntity.transform.position, fighter.transform.position);
            if (distance > attackRange) continue;
            if (fighter.IsDead()) continue;
            distanceList.Add((fighter, distance));
        }
        
        distanceList.Sort((a, b) => a.distance.CompareTo(b.distance));
        
        return distanceList.Take(tarNum).Select(e => e.fighter).ToList();
    }

    /// <summary>
    /// A limit of zero or less means no cap; the default 99 caps at 99 nearest-first.
    /// </summary>
    public List<FighterEntity> GetEnemiesInRange(FighterEntity fighterEntity, float range, int limit = 99)
    {
        if (fighterEntity == null || !fighterEntity) { return new List<FighterEntity>(); }
        
        var team = fighterEntity.Team == TeamSide.Left ? TeamSide.Right : TeamSide.Left;
        var list = GetTeamMembers(team, true, fighterEntity.BattleTeamIndex);
        var results = new List<FighterEntity>();
        
        foreach (var fighter in list)
        {
            if (fighter == null || !fighter) { continue; }
            var distance = Vector3.Distance(fighterEntity.transform.position, fighter.transform.position);
            if (distance > range) continue;
            if (fighter.IsDead()) continue;
            results.Add(fighter);
        }
        
        // Distances are recomputed on each comparison rather than cached.
        results.Sort((a, b) => 
        {
            var distA = Vector3.Distance(fighterEntity.transform.position, a.transform.position);
            var distB = Vector3.Distance(fighterEntity.transform.position, b.transform.position);
            return distA.CompareTo(distB);
        });
        
        if (limit > 0 && results.Count > limit)
        {
            return results.Take(limit).ToList();
        }
        
        return results;
    }

    /// <summary>
    /// isEnemy picks the opposite side, otherwise the unit's own side. This query uses the
    /// teamIndex argument, not the unit's own slot. Only the x offset is checked, so y is ignored,
    /// and a target at exactly the same x counts whichever way the unit faces.
    /// </summary>
    public List<FighterEntity> GetFighterInFrontRangeByTeam(FighterEntity fighterEntity, bool isEnemy, int teamIndex, float range = 99f)
    {
        if (fighterEntity == null || !fighterEntity) { return new List<FighterEntity>(); }
        var team = fighterEntity.Team == TeamSide.Left ? (isEnemy ? TeamSide.Right : TeamSide.Left) : (isEnemy ? TeamSide.Left : TeamSide.Right);
        var list = GetTeamMembers(team, true, teamIndex);
        var results = new List<FighterEntity>();
        var selfPos = fighterEntity.transform.position;
        var facingRight = fighterEntity.GetCharacterFacing();

        foreach (var target in list)
        {
            if (target == null || !target) { continue; }
            if (target.IsDead()) continue;
            var dx = target.transform.position.x - selfPos.x;
            if (Mathf.Abs(dx) > range) continue;
            if ((facingRight && dx >= 0) || (!facingRight && dx <= 0))
            {
                results.Add(target);
            }
        }
        return results;
    }

    public List<FighterEntity> GetFighterInAreaByTeam(FighterEntity fighterEntity, bool isEnemy, float range)
    {
        if (fighterEntity == null || !fighterEntity) { return new List<FighterEntity>(); }
        var team = fighterEntity.Team == TeamSide.Left ? (isEnemy ? TeamSide.Right : TeamSide.Left) : (isEnemy ? TeamSide.Left : TeamSide.Right);
        var list = GetTeamMembers(team, true, fighterEntity.BattleTeamIndex);
        var results = new List<FighterEntity>();
        foreach (var fighter in list)
        {
            if (fighter == null || !fighter) { continue; }
            var distance = Vector3.Distance(fighterEntity.transform.position, fighter.transform.position);
            if (distance <= range && !fighter.IsDead())
            {
                results.Add(fighter);
            }
        }
        return results;
    }

    /// <summary>
    /// Measures around a point offsetX ahead in the facing direction. Example: a unit at x 2 facing
    /// left with offsetX 3 gives a point at x -1, and units within range of it in full 3D distance
    /// are returned.
    /// </summary>
    public List<FighterEntity> GetFighterInOffsetPointByTeam(FighterEntity fighterEntity, bool isEnemy, float offsetX, float range)
    {
        if (fighterEntity == null || !fighterEntity) { return new List<FighterEntity>(); }
        var team = fighterEntity.Team == TeamSide.Left ? (isEnemy ? TeamSide.Right : TeamSide.Left) : (isEnemy ? TeamSide.Left : TeamSide.Right);
        var list = GetTeamMembers(team, true, fighterEntity.BattleTeamIndex);
        
        var origin = fighterEntity.transform.position;
        bool facingRight = fighterEntity.GetCharacterFacing();
        float direction = facingRight ? 1f : -1f;
        var targetPoint = origin + new Vector3(offsetX * direction, 0, 0);
        
        var results = new List<FighterEntity>();
        foreach (var fighter in list)
        {
            if (fighter == null || !fighter) { continue; }
            if (fighter.IsDead()) continue;
            
            var distance = Vector3.Distance(fighter.transform.position, targetPoint);
            if (distance <= range)
            {
                results.Add(fighter);
            }
        }
        return results;
    }

    /// <summary>
    /// Takes the locked target, or else the nearest enemy in range, and returns units on the chosen
    /// side whose x lies from the target onward for range units, away from the caller. The target
    /// itself is included, y is ignored, and results come nearest to the caller first.
    /// </summary>
    public List<FighterEntity> GetFighterInExtendedDirectionByTeam(FighterEntity fighterEntity, bool isEnemy, float range)
    {
        if (fighterEntity == null || !fighterEntity) { return new List<FighterEntity>(); }
        var team = fighterEntity.Team == TeamSide.Left ? (isEnemy ? TeamSide.Right : TeamSide.Left) : (isEnemy ? TeamSide.Left : TeamSide.Right);
        var list = GetTeamMembers(team, true, fighterEntity.BattleTeamIndex);
        
        var target = fighterEntity.LockedTarget ? fighterEntity.LockedTarget : GetNearestEnemyAttackRange(fighterEntity);
        if (!target) 
        {
            return new List<FighterEntity>();
        }
        
        var selfPos = fighterEntity.transform.position;
        var targetPos = target.transform.position;
        // Mathf.Sign returns 1 for 0, so a target at the caller's x extends the strip to the
        // right.
        var direction = Mathf.Sign(targetPos.x - selfPos.x);
        
        var startBound = targetPos.x;
        // Example: caller at x 0 and target at x 4 with range 3 give the strip 4 to 7; a target at
        // x -4 gives -7 after the swap below, so the strip is -7 to -4.
        var endBound = targetPos.x + direction * range;
        
        // Swapped so startBound is never greater than endBound.
        if (startBound > endBound) {
            var t = endBound; endBound = startBound; startBound = t;
        }
        
        var results = new List<FighterEntity>();
        foreach (var fighter in list)
        {
            if (fighter == null || !fighter) { continue; }
            if (fighter.IsDead()) continue;
            var fx = fighter.transform.position.x;
            if (fx >= startBound && fx <= endBound)
            {
                results.Add(fighter);
            }
        }
        results.Sort((a, b) => 
            Vector3.Distance(selfPos, a.transform.position).CompareTo(
            Vector3.Distance(selfPos, b.transform.position)));
        return results;
    }

    /// <summary>
    /// Main fighters only, indexed in registration order; an index out of range or a destroyed unit
    /// gives null, while a dead but present unit is still returned.
    /// </summary>
    public FighterEntity GetFighterWithIndex(TeamSide team, int index, int showTeamIndex)
    {
        var list = GetTeamMembers(team, false, showTeamIndex);
        if (list == null || index < 0 || index >= list.Count) { return null; }
        var fighter = list[index];
        if (fighter == null || !fighter) return null;
        return fighter;
    }

    /// <summary>
    /// Own side, minions included, the caller excluded, within the raw attack range; nearest first,
    /// at most tarNum.
    /// </summary>
    public List<FighterEntity> GetAllies(FighterEntity fighterEntity, int tarNum)
    {
        if (fighterEntity == null || !fighterEntity) { return new List<FighterEntity>(); }
        var team = fighterEntity.Team;
        var list = GetTeamMembers(team, true, fighterEntity.BattleTeamIndex);
        var attackRange = fighterEntity.GetAttackRange();
        var results = new List<FighterEntity>();
        var distanceList = new List<(FighterEntity fighter, float distance)>();
        
        foreach (var fighter in list)
        {
            if (fighter == null || !fighter) { continue; }
            if (fighter == fighterEntity) continue;
            
            var distance = Vector3.Distance(fighterEntity.transform.position, fighter.transform.position);
            if (distance > attackRange) continue;
            if (fighter.IsDead()) continue;
            distanceList.Add((fighter, distance));
        }
        
        distanceList.Sort((a, b) => a.distance.CompareTo(b.distance));
        
        return distanceList.Take(tarNum).Select(t => t.fighter).ToList();
    }

    /// <summary>
    /// Own side without the caller. Unlike the distance-sorted queries, it stops at limit in list
    /// order (main fighters, then minions), so with a limit it is not the nearest allies. A limit
    /// of zero or less means no cap.
    /// </summary>
    public List<FighterEntity> GetAlliesInRange(FighterEntity fighterEntity, float range, int limit)
    {
        if (fighterEntity == null || !fighterEntity) { return new List<FighterEntity>(); }
        var team = fighterEntity.Team;
        var list = GetTeamMembers(team, true, fighterEntity.BattleTeamIndex);
        var results = new List<FighterEntity>();
        foreach (var fighter in list)
        {
            if (fighter == null || !fighter) { continue; }
            if (fighter == fighterEntity) continue;
            
            var distance = Vector3.Distance(fighterEntity.transform.position, fighter.transform.position);
            if (distance <= range && !fighter.IsDead())
            {
                results.Add(fighter);
                if (limit > 0 && results.Count >= limit)
                    break;
            }
        }
        
        if (limit <= 0 || results.Count <= limit)
        {
            return results;
        }
        
        return results.Take(limit).ToList();
    }

    /// <summary>
    /// Every live unit of both sides in the caller's slot, the caller included, left side first.
    /// </summary>
    public List<FighterEntity> GetAllCharacters(FighterEntity fighterEntity)
    {
        if (fighterEntity == null || !fighterEntity) { return new List<FighterEntity>(); }
        var results = new List<FighterEntity>();
        var leftFighters = GetTeamMembers(TeamSide.Left, true, fighterEntity.BattleTeamIndex);
        var rightFighters = GetTeamMembers(TeamSide.Right, true, fighterEntity.BattleTeamIndex);
        foreach (var fighter in leftFighters)
        {
            if (fighter == null || !fighter) { continue; }
            if (fighter.IsDead()) continue;
            results.Add(fighter);
        }
        foreach (var fighter in rightFighters)
        {
            if (fighter == null || !fighter) { continue; }
            if (fighter.IsDead()) continue;
            results.Add(fighter);
        }
        return results;
    }
    /// <summary>
    /// Sampling without replacement: tarNum is truncated, so 2.9 picks 2, and it is clamped to the
    /// number of live enemies, so asking for 5 with 3 alive picks all 3 in random order.
    /// </summary>
    public List<FighterEntity> GetRandomEnemies(FighterEntity fighterEntity, float tarNum)
    {
        if (fighterEntity == null || !fighterEntity) { return new List<FighterEntity>(); }

        var team = fighterEntity.Team == TeamSide.Left ? TeamSide.Right : TeamSide.Left;
        var list = GetTeamMembers(team, true, fighterEntity.BattleTeamIndex);
        var validList = new List<FighterEntity>();
        foreach (var fighter in list)
        {
            if (fighter == null || !fighter) { continue; }
            if (fighter.IsDead()) continue;
            validList.Add(fighter);
        }

        var results = new List<FighterEntity>();
        if (validList.Count == 0) return results;

        var count = Mathf.Clamp((int)tarNum, 0, validList.Count);
        for (var i = 0; i < count; i++)
        {
            // The int overload of Random.Range excludes its upper bound, so the index is always
            // valid; removing the pick prevents it being chosen again.
            var rndIndex = Random.Range(0, validList.Count);
            results.Add(validList[rndIndex]);
            validList.RemoveAt(rndIndex);
        }

        return results;
    }

    /// <summary>
    /// Same sampling as GetRandomEnemies over the caller's own side, the caller included.
    /// </summary>
    public List<FighterEntity> GetRandomAllies(FighterEntity fighterEntity, float tarNum)
    {
        if (fighterEntity == null || !fighterEntity) { return new List<FighterEntity>(); }

        var team = fighterEntity.Team == TeamSide.Left ? TeamSide.Left : TeamSide.Right;
        var list = GetTeamMembers(team, true, fighterEntity.BattleTeamIndex);
        var validList = new List<FighterEntity>();
        foreach (var fighter in list)
        {
            if (fighter == null || !fighter) { continue; }
            if (fighter.IsDead()) continue;
            validList.Add(fighter);
        }

        var results = new List<FighterEntity>();
        if (validList.Count == 0) return results;

        var count = Mathf.Clamp((int)tarNum, 0, validList.Count);
        for (var i = 0; i < count; i++)
        {
            var rndIndex = Random.Range(0, validList.Count);
            results.Add(validList[rndIndex]);
            validList.RemoveAt(rndIndex);
        }

        return results;
    }

    /// <summary>
    /// Samples from every live unit of both sides, the caller included.
    /// </summary>
    public List<FighterEntity> GetRandomCharacters(FighterEntity fighterEntity, float tarNum)
    {
        if (fighterEntity == null || !fighterEntity) { return new List<FighterEntity>(); }

        var validList = GetAllCharacters(fighterEntity);
        var results = new List<FighterEntity>();
        if (validList.Count == 0) return results;

        var count = Mathf.Clamp((int)tarNum, 0, validList.Count);
        for (var i = 0; i < count; i++)
        {
            var rndIndex = Random.Range(0, validList.Count);
            results.Add(validList[rndIndex]);
            validList.RemoveAt(rndIndex);
        }

        return results;
    }

    /// <summary>
    /// The caller is not excluded, so it sits first at distance 0, followed by the other live
    /// allies nearest first.
    /// </summary>
    public List<FighterEntity> GetAllAllies(FighterEntity fighterEntity)
    {
        if (fighterEntity == null || !fighterEntity) { return new List<FighterEntity>(); }
        var team = fighterEntity.Team;
        var list = GetTeamMembers(team, true, fighterEntity.BattleTeamIndex);
        var distanceList = new List<(FighterEntity fighter, float distance)>();
        foreach (var fighter in list)
        {
            if (fighter == null || !fighter) { continue; }
            var distance = Vector3.Distance(fighterEntity.transform.position, fighter.transform.position);
            if (fighter.IsDead()) continue;
            distanceList.Add((fighter, distance));
        }
        distanceList.Sort((a, b) => a.distance.CompareTo(b.distance));
        return distanceList.Select(t => t.fighter).ToList();
    }

    /// <summary>
    /// Compares live main fighters only. A tie returns true.
    /// </summary>
    public bool IsTeamRemainBiggerThanOtherTeam(TeamSide team, int teamIndex)
    {
        var state = GetTeamState(teamIndex);
        if (state == null) return false;

        var teamAliveCount = team == TeamSide.Left
            ? state.LeftFighters.Count(fighter => fighter != null && fighter && !fighter.IsDead())
            : state.RightFighters.Count(fighter => fighter != null && fighter && !fighter.IsDead());

        var otherTeamAliveCount = team == TeamSide.Left
            ? state.RightFighters.Count(fighter => fighter != null && fighter && !fighter.IsDead())
            : state.LeftFighters.Count(fighter => fighter != null && fighter && !fighter.IsDead());

        return teamAliveCount >= otherTeamAliveCount;
    }

    /// <summary>
    /// A tie also returns true here, so with equal counts both this and
    /// IsTeamRemainBiggerThanOtherTeam return true.
    /// </summary>
    public bool IsTeamRemainSmallerThanOtherTeam(TeamSide team, int teamIndex)
    {
        var state = GetTeamState(teamIndex);
        if (state == null) return false;

        var teamAliveCount = team == TeamSide.Left
            ? state.LeftFighters.Count(fighter => fighter != null && fighter && !fighter.IsDead())
            : state.RightFighters.Count(fighter => fighter != null && fighter && !fighter.IsDead());

        var otherTeamAliveCount = team == TeamSide.Left
            ? state.RightFighters.Count(fighter => fighter != null && fighter && !fighter.IsDead())
            : state.LeftFighters.Count(fighter => fighter != null && fighter && !fighter.IsDead());

        return teamAliveCount <= otherTeamAliveCount;
    }


    /// <summary>
    /// Order matters: a fresh record, StartBattle on the main fighters, flags and timer reset, any
    /// old loop stopped, targets pre-locked, then the new loop and the skill managers. The UI panel
    /// is told last, and a global event is raised instead when there is no panel.
    /// </summary>
    public void StartGame(int teamIndex)
    {
        var state = GetTeamState(teamIndex);
        if (state == null) return;
        RefreshBattleRecord(teamIndex);

        foreach (var fighter in state.LeftFighters)
        {
            if (fighter != null && fighter)
                fighter.StartBattle();
        }
        foreach (var fighter in state.RightFighters)
        {
            if (fighter != null && fighter)
                fighter.StartBattle();
        }

        state.InGame = true;
        state.IsVictoryDelaying = false;
        state.ForceEnded = false;
        state.GoldIncomeBonus = 0f;
        ResetBattleTimer(teamIndex);             

        // Stopping the previous loop first means restarting a slot never leaves two loops running
        // on it.
        if (state.CombatCoroutine != null)
            StopCoroutine(state.CombatCoroutine);
        RefreshFighterLockTarget(teamIndex);
        state.CombatCoroutine = StartCoroutine(CombatCoroutine(teamIndex));
        PlayerBattleSkillManager.Instance.SetInBattle(true, teamIndex);
        EnemyBattleSkillManager.Instance?.SetInBattle(true, teamIndex);

        var ctrl = UIManager.Instance.GetMainMenuController();
        var map = ctrl?.GetPanelBattle(teamIndex);
        if (map)
        {
            map.OnBattleStartExternal();
        }
        else
        {
            EventManager.Instance.InvokeEvent(EventType.OnBattleStart);
        }
    }

    /// <summary>
    /// Clears the timer, the timeout latch and any visible countdown.
    /// </summary>
    private void ResetBattleTimer(int teamIndex)
    {
        var state = GetTeamState(teamIndex);
        if (state == null) return;
        state.BattleElapsed = 0f;
        state.TimeoutFailTriggered = false;
        HideEndCountDown(teamIndex);
        state.LastShownSeconds = -1;
    }

    /// <summary>
    /// Example: 191.8 seconds elapsed leaves 8.2 remaining, which is at or below 10, so 9 is shown.
    /// The UI is updated only when the whole second changes or the countdown was hidden.
    /// </summary>
    private void UpdateBattleTimer(int teamIndex, float deltaTime)
    {
        var state = GetTeamState(teamIndex);
        if (state == null) return;
        state.BattleElapsed += deltaTime;
        var remaining = BATTLE_TOTAL_TIME - state.BattleElapsed;

        if (remaining <= 0f)
        {
            // At zero the countdown shows 0 and the timeout fires once; after that each frame
            // returns here until InGame turns false.
            if (!state.TimeoutFailTriggered)
            {
                state.TimeoutFailTriggered = true;
                ShowEndCountDown(teamIndex, 0);
                TriggerTimeoutFail(teamIndex);
            }
            return;
        }

        // Above the warning time any visible countdown is hidden.
        if (remaining > END_WARNING_TIME)
        {
            HideEndCountDown(teamIndex);
            return;
        }

        var displaySeconds = Mathf.CeilToInt(remaining);
        if (!state.ShowingEndCountDown || displaySeconds != state.LastShownSeconds)
        {
            ShowEndCountDown(teamIndex, displaySeconds);
        }
    }

    /// <summary>
    /// Stores the shown value so UpdateBattleTimer can skip repeated updates for the same second.
    /// </summary>
    private void ShowEndCountDown(int teamIndex, int seconds)
    {
        var state = GetTeamState(teamIndex);
        if (state == null) return;
        state.ShowingEndCountDown = true;
        state.LastShownSeconds = seconds;
        var ctrl = UIManager.Instance.GetMainMenuController();
        ctrl?.GetPanelBattle(teamIndex)?.ShowEndCountDownExternal(seconds);
    }

    private void HideEndCountDown(int teamIndex)
    {
        var state = GetTeamState(teamIndex);
        if (state == null) return;
        if (!state.ShowingEndCountDown) return;
        state.ShowingEndCountDown = false;
        state.LastShownSeconds = -1;
        var ctrl = UIManager.Instance.GetMainMenuController();
        ctrl?.GetPanelBattle(teamIndex)?.HideEndCountDownExternal();
    }

    /// <summary>
    /// A timeout counts as a win for the right side. It is ignored outside a battle or while an end
    /// delay is already pending.
    /// </summary>
    public void TriggerTimeoutFail(int teamIndex)
    {
        var state = GetTeamState(teamIndex);
        if (state == null) return;
        if (!state.InGame) return;
        if (state.IsVictoryDelaying) return;
        StartCoroutine(DelayedEndGame(TeamSide.Right, teamIndex));
    }

    /// <summary>
    /// The left side is checked first, so if both sides are wiped out in the same tick the right
    /// side wins.
    /// </summary>
    private void CheckVictory(int teamIndex)
    {
        var state = GetTeamState(teamIndex);
        if (state == null) return;

        if (state.IsVictoryDelaying) { return; }
        
        if (CheckAllDead(TeamSide.Left, teamIndex))
        {
            StartCoroutine(DelayedEndGame(TeamSide.Right, teamIndex));
        }
        else if (CheckAllDead(TeamSide.Right, teamIndex))
        {
            StartCoroutine(DelayedEndGame(TeamSide.Left, teamIndex));
        }
    }

    /// <summary>
    /// An empty list never counts as wiped out. Null or destroyed entries are skipped, so a list
    /// holding only destroyed units counts as wiped out. A dead unit with LifeCount other than 0
    /// still counts as alive.
    /// </summary>
    private bool CheckAllDead(TeamSide team, int teamIndex)
    {
        var state = GetTeamState(teamIndex);
        if (state == null) return false;
        var list = team == TeamSide.Left ? state.LeftFighters : state.RightFighters;
        if (list.Count == 0) { return false; }

        foreach (var fighter in list)
        {
            if (fighter == null || !fighter) { continue; }
            if (!fighter.IsDead() || fighter.LifeCount != 0) return false;
        }

        return true;
    }

    /// <summary>
    /// The flag is set before the wait so no second end sequence starts in the meantime;
    /// WaitForSeconds uses scaled time.
    /// </summary>
    private IEnumerator DelayedEndGame(TeamSide winningTeam, int teamIndex)
    {
        var state = GetTeamState(teamIndex);
        if (state == null) yield break;
        state.IsVictoryDelaying = true;
        state.PendingWinner = winningTeam;

        yield return new WaitForSeconds(0.5f);

        if (state.ForceEnded)
        {
            state.IsVictoryDelaying = false;
            state.ForceEnded = false;
            yield break;
        }
        // EndGame receives PendingWinner as stored when the delay began.
        EndGame(state.PendingWinner, teamIndex);
        state.IsVictoryDelaying = false;
    }

    private void EndGame(TeamSide winningTeam, int teamIndex)
    {
        var state = GetTeamState(teamIndex);
        if (state == null) return;
        if (state.CombatCoroutine != null)
        {
            StopCoroutine(state.CombatCoroutine);
            state.CombatCoroutine = null;
        }

        // The result holds the state's own fighter lists, not copies; because ClearTeamBattleState
        // replaces the state object, the result keeps these lists.
        var result = new BattleResult
        {
            Fighters = state.LeftFighters,
            Enemies = state.RightFighters,
            Win = winningTeam == TeamSide.Left
        };

        SetTeamBattleResult(teamIndex, result);
        // The record's minion list is filled before it is stored and reported, and StopCombat runs
        // only after GlobalStageManager has been told.
        ReadyRecord(teamIndex, winningTeam == TeamSide.Left);
        SetTeamBattleRecord(teamIndex, state.Record);
        GlobalStageManager.Instance.BattleEnded(result, state.Record, teamIndex, teamIndex);
        StopCombat(teamIndex);

        var ctrl = UIManager.Instance.GetMainMenuController();
        if (ctrl == null) return;
        var map = ctrl.GetPanelBattle(teamIndex);
        map?.OnBattleEndExternal(result.Win);
    }

    /// <summary>
    /// Stops the loop and tears the slot down without producing a result. ForceEnded makes any
    /// pending DelayedEndGame give up instead of calling EndGame.
    /// </summary>
    public void ForceEndTeamByShowTeam(int showTeamIndex)
    {
        var state = GetTeamState(showTeamIndex);
        if (state == null) return;
        state.ForceEnded = true;
        if (state.CombatCoroutine != null)
        {
            StopCoroutine(state.CombatCoroutine);
            state.CombatCoroutine = null;
        }
        StopCombat(showTeamIndex);
        SpawnFighterManager.Instance.ClearActiveFighters(showTeamIndex);
        EventManager.Instance.InvokeEvent(EventType.ForceEndBattle, showTeamIndex);
        PlayerBattleSkillManager.Instance?.OnForceEndBattle(showTeamIndex);
    }

    public void ResetForceEnded(int teamIndex)
    {
        var state = GetTeamState(teamIndex);
        if (state == null) return;
        state.ForceEnded = false;
    }

    /// <summary>
    /// Shared teardown for normal and forced ends. With InGame false the combat loop exits and
    /// Update stops advancing this slot's timer.
    /// </summary>
    private void StopCombat(int teamIndex)
    {
        var state = GetTeamState(teamIndex);
        if (state == null) return;

        state.InGame = false;
        state.CombatCoroutine = null;
        HideEndCountDown(teamIndex);
        state.BattleElapsed = 0f;

        foreach (var fighter in state.LeftFighters)
        {
            if (fighter != null && fighter)
            {
                // Main fighters are made invincible before EndBattle so they take no further
                // damage during the teardown below.
                fighter.IsInvincible = true;
                fighter.EndBattle();
            }
        }

        foreach (var fighter in state.RightFighters)
        {
            if (fighter != null && fighter)
            {
                fighter.IsInvincible = true;
                fighter.EndBattle();
            }
        }

        ReturnAllTurretsToPool(teamIndex);
        ReturnAllRemainsToPool(teamIndex);

        // Projectiles, spells, buffs, effects and drops belonging to this slot are cleared, then
        // the skill managers leave battle mode and the position cache is emptied.
        ProjectileManager.Instance.ClearAllProjectilesByTeam(teamIndex);
        SpellManager.Instance.ClearAllSpells(teamIndex);
        BuffManager.Instance.ClearAllBuffs(teamIndex);
        AnimationManager.Instance.ClearAllAoeContinuousEffects(teamIndex);
        AnimationManager.Instance.ClearAllRemains(teamIndex);
        AnimationManager.Instance.ClearAnimations(teamIndex);

        PoopDropManager.Instance.ClearAllByTeam(teamIndex);
        PlayerBattleSkillManager.Instance?.SetInBattle(false, teamIndex);
        EnemyBattleSkillManager.Instance?.SetInBattle(false, teamIndex);
        PlayerBattleSkillManager.Instance?.OnForceEndBattle(teamIndex);
        ClearDefaultPositions(teamIndex);
    }

    /// <summary>
    /// FindObjectsOfType only returns active objects, so inactive remains are not visited here.
    /// </summary>
    public void ReturnAllRemainsToPool(int teamIndex)
    {
        if (teamIndex < 0) return;
        RemainsEntity.ForceEndAll(teamIndex);
        var allRemains = Object.FindObjectsOfType<RemainsEntity>();
        foreach (var remains in allRemains)
        {
            if (remains == null || !remains) 
                continue;
            if (remains.BattleTeamIndex != teamIndex) 
                continue;
            remains.ReturnToPool();
        }
        RemainsEntity.ClearMarkedTargets();
    }

    /// <summary>
    /// First returns the turrets the slot lists, then sweeps the scene for other live turrets whose
    /// own slot and owner's slot both match, skipping ownerless ones.
    /// </summary>
    public void ReturnAllTurretsToPool(int teamIndex)
    {
        if (teamIndex < 0) return;

        var state = GetTeamState(teamIndex);
        if (state == null) return;

        // Iterates over copies, so a ReturnToPool that changes the slot's turret lists cannot
        // break the enumeration.
        var leftTurrets = state.LeftTurrets.ToList();
        var rightTurrets = state.RightTurrets.ToList();

        foreach (var turret in leftTurrets)
        {
            if (turret != null) turret.ReturnToPool();
        }
        foreach (var turret in rightTurrets)
        {
            if (turret != null) turret.ReturnToPool();
        }

        state.LeftTurrets.Clear();
        state.RightTurrets.Clear();

        var allTurrets = Object.FindObjectsOfType<TurretEntity>();
        foreach (var turret in allTurrets)
        {
            if (turret == null) continue;
            if (turret.BattleTeamIndex != teamIndex) continue;
            if (turret.IsDead()) continue;
            if (turret.Owner == null) continue;
            if (turret.Owner.BattleTeamIndex != teamIndex) continue;

            turret.ReturnToPool();
        }
    }

    /// <summary>
    /// Marked dummies skip AI in HandleFighterBehavior and cannot move; they still get stat effects
    /// and can die.
    /// </summary>
    public void SetRightTeamDummy(int teamIndex = 0)
    {
        var state = GetTeamState(teamIndex);
        if (state == null) return;
        foreach (var fighter in state.RightFighters)
        {
            if (fighter != null && fighter)
            {
                fighter.IsDummy = true;
                fighter.CanMove = false;
            }
        }
    }

    /// <summary>
    /// Gives each battle a fresh record with empty collections. The slot must exist, since the
    /// state is not null-checked.
    /// </summary>
    private void RefreshBattleRecord(int teamIndex)
    {
        var state = GetTeamState(teamIndex);
        state.Record = new BattleRecord();
        state.Record.CastAbilityNum = new Dictionary<int, int>();
        state.Record.EnemyMinionList = new List<int>();
        state.Record.EnemyId = new List<int>();
    }

    private void ReadyRecord(int teamIndex, bool isWin)
    {
        var state = GetTeamState(teamIndex);
        if (state == null) return;

        // The list is rebuilt on every end, so a loss leaves it empty and a win copies the spawned
        // enemy minion types.
        state.Record.EnemyMinionList = new List<int>();

        if (!isWin) return;
        state.Record.EnemyMinionList.AddRange(state.SpawnedEnemyMinionIds);
    }

    /// <summary>
    /// Counts casts per ability id: the first cast of id 12 stores 1, and a second makes it 2.
    /// Nothing is counted when the slot or its record is missing.
    /// </summary>
    public void AddAbilityCount(int id, int teamIndex)
    {
        var state = GetTeamState(teamIndex);
        if (state?.Record == null) return;
        if (state.Record.CastAbilityNum == null)
            state.Record.CastAbilityNum = new Dictionary<int, int>();
        if (state.Record.CastAbilityNum.TryGetValue(id, out var oldNum))
            state.Record.CastAbilityNum[id] = oldNum + 1;
        else
            state.Record.CastAbilityNum[id] = 1;
    }

    public void ClearDropItemEvent()
    {
        // Removes every subscriber at once; this works only from inside the class, so outside code
        // uses this method.
        DropItemEvent = null;
    }

    public event System.Action<FighterEntity, int> DropItemEvent;

    /// <summary>
    /// Creates a GameObject holding a new CombatManager when none exists yet, or when the old one
    /// was destroyed, since Unity's == treats destroyed objects as null.
    /// </summary>
    public static CombatManager Instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject("CombatManager");
                _instance = go.AddComponent<CombatManager>();
            }
            return _instance;
        }
    }
}
