/*
 * Plays a cast effect on a fighter for a short real-time window, then returns the effect objects
 * to a pool. ExtendFade lazily loads three prefabs and takes a pooled or new group. It parents the
 * group's back and front parts to the entity, raises a per-entity count that moves the entity to
 * the Fade sorting layer, and starts a coroutine that waits before recycling. Recycling runs on
 * timeout or through the remove methods: it takes the group off its team's active list, releases
 * the fade count, hides and detaches the parts, and pools or destroys them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 战斗暂停
public class CombatPauseController : MonoBehaviour
{
    /// <summary>
    /// Valid show team indices are 0 to ShowTeamCount - 1, which must match the three lists in
    /// _activeFxLists.
    /// </summary>
    private const int ShowTeamCount = 3;
    /// <summary>
    /// Groups recycled while the queue already holds this many are destroyed instead of pooled.
    /// </summary>
    private const int MaxPoolSize = 24;
    private const string FadeLayerName = "Fade";
    /// <summary>
    /// Wait in real seconds at time scale 1; it is divided by the scale captured at cast, so 0.5 at
    /// timeScale 2 waits 0.25 real seconds.
    /// </summary>
    private float _pauseDuration = 0.5f; // 暂停时长
    private readonly Queue<SkillFxGroup> _fxPool = new();
    private readonly List<SkillFxGroup>[] _activeFxLists =
    {
        new(),
        new(),
        new()
    };
    /// <summary>
    /// Number of live groups per entity; the sorting layer is switched on the first acquire and
    /// restored only when the count drops back to zero.
    /// </summary>
    private readonly Dictionary<FighterEntity, int> _fadeRefCounts = new();

    private bool _init;

    /// <summary>
    /// Creates a persistent host object on first access when none exists, so callers do not get
    /// null.
    /// </summary>
    public static CombatPauseController Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("CombatPauseController");
                _instance = go.AddComponent<CombatPauseController>();
                DontDestroyOnLoad(go);
            }

            return _instance;
        }
    }

    private static CombatPauseController _instance;

    /// <summary>
    /// The first instance claims the singleton and survives scene loads; a later duplicate destroys
    /// its own GameObject.
    /// </summary>
    private void Awake()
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
    /// 施法时在角色身上播放施法特效，并在暂停时长结束后回收
    /// </summary>
    /// <param name="entity"></param>
    public void ExtendFade(FighterEntity entity)
    {
        if (entity == null)
        {
            return;
        }

        // An index outside 0 to 2 skips the effect entirely.
        int showTeamIndex = entity.BattleTeamIndex;
        if (!IsValidShowTeamIndex(showTeamIndex))
        {
            return;
        }

        if (!_init)
        {
            InitFx();
        }

        // Null only when the pool is empty and a prefab failed to load.
        SkillFxGroup fxGroup = GetFxGroup();
        if (fxGroup == null)
        {
            return;
        }

        // Preparing first sets ShowTeamIndex, which RemoveFromActiveList needs when the group is
        // recycled.
        PrepareFxGroup(fxGroup, entity, showTeamIndex);
        _activeFxLists[showTeamIndex].Add(fxGroup);
        // The handle is kept so early removal can stop the wait.
        fxGroup.Routine = StartCoroutine(PauseRoutine(fxGroup));
    }

    public void RemoveShowTeamAllSkillFx(int showTeamIndex)
    {
        if (!IsValidShowTeamIndex(showTeamIndex))
        {
            return;
        }

        List<SkillFxGroup> activeFxGroups = _activeFxLists[showTeamIndex];
        if (activeFxGroups.Count == 0)
        {
            return;
        }

        // Iterates over a copy because recycling removes each group from this list.
        foreach (SkillFxGroup fxGroup in new List<SkillFxGroup>(activeFxGroups))
        {
            RecycleFxGroup(fxGroup, true);
        }
    }

    public void RemoveAllSkillFx()
    {
        for (int showTeamIndex = 0; showTeamIndex < ShowTeamCount; showTeamIndex++)
        {
            RemoveShowTeamAllSkillFx(showTeamIndex);
        }
    }

    private IEnumerator PauseRoutine(SkillFxGroup fxGroup)
    {
        ActivateFxGroup(fxGroup);
        // Uses the scale captured in PrepareFxGroup; the floor keeps timeScale 0 from dividing by
        // zero, giving 0.5 / 0.0001 = 5000 seconds.
        float waitTime = _pauseDuration / Mathf.Max(fxGroup.GameSpeed, 0.0001f);
        yield return new WaitForSecondsRealtime(waitTime);
        // False here because the coroutine that would be stopped is this one, which is finishing
        // anyway.
        RecycleFxGroup(fxGroup, false);
    }

    private void PrepareFxGroup(SkillFxGroup fxGroup, FighterEntity entity, int showTeamIndex)
    {
        fxGroup.IsRecycled = false;
        fxGroup.Entity = entity;
        fxGroup.ShowTeamIndex = showTeamIndex;
        fxGroup.GameSpeed = Time.timeScale;
        SetFxLocation(fxGroup, entity);
        AcquireEntityFade(entity);
    }

    private void ActivateFxGroup(SkillFxGroup fxGroup)
    {
        if (fxGroup == null)
        {
            return;
        }

        // 特效挂进武装等带非恒等 localScale 的 Slot 后会继承父子的缩放（尤其 localScale.y），
        // 导致显示效果和 prefab 原本预期的大小/方向都被放大或反向。池化复用时也会带回上一次的污染，
        // 这里在激活前把每次用到的套装特效根节点的 localScale 归位到 prefab 设计的 Vector3.one。
        SetFxLocalScaleOne(fxGroup.Env);
        SetFxLocalScaleOne(fxGroup.Back);
        SetFxLocalScaleOne(fxGroup.Front);

        // Env stays hidden; only the back and front parts are shown.
        if (fxGroup.Env != null)
        {
            fxGroup.Env.SetActive(false);
        }

        if (fxGroup.Back != null)
        {
            fxGroup.Back.SetActive(true);
        }

        if (fxGroup.Front != null)
        {
            fxGroup.Front.SetActive(true);
        }
    }

    private void SetFxLocalScaleOne(GameObject fx)
    {
        if (fx == null)
        {
            return;
        }

        fx.transform.localScale = Vector3.one;
    }

    private void RecycleFxGroup(SkillFxGroup fxGroup, bool stopRoutine)
    {
        // The flag makes a second recycle a no-op, e.g. a timeout after RemoveShowTeamAllSkillFx,
        // so the fade count is released once per group.
        if (fxGroup == null || fxGroup.IsRecycled)
        {
            return;
        }

        fxGroup.IsRecycled = true;
        if (stopRoutine && fxGroup.Routine != null)
        {
            StopCoroutine(fxGroup.Routine);
        }

        fxGroup.Routine = null;

        // Read before the fields are cleared below, since list removal uses ShowTeamIndex and the
        // release needs the entity.
        FighterEntity entity = fxGroup.Entity;
        RemoveFromActiveList(fxGroup);
        ReleaseEntityFade(entity);

        SetFxActive(fxGroup.Env, false);
        SetFxActive(fxGroup.Back, false);
        SetFxActive(fxGroup.Front, false);
        // Detaching keeps pooled parts alive if the entity's GameObject is destroyed later.
        SetFxParent(fxGroup.Back, null);
        SetFxParent(fxGroup.Front, null);
        SetFxParent(fxGroup.Env, null);

        fxGroup.Entity = null;
        fxGroup.ShowTeamIndex = -1;
        fxGroup.GameSpeed = 1f;

        if (_fxPool.Count < MaxPoolSize)
        {
            _fxPool.Enqueue(fxGroup);
        }
        else
        {
            DestroyFxGroup(fxGroup);
        }
    }

    private void RemoveFromActiveList(SkillFxGroup fxGroup)
    {
        if (fxGroup == null || !IsValidShowTeamIndex(fxGroup.ShowTeamIndex))
        {
            return;
        }

        _activeFxLists[fxGroup.ShowTeamIndex].Remove(fxGroup);
    }

    private void AcquireEntityFade(FighterEntity entity)
    {
        if (entity == null)
        {
            return;
        }

        int refCount;
        if (!_fadeRefCounts.TryGetValue(entity, out refCount))
        {
            refCount = 0;
        }

        refCount++;
        _fadeRefCounts[entity] = refCount;
        // Only the first reference changes the entity; e.g. two overlapping casts count 1 then 2,
        // and the layer resets only after both release.
        if (refCount == 1)
        {
            entity.SetAnimatorUnscaled(false);
            entity.SetEntitySortingLayer(FadeLayerName);
        }
    }

    private void ReleaseEntityFade(FighterEntity entity)
    {
        if (entity == null)
        {
            return;
        }

        int refCount;
        if (!_fadeRefCounts.TryGetValue(entity, out refCount))
        {
            // An entity with no count is ignored, so unmatched releases never drive the count
            // negative.
            return;
        }

        refCount--;
        if (refCount <= 0)
        {
            _fadeRefCounts.Remove(entity);
            entity.SetAnimatorUnscaled(false);
            entity.ResetEntitySortingLayer();
        }
        else
        {
            _fadeRefCounts[entity] = refCount;
        }
    }

    private void SetFxLocation(SkillFxGroup fxGroup, FighterEntity entity)
    {
        if (fxGroup == null || entity == null)
        {
            return;
        }

        // Only back and front follow the entity; Env is left unparented.
        SetFxParent(fxGroup.Back, entity.transform);
        entity.SetOffset(fxGroup.Back);
        SetFxParent(fxGroup.Front, entity.transform);
        entity.SetOffset(fxGroup.Front);
    }

    private void SetFxParent(GameObject fx, Transform parent)
    {
        if (fx == null)
        {
            return;
        }

        fx.transform.SetParent(parent);
        // With no parent the local position is the world position, so detached parts sit at the
        // origin.
        if (parent == null)
        {
            fx.transform.localPosition = Vector3.zero;
        }
    }

    private void SetFxActive(GameObject fx, bool isActive)
    {
        if (fx != null)
        {
            fx.SetActive(isActive);
        }
    }

    private SkillFxGroup GetFxGroup()
    {
        if (_fxPool.Count > 0)
        {
            return _fxPool.Dequeue();
        }

        return CreateFxGroup();
    }

    private SkillFxGroup CreateFxGroup()
    {
        // Fails and logs on every call while any prefab is missing.
        if (_castingAbilityFxEnvPrefab == null || _castingAbilityFxBackPrefab == null ||
            _castingAbilityFxFrontPrefab == null)
        {
            Debug.LogError("CombatPauseController fx prefabs are not initialized.");
            return null;
        }

        SkillFxGroup fxGroup = new SkillFxGroup();
        fxGroup.Env = CreateFxInstance(_castingAbilityFxEnvPrefab, "CastAbility_Env");
        fxGroup.Back = CreateFxInstance(_castingAbilityFxBackPrefab, "CastAbility_Back");
        fxGroup.Front = CreateFxInstance(_castingAbilityFxFrontPrefab, "CastAbility_Front");
        return fxGroup;
    }

    private GameObject CreateFxInstance(GameObject prefab, string fxName)
    {
        GameObject fxInstance = Instantiate(prefab);
        fxInstance.name = fxName;
        fxInstance.transform.localScale = Vector3.one;
        fxInstance.SetActive(false);
        return fxInstance;
    }

    private void DestroyFxGroup(SkillFxGroup fxGroup)
    {
        if (fxGroup == null)
        {
            return;
        }

        if (fxGroup.Env != null)
        {
            Destroy(fxGroup.Env);
        }

        if (fxGroup.Back != null)
        {
            Destroy(fxGroup.Back);
        }

        if (fxGroup.Front != null)
        {
            Destroy(fxGroup.Front);
        }
    }

    private bool IsValidShowTeamIndex(int showTeamIndex)
    {
        return showTeamIndex >= 0 && showTeamIndex < ShowTeamCount;
    }

    private void InitFx()
    {
        _castingAbilityFxEnvPrefab = Resources.Load<GameObject>("Prefab/Fx/Other/CastAbility_Env");
        _castingAbilityFxBackPrefab = Resources.Load<GameObject>("Prefab/Fx/Other/CastAbility_Back");
        _castingAbilityFxFrontPrefab = Resources.Load<GameObject>("Prefab/Fx/Other/CastAbility_Front");

        if (_castingAbilityFxEnvPrefab == null)
            Debug.LogError("[CombatPauseController] CastAbility_Env prefab not found");
        if (_castingAbilityFxBackPrefab == null)
            Debug.LogError("[CombatPauseController] CastAbility_Back prefab not found");
        if (_castingAbilityFxFrontPrefab == null)
            Debug.LogError("[CombatPauseController] CastAbility_Front prefab not found");

        // Set even when loads fail, so missing prefabs are not reloaded later.
        _init = true;
    }

    private GameObject _castingAbilityFxEnvPrefab;
    private GameObject _castingAbilityFxBackPrefab;
    private GameObject _castingAbilityFxFrontPrefab;

    /// <summary>
    /// ShowTeamIndex -1 marks a group that is in no active list; Routine and IsRecycled tie the
    /// group to a single wait.
    /// </summary>
    private sealed class SkillFxGroup
    {
        public GameObject Env;
        public GameObject Back;
        public GameObject Front;
        public FighterEntity Entity;
        public int ShowTeamIndex = -1;
        public float GameSpeed = 1f;
        public Coroutine Routine;
        public bool IsRecycled;
    }
}
