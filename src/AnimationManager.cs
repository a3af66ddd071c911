/*
 * Pools and places visual effect objects for a battle. CastAnimation loads a prefab from Resources
 * by the animation's configured path and reuses a queued instance of the same ID, or instantiates
 * a new one. It then positions and mirrors the instance relative to a fighter or a point, records
 * it in one of three per-team active lists, and usually schedules its return. ReturnToPool stops
 * tweens and coroutines, cancels any timed return, removes the object from every team list, and
 * either queues it (up to five per ID) or destroys it. The Clear methods sweep a team's active
 * list for bulk cleanup.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 动画管理器，负责管理动画的加载、创建、显示和隐藏。
/// </summary>
public class AnimationManager : MonoBehaviour
{
    /// <summary>
    /// Lazily created singleton. The getter creates the GameObject and component when none is set,
    /// so it does not return null.
    /// </summary>
    private static AnimationManager _instance;
    public static AnimationManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("AnimationManager").AddComponent<AnimationManager>();
                // EnsurePoolContainer must run before any cast because it allocates the three team
                // lists that GetActiveAnimationsList and ReturnToPool index into directly.
                _instance.EnsurePoolContainer();
            }
            return _instance;
        }
    }
    
    /// <summary>
    /// 动画对象池<动画ID，动画队列>
    /// </summary>
    private Dictionary<int, Queue<GameObject>> _pool = new Dictionary<int, Queue<GameObject>>();
    
    /// <summary>
    /// 最大缓存数量 (Max pooled animations per prefab)
    /// </summary>
    private int poolLimit = 5;

    /// <summary>
    /// 当前正在播放的动画列表，按战斗队伍索引隔离。
    /// </summary>
    private List<GameObject>[] _activeAnimationsByTeam;
    /// <summary>
    /// Parent for inactive pooled objects, created as a child of the manager in
    /// EnsurePoolContainer. When it is null, returned objects keep their current parent.
    /// </summary>
    private Transform _poolParent;
    /// <summary>
    /// Timed return coroutines still waiting, keyed by the object they will return.
    /// </summary>
    private readonly Dictionary<GameObject, Coroutine> _pendingReturns = new Dictionary<GameObject, Coroutine>();

    /// <summary>
    /// Looks up the configured path list for the ID and loads the prefab under
    /// Resources/Prefab/Fx/. With several paths one is picked at random: Random.Range with int
    /// arguments excludes the upper bound, so three paths give index 0, 1 or 2. Paths[0] is read
    /// first, so the list must not be empty.
    /// </summary>
    GameObject LoadPrefab(int animationId)
    {
        var paths = LubanManager.Instance.GetAnimationDetail(animationId).Path;
        var path = paths[0];
        if (paths.Count > 1)
        {
            var index = UnityEngine.Random.Range(0, paths.Count);
            path =    paths[index];
        }
        return Resources.Load<GameObject>("Prefab/Fx/" + path);
    }


    /// <summary>
    /// 释放技能动画
    /// </summary>
    /// <param name="type"></param>
    /// <param name="caster"></param>
    /// <param name="target"></param>
    /// <param name="isGoingRight"></param>
    /// <param name="duration"></param>
    /// <returns></returns>
    public GameObject CastAnimation(int type, FighterEntity caster, FighterEntity target, bool isGoingRight,
                                    float duration = 0)
    {
        // The prefab is loaded even when a pooled instance will be reused, and here it serves as
        // the validity check. Pool queues are keyed by ID only, so a reused instance may come from
        // a different path variant than the one just loaded.
        GameObject anim = LoadPrefab(type);
        if (anim == null)
        {
            Debug.LogError("Animation Prefab is null");
            return null;
        }

        GameObject realObject = null;
        var ad = LubanManager.Instance.GetAnimationDetail(type);
        // Pooled entries destroyed elsewhere compare equal to null under Unity's overloaded ==, so
        // the loop discards them and tries the next one. It falls back to Instantiate when the
        // queue is empty.
        while (realObject == null)
        {
            if (_pool.ContainsKey(type) && _pool[type].Count > 0)
            {
                realObject = _pool[type].Dequeue();
                // Coroutines still running on the reused object's own components are stopped so
                // they do not act on the new cast.
                StopAllCoroutinesOnObject(realObject);
            }
            else
            {
                realObject = Instantiate(anim);
            }
        }
        realObject.SetActive(true);
        // Tracked under the caster's team so ClearAnimations can sweep it. Out-of-range team
        // indexes are clamped.
        GetActiveAnimationsList(caster.BattleTeamIndex).Add(realObject);

        // PosType 1 anchors the effect on the target, and any other value anchors it on the
        // caster.
        float posX = ad.PosType == 1
                         ? target.transform.position.x
                         : caster.transform.position.x;
        float posY = ad.PosType == 1
                         ? target.transform.position.y
                         : caster.transform.position.y;
        
        // OffsetX is mirrored with the facing: with posX 10 and OffsetX 2, facing right puts the
        // effect at 12 and facing left at 8. OffsetY is not used in this overload.
        realObject.transform.position = isGoingRight
                                            ? new Vector3(
                                                          posX + ad.OffsetX, posY, 0)
                                            : new Vector3(
                                                          posX - ad.OffsetX, posY, 0);
        // Facing right flips the effect horizontally with an X scale of -1. Facing left keeps the
        // prefab's own orientation.
        realObject.transform.localScale = isGoingRight ? new Vector3(-1, 1, 1) : Vector3.one;
        caster.SetSortingLane(realObject);

        // Duration 0 means use the configured duration, and -1 means no automatic return, so the
        // caller must call ReturnToPool. Any other value returns the object after that many
        // seconds plus 0.5.
        if (duration == 0)
        {
            ReturnToPoolAfterSeconds(realObject, type, ad.Duration);
        }
        else if (duration != -1)
        {
            // Stored so ReturnToPool can stop this timer if the object is returned early.
            _pendingReturns[realObject] = StartCoroutine(ReturnToPoolAfterSecondsLoop(realObject, type, duration));
        }
        
        return realObject;
    }

    /// <summary>
    /// Point-anchored variant with the same pooling and return rules. The position is the given
    /// point plus both configured offsets, with OffsetX added regardless of facing, and no sorting
    /// lane is set from the caster.
    /// </summary>
    public GameObject CastAnimation(int type, FighterEntity caster, Vector3 target, bool isGoingRight,
                                    float duration = 0)
    {
        GameObject anim = LoadPrefab(type);
        if (anim == null)
        {
            Debug.LogError("Animation Prefab is null");
            return null;
        }

        GameObject realObject = null;
        var ad = LubanManager.Instance.GetAnimationDetail(type);
        while (realObject == null)
        {
            if (_pool.ContainsKey(type) && _pool[type].Count > 0)
            {
                realObject = _pool[type].Dequeue();
                StopAllCoroutinesOnObject(realObject);
            }
            else
            {
                realObject = Instantiate(anim);
            }
        }
        realObject.SetActive(true);
        GetActiveAnimationsList(caster.BattleTeamIndex).Add(realObject);

        realObject.transform.position = new Vector3(target.x + ad.OffsetX, target.y + ad.OffsetY, 0);
        realObject.transform.localScale = isGoingRight ? new Vector3(-1, 1, 1) : Vector3.one;
        if (duration != -1)
        {
            if (duration == 0)
            {
                ReturnToPoolAfterSeconds(realObject, type, ad.Duration);
            }
            else
            {
                _pendingReturns[realObject] = StartCoroutine(ReturnToPoolAfterSecondsLoop(realObject, type, duration));
            }
        }

        return realObject;
    }

    /// <summary>
    /// 回收动画至对象池
    /// </summary>
    /// <param name="go">动画对象</param>
    /// <param name="type">动画ID</param>
    public void ReturnToPool(GameObject go, int type)
    {
        // Unity's null check, so already-destroyed objects are ignored.
        if (!go) return;
        if (!_pool.ContainsKey(type))
        {
            _pool[type] = new Queue<GameObject>();
        }

        try
        {
            // Kills tweens whose target is this object without jumping them to their end. Any
            // exception is swallowed so the rest of the return still runs.
            DOTween.Kill(go, false);
        }
        catch
        {
        }

        StopAllCoroutinesOnObject(go);
        // Cancels a still-waiting timed return so it cannot fire later and pull the object out
        // again after it has been reused.
        if (_pendingReturns.TryGetValue(go, out var pending))
        {
            if (pending != null) StopCoroutine(pending);
            _pendingReturns.Remove(go);
        }

        // Removed from all three team lists, since the caller does not say which team owned it.
        foreach (var activeAnimations in _activeAnimationsByTeam)
        {
            activeAnimations.Remove(go);
        }

        // At most poolLimit (5) inactive objects are kept per ID. With five already queued, a
        // sixth is destroyed instead.
        if (_pool[type].Count < poolLimit)
        {
            go.SetActive(false);
            if (_poolParent != null)
            {
                // The object stays a child of the pool container after it is reused, since
                // CastAnimation sets only its position and scale.
                go.transform.SetParent(_poolParent, false);
            }
            _pool[type].Enqueue(go);
        }
        else
        {
            Destroy(go);
        }
    }

    void ReturnToPoolAfterSeconds(GameObject go, int type, float duration)
    {
        if (go == null) return;
        // Skips scheduling when the manager itself has been destroyed, since StartCoroutine needs
        // a live component.
        if (this)
        {

            _pendingReturns[go] = StartCoroutine(ReturnToPoolAfterSecondsCoroutine(go, type, duration));
        }
    }
    
    /// <summary>
    /// 动画播放完毕后返回对象池
    /// </summary>
    /// <param name="go">动画对象</param>
    /// <param name="type">动画ID</param>
    /// <param name="duration">时长</param>
    /// <returns></returns>
    IEnumerator ReturnToPoolAfterSecondsLoop(GameObject go, int type, float duration)
    {
        // Adds a fixed 0.5 second margin to caller-supplied durations, so 2 seconds becomes 2.5.
        yield return new WaitForSeconds(duration + 0.5f);
        // The entry is removed before ReturnToPool so that ReturnToPool does not try to stop this
        // coroutine, which is the one running.
        _pendingReturns.Remove(go);
        ReturnToPool(go, type);
    }
    
    
    /// <summary>
    /// 动画播放完毕后返回对象池
    /// </summary>
    /// <param name="go">动画对象</param>
    /// <param name="type">动画ID</param>
    /// <param name="duration">时长</param>
    /// <returns></returns>
    IEnumerator ReturnToPoolAfterSecondsCoroutine(GameObject go, int type, float duration)
    {
        yield return new WaitForSeconds(duration);
        // Same ordering as the variant above, but without the added margin; this one is used for
        // the configured duration.
        _pendingReturns.Remove(go);
        ReturnToPool(go, type);
    }

    /// <summary>
    /// Only three team slots exist. Mathf.Clamp maps -1 to 0 and 5 to 2, so any int is accepted.
    /// </summary>
    List<GameObject> GetActiveAnimationsList(int showTeam)
    {
        return _activeAnimationsByTeam[Mathf.Clamp(showTeam, 0, 2)];
    }

    private void EnsurePoolContainer()
    {
        if (_poolParent != null)
        {
            return;
        }

        var poolRoot = new GameObject("AnimationManager_Pool");
        // DontSave keeps this runtime pool root out of saved scenes.
        poolRoot.hideFlags = HideFlags.DontSave;
        _poolParent = poolRoot.transform;
        _poolParent.SetParent(transform, false);

        _activeAnimationsByTeam = new List<GameObject>[]
        {
            new List<GameObject>(),
            new List<GameObject>(),
            new List<GameObject>()
        };
    }

    /// <summary>
    /// Stops coroutines started by MonoBehaviours on this GameObject only, since GetComponents does
    /// not look at children.
    /// </summary>
    void StopAllCoroutinesOnObject(GameObject obj)
    {
        if (!obj) return;
        var behaviours = obj.GetComponents<MonoBehaviour>();
        foreach (var mb in behaviours)
        {
            mb.StopAllCoroutines();
        }
    }

    public void ClearAnimations(int showTeam)
    {
        var list = GetActiveAnimationsList(showTeam);
        // Iterates a copy because returning objects can remove entries from this list during the
        // loop.
        foreach (var go in list.ToList())
        {
            if (go == null) continue;
            var remains = go.GetComponent<RemainsEntity>();
            // Remains objects handle their own return. Everything else only has its tweens killed
            // and is deactivated rather than queued, and the list is cleared afterward.
            if (remains != null)
            {
                remains.ReturnToPool();
            }
            else
            {
                DOTween.Kill(go, false);
                go.SetActive(false);
            }
        }
        list.Clear();
    }
    
    public void ClearAllAoeContinuousEffects(int showTeam)
    {
        var list = GetActiveAnimationsList(showTeam);
        foreach (var anim in list.ToList())
        {
            if (anim == null) continue;
            // Every active object of the team goes through the AOE return path. Objects without
            // the component reach it with null and are only deactivated.
            var conDmg = anim.GetComponent<AOEContinuousDamageEntity>();
            ReturnAoeContinuousToPool(anim, conDmg);
        }
        list.Clear();
    }

    public void ReturnAoeContinuousToPool(GameObject anim, AOEContinuousDamageEntity conDmg)
    {
        if (anim == null) return;
        // An ID of 0, whether from a missing component or an unset ID, leaves no pool queue to
        // return to. The object is then only deactivated after the component drops its references.
        var animId = conDmg != null ? conDmg.AnimationDetailId : 0;
        if (animId != 0)
        {
            ReturnToPool(anim, animId);
            return;
        }
        if (conDmg != null) conDmg.ClearReferences();
        anim.SetActive(false);
    }

    /// <summary>
    /// These remains methods delegate to static registries kept by RemainsEntity.
    /// </summary>
    public List<RemainsEntity> GetRemainsByTag(int tagId)
    {
        return RemainsEntity.GetActiveByTag(tagId);
    }

    public void TriggerRemainsByTag(int tagId)
    {
        RemainsEntity.TriggerByTag(tagId);
    }

    public void ClearAllRemains(int showTeam)
    {
        RemainsEntity.ForceEndAll(showTeam);
        RemainsEntity.ClearMarkedTargets();
    }
}
