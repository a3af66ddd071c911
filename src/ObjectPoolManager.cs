/*
 * Reuses GameObject instances loaded from Resources paths, keeping one pool per exact path string.
 * SpawnObjectByPath creates the pool on first use, then hands out an idle instance or instantiates
 * a new one. It positions and activates the instance and records an optional per-instance despawn
 * callback. DespawnObjectByPath must be called with the same path so it finds that pool; it runs
 * and drops the callback, then deactivates and queues the object, or destroys it when the queue is
 * full. The manager is a lazily created singleton kept across scene loads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 对象池管理类 - 按预制体路径统一管理
/// </summary>
public class ObjectPoolManager : MonoBehaviour
{
    /// <summary>
    /// 内部对象池类
    /// </summary>
    private class ObjectPool
    {
        public GameObject Prefab; // 预制体
        public int PoolLimit; // 对象池容量上限（<=0为无限制）
        public Queue<GameObject> FreeObjects = new Queue<GameObject>(); // 空闲对象队列
        public Transform ParentTransform; // 对象生成时的父节点

        // 生命周期回调
        public Action<GameObject> OnSpawn; // 对象从池中取出时调用
        public Action<GameObject> OnDespawn; // 对象回池时调用
        public Dictionary<GameObject, Action<GameObject>> DespawnCallbacks = new(); // 每个对象各自的回池回调

        public ObjectPool(GameObject prefab, Transform parent)
        {
            Prefab = prefab;
            // Every pool gets a limit of 5 here and nothing in this class changes it, so at most
            // five idle instances are kept per path; more than five can be active at once.
            PoolLimit = 5;
            ParentTransform = parent;
        }
    }


    private static ObjectPoolManager _instance;

    /// <summary>
    /// 单例实例
    /// </summary>
    public static ObjectPoolManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("ObjectPoolManager");
                _instance = go.AddComponent<ObjectPoolManager>();
                // Keeps the manager and its pools across scene loads; Awake, which runs inside
                // AddComponent, has already set _instance to this same component.
                DontDestroyOnLoad(go);
            }

            return _instance;
        }
    }

    // 核心：路径 -> 对象池 映射字典
    private Dictionary<string, ObjectPool> _pathToPoolDict = new();


    /// <summary>
    /// 【路径方式】从预制体路径获取对象（统一入口）
    /// </summary>
    /// <param name="prefabPath">预制体的资源路径（如："Prefabs/UI/TipWindow"）</param>
    /// <param name="position">生成位置</param>
    /// <param name="rotation">生成旋转</param>
    /// <param name="parentTransform">父节点Transform</param>
    /// <param name="onSpawn">对象生成回调</param>
    /// <param name="onDespawn">对象回收回调</param>
    /// <returns>生成的GameObject</returns>
    public GameObject SpawnObjectByPath(string prefabPath,
        Vector3 position = default, Quaternion rotation = default,
        Transform parentTransform = null,
        Action<GameObject> onSpawn = null, Action<GameObject> onDespawn = null)
    {
        if (string.IsNullOrEmpty(prefabPath))
        {
            Debug.LogError("预制体路径不能为空！");
            return null;
        }

        // 1. 路径 -> 对象池（优先路径映射，无则加载预制体并创建池）
        string path = prefabPath;
        // Keys are the raw path string, so two different spellings of the same asset get separate
        // pools.
        if (!_pathToPoolDict.TryGetValue(path, out ObjectPool pool))
        {
            GameObject loadedPrefab = Resources.Load<GameObject>(prefabPath);

            if (loadedPrefab == null)
            {
                Debug.LogError($"未找到路径为【{prefabPath}】的预制体！");
                return null;
            }

            // The first caller's parent becomes the parent for new instances; a later non-null
            // parent replaces it.
            pool = new ObjectPool(loadedPrefab, parentTransform);
            _pathToPoolDict[path] = pool;
        }

        // 更新回调与父节点
        pool.OnSpawn = onSpawn;
        // OnSpawn above is overwritten on every call, so passing null clears the previous caller's
        // callback. Only a non-null parent updates the pool, and a reused instance keeps the
        // parent it already has.
        if (parentTransform != null) pool.ParentTransform = parentTransform;

        // 2. 从空闲对象中取，取不到则新建实例
        GameObject instance;
        // Reuse is first in, first out: the object that was returned earliest comes out first.
        if (pool.FreeObjects.Count > 0)
        {
            instance = pool.FreeObjects.Dequeue();
        }
        else
        {
            instance = CreateNewObject(pool);
        }

        // 3. 激活并设置位置、旋转
        instance.transform.position = position;
        instance.transform.rotation = rotation;
        // Activated only after position and rotation are set, so it never shows at its previous
        // place.
        instance.SetActive(true);

        // A spawn without onDespawn removes any callback left over for this instance from an
        // earlier use, so a stale callback never fires.
        if (onDespawn != null) pool.DespawnCallbacks[instance] = onDespawn;
        else pool.DespawnCallbacks.Remove(instance);

        // 4. 触发出场回调
        pool.OnSpawn?.Invoke(instance);

        return instance;
    }

    /// <summary>
    /// 【路径方式】统一回收接口：对象回收到对象池
    /// </summary>
    /// <param name="prefabPath">预制体原始路径</param>
    /// <param name="obj">待回收的GameObject实例</param>
    public void DespawnObjectByPath(string prefabPath, GameObject obj)
    {
        if (string.IsNullOrEmpty(prefabPath) || obj == null) return;

        // 路径 -> 池
        string path = prefabPath;
        // An unknown path, including one cleared earlier, causes the object to be destroyed
        // instead of pooled.
        if (!_pathToPoolDict.TryGetValue(path, out ObjectPool pool))
        {
            Debug.LogWarning($"未找到路径【{prefabPath}】对应的对象池，直接销毁对象！");
            Destroy(obj);
            return;
        }

        // 触发回池回调
        if (pool.DespawnCallbacks.TryGetValue(obj, out Action<GameObject> despawnCallback))
        {
            // Removed before the call, so a callback that despawns the same object again does not
            // run a second time.
            pool.DespawnCallbacks.Remove(obj);
            despawnCallback?.Invoke(obj);
        }

        // 未超出容量上限则回池，否则销毁
        if (pool.PoolLimit <= 0 || pool.FreeObjects.Count < pool.PoolLimit)
        {
            // Example: with the limit of 5 and four idle objects, the returned object is queued as
            // the fifth; one returned while five are idle is destroyed.
            obj.SetActive(false);
            pool.FreeObjects.Enqueue(obj);
            return;
        }

        Destroy(obj);
    }

    /// <summary>
    /// 公共方法：清空指定对象池（按路径）
    /// </summary>
    /// <param name="prefabPath">预制体原始路径</param>
    public void ClearPoolByPath(string prefabPath)
    {
        if (string.IsNullOrEmpty(prefabPath)) return;

        string path = prefabPath;
        if (_pathToPoolDict.TryGetValue(path, out ObjectPool pool))
        {
            // Only idle objects are destroyed; instances still in use keep running, and despawning
            // them later destroys them unless a new spawn has created the pool again.
            foreach (var obj in pool.FreeObjects)
            {
                if (obj != null) Destroy(obj);
            }

            pool.FreeObjects.Clear();
            _pathToPoolDict.Remove(path);
        }
    }


    /// <summary>
    /// 公共方法：清空所有对象池
    /// </summary>
    public void ClearAllPools()
    {
        // The dictionary is cleared only after the loop, because removing entries while
        // enumerating it would throw.
        foreach (var (key, pool) in _pathToPoolDict)
        {
            // 先销毁所有空闲对象
            foreach (var obj in pool.FreeObjects)
            {
                if (obj != null)
                {
                    Destroy(obj);
                }
            }

            pool.FreeObjects.Clear();
        }


        _pathToPoolDict.Clear();
    }

    /// <summary>
    /// 公共方法：判断指定路径的对象池是否存在
    /// </summary>
    public bool IsPoolExists(string prefabPath)
    {
        return !string.IsNullOrEmpty(prefabPath) && _pathToPoolDict.ContainsKey(prefabPath);
    }

    #region 私有方法
    /// <summary>
    /// 创建新的游戏对象实例
    /// </summary>
    private GameObject CreateNewObject(ObjectPool pool)
    {
        GameObject newObj = Instantiate(pool.Prefab, pool.ParentTransform);
        // The instance is named after the text following the last '/' in the prefab name, or the
        // whole name if there is no '/', which replaces Unity's "(Clone)" suffix.
        string[] splitsArr = pool.Prefab.name.Split('/', StringSplitOptions.None);
        newObj.name = splitsArr[^1];
        // Left inactive; SpawnObjectByPath activates it after positioning.
        newObj.SetActive(false);
        return newObj;
    }


    #endregion

    #region Unity生命周期
    private void Awake()
    {
        // 确保单例唯一
        if (_instance != null && _instance != this)
        {
            // A second manager, such as one placed in a scene, destroys its own GameObject so only
            // one set of pools exists.
            Destroy(gameObject);
            return;
        }

        _instance = this;
        DontDestroyOnLoad(gameObject);
    }
    #endregion
}
