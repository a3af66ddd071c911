/*
 * Spawns projectiles by type and recycles them through per-type object pools behind a lazily
 * created singleton. Each cast resolves a prefab from LubanManager's projectile details and
 * Resources, then reuses a pooled object or instantiates one. It places the object, sets its
 * facing and Rigidbody2D velocity, and records its ProjectileEntity in an active list.
 * ReturnProjectile takes an object out of that list and either parks it inactive under a hidden
 * container, up to poolLimit per type, or destroys it. ClearAllProjectilesByTeam walks a copy of
 * the active list and calls ReturnToPool on each matching projectile.
 */
using System.Collections.Generic;
using cfg.Fighter;
using DG.Tweening;
using UnityEngine;

public class ProjectileManager : MonoBehaviour
{
    private static ProjectileManager _instance;
    private Dictionary<ProjectileType, Queue<GameObject>> _projectilePools = new();
    private Dictionary<ProjectileType, GameObject> _prefabCache = new();
    /// <summary>
    /// Holds every ProjectileEntity handed out by a cast that found the component; ReturnProjectile
    /// removes entries and team clearing reads it.
    /// </summary>
    private List<ProjectileEntity> _activeProjectiles = new();
    private Transform _poolParent;

    private int poolLimit = 5;


    public static ProjectileManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject(nameof(ProjectileManager)).AddComponent<ProjectileManager>();
                _instance.EnsurePoolContainer();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Reads the existing instance only, so querying the count never creates the manager; with no
    /// manager it reports 0.
    /// </summary>
    public static int ActiveProjectileCount
    {
        get
        {
            if (_instance == null)
            {
                return 0;
            }

            return _instance._activeProjectiles.Count;
        }
    }

    private GameObject LoadPrefab(ProjectileType type)
    {
        // The cache is keyed by type alone, so when a type lists several prefab paths the random
        // choice below is made once. Every later cast of that type reuses the same prefab.
        if (_prefabCache.TryGetValue(type, out var cached))
        {
            return cached;
        }

        var projectileDetail = LubanManager.Instance.GetProjectTileDetail(type);
        if (projectileDetail == null)
        {
            Debug.LogError($"[{nameof(ProjectileManager)}] Projectile detail not found: {type}");
            return null;
        }

        List<string> prefabPaths = projectileDetail.Path;
        string prefabPath = prefabPaths[0];
        GameObject prefab;
        if (prefabPaths.Count > 1)
        {
            int randomIndex = Random.Range(0, prefabPaths.Count);
            prefabPath = prefabPaths[randomIndex];
        }

        // Only a successful load is cached, so a missing prefab is looked up again on the next
        // cast.
        prefab = Resources.Load<GameObject>("Prefab/Projectile/" + prefabPath);
        if (prefab != null) _prefabCache[type] = prefab;

        return prefab;
    }

    public ProjectileEntity CastProjectile(int type, Vector3 position, float speed, bool isGoingRight)
    {
        ProjectileType projectile = (ProjectileType)type;
        return CastProjectile(projectile, position, speed, isGoingRight);
    }

    public ProjectileEntity CastProjectile(ProjectileType type, Vector3 position, float speed, bool isGoingRight)
    {
        var prefab = LoadPrefab(type);
        if (prefab == null)
        {
            Debug.LogError("Projectile Prefab is null" + type);
            return null;
        }

        GameObject go = null;
        // A pooled object destroyed elsewhere comes out of the queue as null under Unity's
        // equality, so the loop discards it and tries the next one. Once the queue is empty it
        // instantiates a new object.
        while (go == null)
        {
            if (_projectilePools.ContainsKey(type) && _projectilePools[type].Count > 0)
            {
                go = _projectilePools[type].Dequeue();
            }
            else
            {
                go = Instantiate(prefab, position, Quaternion.identity);
            }
        }


        go.SetActive(true);
        go.transform.position = position;
        // The object is mirrored on x when moving right and kept at unit scale when moving left.
        go.transform.localScale = isGoingRight ? new Vector3(-1, 1, 1) : Vector3.one;

        var rb = go.GetComponent<Rigidbody2D>();
        if (rb != null)
        {
            // For speed 4 going right the velocity is (4, 0); going left it is (-4, 0).
            rb.velocity = isGoingRight ? Vector2.right * speed : Vector2.left * speed;
        }

        var projectileEntity = go.GetComponent<ProjectileEntity>();
        if (projectileEntity == null)
        {
            Debug.LogError($"[{nameof(ProjectileManager)}] Projectile prefab missing ProjectileEntity component: {type}");
            return null;
        }

        AddToActiveProjectiles(projectileEntity);
        return projectileEntity;
    }

