/*
 * A pooled ground drop: Init moves it from a start point down to groundY with a tween. Once it has
 * landed, it checks every frame for the first living fighter of the owner's opposing team, in the
 * same battle team index, within 0.8 units. That fighter gets a timed SpeedPer change keyed by the
 * passive effect id; a gold drop also adds a battle gold income bonus, and the instance returns to
 * PoopDropManager. A separate real-time timer releases an untouched drop after maxLife seconds.
 * _consumed makes the slow apply at most once per use.
 */
using cfg.Fighter;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 落地驻留物（对象池复用）。
/// 从起点落到地面后驻留，敌人踩到即施加 SpeedPer 减速并回池；
/// 金色驻留物额外提供战斗金币收益加成。超过最大存活时间自动回池。
/// </summary>
public class PoopDropEntity : MonoBehaviour
{
    // ===== 运行时参数 =====
    private FighterEntity _owner;
    private TeamSide _enemyTeam;
    private int _battleTeamIndex;
    private int _passiveEffectId;
    private float _slowPct = 0.9f;
    private float _slowDuration = 2f;
    public bool IsGold { get; private set; }
    private float _goldBonusPct = 1f;
    public int BattleTeamIndex { get { return _battleTeamIndex; } }

    /// <summary>
    /// _landed enables the per-frame overlap check; _consumed stops hits, landing logic and the
    /// lifetime release.
    /// </summary>
    private bool _landed;
    private bool _consumed;
    /// <summary>
    /// This flag stays true across pool reuse, so component lookups and renderer setup run only on
    /// the first Init.
    /// </summary>
    private bool _initialized;
    private SpriteRenderer _renderer;
    private Animator _animator;
    private Tween _fallTween;
    private Tween _lifeTween;
    /// <summary>
    /// Hit radius in world units, compared squared against each enemy's offset.
    /// </summary>
    private float _radius = 0.8f;

    /// <summary>
    /// 共享的占位图标：首次使用时生成一个 64x64 白芯棕边的圆。
    /// </summary>
    private static Sprite _sharedCircleSprite;

    #region 生成

    /// <summary>
    /// 从 PoopDropManager 取出对应品类的实例并初始化。
    /// </summary>
    public static PoopDropEntity Spawn(FighterEntity owner, Vector3 startPos, float groundY,
        float fallDuration, int passiveEffectId, float slowPct, float slowDuration,
        bool isGold, float goldBonusPct, float maxLife = 10f)
    {
        // Logs and returns null when the manager hands out no instance, so callers must handle
        // null.
        var entity = PoopDropManager.Instance.GetPoop(isGold, startPos);
        if (!entity)
        {
            Debug.LogError("[PoopDropEntity] Failed to get instance from PoopDropManager.");
            return null;
        }
        entity.Init(owner, startPos, groundY, fallDuration, passiveEffectId, slowPct, slowDuration,
                    isGold, goldBonusPct, maxLife);
        return entity;
    }

