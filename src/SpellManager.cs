/*
 * Pools spell effect GameObjects by SpellType and keeps the SpellEntity components currently in
 * play, so one battle's spells can be cleared without touching another's. CastSpell reuses a
 * pooled object, skipping any that Unity has destroyed, or instantiates the cached prefab. It then
 * orients the spell, sets its sorting lane from the target and records it as active. ReturnSpell
 * and ClearAllSpells undo this, keeping at most five idle objects per type. The singleton also
 * creates a child container that holds idle spells.
 */
using System.Collections.Generic;
using UnityEngine;
using cfg.Fighter;

public class SpellManager : MonoBehaviour
{
    private static SpellManager _instance;
    public static SpellManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("SpellManager").AddComponent<SpellManager>();
                _instance.EnsurePoolContainer();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Idle spell objects per type, capped at poolLimit.
    /// </summary>
    private Dictionary<SpellType, Queue<GameObject>> spellPools = new();
    /// <summary>
    /// Holds only prefabs that loaded successfully, so a missing prefab is looked up again on every
    /// cast.
    /// </summary>
    private Dictionary<SpellType, GameObject> _prefabCache = new();
    /// <summary>
    /// Spells currently in play per type. Entries are removed by ReturnSpell or ClearAllSpells.
    /// </summary>
    private Dictionary<SpellType, HashSet<SpellEntity>> activeSpells = new();
    private int poolLimit = 5;
    /// <summary>
    /// Child of the manager that parents idle spells returned through ReturnSpell.
    /// </summary>
    private Transform _poolParent;

    private GameObject LoadPrefab(SpellType type)
    {
        if (_prefabCache.TryGetValue(type, out var cached))
            return cached;

        var detail = LubanManager.Instance.GetSpellDetail(type);
        if (detail == null)
        {
            Debug.LogError($"[SpellManager] Spell detail not found: {type}");
            return null;
        }

        GameObject prefab = Resources.Load<GameObject>("Prefab/Spell/" + detail.Path);
        if (prefab != null)
        {
            _prefabCache[type] = prefab;
        }
        return prefab;
    }

    public SpellEntity CastSpell(int type, FighterEntity target, Vector3 position, bool isGoingRight)
    {
        return CastSpell((SpellType)type, target, position, isGoingRight);
    }
    public SpellEntity CastSpell(SpellType type, FighterEntity target, Vector3 position, bool isGoingRight)
    {
        GameObject prefab = LoadPrefab(type);
        if (prefab == null)
        {
            Debug.LogError($"[SpellManager] Spell prefab missing: {type}");
            return null;
        }

        GameObject spellObject = null;

        if (spellPools.ContainsKey(type) && spellPools[type].Count > 0)
        {
            // Skips destroyed entries until a live object is found. If the queue runs dry, a new
            // instance is created below.
            while (spellPools[type].Count > 0 && spellObject == null)
            {
                spellObject = spellPools[type].Dequeue();
                if (spellObject == null) continue;
                spellObject.SetActive(true);   //调用对象的Awake()
                spellObject.transform.position = position;
            }
        }
        if (spellObject == null)
        {
            spellObject = Instantiate(prefab, position, Quaternion.identity);
        }

        SpellEntity spellEntity = spellObject.GetComponent<SpellEntity>();
        if (spellEntity == null)
        {
            Debug.LogError($"[SpellManager] Spell prefab {type} missing SpellEntity component");
            return null;
        }
        spellEntity.SpellType = type;
        // A spell moving right is mirrored on X with a scale of −1, and one moving left keeps unit
        // scale.
        spellEntity.transform.localScale = isGoingRight ? new Vector3(-1, 1, 1) : Vector3.one;
        target.SetSortingLane(spellObject);
        AddToActiveSpells(spellEntity, type);
        return spellEntity;
    }

    public void ReturnSpell(GameObject spell, SpellType type)
    {
        if (spell == null) return;

        // 从活动列表移除
        if (activeSpells.ContainsKey(type))
        {
            // Drops destroyed entries first; Unity reports destroyed components as null.
            activeSpells[type].RemoveWhere(go => go == null);
            activeSpells[type].Remove(spell.GetComponent<SpellEntity>());
        }

        // 放回对象池
        if (!spellPools.ContainsKey(type))
        {
            spellPools[type] = new Queue<GameObject>();
        }

        // 杀死DOTween动画
        try
        {
            // Stops tweens targeting the object before it is pooled or destroyed, and ignores any
            // exception from DOTween.
            DG.Tweening.DOTween.Kill(spell);
        }
        catch { }

        // 如果未超出池大小限制，才放回池中，否则销毁
        if (spellPools[type].Count < poolLimit)
        {
            // Reparented with local values kept, so CastSpell must set the position again after
            // reuse.
            spell.SetActive(false);
            if (_poolParent != null)
            {
                spell.transform.SetParent(_poolParent, false);
            }
            spellPools[type].Enqueue(spell);
        }
        else
        {
            // The pool already holds poolLimit objects, so the surplus spell is destroyed.
            Destroy(spell);
        }
    }

    /// <summary>
    /// 将技能实体添加到活动技能列表中
    /// </summary>
    private void AddToActiveSpells(SpellEntity spell, SpellType type)
    {
        if (!activeSpells.ContainsKey(type))
        {
            activeSpells[type] = new HashSet<SpellEntity>();
        }
        activeSpells[type].Add(spell);
    }

    private void EnsurePoolContainer()
    {
        // Runs once, from the singleton getter. The DontSave flag keeps the container out of saved
        // scenes.
        if (_poolParent != null) return;
        var poolGo = new GameObject("SpellManager_Pool");
        poolGo.hideFlags = HideFlags.DontSave;
        _poolParent = poolGo.transform;
        _poolParent.SetParent(transform, false);
    }

    public void ClearAllSpells(int showTeam)
    {
        // Spells of other battles are skipped inside the loop and stay tracked; only sets left
        // empty are dropped at the end.
        foreach (var (type, spellSet) in activeSpells)
        {
            // 创建副本避免修改集合时出错
            var spellsToRemove = new List<SpellEntity>(spellSet);

            // Iterates a copy, because removing from the set during its own enumeration would
            // throw.
            foreach (var spell in spellsToRemove)
            {
                // 当 show team 相同时才删除，避免多场战斗时互相干扰
                if (spell.ShowTeam == showTeam && spell != null)
                {
                    spellSet.Remove(spell);
                    // 优先使用对象池（与 ReturnSpell 一致），否则销毁
                    if (spellPools.ContainsKey(type) && spellPools[type].Count < poolLimit)
                    {
                        // A spell is pooled only when a queue for its type already exists and has
                        // room, otherwise it is destroyed.
                        spell.gameObject.SetActive(false);
                        spellPools[type].Enqueue(spell.gameObject);
                    }
                    else
                    {
                        Destroy(spell.gameObject);
                    }
                }
            }
        }

        // Keys are copied first, because removing from the dictionary while enumerating it would
        // throw.
        foreach (var type in new List<SpellType>(activeSpells.Keys))
            if (activeSpells[type].Count == 0) activeSpells.Remove(type);
    }
}
