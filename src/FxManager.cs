/*
 * Plays effects from prefabs under Resources Prefab/Fx, parents each one to a fighter, and
 * recycles instances through per-path queues. PlayEffect takes a pooled instance or instantiates
 * one named after its path, and ReturnEffect uses that name as the pool key, so a live effect must
 * keep its name. Up to five inactive instances are kept per path; extras are destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using static FighterEntity;

public class FxManager : MonoBehaviour
{
    /// <summary>
    /// 单例实例
    /// </summary>
    private static FxManager _instance;

    /// <summary>
    /// The first read creates a host object. AddComponent runs Awake at once, which stores this
    /// same component and marks it to survive scene loads.
    /// </summary>
    public static FxManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject obj = new GameObject("FxManager");
                _instance = obj.AddComponent<FxManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// 特效对象池，以文件路径为键，存储对应的特效队列
    /// </summary>
    private Dictionary<string, Queue<GameObject>> FxPool = new Dictionary<string, Queue<GameObject>>();

    /// <summary>
    /// 特效对象池的最大容量
    /// </summary>
    private int poolLimit = 5;

    /// <summary>
    /// 初始化单例实例
    /// </summary>
    void Awake()
    {
        // A second FxManager destroys its own object and leaves the first instance in place.
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// 播放特效
    /// </summary>
    /// <param name="path">特效预制体在Resources文件夹中的相对路径</param>
    /// <param name="fighter">特效作用的目标战斗对象</param>
    /// <param name="isFixHeight">是否固定特效高度</param>
    /// <returns>特效游戏对象</returns>
    public GameObject PlayEffect(string path, FighterEntity fighter, bool isFixHeight = false)
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }

        // 尝试加载预制体
        GameObject prefab = LoadPrefab(path);
        if (prefab == null)
        {
            Debug.LogError("Cannot find prefab path: " + path);
            return null;
        }

        GameObject fx;
        // 检查对象池中是否有可用的特效
        if (FxPool.ContainsKey(path) && FxPool[path].Count > 0)
        {
            // A pooled entry may refer to a destroyed object. In that case a new instance is made
            // and the dead reference is dropped.
            fx = FxPool[path].Dequeue();
            // 对象池中的对象可能被Destroy（场景重载弃引用），需重新实例化
            if (fx == null || fx.Equals(null))
            {
                fx = Instantiate(prefab, Vector3.zero, Quaternion.identity);
                fx.name = path;
                // With no fighter the parent is cleared and the effect sits at the world origin.
                fx.transform.SetParent(fighter?.transform);
                fx.transform.localPosition = Vector3.zero;
                if (fighter != null)
                {
                    fighter.SetOffset(fx);
                }
            }
            else
            {
                fx.transform.SetParent(fighter?.transform);
                fx.SetActive(true);
                // 设置局部位置为零，确保特效出现在预期位置
                fx.transform.localPosition = Vector3.zero;
                // 设置偏移值
                if (fighter != null)
                {
                    fighter.SetOffset(fx);
                }
            }
        }
        else
        {
            // 实例化特效
            fx = Instantiate(prefab, Vector3.zero, Quaternion.identity);
            fx.transform.SetParent(fighter?.transform);
            // 设置局部位置为零，确保特效出现在预期位置
            fx.transform.localPosition = Vector3.zero;
            fx.name = path;
            // 设置偏移值
            if (fighter != null)
            {
                fighter.SetOffset(fx);
            }
        }

        // 重置特效缩放
        fx.transform.localScale = Vector3.one;
        // 获取特效渲染器
        SpriteRenderer spriteRenderer = fx.GetComponentInChildren<SpriteRenderer>();
        // 设置特效的Layer
        if (fighter != null)
        {
            // Sorting and offset are applied only when there is a fighter. With isFixHeight, the
            // scale makes the sprite match the fighter's height plus 0.2: a height of 1.8 and a
            // 1.0-unit sprite give a scale of 2.0.
            fighter.SetSortingLane(fx);
        }
        // 如果需要固定高度
        if (isFixHeight)
        {
            // 计算目标高度
            float targetHeight = fighter != null ? fighter.height + 0.2f : 0f;
            // 获取特效原始高度
            float originalHeight = spriteRenderer ? spriteRenderer.bounds.size.y : 0f;
            // 计算缩放比例
            float scaleFactor = targetHeight / originalHeight;
            // 应用缩放
            fx.transform.localScale = new Vector3(scaleFactor, scaleFactor, 1f);
        }

        return fx;
    }

    /// <summary>
    /// 播放特效并将其连接到目标战斗对象的模型上
    /// </summary>
    /// <param name="path">特效预制体在Resources文件夹中的相对路径</param>
    /// <param name="fighter">特效连接的战斗目标</param>
    /// <returns>特效游戏对象</returns>
    public GameObject PlayEffectOnModel(string path, FighterEntity fighter)
    {
        // Reuses PlayEffect, then moves the effect onto the model transform and resets its scale
        // to one. Because GetModelTran is called on it, fighter must be non-null here.
        GameObject obj = PlayEffect(path, fighter);
        if (obj == null)
        {
            return null;
        }

        obj.transform.SetParent(fighter.GetModelTran());
        obj.transform.localScale = new Vector3(1f, 1f, 1f);
        obj.transform.localPosition = Vector3.zero;
        return obj;
    }

    /// <summary>
    /// 加载特效预制体
    /// </summary>
    /// <param name="path">特效预制体在Resources文件夹中的相对路径</param>
    /// <returns>特效游戏对象</returns>
    private GameObject LoadPrefab(string path)
    {
        // The prefab is loaded on every play, whether or not a pooled instance ends up being used.
        return Resources.Load<GameObject>("Prefab/Fx/" + path);
    }

    /// <summary>
    /// 将使用完毕的特效返回到对象池
    /// </summary>
    /// <param name="fx">要返回到对象池的特效游戏对象</param>
    public void ReturnEffect(GameObject fx)
    {
        // Already destroyed effects are ignored rather than pooled.
        if (fx == null || fx.Equals(null))
        {
            return;
        }

        // 获取特效的名称（路径）
        string path = fx.name;
        if (string.IsNullOrEmpty(path))
        {
            // 如果没有路径信息，则销毁特效
            Destroy(fx);
            return;
        }

        // 确保对象池中存在该路径对应的队列
        if (!FxPool.ContainsKey(path))
        {
            // A path's queue is created on the first return for that path.
            FxPool[path] = new Queue<GameObject>();
        }

        // 检查对象池是否已满
        if (FxPool[path].Count < poolLimit)
        {
            // 将特效返回到对象池
            fx.SetActive(false);
            // Detaching keeps a pooled effect from being destroyed along with its former fighter.
            // PlayEffect reactivates and reparents it.
            fx.transform.SetParent(null);
            FxPool[path].Enqueue(fx);
        }
        else
        {
            // 对象池已满，销毁特效
            Destroy(fx);
        }
    }
}