    public ProjectileEntity CastProjectile(ProjectileType type, Vector3 position, float speed, Vector2 dir)
    {
        var prefab = LoadPrefab(type);
        if (prefab == null)
        {
            Debug.LogError("Projectile Prefab is null");
            return null;
        }

        GameObject go = null;
        while (go == null)
        {
            if (_projectilePools.ContainsKey(type) && _projectilePools[type].Count > 0)
            {
                go = _projectilePools[type].Dequeue();
            }
            else
            {
                go = Instantiate(prefab, position, Quaternion.identity);
            }
        }


        go.SetActive(true);
        go.transform.position = position;
        // Any direction with x of zero or more counts as rightward and is mirrored, including
        // straight up (0, 1).
        go.transform.localScale = dir.x >= 0 ? new Vector3(-1, 1, 1) : Vector3.one;

        var rb = go.GetComponent<Rigidbody2D>();
        if (rb != null)
        {
            // dir is not normalised, so its length scales the speed: dir (0.6, 0.8) with speed 10
            // gives (6, 8), while dir (2, 0) doubles the speed.
            rb.velocity = dir * speed;
        }

        var projectileEntity = go.GetComponent<ProjectileEntity>();
        if (projectileEntity == null)
        {
            Debug.LogError($"[{nameof(ProjectileManager)}] Projectile prefab missing ProjectileEntity component: {type}");
            return null;
        }

        AddToActiveProjectiles(projectileEntity);
        return projectileEntity;
    }

    public BattleSkillProjectile CastProjectileNoOwner(ProjectileType type, Vector3 position, float speed, Vector2 dir,
        DamageBreakdown damageBreakdown, float range,
        int level, int showTeam)
    {
        var prefab = LoadPrefab(type);
        if (prefab == null)
        {
            Debug.LogError("Projectile Prefab is null");
            return null;
        }

        GameObject go = null;
        while (go == null)
        {
            if (_projectilePools.ContainsKey(type) && _projectilePools[type].Count > 0)
            {
                go = _projectilePools[type].Dequeue();
            }
            else
            {
                go = Instantiate(prefab, position, Quaternion.identity);
            }
        }


        go.SetActive(true);
        go.transform.position = position;
        go.transform.localScale = dir.x >= 0 ? new Vector3(-1, 1, 1) : Vector3.one;

        var rb = go.GetComponent<Rigidbody2D>();
        if (rb != null)
        {
            rb.velocity = dir * speed;
        }

        // A BattleSkillProjectile is added at runtime when the prefab lacks one, so any projectile
        // type can be fired through this path.
        var projectile = go.GetComponent<BattleSkillProjectile>();
        if (projectile == null)
        {
            projectile = go.AddComponent<BattleSkillProjectile>();
        }

        var projectileEntity = projectile.GetComponent<ProjectileEntity>();
        if (projectileEntity == null)
        {
            Debug.LogError($"[{nameof(ProjectileManager)}] Projectile prefab missing ProjectileEntity component: {type}");
            return null;
        }

        AddToActiveProjectiles(projectileEntity);

        // The entity stays in the active list, so team clearing and the active count still see it,
        // but the component itself is disabled while BattleSkillProjectile carries the settings
        // below.
        projectileEntity.enabled = false;

        projectile.ProjectileType = type;
        // Ownerless casts always target the right team.
        projectile.TargetTeam = TeamSide.Right;
        projectile.DamageBreakdown = damageBreakdown;

        var proDetail = LubanManager.Instance.GetProjectTileDetail((int)type);
        if (proDetail == null)
        {
            Debug.LogError($"[{nameof(ProjectileManager)}] ProDetail not found: {type}");
            return null;
        }

        projectile.ProDetail = proDetail;
        projectile.SkillDetail = LubanManager.Instance.GetSkillDetail(2032);
        projectile.IsAbility = true;
        projectile.Level = level;
        projectile.ShowTeam = showTeam;

        // Reset runs only after every field above is assigned, so whatever it reads belongs to
        // this cast.
        projectile.Reset();
        // ShowTeam is set on the ProjectileEntity as well because ClearAllProjectilesByTeam
        // compares against that component's value.
        projectileEntity.ShowTeam = showTeam;
        return projectile;
    }


