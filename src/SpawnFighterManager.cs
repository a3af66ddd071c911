/*
 * Spawns the fighters, minions, clones and turrets of one or more battles running at once, and
 * recycles their GameObjects through queues keyed by type. Each battle is identified by a
 * show-team index. That index picks a Y band (base height plus index × 200), is stamped on
 * fighters, minions and clones, and lets ClearActiveFighters act on one battle only. Spawning
 * takes an object from the matching queue or instantiates its prefab from Resources, hard-resets
 * it, cancels any pending renderer-hide timer, activates it and sets it up. Fighters, minions and
 * clones are also recorded in the active list. The Return methods reverse this and keep at most
 * five idle objects per type.
 */
using System.Collections.Generic;
using UnityEngine;
using cfg.Fighter;
using Unity.Mathematics;

/// <summary>
/// 生成战士管理器
/// </summary>
public class SpawnFighterManager : MonoBehaviour
{
    /// <summary>
    /// Lazily created singleton. Unity's overloaded null check treats a destroyed instance as null,
    /// so a fresh host GameObject is made on the next access.
    /// </summary>
    private static SpawnFighterManager _instance;
    public static SpawnFighterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("SpawnFighterManager").AddComponent<SpawnFighterManager>();
            }
            return _instance;
        }
    }
    //Key: FighterType, Value: GameObjects.
    private Dictionary<int, Queue<GameObject>>  _fighterPool    = new   Dictionary<int, Queue<GameObject>>();
        /// <summary>
        /// Idle turrets, keyed by the turret type index passed to ReturnTurretToPool, the same key
        /// GetTurretFromPool looks up.
        /// </summary>
        private Dictionary<int, Queue<GameObject>> _turretPool      = new   Dictionary<int, Queue<GameObject>>();
    /// <summary>
    /// Idle minions, keyed by the minion type id that GetCharacterType returns.
    /// </summary>
    private Dictionary<int, Queue<GameObject>> _minionPool      = new   Dictionary<int, Queue<GameObject>>();
    /// <summary>
    /// Fighters, minions and clones currently in play across all battles. ClearActiveFighters
    /// filters it by BattleTeamIndex, and the Return methods remove entries from it.
    /// </summary>
    private List<GameObject>                    _activeFighters = new  List<GameObject>();
    /// <summary>单台地面生成对位的 Y 间隔（两台战斗并发时错开，避免站位重叠）。</summary>
    public const float SPAWN_Y_OFFSET_PER_TEAM = 200f;
    /// <summary>
    /// Ground height shared by every spawn. Battle n stands at this value plus n ×
    /// SPAWN_Y_OFFSET_PER_TEAM, for example 0.157 + 2 × 200 = 400.157 for battle 2.
    /// </summary>
    public const float SPAWN_BASE_Y = 0.157f;

    /// <summary>
    /// Cap on idle objects per type in each pool. When a full queue receives an object, its oldest
    /// entries are destroyed first.
    /// </summary>
    private const int MaxPoolSize = 5;

    /// <summary>
    /// Reads the field directly rather than Instance, so asking for the count never creates the
    /// manager.
    /// </summary>
    public static int ActiveFighterCount => _instance == null ? 0 : _instance._activeFighters.Count;

    /// <summary>
    /// Spawns both sides of one battle, hands the entities to that battle's UI, then registers them
    /// with CombatManager. The caller's lists are sorted in place.
    /// </summary>
    public void SpawnAllFighters(List<FighterObject> leftFighters, List<FighterObject> rightFighters, int showTeamIndex)
    {
        List<FighterEntity> outLeftFighters = new List<FighterEntity>();
        List<FighterEntity> outRightFighters = new List<FighterEntity>();
        
        // Descending by Rank, so the loop index passed as the slot index is the rank order: index
        // 0 is the highest rank.
        leftFighters.Sort((a, b) => b.Rank.CompareTo(a.Rank));
        rightFighters.Sort((a, b) => b.Rank.CompareTo(a.Rank));
            
        for (int i = 0; i < leftFighters.Count; i++)
        {
            FighterObject fighter = leftFighters[i];
            // Skipped entries still consume their index, so the remaining fighters keep the slot
            // they had after sorting.
            if(fighter == null || fighter.id == "") continue;
            FighterEntity entity = SpawnFighter(fighter, TeamSide.Left, i, showTeamIndex);
            outLeftFighters.Add(entity);
        }
        for (int i = 0; i < rightFighters.Count; i++)
        {
            FighterObject fighter = rightFighters[i];
            if(fighter == null || fighter.id == "") continue;
            FighterEntity entity = SpawnFighter(fighter, TeamSide.Right, i, showTeamIndex);
            outRightFighters.Add(entity);
        }
            
        // Uses the battle panel for this show team when the main menu has one. Otherwise the same
        // reset and setup are broadcast as events, with the two lists packed into one tuple
        // payload.
        PanelBattle battlePanel = UIManager.Instance.GetMainMenuController()?.GetPanelBattle(showTeamIndex);
        if (battlePanel != null)
        {
            battlePanel.ResetCharCom();
            battlePanel.SetCombatUIExternal(outLeftFighters, outRightFighters);
        }
        else
        {
            EventManager.Instance.InvokeEvent(EventType.ResetCombatUI);
            EventManager.Instance.InvokeEvent(EventType.SetCombatUI, (outLeftFighters, outRightFighters));
        }

        // Registration comes last, after the UI has received the lists.
        CombatManager.Instance.RegisterFighter(outLeftFighters, outRightFighters, showTeamIndex);
    }

    /// <summary>
    /// Places one fighter at its configured distance from the centre of its battle band and returns
    /// its entity, or null when the character type has no detail entry.
    /// </summary>
    private FighterEntity SpawnFighter(FighterObject obj, TeamSide team, int index, int showTeamIndex)
    {
        CharacterDetail detail = LubanManager.Instance.GetCharacterDetail(obj.Type);
        if (detail == null)
        {
            return null;
        }
        
        int? fighterType = detail?.IdChar;
        Vector3 location = GetSpawnLocation(team, detail, showTeamIndex);
        GameObject fighterObject = GetFighterFromPool((CharacterTypes)fighterType);
        FighterEntity characterEntity = fighterObject.GetComponent<FighterEntity>();
        // Release时Pool会Reset，但Debug/Editor环境中可能延迟，这里强制调用HardReset()到Fighter启动
        characterEntity.HardResetForPoolReuse();
        // 当已有被销毁/取消的HideRenderers协程时，先取消，否则SetActive(true)无法恢复Renderer
        characterEntity = fighterObject.GetComponent<FighterEntity>();
        // Cancelled before SetActive(true). A pending hide timer left over from the object's
        // previous life could otherwise hide the renderers again after reactivation.
        characterEntity.CancelHideRendererTimer();
        fighterObject.SetActive(true);
        characterEntity.SetUpCharacter(team, obj, index);
        characterEntity.BattleTeamIndex = showTeamIndex;
        // Maps SpawnPoint to a position band: up to 3.3 gives 0, above 3.3 up to 6.6 gives 1,
        // beyond 6.6 gives 2. A value of exactly 3.3 takes the first branch (0), and 5.0 gives 1.
        if (detail!.SpawnPoint <= 3.3f)
        {
            characterEntity.posType = 0;
        }
        else if (detail!.SpawnPoint >= 3.3f && detail!.SpawnPoint <= 6.6f)
        {
            characterEntity.posType = 1;
        }
        else
        {
            characterEntity.posType = 2;
        }
        // The position is written after setup, and the object joins the active list so
        // ClearActiveFighters can later find it by battle.
        fighterObject.transform.position = location;
        _activeFighters.Add(fighterObject);

        return characterEntity;
    }

    /// <summary>
    /// Fetches and activates a pooled or new fighter object without resetting, positioning or
    /// setting it up. The object is not added to the active list.
    /// </summary>
    public GameObject GetFighter(CharacterTypes type)
    {
        CharacterDetail detail = LubanManager.Instance.GetCharacterDetail(type);
        if (detail == null)
        {
            return null;
        }

        GameObject fighterObject = GetFighterFromPool(type);
        fighterObject.SetActive(true);
        fighterObject.GetComponent<FighterEntity>().CancelHideRendererTimer();

        return fighterObject;
    }

    /// <summary>
    /// Mirrors the spawn distance around X = 0: Left stands at −SpawnPoint and Right at
    /// +SpawnPoint. With SpawnPoint 4 on battle 1, Left goes to (−4, 200.157, 0).
    /// </summary>
    private Vector3 GetSpawnLocation(TeamSide team, CharacterDetail detail, int showTeamIndex)
    {
        float baseX = detail!.SpawnPoint;
            
        switch (team)
        {
            case TeamSide.Left:
                return new Vector3(-baseX, SPAWN_BASE_Y + showTeamIndex * SPAWN_Y_OFFSET_PER_TEAM, 0);
            default:
                return new Vector3(baseX, SPAWN_BASE_Y + showTeamIndex * SPAWN_Y_OFFSET_PER_TEAM, 0);
        }
    }

    /// <summary>
    /// 根据召唤物ID在主人左右spawnPoint区域生成召唤物
    /// </summary>
    public FighterEntity SpawnMinion(int minionId, FighterEntity owner, TeamSide team)
    {
        // Returns null without spawning when the minion id has no detail entry or CombatManager
        // refuses another minion for this side and battle.
        MinionDetail detail = LubanManager.Instance.GetMinionDetail(minionId);
        if (detail == null)
        {
            return null;
        }

        if (!CombatManager.Instance.CanRegisterMinion(team, owner.BattleTeamIndex))
        {
            return null;
        }

        int? minionType = detail?.IdChar;
        // The Y band: battle index times SPAWN_Y_OFFSET_PER_TEAM.
        float teamYOffset = owner.BattleTeamIndex * SPAWN_Y_OFFSET_PER_TEAM;
        
        // The minion appears SpawnOffset units from its owner, toward larger X for Left and
        // smaller X for Right. An owner at x = −3 with offset 1.5 on Left yields x = −1.5.
        Vector3 spawnPosition = team == TeamSide.Left ? new Vector3(owner.transform.position.x + detail!.SpawnOffset, SPAWN_BASE_Y + teamYOffset, 0) : new Vector3(owner.transform.position.x - detail!.SpawnOffset, SPAWN_BASE_Y + teamYOffset, 0);

        GameObject minionObject = GetMinionFromPool((MinionTypes)minionType!);
        minionObject.transform.position = spawnPosition;
        // 与 SpawnFighter 一致：入队复用后先整体重置，再 SetUpCharacter，避免 Waiting/移动条件脏状态
        FighterEntity poolReset = minionObject.GetComponent<FighterEntity>();
        // The position is set while the object is still inactive, and the reset happens before
        // SetActive, matching the order used in SpawnFighter.
        if (poolReset != null)
        {
            poolReset.HardResetForPoolReuse();
        }
        minionObject.SetActive(true);
        // 取消HideRenderers协程，防止被销毁的Minion的协程将Renderer优先隐藏
        var minionEntity = minionObject.GetComponent<FighterEntity>();
        minionEntity.CancelHideRendererTimer();

        minionEntity.BattleTeamIndex = owner.BattleTeamIndex;
        MinionObject minionObj = new MinionObject();
        minionObj.Type = (MinionTypes)detail.IdChar;
        minionObj.Level = owner.Level;
        // A random start delay of 0 to 3 seconds staggers minions spawned together. The minion
        // inherits the owner's level and battle index.
        float spawnDelay = UnityEngine.Random.Range(0f, 3f);
        minionEntity.SetUpCharacter(team, minionObj, owner, spawnDelay);

        // The minion is tracked both here, for cleanup by battle, and in CombatManager under the
        // owner's battle.
        _activeFighters.Add(minionObject);
        CombatManager.Instance.AddMinion(minionEntity, owner.BattleTeamIndex);
        return minionEntity;
    }

    /// <summary>
    /// 在 owner 贴近一侧生成「分身」（与 owner 同类型）。
    /// </summary>
    /// <param name="posTarget">非空则以该目标的 X 为生成基准，方向沿用 owner 的阵营</param>
    public FighterEntity SpawnClone(FighterEntity owner, int hpPercent, bool canCastAbility, FighterEntity posTarget = null)
    {
        if (owner == null)
        {
            return null;
        }

        // Guards against re-entering SpawnClone for the same owner, for example when clone setup
        // triggers another clone. Exit runs in the finally block only when Enter succeeded,
        // because the early return sits outside the try.
        if (!RecursionGuard.Enter("SpawnClone", owner.GetInstanceID()))
        {
            return null;
        }

        try
        {
            if (!CombatManager.Instance.CanRegisterMinion(owner.Team, owner.BattleTeamIndex))
            {
                return null;
            }

            // Refuses the clone when it would nest deeper than MaxCloneDepth.
            if (FighterEntity.GetNextCloneDepth(owner) > FighterEntity.MaxCloneDepth)
            {
                return null;
            }

            CharacterTypes charType = (CharacterTypes)owner.GetCharacterType();
            CharacterDetail detail = LubanManager.Instance.GetCharacterDetail(charType);
            if (detail == null)
            {
                return null;
            }

            float teamYOffset = owner.BattleTeamIndex * SPAWN_Y_OFFSET_PER_TEAM;
            // Spawn offset grows with the owner's height but never drops below 0.8. Height 5 gives
            // 1.0, and height 2 gives 0.8.
            float offsetCore = Mathf.Max(0.8f, owner.height * 0.2f);
            Vector3 spawnPosition = owner.Team == TeamSide.Left
                ? new Vector3((posTarget != null ? posTarget.transform.position.x : owner.transform.position.x) + offsetCore, SPAWN_BASE_Y + teamYOffset, 0)
                : new Vector3((posTarget != null ? posTarget.transform.position.x : owner.transform.position.x) - offsetCore, SPAWN_BASE_Y + teamYOffset, 0);

            // A clone uses the owner's character type, so it comes from and later returns to the
            // regular fighter pool, not the minion pool.
            GameObject obj = GetFighterFromPool(charType);
            obj.transform.position = spawnPosition;
            FighterEntity cloneReset = obj.GetComponent<FighterEntity>();
            if (cloneReset != null)
            {
                cloneReset.HardResetForPoolReuse();
            }

            obj.SetActive(true);
            FighterEntity fe = obj.GetComponent<FighterEntity>();
            fe.CancelHideRendererTimer();
            fe.BattleTeamIndex = owner.BattleTeamIndex;
            float spawnDelay = UnityEngine.Random.Range(0f, 3f);
            fe.SetUpCloneCharacter(owner, hpPercent, canCastAbility, spawnDelay);

            // Same SpawnPoint-to-position-band mapping as SpawnFighter.
            if (detail.SpawnPoint <= 3.3f)
            {
                fe.posType = 0;
            }
            else if (detail.SpawnPoint >= 3.3f && detail.SpawnPoint <= 6.6f)
            {
                fe.posType = 1;
            }
            else
            {
                fe.posType = 2;
            }

            _activeFighters.Add(obj);
            CombatManager.Instance.AddMinion(fe, owner.BattleTeamIndex);
            return fe;
        }
        finally
        {
            RecursionGuard.Exit();
        }
    }

    //attackOnce: 是否只攻击一次
    public TurretEntity SpawnTurret(int turretTypeId, FighterEntity owner, FighterEntity target, bool attackOnce = false)
    {
        // Places a turret beside its owner or its target and registers it with CombatManager under
        // the owner's battle. Returns null when the detail, the owner or the setup is missing.
        TurretDetail detail = LubanManager.Instance.GetTurretDetail(turretTypeId);
        
        if (detail == null)
        {
            return null;
        }

        // The implicit bool check also catches an owner whose Unity object has been destroyed.
        if (owner == null || !owner)
        {
            return null;
        }

        if (target == null || !target || target.IsDead())
        {
            target = owner;
        }
        // Turrets are not added to the active list. They are reached through
        // CombatManager.AddTurret instead.
        GameObject turretObject = GetTurretFromPool(detail.IdChar);
        var turretEntityOnPool = turretObject.GetComponent<TurretEntity>();
        if (turretEntityOnPool != null)
        {
            turretEntityOnPool.HardResetForPoolReuse();
        }

        // 根据 posType 选择方向判断基准
        // posType==1 以目标为基准，否则以释放者为基准
        bool isTurretFacingRight = detail.PosType == 1
            ? target.IsCharFacingRight()
            : owner.IsCharFacingRight();
        // Detail PosType 1 anchors on the target, while any other value anchors on the owner. The
        // turret goes Offset units in front of the anchor's facing, then is clamped to [−10, 10].
        // An owner at x = 9 facing right with Offset 2 lands at 10.
        float baseX = isTurretFacingRight
            ? (detail.PosType == 1 ? target.transform.position.x : owner.transform.position.x) + detail.Offset
            : (detail.PosType == 1 ? target.transform.position.x : owner.transform.position.x) - detail.Offset;
        baseX = math.clamp(baseX, -10, 10);
        float yOffset = SPAWN_BASE_Y + owner.BattleTeamIndex * SPAWN_Y_OFFSET_PER_TEAM;
        var posByPosType = detail.PosType == 1 ? target.transform.position : owner.transform.position;
        turretObject.transform.position = new Vector3(baseX, yOffset, posByPosType.z);
        TurretEntity turretEntity = turretObject.GetComponent<TurretEntity>();
        turretEntity.SetupTurret(turretTypeId, owner, attackOnce);
        // SetupTurret can leave the object inactive. In that case the turret is neither registered
        // nor returned.
        if (!turretEntity.gameObject.activeSelf)
        {
            return null;
        }
        CombatManager.Instance.AddTurret(turretEntity, owner.BattleTeamIndex);

        return turretEntity;
    }

    /// <summary>
    /// Files the turret under key 0.
    /// </summary>
    public void ReturnTurretToPool(GameObject turret)
    {
        ReturnTurretToPool(turret, 0);
    }
    
    public void ReturnTurretToPool(GameObject turret, int turretTypeIndex)
    {
        if (turret == null)
            return;
        var turretEntity = turret.GetComponent<TurretEntity>();
        if (turretEntity != null)
        {
            turretEntity.HardResetForPoolReuse();
            turretEntity.ResetCharacter();
        }

        turret.SetActive(false);

        if (!_turretPool.TryGetValue(turretTypeIndex, out var queue))
        {
            queue = new Queue<GameObject>();
            _turretPool[turretTypeIndex] = queue;
        }

        // Trims to four before enqueueing, so the queue ends at most at MaxPoolSize and always
        // keeps the object just returned.
        while (queue.Count >= MaxPoolSize)
        {
            Destroy(queue.Dequeue());
        }

        queue.Enqueue(turret);
    }
    private GameObject GetTurretFromPool(int turretTypeIndex)
    {
        // Only a non-empty queue is used. A miss loads the prefab path from the turret detail and
        // instantiates a fresh, unpositioned copy.
        if (_turretPool.TryGetValue(turretTypeIndex, out var queue) && queue.Count > 0)
        {
            return queue.Dequeue();
        }
        TurretDetail detail = LubanManager.Instance.GetTurretDetail(turretTypeIndex);
        if (detail == null)
        {
            Debug.LogError($"Turret detail not found: {turretTypeIndex}");
            return null;
        }
        GameObject prefab = Resources.Load<GameObject>($"Prefab/Turret/{detail.Path}");
        if (prefab == null)
        {
            Debug.LogError($"Turret prefab not found: {detail.Path}");
            return null;
        }
        return Instantiate(prefab);
    }

    private GameObject GetFighterFromPool(CharacterTypes path)
    {
        // Creates the queue on first use so ReturnFighterToPool always finds one for this type.
        if (!_fighterPool.TryGetValue((int)path, out var queue))
        {
            queue = new Queue<GameObject>();
            _fighterPool[(int)path] = queue;
        }

        if (queue.Count > 0)
        {
            return queue.Dequeue();
        }

        // The prefab file name is the enum member's name, for example
        // Prefab/Fighter/<CharacterTypes name>.
        GameObject prefab = Resources.Load<GameObject>("Prefab/Fighter/" + path.ToString());
        if (prefab == null)
        {
            Debug.LogError("Fighter prefab not found: Prefab/Fighter/" + path.ToString());
            return null;
        }

        return Instantiate(prefab);
    }

    private GameObject GetMinionFromPool(MinionTypes path)
    {
        if (!_minionPool.TryGetValue((int)path, out var queue))
        {
            queue = new Queue<GameObject>();
            _minionPool[(int)path] = queue;
        }

        if (queue.Count > 0)
        {
            return queue.Dequeue();
        }

        GameObject prefab = Resources.Load<GameObject>("Prefab/Minion/" + path.ToString());
        if (prefab == null)
        {
            Debug.LogError("Minion prefab not found: Prefab/Minion/" + path.ToString());
            return null;
        }

        return Instantiate(prefab);
    }

    public void ReturnMinionToPool(GameObject minion)
    {
        if (minion == null)
            return;
        var fighterEntity = minion.GetComponent<FighterEntity>();
        if (fighterEntity != null)
        {
            // Each reset is wrapped separately, so a throwing reset still lets the minion be
            // deactivated and pooled.
            try { fighterEntity.HardResetForPoolReuse(); }
            catch (System.Exception ex) { Debug.LogWarning($"[SpawnFighterManager] ReturnMinionToPool HardReset 异常: {ex.Message}"); }
            try { fighterEntity.ResetCharacter(); }
            catch (System.Exception ex) { Debug.LogWarning($"[SpawnFighterManager] ReturnMinionToPool ResetCharacter 异常: {ex.Message}"); }
        }

        minion.SetActive(false);

        // Without a FighterEntity the type key is unknown. The object stays deactivated but is
        // neither pooled nor removed from the active list.
        if (fighterEntity == null)
        {
            Debug.LogError($"[SpawnFighterManager] ReturnMinionToPool: entity is null for minion {minion?.name}, skipping pool return");
            return;
        }
        
        int type = fighterEntity.GetCharacterType();
        if (!_minionPool.TryGetValue(type, out var queue))
        {
            queue = new Queue<GameObject>();
            _minionPool[type] = queue;
        }

        while (queue.Count >= MaxPoolSize)
        {
            Destroy(queue.Dequeue());
        }

        queue.Enqueue(minion);
        _activeFighters.Remove(minion);
    }

    public void ReturnFighterToPool(GameObject fighter)
    {
        if (fighter == null)
            return;
        var fighterEntity = fighter.GetComponent<FighterEntity>();
        if (fighterEntity != null)
        {
            try { fighterEntity.HardResetForPoolReuse(); }
            catch (System.Exception ex) { Debug.LogWarning($"[SpawnFighterManager] ReturnFighterToPool HardReset 异常: {ex.Message}"); }
            try { fighterEntity.ResetCharacter(); }
            catch (System.Exception ex) { Debug.LogWarning($"[SpawnFighterManager] ReturnFighterToPool ResetCharacter 异常: {ex.Message}"); }
            // Cleared so a reused fighter does not start its next battle flagged as under control.
            fighterEntity.IsInControl = false;
        }

        fighter.SetActive(false);

        if (fighterEntity == null)
        {
            Debug.LogError($"[SpawnFighterManager] ReturnFighterToPool: entity is null for fighter {fighter?.name}, skipping pool return");
            return;
        }
        
        int type = fighterEntity.GetCharacterType();
        if (!_fighterPool.TryGetValue(type, out var queue))
        {
            queue = new Queue<GameObject>();
            _fighterPool[type] = queue;
        }

        while (queue.Count >= MaxPoolSize)
        {
            Destroy(queue.Dequeue());
        }

        queue.Enqueue(fighter);
        _activeFighters.Remove(fighter);
    }

  

    public void ClearActiveFighters(int showTeamIndex)
    {
        CombatPauseController.Instance.RemoveShowTeamAllSkillFx(showTeamIndex);
        // Matches are copied first, because the Return methods remove entries from _activeFighters
        // while this loop would still be enumerating it.
        var toRemove = new List<GameObject>();
        foreach (var fighter in _activeFighters)
        {
            var fe = fighter.GetComponent<FighterEntity>();
            if (fe != null && fe.BattleTeamIndex == showTeamIndex)
            {
                toRemove.Add(fighter);
            }
        }

        // Objects without a FighterEntity are never collected, so the turret branch applies only
        // to objects carrying both components.
        foreach (var fighter in toRemove)
        {
            var fe = fighter.GetComponent<FighterEntity>();
            if (fighter.GetComponent<TurretEntity>() != null)
            {
                ReturnTurretToPool(fighter, fighter.GetComponent<TurretEntity>().TurretTypeIndex);
            }
            else if (fe.GetCharacterType() >= 2000)
            {
                // Character type ids of 2000 and above are sent to the minion pool, and lower ids
                // to the fighter pool.
                ReturnMinionToPool(fighter);
            }
            else
            {
                ReturnFighterToPool(fighter);
            }
            // ReturnTurretToPool does not touch the active list, so this removal is what drops
            // turrets. For the other branches it finds nothing left to remove.
            _activeFighters.Remove(fighter);
        }
    }
}
