/*
 * Shows floating combat numbers and Miss, Block and heal labels on world-space canvases, reusing
 * pooled instances keyed by prefab index or a negative special key. Damage texts are tracked per
 * receiver instance ID in at most three vertical slots. A new hit of a type already on screen adds
 * to that text and restarts its animation, while hits beyond three distinct types wait in a
 * pending list. Each damage text runs a scale-pop, hold and fade coroutine whose end returns the
 * object to its pool and drains the pending list. LateUpdate keeps every active text above its
 * moving receiver, and one-shot labels drift, fade and return on their own.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class DamageTextManager : MonoBehaviour
{
    /// <summary>
    /// Negative keys for the special labels so their pools never share a key with damage prefab
    /// indices, which start at 0.
    /// </summary>
    private const int MissKey = -1;
    private const int BlockKey = -2;
    private const int HealKey = -3;

    [SerializeField] 
    private GameObject[] damageTextPrefabs;  // 对应物理、火、冰、雷、光、暗、毒的预制体
    [SerializeField] 
    private GameObject blockTextPrefab;      // 格挡文本预制体
    [SerializeField] 
    private GameObject missTextPrefab;       // Miss文本预制体
    [SerializeField] 
    private GameObject healTextPrefab;       // 治疗文本预制体
    [SerializeField] 
    private int initialPoolSize = 3;         // 每类对象的初始数量

    [SerializeField] 
    private float critScaleDuration = 0.25f;      // 放大+缩小的总时间
    [SerializeField] 
    private Vector3 normalScaleTarget = new Vector3(1.2f, 1.2f, 1.2f); // 普通伤害的缩放目标
    [SerializeField] 
    private Vector3 critScaleTarget = new Vector3(1.5f, 1.5f, 1.5f);    // 暴击伤害的缩放目标

    [SerializeField] 
    private float damageTextDuration = 3f;    // 伤害数字停留时间（秒）
    [SerializeField] 
    private float damageTextFadeDuration = 0.25f;
    [SerializeField]
    private float damageTextVerticalSpacing = 0.25f;  // 伤害数字之间的垂直间距
    [SerializeField]
    private Vector3 damageTextHeadOffset = new Vector3(0f, 0.65f, 0f);  // 绑定在怪物头顶的额外偏移

    [SerializeField] 
    private Transform[] canvasTransform;     // 画布的Transform

    // 用于缓存各类型对象的"池"
    private readonly Dictionary<int, Queue<GameObject>> prefabIndexPools = new Dictionary<int, Queue<GameObject>>();

    // 跟踪正在显示的伤害文本
    private readonly Dictionary<int, List<ActiveDamageText>> activeDamageTexts = new Dictionary<int, List<ActiveDamageText>>();
    /// <summary>
    /// Number of vertical slots per receiver; hits of further distinct types for that receiver are
    /// queued instead of shown.
    /// </summary>
    private const int MaxActiveDamageTexts = 3;

    /// <summary>
    /// Hits that arrived while a receiver had all slots full, keyed by receiver instance ID and
    /// drained in arrival order as slots free up.
    /// </summary>
    private readonly Dictionary<int, List<PendingDamageText>> pendingDamageTexts = new Dictionary<int, List<PendingDamageText>>();

    /// <summary>
    /// Bookkeeping for one live damage number: the receiver and slot it occupies, its pool key for
    /// return, the running total it displays and its coroutine, so a repeat hit can stop and
    /// restart it.
    /// </summary>
    private class ActiveDamageText
    {
        public int receiverId;
        public FighterEntity receiver;
        public DamageSourceType type;
        public int slotIndex;
        public int poolKey;
        public GameObject gameObject;
        public DamageTextEntity entity;
        public float totalDamage;
        public TeamSide team;
        public int showTeamIndex;
        public Coroutine lifetimeCoroutine;
        public Vector3 initialScale;
    }

    /// <summary>
    /// A queued hit waiting for a free slot; repeat hits of the same type add to damageAmount and
    /// overwrite isCritical.
    /// </summary>
    private class PendingDamageText
    {
        public FighterEntity receiver;
        public DamageSourceType type;
        public float damageAmount;
        public TeamSide team;
        public int showTeamIndex;
        public bool isCritical;
    }

    public static DamageTextManager Instance { get; private set; }

    /// <summary>
    /// Gates ShowSingleText; ShowDamageText sets it back to true by itself when a canvas exists.
    /// </summary>
    private bool _isShow = false;

    /// <summary>
    /// Re-places every live damage text each frame so it follows its receiver; anchoredPosition is
    /// left alone here, so only the world position changes.
    /// </summary>
    private void LateUpdate()
    {
        foreach (var activeTexts in activeDamageTexts.Values)
        {
            foreach (var damageText in activeTexts)
            {
                SetDamageTextPosition(damageText, false);
            }
        }
    }

    private void OnEnable()
    {
        EventManager.Instance.RegisterEvent<bool>(EventType.SetIsOnBattleTab, SetIsShow);
    }

    private void OnDisable()
    {
        EventManager.Instance.RemoveEvent<bool>(EventType.SetIsOnBattleTab, SetIsShow);
    }

    /// <summary>
    /// The main canvas is visible on the battle tab or in extended view, while canvases 1 and 2 are
    /// visible only in extended view; e.g. status false outside extended view hides all three and
    /// blocks the special labels.
    /// </summary>
    private void SetIsShow(bool status)
    {
        bool isExtended = UIManager.Instance != null && UIManager.Instance.IsExtendView();
        _isShow = status || isExtended;

        SetCanvasActive(0, _isShow);
        SetCanvasActive(1, isExtended);
        SetCanvasActive(2, isExtended);
    }

    private void SetCanvasActive(int index, bool active)
    {
        if (canvasTransform == null || index < 0 || index >= canvasTransform.Length)
            return;
        Transform canvas = canvasTransform[index];
        if (canvas != null)
            canvas.gameObject.SetActive(active);
    }

    private void Awake()
    {
        // Keeps a single instance; a duplicate destroys its own GameObject before touching any
        // pool.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;

        // Starts hidden until the battle-tab event arrives.
        SetIsShow(false);
        
        InitializePools();
    }

    private void InitializePools()
    {
        // 初始化伤害数字池
        for (int i = 0; i < damageTextPrefabs.Length; i++)
        {
            // The pool key equals the array index, which is also what GetPrefabIndex returns for
            // the matching type.
            CreatePoolIfNeeded(i, damageTextPrefabs[i]);
        }

        // 初始化特殊文本池
        CreatePoolIfNeeded(MissKey, missTextPrefab);
        CreatePoolIfNeeded(BlockKey, blockTextPrefab);
        CreatePoolIfNeeded(HealKey, healTextPrefab);
    }

    /// <summary>
    /// Pre-fills initialPoolSize inactive instances under the main canvas. It is skipped for a
    /// missing prefab, a key already pooled or no canvas, in which case GetFromPool creates the
    /// queue lazily later.
    /// </summary>
    private void CreatePoolIfNeeded(int key, GameObject prefab)
    {
        if (prefab == null || prefabIndexPools.ContainsKey(key))
            return;

        Transform parentCanvas = GetCanvasTransform(0);
        if (parentCanvas == null)
            return;

        Queue<GameObject> pool = new Queue<GameObject>();
        for (int i = 0; i < initialPoolSize; i++)
        {
            var instance = Instantiate(prefab, parentCanvas);
            instance.SetActive(false);
            pool.Enqueue(instance);
        }
        prefabIndexPools.Add(key, pool);        // 使用数组下标作为键
    }

    /// <summary>
    /// Takes a queued instance if there is one, otherwise instantiates a new one, so the pool grows
    /// on demand. The object is reparented because a pooled instance may sit under another team's
    /// canvas; the caller activates it.
    /// </summary>
    private GameObject GetFromPool(int key, GameObject prefab, Transform parentCanvas)
    {
        // 10.1 确保对应队列存在
        if (!prefabIndexPools.TryGetValue(key, out var pool))
        {
            pool = new Queue<GameObject>();
            prefabIndexPools[key] = pool;
        }

        // 10.2 尝试从池中获取
        GameObject obj;
        if (pool.Count > 0)
        {
            obj = pool.Dequeue();       // 复用
        }
        else
        {
            obj = Instantiate(prefab, parentCanvas);    // 无可用对象，实例化
        }

        // 10.3 保证父节点正确
        if (parentCanvas != null)
        {
            obj.transform.SetParent(parentCanvas, false);
        }
        return obj;
    }

    /// <summary>
    /// Deactivates and queues the object under the given key, creating the queue if needed; the
    /// object keeps its current parent until GetFromPool reparents it.
    /// </summary>
    private void ReturnToPool(int poolKey, GameObject obj)
    {
        if (obj == null) return;
        obj.SetActive(false);

        if (!prefabIndexPools.TryGetValue(poolKey, out var pool))
        {
            pool = new Queue<GameObject>();
            prefabIndexPools[poolKey] = pool;
        }
        pool.Enqueue(obj);  // 推进对象池
    }

    /// <summary>
    /// Points the canvas's worldCamera at the camera GameDriver gives for that team view, or at
    /// null when there is no GameDriver; it is assigned only when it differs.
    /// </summary>
    private void SyncCanvasCamera(int canvasIndex, int showTeamIndex)
    {
        if (canvasTransform == null || canvasIndex < 0 || canvasIndex >= canvasTransform.Length)
            return;

        var canvasTransformAtIndex = canvasTransform[canvasIndex];
        if (canvasTransformAtIndex == null)
            return;

        var worldCanvas = canvasTransformAtIndex.GetComponent<Canvas>();
        if (worldCanvas == null)
            return;

        var renderCamera = GameDriver.Instance != null 
            ? GameDriver.Instance.GetCameraForShowTeam(showTeamIndex) 
            : null;

        if (worldCanvas.worldCamera != renderCamera)
            worldCanvas.worldCamera = renderCamera;
    }

    /// <summary>
    /// Outside extended view every team shares canvas 0. In extended view showTeamIndex selects the
    /// canvas directly, falling back to 0 when the index is out of range or that entry is empty.
    /// The chosen canvas's camera is synced on each call.
    /// </summary>
    private Transform GetCanvasTransform(int showTeamIndex)
    {
        if (canvasTransform == null || canvasTransform.Length == 0)
            return null;

        if (UIManager.Instance?.IsExtendView() != true)
        {
            SyncCanvasCamera(0, showTeamIndex);
            return canvasTransform[0];
        }

        if (showTeamIndex >= 0 && showTeamIndex < canvasTransform.Length && canvasTransform[showTeamIndex] != null)
        {
            SyncCanvasCamera(showTeamIndex, showTeamIndex);
            return canvasTransform[showTeamIndex];
        }

        SyncCanvasCamera(0, showTeamIndex);
        return canvasTransform[0];
    }

    /// <summary>
    /// Returns an active, fully opaque pooled text on the chosen canvas, or null when there is no
    /// canvas, no prefab or no DamageTextEntity. initialScale is read from the instance so the
    /// animations can restore it.
    /// </summary>
    private GameObject PrepareTextObject(int poolKey, GameObject prefab, int showTeamIndex, out DamageTextEntity entity, out Vector3 initialScale)
    {
        Transform parentCanvas = GetCanvasTransform(showTeamIndex);
        if (parentCanvas == null || prefab == null)
        {
            entity = null;
            initialScale = Vector3.one;
            return null;
        }

        // The canvas may have been hidden by SetIsShow, so showing a text forces it visible.
        parentCanvas.gameObject.SetActive(true);

        GameObject go = GetFromPool(poolKey, prefab, parentCanvas);
        go.SetActive(true);

        entity = go.GetComponent<DamageTextEntity>();
        initialScale = go.transform.localScale;
        if (entity == null)
        {
            ReturnToPool(poolKey, go);
            return null;
        }

        var canvasGroup = entity.GetCanvasGroup();
        if (canvasGroup != null)
        {
            canvasGroup.alpha = 1f;
        }

        // Moving the object to the last sibling draws it above earlier texts on the same canvas.
        int sibling = parentCanvas.childCount - 1;
        go.transform.SetSiblingIndex(sibling);

        return go;
    }

    /// <summary>
    /// 设置文本内容，并将数字转换为 TMP 精灵标签里显示
    /// </summary>
    private void SetNumberSpriteText(DamageTextEntity entity, float value)
    {
        var uiText = entity.GetText();
        if (uiText == null)
            return;

        // The value is truncated toward zero and each digit becomes its own sprite tag, e.g. 123.7
        // becomes <sprite=1><sprite=2><sprite=3>. Invariant culture keeps the string independent
        // of the system locale.
        int intValue = (int)value;
        string intString = intValue.ToString(CultureInfo.InvariantCulture);
        var sb = new StringBuilder();
        foreach (char c in intString)
        {
            sb.Append($"<sprite={c}>");
        }
        uiText.text = sb.ToString();
        // Rebuilds the mesh now so the new sprites are laid out in this frame.
        uiText.ForceMeshUpdate();
    }

    /// <summary>
    /// Maps a damage type to its damageTextPrefabs index; unlisted types fall back to the physical
    /// prefab at 0.
    /// </summary>
    private int GetPrefabIndex(DamageSourceType type)
    {
        switch (type)
        {
            case DamageSourceType.Physical: return 0;
            case DamageSourceType.Fire:     return 1;
            case DamageSourceType.Ice:      return 2;
            case DamageSourceType.Thunder:  return 3;
            case DamageSourceType.Light:    return 4;
            case DamageSourceType.Dark:     return 5;
            case DamageSourceType.Poison:   return 6;
            default:                        return 0;
        }
    }

    /// <summary>
    /// Position is the receiver's position plus its own offset plus the head offset, raised by the
    /// slot spacing; e.g. slot 2 with spacing 0.25 sits 0.5 units above slot 0.
    /// </summary>
    private Vector3 GetDamageTextPosition(FighterEntity receiver, int index)
    {
        return receiver.transform.position
            + receiver.GetOffset()
            + damageTextHeadOffset
            + Vector3.up * (index * damageTextVerticalSpacing);
    }

    private void SetDamageTextPosition(ActiveDamageText damageText, bool resetAnchoredPosition = true)
    {
        if (damageText == null || damageText.entity == null || damageText.receiver == null)
            return;

        var rect = damageText.entity.GetRectTransform();
        if (rect == null)
            return;

        // Initial placement clears any anchored offset left over from an earlier use of the pooled
        // object.
        if (resetAnchoredPosition)
        {
            rect.anchoredPosition = Vector2.zero;
        }

        damageText.gameObject.transform.position = GetDamageTextPosition(damageText.receiver, damageText.slotIndex);
    }

    /// <summary>
    /// Returns the lowest slot from 0 to MaxActiveDamageTexts-1 not held by a live text. It returns
    /// 0 when the receiver has no live texts and -1 when all slots are taken; e.g. live slots 0 and
    /// 2 give 1.
    /// </summary>
    private int GetAvailableDamageTextSlot(int receiverId)
    {
        if (!activeDamageTexts.TryGetValue(receiverId, out var activeTexts))
            return 0;

        for (int slotIndex = 0; slotIndex < MaxActiveDamageTexts; slotIndex++)
        {
            if (!activeTexts.Exists(x => x.slotIndex == slotIndex))
                return slotIndex;
        }

        return -1;
    }

    /// <summary>
    /// Creates queued texts oldest first while the receiver has fewer than MaxActiveDamageTexts
    /// live texts, and drops the list once it is empty. Each pass removes one entry whether or not
    /// CreateDamageText manages to show it.
    /// </summary>
    private void ShowPendingDamageTexts(int receiverId)
    {
        if (!pendingDamageTexts.TryGetValue(receiverId, out var pendingTexts))
            return;

        while (pendingTexts.Count > 0 && (!activeDamageTexts.TryGetValue(receiverId, out var activeTexts) || activeTexts.Count < MaxActiveDamageTexts))
        {
            var pending = pendingTexts[0];
            pendingTexts.RemoveAt(0);
            CreateDamageText(pending.receiver, pending.damageAmount, pending.type, pending.team, pending.showTeamIndex, pending.isCritical);
        }

        if (pendingTexts.Count == 0)
            pendingDamageTexts.Remove(receiverId);
    }

    /// <summary>
    /// Stops the lifetime coroutine and any running tweens, then restores the captured scale and
    /// full alpha, so the text is in a known state before it is restarted or pooled.
    /// </summary>
    private void ResetDamageTextAnimation(ActiveDamageText damageText)
    {
        if (damageText == null || damageText.entity == null)
            return;

        if (damageText.lifetimeCoroutine != null)
        {
            StopCoroutine(damageText.lifetimeCoroutine);
            damageText.lifetimeCoroutine = null;
        }

        var rectTransform = damageText.entity.GetRectTransform();
        var canvasGroup = damageText.entity.GetCanvasGroup();
        if (rectTransform != null)
        {
            rectTransform.DOKill();
            rectTransform.localScale = damageText.initialScale;
        }

        if (canvasGroup != null)
        {
            canvasGroup.DOKill();
            canvasGroup.alpha = 1f;
        }
    }

    /// <summary>
    /// Pops the scale to the normal or critical target and back, holds for damageTextDuration,
    /// fades out, then removes the text. With the defaults, critScaleDuration 0.25 gives two 0.125
    /// s halves, so a text lives 0.25 + 3 + 0.25 = 3.5 s unless a repeat hit restarts it.
    /// </summary>
    private IEnumerator AnimateDamageText(ActiveDamageText damageText, bool isCritical)
    {
        if (damageText == null)
            yield break;

        DamageTextEntity textEntity = damageText.entity;
        GameObject textGameObject = damageText.gameObject;
        if (textEntity == null || textGameObject == null)
        {
            RemoveActiveDamageText(damageText);
            yield break;
        }

        var rectTransform = textEntity.GetRectTransform();
        if (rectTransform == null)
        {
            RemoveActiveDamageText(damageText);
            yield break;
        }

        var canvasGroup = textEntity.GetCanvasGroup();

        Vector3 targetScale = isCritical ? critScaleTarget : normalScaleTarget;
        // The target is relative to the captured scale; e.g. an initial scale of (1,1,1) with the
        // critical target (1.5,1.5,1.5) pops to 1.5.
        Vector3 scaleUpTarget = Vector3.Scale(damageText.initialScale, targetScale);
        // Clamped so a zero or negative setting still gives a positive tween length.
        float halfDuration = Mathf.Max(critScaleDuration, 0.01f) / 2f;

        rectTransform.localScale = damageText.initialScale;
        yield return rectTransform.DOScale(scaleUpTarget, halfDuration).SetEase(Ease.OutQuad).WaitForCompletion();

        // Unity's null check catches the object being destroyed while the tween ran.
        if (textEntity == null || rectTransform == null)
            yield break;

        yield return rectTransform.DOScale(damageText.initialScale, halfDuration).SetEase(Ease.InQuad).WaitForCompletion();

        if (textEntity == null || rectTransform == null)
            yield break;

        yield return new WaitForSeconds(damageTextDuration);

        // Fading is skipped when there is no CanvasGroup or the fade length is zero, and the text
        // then disappears at once.
        if (canvasGroup != null && damageTextFadeDuration > 0f)
        {
            yield return canvasGroup.DOFade(0f, damageTextFadeDuration).SetEase(Ease.Linear).WaitForCompletion();
        }

        RemoveActiveDamageText(damageText);
    }

    /// <summary>
    /// The text leaves the receiver's list first, so ShowPendingDamageTexts sees the freed slot; it
    /// is then reset and pooled.
    /// </summary>
    private void RemoveActiveDamageText(ActiveDamageText damageText)
    {
        if (damageText == null)
            return;

        int receiverId = damageText.receiverId;
        if (activeDamageTexts.TryGetValue(receiverId, out var activeTexts))
        {
            activeTexts.Remove(damageText);
            if (activeTexts.Count == 0)
                activeDamageTexts.Remove(receiverId);
        }

        ResetDamageTextAnimation(damageText);
        ReturnToPool(damageText.poolKey, damageText.gameObject);
        ShowPendingDamageTexts(receiverId);
    }

    /// <summary>
    /// Merges a repeat hit: adds to the running total and shows the crit icon only if this latest
    /// hit is critical. It then redraws, re-places the text in the same slot and restarts the full
    /// animation, so the lifetime counts from now.
    /// </summary>
    private void UpdateDamageText(ActiveDamageText damageText, float damageAmount, bool isCritical)
    {
        ResetDamageTextAnimation(damageText);
        damageText.totalDamage += damageAmount;
        damageText.entity.GetCritIcon()?.gameObject.SetActive(isCritical);
        SetNumberSpriteText(damageText.entity, damageText.totalDamage);
        SetDamageTextPosition(damageText, true);
        damageText.lifetimeCoroutine = StartCoroutine(AnimateDamageText(damageText, isCritical));
    }

    /// <summary>
    /// Gives up without queuing when no slot is free or the type's prefab index lies outside
    /// damageTextPrefabs.
    /// </summary>
    private void CreateDamageText(FighterEntity receiver, float damageAmount, DamageSourceType type, TeamSide team, int showTeamIndex, bool isCritical)
    {
        int receiverId = receiver.GetInstanceID();
        int slotIndex = GetAvailableDamageTextSlot(receiverId);
        if (slotIndex < 0)
            return;

        int poolKey = GetPrefabIndex(type);
        if (poolKey < 0 || poolKey >= damageTextPrefabs.Length)
            return;

        DamageTextEntity entity;
        Vector3 initialScale;
        // Damage pools are keyed by prefab index, the same key ReturnToPool later receives through
        // poolKey.
        GameObject textObj = PrepareTextObject(poolKey, damageTextPrefabs[poolKey], showTeamIndex, out entity, out initialScale);
        if (textObj == null)
            return;

        var data = new ActiveDamageText
        {
            receiverId = receiverId,
            receiver = receiver,
            type = type,
            slotIndex = slotIndex,
            poolKey = poolKey,
            gameObject = textObj,
            entity = entity,
            totalDamage = damageAmount,
            team = team,
            showTeamIndex = showTeamIndex,
            initialScale = initialScale
        };

        if (!activeDamageTexts.TryGetValue(receiverId, out var activeTexts))
        {
            activeTexts = new List<ActiveDamageText>();
            activeDamageTexts.Add(receiverId, activeTexts);
        }

        activeTexts.Add(data);

        SetNumberSpriteText(entity, damageAmount);
        entity.GetCritIcon()?.gameObject.SetActive(isCritical);
        SetDamageTextPosition(data, true);
        // The coroutine handle is kept so UpdateDamageText or removal can stop it.
        data.lifetimeCoroutine = StartCoroutine(AnimateDamageText(data, isCritical));
    }

    /// <summary>
    /// 显示伤害文本
    /// </summary>
    /// <param name="receiver">受击者</param>
    /// <param name="damageAmount">伤害数值</param>
    /// <param name="type">伤害类型</param>
    /// <param name="team">发出伤害的队伍</param>
    /// <param name="critical">是否暴击</param>
    public void ShowDamageText(FighterEntity receiver,
                               float damageAmount,
                               DamageSourceType type,
                               TeamSide team,
                               int showTeamIndex,
                               bool critical = false)
    {
        if (receiver == null)
            return;

        // A damage hit turns display back on whenever a canvas is configured, so damage numbers
        // are not blocked by the hidden state the way ShowSingleText labels are.
        if (!_isShow)
        {
            if (GetCanvasTransform(0) == null)
                return;

            _isShow = true;
        }

        Transform parentCanvas = GetCanvasTransform(showTeamIndex);
        if (parentCanvas == null)
            return;

        parentCanvas.gameObject.SetActive(true);

        int receiverId = receiver.GetInstanceID();

        // Each receiver shows one text per damage type: a live text of the same type absorbs the
        // hit and takes the latest team and view index.
        if (activeDamageTexts.TryGetValue(receiverId, out var activeTexts))
        {
            var existingDamageText = activeTexts.Find(x => x.type == type && x.gameObject != null);
            if (existingDamageText != null)
            {
                existingDamageText.receiver = receiver;
                existingDamageText.team = team;
                existingDamageText.showTeamIndex = showTeamIndex;
                UpdateDamageText(existingDamageText, damageAmount, critical);
                return;
            }
        }

        // With all slots full the hit is queued, and a queued hit of the same type absorbs the
        // amount and takes the latest critical flag; e.g. a queued 40 plus a new 25 later shows as
        // 65. activeTexts is null here when the receiver has no live texts.
        if (activeTexts != null && activeTexts.Count >= MaxActiveDamageTexts)
        {
            if (!pendingDamageTexts.TryGetValue(receiverId, out var pendingTexts))
            {
                pendingTexts = new List<PendingDamageText>();
                pendingDamageTexts.Add(receiverId, pendingTexts);
            }

            var pendingFromType = pendingTexts.Find(x => x.type == type);
            if (pendingFromType != null)
            {
                pendingFromType.damageAmount += damageAmount;
                pendingFromType.isCritical = critical;
            }
            else
            {
                pendingTexts.Add(new PendingDamageText
                {
                    receiver = receiver,
                    type = type,
                    damageAmount = damageAmount,
                    team = team,
                    showTeamIndex = showTeamIndex,
                    isCritical = critical
                });
            }
            return;
        }

        CreateDamageText(receiver, damageAmount, type, team, showTeamIndex, critical);
    }



    #region 其他特殊文本
    
    /// <summary>
    /// Drifts the label rightward for TeamSide.Right and leftward otherwise, by 20 to 40 units
    /// horizontally and 10 to 20 upward. It fades to 0.25 alpha between 0.25 s and 1 s, then
    /// restores position, scale and alpha and returns the object to its pool.
    /// </summary>
    private IEnumerator AnimateSingleText(DamageTextEntity entity, TeamSide team, int poolKey, Vector3 initialScale)
    {
        var rectTransform = entity.GetRectTransform();
        var canvasGroup = entity.GetCanvasGroup();

        Vector2 startPos = rectTransform.anchoredPosition;
        float startAlpha = canvasGroup != null ? canvasGroup.alpha : 1f;

        float totalDuration = 1f;        // 文字总显示时间
        float delayBeforeFade = 0.25f;   // 渐隐开始前停留时间
        float fadeDuration = totalDuration - delayBeforeFade;

        float randomOffsetX = Random.Range(0f, 20f);
        float randomOffsetY = Random.Range(0f, 10f);
        Vector2 endPos;
        if (team == TeamSide.Right)
        {
            endPos = startPos + new Vector2(20f + randomOffsetX, 10f + randomOffsetY);
        }
        else
        {
            endPos = startPos + new Vector2(-20f - randomOffsetX, 10f + randomOffsetY);
        }

        rectTransform.DOAnchorPos(endPos, totalDuration)
                     .SetEase(Ease.OutFlash);

        yield return new WaitForSeconds(delayBeforeFade);
        if (canvasGroup != null)
        {
            canvasGroup.DOFade(0.25f, fadeDuration)
                       .SetEase(Ease.Linear);
        }

        yield return new WaitForSeconds(fadeDuration);
        // Restoring the start position and alpha leaves the pooled object as it was when taken.
        rectTransform.DOKill();
        rectTransform.anchoredPosition = startPos;
        rectTransform.localScale = initialScale;

        if (canvasGroup != null)
        {
            canvasGroup.DOKill();
            canvasGroup.alpha = startAlpha;
        }

        ReturnToPool(poolKey, entity.gameObject);
    }

    /// <summary>
    /// 显示单次文本（Miss/Block/治疗）
    /// </summary>
    private void ShowSingleText(int poolKey, GameObject prefab, Vector3 position, TeamSide team, int showTeamIndex, float amount = 0f)
    {
        // Special labels are skipped while hidden; unlike ShowDamageText, this method does not
        // re-enable display.
        if (!_isShow)
            return;

        DamageTextEntity entity;
        Vector3 initialScale;
        GameObject obj = PrepareTextObject(poolKey, prefab, showTeamIndex, out entity, out initialScale);
        if (obj == null)
            return;

        obj.transform.position = position;
        // An amount of zero leaves the prefab's own text in place, which is how Miss and Block
        // show without a number.
        if (amount != 0f)
        {
            SetNumberSpriteText(entity, amount);
        }
        StartCoroutine(AnimateSingleText(entity, team, poolKey, initialScale));
    }

    public void ShowHealText(Vector3 position, float healAmount, TeamSide team, int showTeamIndex)
    {
        ShowSingleText(HealKey, healTextPrefab, position, team, showTeamIndex, healAmount);
    }

    public void ShowMissText(Vector3 position, TeamSide team, int showTeamIndex)
    {
        ShowSingleText(MissKey, missTextPrefab, position, team, showTeamIndex);
    }

    public void ShowBlockText(Vector3 position, TeamSide team, int showTeamIndex)
    {
        ShowSingleText(BlockKey, blockTextPrefab, position, team, showTeamIndex);
    }
    
    #endregion
}