    /// <summary>
    /// 初始化运行时参数，开始下落与生命周期计时。
    /// </summary>
    public void Init(FighterEntity owner, Vector3 startPos, float groundY, float fallDuration,
                     int passiveEffectId, float slowPct, float slowDuration, bool isGold, float goldBonusPct, float maxLife)
    {
        _owner = owner;
        // With no owner, the enemy team falls back to Left and the battle team index to 0, but the
        // overlap check does nothing until an owner is set.
        _enemyTeam = (owner != null && owner.Team == TeamSide.Left) ? TeamSide.Right : TeamSide.Left;
        _battleTeamIndex = owner != null ? owner.BattleTeamIndex : 0;
        _passiveEffectId = passiveEffectId;
        // The slow fraction is held to 0–1, the slow duration to at least 0.1 s and the gold bonus
        // to at least 0.
        _slowPct = Mathf.Clamp01(slowPct);
        _slowDuration = Mathf.Max(0.1f, slowDuration);
        IsGold = isGold;
        _goldBonusPct = Mathf.Max(0f, goldBonusPct);
        _landed = false;
        _consumed = false;

        // 池化对象只缓存一次引用，后续复用只重置运行时状态，避免每次全走 AddComponent。
        if (!_initialized)
        {
            CacheOnceReferences();
            _initialized = true;
        }

        // 按所属角色设置排序层
        if (_renderer != null && owner != null) owner.SetSortingLane(_renderer);

        // Tweens left from an earlier use are killed first, so an old OnLanded or lifetime
        // callback cannot fire on the reused instance.
        _fallTween?.Kill();
        _lifeTween?.Kill();
        _fallTween = null;
        _lifeTween = null;

        transform.position = startPos;

        float dur = Mathf.Max(0.3f, fallDuration);
        // The fall lasts at least 0.3 s and InQuad makes it speed up toward the ground.
        // SetAutoKill(false) keeps the finished tween from being killed automatically; it is
        // killed on reuse, reset or disable instead.
        _fallTween = transform.DOMoveY(groundY, dur)
            .SetEase(Ease.InQuad)
            .SetAutoKill(false)
            .OnComplete(OnLanded);

        // The final true makes the delay ignore Time.timeScale, so maxLife counts real seconds; a
        // drop that was already consumed is not released again.
        _lifeTween = DOVirtual.DelayedCall(maxLife, () => { if (!_consumed) ReleaseToPool(); }, true);
    }

    #endregion

    #region 组件缓存

    private void CacheOnceReferences()
    {
        _renderer = GetComponent<SpriteRenderer>();
        if (_renderer == null) _renderer = GetComponentInChildren<SpriteRenderer>(true);
        if (_renderer == null)
        {
            // 没有渲染器时添加一个并使用占位圆形图标
            _renderer = gameObject.AddComponent<SpriteRenderer>();
            _renderer.sprite = GetCircleSprite();
            _renderer.sortingOrder = 20;
        }
        // 仍在默认排序层时改用 "Lane2"
        if (_renderer != null && _renderer.sortingLayerName != "Lane2" && _renderer.sortingLayerID == 0)
            _renderer.sortingLayerName = "Lane2";

        _animator = GetComponent<Animator>();
        if (_animator == null) _animator = GetComponentInChildren<Animator>(true);

        // 位移由 tween 驱动，刚体不参与物理模拟
        {
            var rbPoop = gameObject.GetComponent<Rigidbody2D>();
            if (rbPoop != null)
            {
                rbPoop.bodyType = RigidbodyType2D.Kinematic;
                rbPoop.simulated = false;
                rbPoop.velocity = Vector2.zero;
                rbPoop.angularVelocity = 0f;
            }
        }

    }

    /// <summary>
    /// 清理上一次使用残留的运行时状态（中断计时并清空所属角色）。
    /// </summary>
    public void ResetRuntimeState()
    {
        _fallTween?.Kill();
        _lifeTween?.Kill();
        _fallTween = null;
        _lifeTween = null;
        // With _owner cleared, the overlap check hits nothing until the next Init supplies an
        // owner.
        _owner = null;
        _landed = false;
        _consumed = false;
    }

    #endregion

    #region 生命周期

    private void OnLanded()
    {
        if (_consumed) return;
        _landed = true;
        // 落地后播放 Idle 动画
        if (_animator != null) { _animator.ResetTrigger("Idle"); _animator.SetTrigger("Idle"); }

        // 刚落地时敌人本来就站在潭上 → 立即命中一次
        TryHitOverlappingEnemies();
    }

    private void Update()
    {
        if (_consumed) return;
        if (!_landed) return;
        TryHitOverlappingEnemies();
    }

    /// <summary>
    /// 扫描同 battleTeamIndex 下敌方存活角色，谁跨进水潭半径就命中（取第一个）。
    /// </summary>
    private void TryHitOverlappingEnemies()
    {
        if (_consumed) return;
        if (_owner == null) return;
        if (CombatManager.Instance == null) return;

        var enemies = CombatManager.Instance.GetTeamMembers(_enemyTeam, true, _battleTeamIndex);
        foreach (var e in enemies)
        {
            if (e == null || e.IsDead()) continue;
            float dx = e.transform.position.x - transform.position.x;
            float dy = e.transform.position.y - transform.position.y;
            // Only the first fighter in range, in GetTeamMembers order, is hit, because OnStepped
            // consumes the drop. With radius 0.8, an offset of (0.5, 0.5) gives 0.5 ≤ 0.64 and
            // hits, while (0.6, 0.6) gives 0.72 and misses.
            if (dx * dx + dy * dy <= _radius * _radius)
            {
                OnStepped(e);
                return;
            }
        }
    }

