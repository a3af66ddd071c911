/*
 * Keeps two small reuse pools of drop objects, one for gold and one for normal, behind a lazily
 * created singleton. GetPoop resolves the prefab from Resources, takes a pooled object or
 * instantiates a new one, and returns its PoopDropEntity. ReleaseToPool stops the object's tweens,
 * resets it, and then either parks it inactive under a hidden container or destroys it.
 * ClearAllByTeam finds live entities in the scene and sends each through ReleaseToPool.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class PoopDropManager : MonoBehaviour
{
    private static PoopDropManager _instance;
    private readonly Dictionary<bool, Queue<GameObject>> _poopPools = new Dictionary<bool, Queue<GameObject>>();
    private readonly Dictionary<bool, GameObject> _prefabCache = new Dictionary<bool, GameObject>();
    private Transform _poolParent;

    private const int PoolLimit = 5;

    public static PoopDropManager Instance
    {
        get
        {
            // The manager and its pool container are created together on first access. A manager
            // added any other way has no container, so released objects are not reparented.
            if (_instance == null)
            {
                _instance = new GameObject(nameof(PoopDropManager)).AddComponent<PoopDropManager>();
                _instance.EnsurePoolContainer();
            }

            return _instance;
        }
    }

    private GameObject LoadPrefab(bool isGold)
    {
        // A cached prefab that Unity has since destroyed compares equal to null, so it falls
        // through and is loaded again.
        if (_prefabCache.TryGetValue(isGold, out var cached) && cached != null) return cached;

        var prefabName = isGold ? "GoldenPoop" : "Poop";
        var candidates = new[]
        {
            prefabName,
            "Prefab/Projectile/" + prefabName,
            "Prefab/" + prefabName,
            "Prefabs/" + prefabName,
            "Projectile/" + prefabName
        };

        // Paths are tried in order and the first that loads wins; for gold the first try is
        // "GoldenPoop" at the Resources root, then the subfolders.
        foreach (var path in candidates)
        {
            GameObject prefab = null;
            try
            {
                prefab = Resources.Load<GameObject>(path);
            }
            catch (System.Exception)
            {
                prefab = null;
            }

            if (prefab != null)
            {
                _prefabCache[isGold] = prefab;
                return prefab;
            }
        }

        Debug.LogError($"[{nameof(PoopDropManager)}] Failed to load poop prefab '{prefabName}' from Resources.");
        return null;
    }

    public PoopDropEntity GetPoop(bool isGold, Vector3 position)
    {
        var prefab = LoadPrefab(isGold);
        if (prefab == null) return null;

        GameObject go = null;
        // A queued object destroyed elsewhere compares equal to null under Unity's operator, so it
        // is skipped and a fresh instance is made instead.
        if (_poopPools.TryGetValue(isGold, out var pool) && pool.Count > 0)
        {
            go = pool.Dequeue();
        }

        if (go == null)
        {
            go = Instantiate(prefab, position, Quaternion.identity);
            go.name = prefab.name;
            // This guarantees the GetComponent at the end finds an entity on new instances.
            if (go.GetComponent<PoopDropEntity>() == null)
                go.AddComponent<PoopDropEntity>();
        }
        else
        {
            // Pooled objects sit under the pool container, so they are moved back to the scene
            // root before reuse.
            if (go.transform.parent != null) go.transform.SetParent(null, false);
            go.transform.position = position;
            go.transform.rotation = Quaternion.identity;
            go.SetActive(true);
        }

        return go.GetComponent<PoopDropEntity>();
    }

    public void ReleaseToPool(PoopDropEntity entity, bool isGold)
    {
        if (entity == null || entity.gameObject == null) return;

        var go = entity.gameObject;
        try
        {
            DOTween.Kill(go, false);
        }
        catch { }

        entity.ResetRuntimeState();

        if (!_poopPools.ContainsKey(isGold)) _poopPools[isGold] = new Queue<GameObject>();
        var pool = _poopPools[isGold];

        // At most PoolLimit objects wait per kind: with 5 already queued, a sixth release destroys
        // the object. An object that is already queued also goes to Destroy rather than being
        // enqueued twice.
        if (pool.Count < PoolLimit && !pool.Contains(go))
        {
            go.SetActive(false);
            if (_poolParent != null) go.transform.SetParent(_poolParent, false);
            pool.Enqueue(go);
        }
        else
        {
            Destroy(go);
        }
    }

    public void ClearAllByTeam(int teamIndex)
    {
        // This includes inactive objects, but the activeSelf check below skips those already
        // parked in a pool.
        var all = FindObjectsOfType<PoopDropEntity>(true);
        foreach (var entity in all)
        {
            if (entity == null || entity.gameObject == null) continue;
            if (!entity.gameObject.activeSelf) continue;
            // A negative teamIndex matches every team, and ClearAll relies on this by passing -1.
            if (teamIndex >= 0 && entity.BattleTeamIndex != teamIndex) continue;
            ReleaseToPool(entity, entity.IsGold);
        }
    }

    public void ClearAll()
    {
        ClearAllByTeam(-1);
    }

    private void EnsurePoolContainer()
    {
        if (_poolParent != null) return;
        var poolGo = new GameObject($"{nameof(PoopDropManager)}_Pool");
        // DontSave keeps the container out of saved scenes. Parenting it to the manager means it
        // is destroyed along with the manager.
        poolGo.hideFlags = HideFlags.DontSave;
        _poolParent = poolGo.transform;
        _poolParent.SetParent(transform, false);
    }
}