    public ParabolaProjectileEntity CastParabolaProjectile(ProjectileType type, Vector3 position, float speed,
        bool isGoingRight)
    {
        var prefab = LoadPrefab(type);
        if (prefab == null)
        {
            Debug.LogError("Projectile Prefab is null" + type);
            return null;
        }

        GameObject go = null;
        while (go == null)
        {
            if (_projectilePools.ContainsKey(type) && _projectilePools[type].Count > 0)
            {
                go = _projectilePools[type].Dequeue();
            }
            else
            {
                go = Instantiate(prefab, position, Quaternion.identity);
            }
        }


        go.SetActive(true);
        go.transform.position = position;
        go.transform.localScale = isGoingRight ? new Vector3(-1, 1, 1) : Vector3.one;

        var rb = go.GetComponent<Rigidbody2D>();
        if (rb != null)
        {
            rb.velocity = isGoingRight ? Vector2.right * speed : Vector2.left * speed;
            // Gravity is switched off on the body, leaving only the horizontal launch velocity.
            rb.gravityScale = 0;
        }

        var projectileEntity = go.GetComponent<ProjectileEntity>();
        if (projectileEntity == null)
        {
            Debug.LogError($"[{nameof(ProjectileManager)}] Parabola projectile prefab missing ProjectileEntity component: {type}");
            return null;
        }

        AddToActiveProjectiles(projectileEntity);

        // ParabolaProjectileEntity is added if missing, and the caller receives this component
        // rather than the ProjectileEntity.
        var projectile = go.GetComponent<ParabolaProjectileEntity>();
        if (projectile == null)
        {
            projectile = go.AddComponent<ParabolaProjectileEntity>();
        }

        return projectile;
    }

    public void ReturnProjectile(ProjectileEntity projectile, ProjectileType type)
    {
        if (projectile == null)
        {
            return;
        }

        // Removal from the active list happens first, so a projectile stops counting as active
        // even when it turns out to be already pooled below.
        if (_activeProjectiles.Contains(projectile))
        {
            _activeProjectiles.Remove(projectile);
        }

        if (!_projectilePools.ContainsKey(type))
        {
            _projectilePools[type] = new Queue<GameObject>();
        }

        // Returning an object that is already queued is ignored, so it is never enqueued twice.
        if (_projectilePools[type].Contains(projectile.gameObject))
        {
            return;
        }

        // 在归还到对象池前先杀掉附着在投射物上的 DOTween（如果有），避免池化导致动画操作已失效对象
        try
        {
            DOTween.Kill(projectile, false);
        }
        catch { }

        // With poolLimit 5 and five objects already queued for this type, the next return destroys
        // the object instead of pooling it.
        if (_projectilePools[type].Count < poolLimit)
        {
            projectile.gameObject.SetActive(false);
            if (_poolParent != null)
            {
                // Casts set only world position and never reparent, so a reused projectile stays a
                // child of this container while active.
                projectile.transform.SetParent(_poolParent, false);
            }
            _projectilePools[type].Enqueue(projectile.gameObject);
        }
        else
        {
            Destroy(projectile.gameObject);
        }
    }

    private void AddToActiveProjectiles(ProjectileEntity projectile)
    {
        if (projectile == null)
        {
            return;
        }

        // The Contains check keeps each entity listed once, even if the same object is cast again
        // before being removed.
        if (!_activeProjectiles.Contains(projectile))
        {
            _activeProjectiles.Add(projectile);
        }
    }

    private void EnsurePoolContainer()
    {
        if (_poolParent != null) return;
        var poolGo = new GameObject($"{nameof(ProjectileManager)}_Pool");
        // DontSave keeps the container out of saved scenes. Parenting it to the manager means it
        // is destroyed along with the manager.
        poolGo.hideFlags = HideFlags.DontSave;
        _poolParent = poolGo.transform;
        _poolParent.SetParent(transform, false);
    }

    public void ClearAllProjectilesByTeam(int showTeam)
    {
        var cleared = 0;
        // Iterates a snapshot so that entries removed from _activeProjectiles during the loop, as
        // ReturnProjectile does, do not break the enumeration.
        var projectilesToRemove = new List<ProjectileEntity>(_activeProjectiles);
        foreach (var projectile in projectilesToRemove)
        {
            // 跳过已经被销毁的 Unity 对象
            if (!projectile) continue;
            // Only exact ShowTeam matches are cleared; unlike the drop manager, no negative value
            // selects every team.
            if (projectile.ShowTeam != showTeam) continue;
            projectile.ReturnToPool();
            cleared++;
        }
    }
}