    private void OnStepped(FighterEntity enemy)
    {
        if (_consumed || enemy == null) return;
        _consumed = true;

        // 减速量按敌人当前的速度加成比例计算
        var cStat = enemy.CurStat;
        float speedBonusPer = cStat.SpeedBonusPer;

        // The slow scales with the enemy's current SpeedBonusPer: slow 0.9 and bonus 0.5 give
        // -0.45, and an enemy with zero bonus gets a change of zero.
        var slowAmt = -_slowPct * speedBonusPer;
        enemy.AddOrUpdateTempStat(_passiveEffectId, StatisticType.SpeedPer, slowAmt, _slowDuration);
        if (IsGold && _goldBonusPct > 0f && CombatManager.Instance != null)
        {
            CombatManager.Instance.AddBattleGoldIncomeBonus(_battleTeamIndex, _goldBonusPct);
        }
        ReleaseToPool();
    }

    private void ReleaseToPool()
    {
        // Unity's overloaded null check skips an object that has already been destroyed.
        if (gameObject == null) return;
        // Marking the drop consumed stops Update, the overlap checks and the lifetime callback
        // from acting on the released instance.
        _consumed = true;
        // 统一走 PoopDropManager.ReleaseToPool；Manager 不存在时直接 Destroy。
        if (PoopDropManager.Instance != null)
            PoopDropManager.Instance.ReleaseToPool(this, IsGold);
        else
            Object.Destroy(gameObject);
    }

    /// <summary>
    /// The tweens are killed here but their fields are kept; Init and ResetRuntimeState kill and
    /// clear them again.
    /// </summary>
    private void OnDisable()
    {
        // 禁用时中断下落与生命周期计时
        _fallTween?.Kill();
        _lifeTween?.Kill();
    }

    #endregion

    #region 图标生成

    /// <summary>
    /// 生成共享的占位圆形图标（白芯 + 棕色描边），只生成一次。
    /// </summary>
    private static Sprite GetCircleSprite()
    {
        if (_sharedCircleSprite != null) return _sharedCircleSprite;

        const int size = 64;
        var tex = new Texture2D(size, size, TextureFormat.RGBA32, false);
        tex.filterMode = FilterMode.Bilinear;
        tex.wrapMode = TextureWrapMode.Clamp;
        // rOut is the squared outer radius, 31² = 961. Pixels within 0.72·961 ≈ 692 (a radius of
        // about 26.3 px) are white, the ring out to 31 px is brown, and the rest is transparent;
        // the centre sits at 31.5 on both axes.
        float rOut = (size / 2f - 1f) * (size / 2f - 1f);
        float cx = size / 2f - 0.5f;
        float cy = size / 2f - 0.5f;
        for (int y = 0; y < size; y++)
        {
            for (int x = 0; x < size; x++)
            {
                float d2 = (x - cx) * (x - cx) + (y - cy) * (y - cy);
                if (d2 <= rOut * 0.72f)
                {
                    tex.SetPixel(x, y, Color.white);
                }
                else if (d2 <= rOut)
                {
                    // 棕色描边
                    tex.SetPixel(x, y, new Color(0.15f, 0.08f, 0.02f, 1f));
                }
                else
                {
                    tex.SetPixel(x, y, Color.clear);
                }
            }
        }
        // No mipmaps are built and the CPU copy is released, so the texture can no longer be read
        // from script.
        tex.Apply(false, true);
        // 32 pixels per unit make the 64-pixel sprite two world units across, pivoted at its
        // centre.
        _sharedCircleSprite = Sprite.Create(tex, new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f), size / 2f);
        _sharedCircleSprite.name = "PoopCircle";
        return _sharedCircleSprite;
    }

    #endregion
}
