/*
 * Runs one combatant in a lane-based side-view battle. It keeps health, mana, attack cooldown and
 * layered stats, moves a Rigidbody2D inside fixed horizontal bounds, and turns animator event
 * callbacks (attack, ability, spawn and transfigure begin/hit/end) into skill execution through
 * SkillCastManager. An incoming hit goes through CheckCanHit (evasion, block objects, passive
 * blocks), then PerformHit and OnHit, which apply knockback, shields and lifesteal before lowering
 * health through SetHp. CurStat is a cache rebuilt from BaseStat plus temporary, permanent and
 * buff boosts whenever a mutator marks it dirty. Passive skills fire by trigger under
 * RecursionGuard. An entity is prepared by one of the SetUp methods, each of which calls
 * ResetCharacter first, and StartBattle and EndBattle bracket its simulation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using cfg.Fighter;
using cfg.Passive;
using DG.Tweening;
using Unity.Mathematics;
using UnityEngine;

/// <summary>
/// Instances are reused between battles: ResetCharacter and HardResetForPoolReuse bring back
/// per-battle defaults so that the same object can be set up again.
/// </summary>
public class  FighterEntity : MonoBehaviour {
  public string Id;
  public TeamSide Team;
  public int Level;
  /// <summary>
  /// Copied from the configuration detail's Type; IsLongRange is true exactly when that value is 1.
  /// </summary>
  public int AIType;
  public bool IsLongRange;
  /// <summary>
  /// Passed to the audio and damage-text managers so their output goes to this fighter's battle
  /// team slot.
  /// </summary>
  public int BattleTeamIndex { get; set; } = 0;
  public FighterStat BaseStat;

  /// <summary>
  /// When true, IsMovingPastBoundary reports no boundary and ClampMovePosition returns early, so
  /// the entity can move outside the -10..10 range.
  /// </summary>
  public bool IsPassengerMode { get; private set; }
  public void SetPassengerMode(bool value) => IsPassengerMode = value;

  protected int _characterIndex;
  /// <summary>
  /// Many paths check the stage: Dead blocks damage, heals, dots and knockback, and
  /// SetAnimationState ignores requests while the stage is Attack.
  /// </summary>
  private State _stage;
  protected AttackState _attackState;

  public State Stage {
    get => _stage;
    set => _stage = value;
  }

  protected Animator _animator;
  protected Rigidbody2D _rb;
  protected Collider2D _collider;
  protected SpriteRenderer _rend;
  protected SpriteRenderer _shadowRend;
  protected Transform _shadowTran;
  protected AnimHitHandler _animHit;

  /// <summary>
  /// The controller the animator had at Awake. PerformTransfigure falls back to it whenever no
  /// replacement controller is given.
  /// </summary>
  protected RuntimeAnimatorController  _controller;

  protected Transform _modelTran;
  
  public bool CanAttack = true;
  public bool CanMove = true;
  public bool CanCastSkill = true;

  /// <summary>
  /// When false, OnDamageHitKnockBack skips the Hit animation. OnTransfig also sets IgnoreKnockBack
  /// to the opposite of this value.
  /// </summary>
  public bool IfPlayHit = true;
  public bool CanHitCritical = true;
  public bool CanHeal = true;
  
  private RuntimeAnimatorController  _currentTransfigureController;

  [SerializeField] 
  public Transform ProjectSpawnTran;
  [SerializeField]
  public Transform SkillProjectileSpawnTran;

  [SerializeField]
  protected SkillAudioInfo _attackAudioInputs;
  [SerializeField]
  protected SkillAudioInfo _abilityAudioInputs;
  
  [SerializeField]
  protected SkillAudioInfo _transfigureAttackAudioInputs;
  [SerializeField]
  protected SkillAudioInfo _transfigureAbilityAudioInputs;
  
  /// <summary>
  /// The active audio sets. PerformTransfigure switches them between the normal inputs and the
  /// transfigure inputs.
  /// </summary>
  protected SkillAudioInfo _curAttackAudio; 
  protected SkillAudioInfo _curAbilityAudio;
  
  /// <summary>
  /// Set to this entity while a skill sound is playing, so that IsSkillPaused can pause or resume
  /// the sound and PrepareForDeath can stop it. Null means no sound is being tracked.
  /// </summary>
  protected object _currentAttackAudioKey;
  protected object _currentAbilityAudioKey;
  
  /// <summary>
  /// Extra lives. When PerformDead runs with a positive count, it schedules a resurrection at 10%
  /// of MaxHealth after 2 seconds and decrements the count at that point.
  /// </summary>
  public int LifeCount = 0;
  
  /// <summary>
  /// True between StartBattle and EndBattle. SecondCoroutine keeps looping only while this flag
  /// stays true.
  /// </summary>
  public bool IsSimulate;
  public bool IsDummy;
  
  public bool IsInControl;
  public bool MovementTakeOver;
  
  /// <summary>
  /// May carry a deadline in _invincibleUntilTime. RefreshInvincibleState clears it lazily when
  /// damage, knockback or crowd control is checked.
  /// </summary>
  public bool IsInvincible;
  /// <summary>
  /// Makes every evasion check succeed. When ForceFullEvasionOnce is also set, both flags are
  /// cleared after the first evaded hit.
  /// </summary>
  public bool ForceFullEvasion;
  public bool ForceFullEvasionOnce;
  
  public bool ImmuneCC;
  public bool IgnoreKnockBack;
  public bool MustHit;
  public bool IsManaLocked;
  public bool IsClosingGap;

  public bool MustCritical;
  public bool isSniped;
  /// <summary>
  /// Total number of debuff blocks left. _debuffBlockOwners records how many of them each passive
  /// instance granted.
  /// </summary>
  public int DebuffBlock;
  
  /// <summary>
  /// Set to the unit vector toward the locked target at attack or ability begin, and zeroed at
  /// ability end, on transfigure and on resurrection.
  /// </summary>
  public Vector2 KnockBackDirection;
  /// <summary>
  /// When true, ResurrectFromDeath applies SetUpBossMode again after the revive.
  /// </summary>
  private bool isBoss;
  public bool FullCrit;
  public bool FullCritOnce;
  /// <summary>
  /// Raised when the Ability or Attack trigger is sent and cleared by the matching Begin event, so
  /// a cast can be seen as pending before the animation reaches it.
  /// </summary>
  public bool QueuedAbility;
  public bool QueuedAttack;
  /// <summary>
  /// 为 true 时跳过 OnBattleStart 被动一次（由克隆体创建路径在 StartBattle 之前置位）。
  /// </summary>
  private bool _skipBattleStartPassiveOnce;

  private bool _isSkillPaused = false;

  /// <summary>
  /// Current target. Movement direction, facing and knockback direction are all computed from it,
  /// and OnAttackBegin and OnAbilityBegin abort when it is null.
  /// </summary>
  public FighterEntity LockedTarget;
  
  /// <summary>
  /// The HP and MP events carry the value as a fraction of its maximum. ResetCharacter and
  /// ClearBarEvent drop all subscribers.
  /// </summary>
  public event System.Action<float> OnChangeHpEvent;
  public event System.Action<float> OnChangeMpEvent;
  public event System.Action OnDeathEvent;
  public event Action        OnResurrectEvent;

  // 克隆体相关属性
  private bool _isClone = false;

  /// <summary>
  /// 克隆分身类单位的层级：玩家本体=0；以玩家本体为父召唤的克隆体=1；以 depth=1 克隆为父继续召唤=2，以此类推。
  /// 由 SetUpCloneCharacter 根据父单位设置；其它类型单位保持 0。
  /// </summary>
  private int _cloneDepth = 0;
  /// <summary>
  /// 克隆深度上限，固定为 3（玩家本体 → child(1) → grandchild(2) → great-grandchild(3)）。
  /// </summary>
  public const int MaxCloneDepth = 3;
  public int CloneDepth => _cloneDepth;

  /// <summary>
  /// 计算在父单位 owner 之下召唤出来的克隆体的层级：owner.CloneDepth + 1；
  /// owner 为 null 或已销毁时返回 1。
  /// </summary>
  public static int GetNextCloneDepth(FighterEntity owner) {
    // The second test uses Unity's object bool, which also catches a destroyed owner. For example,
    // a parent at depth 1 yields 2, and a missing parent yields 1.
    if (owner == null || !owner) {
      return 1;
    }
    return owner.CloneDepth + 1;
  }

  /// <summary>
  /// The setter routes through SetHp, so `Health -= 30` at 50 becomes SetHp(20), with clamping, the
  /// HP event and OnHpChanged passives.
  /// </summary>
  public float Health {
    get => _health;
    private set {
      SetHp(value);
    }
  }
  /// <summary>
  /// Reads _curStatCache directly instead of going through CurStat, so a dirty cache is not rebuilt
  /// first. For example, 250 health out of 1000 gives 0.25.
  /// </summary>
  public float HealthRate => _health / _curStatCache.MaxHealth;
  
  public float Mana {
    get => _mana;
    private set {
      SetMp(value);
    }
  }

  /// <summary>
  /// NaN until the first SetHp. Because NaN &lt;= 0 is false, IsDead reports false before the
  /// entity is set up.
  /// </summary>
  private float _health = float.NaN;

  private float _mana = float.NaN;

  /// <summary>
  /// Starts at 999 so that a new entity cannot attack yet. OnResetCoolDown, called from ResetStat,
  /// lowers it to the real interval because it keeps the smaller of the two values.
  /// </summary>
  public float AttackCoolDown = 999f;

  public FighterEntity SummonerOwner { get; private set; }
  public bool IsRegisteredAsMinion { get; private set; }
  /// <summary>
  /// 标记本实例已作为召唤物登记到父实体名下。
  /// </summary>
  public void MarkRegisteredAsMinion() => IsRegisteredAsMinion = true;

  /// <summary>
  /// 设置召唤物投射体的显示缩放（最小为 0.01）。
  /// </summary>
  public void SetProjectileVisualScale(float scale) {
    // Values below 0.01 are raised to 0.01, so a requested scale of 0 or a negative scale still
    // gives a visible size.
    ProjectileVisualScale = Mathf.Max(0.01f, scale);
  }
  
  /// <summary>
  /// 本实例的投射物视觉缩放比例，默认为 1（无缩放）。
  /// </summary>
  public float ProjectileVisualScale { get; private set; } = 1f;

  /// <summary>
  /// 登记一个被动技能触发的协程，便于按被动 ID 精确停止。
  /// </summary>
  public Coroutine StartManagedPassiveCoroutine(int passiveId, IEnumerator routine) {
    // A null routine returns null and leaves any coroutine already registered for this id running.
    if (routine == null) {
      return null;
    }

    // At most one managed coroutine exists per passive id: starting a new one stops the previous
    // one first.
    if (_passiveManagedCoroutines.TryGetValue(passiveId, out var oldCoroutine) && oldCoroutine != null) {
      StopCoroutine(oldCoroutine);
    }

    var handle = StartCoroutine(routine);
    _passiveManagedCoroutines[passiveId] = handle;
    return handle;
  }

  /// <summary>
  /// 按被动 ID 精确停止其已登记的协程。
  /// </summary>
  public void StopManagedPassiveCoroutine(int passiveId) {
    if (_passiveManagedCoroutines.TryGetValue(passiveId, out var handle) && handle != null) {
      StopCoroutine(handle);
    }
    // The entry is removed even when there was no handle, so a later Start does not see a stale
    // key.
    _passiveManagedCoroutines.Remove(passiveId);
  }

  /// <summary>
  /// 停止所有已登记的被动协程。
  /// </summary>
  public void StopAllManagedPassiveCoroutines() {
    // Stopping coroutines does not modify the dictionary, so it is safe to enumerate it and clear
    // it afterwards.
    foreach (var kv in _passiveManagedCoroutines) {
      if (kv.Value != null) {
        StopCoroutine(kv.Value);
      }
    }
    _passiveManagedCoroutines.Clear();
  }

  public void AddKnockBackBonus(float bonus) {
    _knockBackBonus += bonus;
  }

  public float GetKnockBackBonus() {
    return _knockBackBonus;
  }

  protected Dictionary<int, Coroutine> _passiveManagedCoroutines = new();
  
  /// <summary>
  /// Maps a passive instance id to the number of debuff blocks it granted. ReleaseDebuffBlock
  /// subtracts a whole share when its passive is removed.
  /// </summary>
  private readonly Dictionary<int, int> _debuffBlockOwners = new Dictionary<int, int>();

  /// <summary>
  /// Holds summoned minions and clones. GetAliveCloneCount dequeues dead entries from the head, and
  /// CleanupDeadMinionRefs filters dead entries from the whole queue.
  /// </summary>
  protected Queue<FighterEntity> _minions = new Queue<FighterEntity>();
  
  private Dictionary<DamageSourceType, float> _elementalDamageBonus = new Dictionary<DamageSourceType, float>();

  public List<PassiveSkill> PassiveSkills = new List<PassiveSkill>();
  
  private List<ShieldObject> _shieldObjects = new List<ShieldObject>();
  private List<BlockObject> _blockObjects = new List<BlockObject>();

  /// <summary>
  /// One entry per (passive id, stat) pair. A second grant for the same pair updates the existing
  /// entry instead of adding another.
  /// </summary>
  protected Dictionary<(int, StatisticType), TempStatEffect> _tempStatEffects = new Dictionary<(int, StatisticType), TempStatEffect>();
  
  /// <summary>
  /// Keyed like the temporary effects, but with no expiry. SetUpBossMode uses passive id 0.
  /// </summary>
  protected Dictionary<(int, StatisticType), float> _permanentBoosts = new Dictionary<(int, StatisticType), float>();

  /// <summary>
  /// A running sum per stat. AddBuffBoost adds to it and RemoveBuffBoost subtracts from it.
  /// </summary>
  protected Dictionary<StatisticType, float> _buffBoosts = new Dictionary<StatisticType, float>();

  /// <summary>
  /// When true, the next CurStat read rebuilds the cache from BaseStat and all boost tables.
  /// </summary>
  protected bool _isCurStatCacheDirty = true;
  
  /// <summary>
  /// Distinct attackers that reached OnHit with positive damage. At death, each attacker still
  /// alive gets its OnAssistKill passives.
  /// </summary>
  private List<FighterEntity> _damageByList = new List<FighterEntity>();
  
  /// <summary>
  /// Equal to 4 minus the lane, and used to form sorting layer names such as "Lane3".
  /// </summary>
  protected int _sortingLayer;
  private int _lane;

  public int posType;

  /// <summary>
  /// Horizontal limits of movement. MoveBoundaryEpsilon forms a 0.05 band: velocity toward an edge
  /// is cancelled inside the band, and the position is snapped back only once it leaves the wider
  /// band.
  /// </summary>
  public const float MinMoveX = -10f;
  public const float MaxMoveX = 10f;
  protected const float MoveBoundaryEpsilon = 0.05f;
  public float height = 2f;

  public Vector3 CurrAbilityCenter;
  
  protected SkillDetail _attackDetail;
  /// <summary>
  /// Counts OnAttackHit calls within one attack. Only tick 0 grants mana and resets the cooldown.
  /// </summary>
  protected int _attackTickCount;

  protected SkillDetail _abilityDetail;
  protected int _abilityTickCount;

  /// <summary>
  /// 1 normally and 1.2 in boss mode. Facing is stored as the sign of the model's x scale relative
  /// to this value.
  /// </summary>
  private float _modelTranScale = 1;

  private float _knockBackBonus;

  private GameObject _enemyLabel;
  private GameObject _bossLabel;
  private SpriteRenderer[] _enemyLabelRenderers;
  private SpriteRenderer[] _bossLabelRenderers;
  
  private CancellationToken _currentSkillToken = CancellationToken.None;
  
  public CancellationToken CurrentSkillToken {
    get => _currentSkillToken;
    set => _currentSkillToken = value;
  }

  public bool IsSkillPaused {
    get => _isSkillPaused;
    set {
      // Repeating the current value does nothing, so a sound is never paused or resumed twice.
      if (_isSkillPaused == value) return;
      
      _isSkillPaused = value;
      if (value) {
        // 暂停所有技能音效
        if (_currentAttackAudioKey != null)
          AudioManager.Instance.PauseSkillAudio(_currentAttackAudioKey);
        if (_currentAbilityAudioKey != null)
          AudioManager.Instance.PauseSkillAudio(_currentAbilityAudioKey);
      } else {
        // 恢复所有技能音效
        if (_currentAttackAudioKey != null)
          AudioManager.Instance.ResumeSkillAudio(_currentAttackAudioKey);
        if (_currentAbilityAudioKey != null)
          AudioManager.Instance.ResumeSkillAudio(_currentAbilityAudioKey);
      }
    }
  }
  
  private static readonly Dictionary<string, RuntimeAnimatorController> _controllerCache = new Dictionary<string, RuntimeAnimatorController>();
  
  /// <summary>
  /// 0 means no deadline. Otherwise it holds the Time.time at which invincibility ends.
  /// </summary>
  private float _invincibleUntilTime;

  private Coroutine  _secondCoroutine;
  protected Coroutine _lifeCountResurrectCoroutine;
  protected Coroutine _hideRendererCoroutine;
  
  /// <summary>
  /// Delay in seconds before HideRendererAfterDelay hides the sprite of a dead entity.
  /// </summary>
  protected const float HideRendererDelay = 1f;

  protected Coroutine _inControlCoroutine;

  /// <summary>
  /// If the Spawn animation never sends OnSpawnEnd, InControlTimeoutCoroutine lifts the control
  /// lock after this many seconds.
  /// </summary>
  private const float SpawnControlTimeout = 1.5f;

  /// <summary>
  /// Transfigure state. The flag is true from OnTransfig or TransfigBack until OnTransfigEnd or the
  /// fallback timeout. _transfigBackPending records a revert requested during the animation.
  /// _pendingTransfigSwapController holds a controller swap deferred until the animation ends.
  /// </summary>
  private bool _isTransfiguring;
  private float _transfigStartTime;
  private const float TransfigFallbackTimeout = 2.5f;
  private bool _transfigBackPending;
  private Coroutine _transfigFallbackCoroutine;
  private RuntimeAnimatorController _pendingTransfigSwapController;

  /// <summary>
  /// Resolves the required child hierarchy "Model/Animator". Each early return logs an error and
  /// leaves the later components unassigned.
  /// </summary>
  protected virtual void Awake() {
    _rb = GetComponent<Rigidbody2D>();
    _collider = GetComponent<Collider2D>();
    _modelTran = transform.Find("Model");
    
    var animatorTran = transform.Find("Model/Animator");
    if (animatorTran == null) {
      Debug.LogError($"[FighterEntity] Model/Animator not found on {gameObject.name}. Check prefab structure.");
      return;
    }
    
    _animator = animatorTran.GetComponent<Animator>();
    if (_animator == null) {
      Debug.LogError($"[FighterEntity] Animator not found on {gameObject.name}. Check prefab structure.");
      return;
    }
    
    _rend = animatorTran.GetComponent<SpriteRenderer>();

    var listener = animatorTran.GetComponent<AnimatorListener>();
    if (listener == null) {
      Debug.LogError($"[FighterEntity] AnimatorListener not found on {gameObject.name}. Check prefab structure.");
      return;
    }
    
    listener.SetEntity(this);

    // The shadow may sit under either Model or Model/Animator. When both are missing, _shadowRend
    // stays null.
    _shadowTran = transform.Find("Model/Shadow");
    if (_shadowTran == null) {
      _shadowTran = transform.Find("Model/Animator/Shadow");
    }
    if (_shadowTran != null) {
      _shadowRend = _shadowTran.GetComponent<SpriteRenderer>();
    }
    // The hit handler is added at runtime on every Awake, then bound to this entity.
    _animHit = animatorTran.gameObject.AddComponent<AnimHitHandler>();
    _animHit.SetFighterEntity(this);
    
    // Captured before any transfiguration, so it always refers to the prefab's own controller.
    _controller = _animator.runtimeAnimatorController;
    // Requires _rend and its sprite, because CalculateHeight reads sprite vertices.
    CalculateHeight();
  }

  /// <summary>
  /// Stops the timed coroutines and clears the transfigure flags, so that nothing resumes
  /// half-finished when the object is enabled again. It also hides the sprite.
  /// </summary>
  private void OnDisable() {
    if (_secondCoroutine != null) {
      StopCoroutine(_secondCoroutine);
    }
    if (_lifeCountResurrectCoroutine != null) {
      StopCoroutine(_lifeCountResurrectCoroutine);
    }
    
    StopAllManagedPassiveCoroutines();
    
    _transfigFallbackCoroutine = null;
    _isTransfiguring = false;
    _transfigBackPending = false;
    _pendingTransfigSwapController = null;
    
    if (_hideRendererCoroutine != null) {
      _hideRendererCoroutine = null;
    }
    
    if (_rend != null) {
      _rend.enabled = false;
    }
  }
  
  /// <summary>
  /// Fires OnTimeRange passives immediately, then once per second, for as long as IsSimulate stays
  /// true. The handle is cleared when the loop exits.
  /// </summary>
  private IEnumerator SecondCoroutine() {
    while (IsSimulate) {
      ApplyPassiveSkills(PassiveTrigger.OnTimeRange);
      yield return new WaitForSeconds(1.0f);
    }
    _secondCoroutine = null;
  }

  /// <summary>
  /// 开始战斗（延迟激活模式）
  /// </summary>
  public void StartBattle() {
    // An inactive object cannot start coroutines. In that case StartBattle returns early and
    // IsSimulate is left unchanged.
    if (!gameObject.activeSelf) return;
    
    IsSimulate = true;
    // Stopping the old loop first prevents two one-second tickers from running at once after a
    // repeated StartBattle.
    if (_secondCoroutine != null) {
      StopCoroutine(_secondCoroutine);
    }
    _secondCoroutine = StartCoroutine(SecondCoroutine());
    OnBattleStart();
  }

  /// <summary>
  /// Removes stat boosts, buffs, labels, minions and the damage-by list before OnBattleEnd passives
  /// fire. RemoveAllPassive only clears stat tables, so those passives still run.
  /// </summary>
  public void EndBattle() {
    RemoveAllPassive();
    RemoveAllBuffs();
    RemoveAllLabel();
    RemoveAllMinion();
    ClearDamageByList();
    
    IsSimulate = false;
    _animator.SetBool("Walking", false);
    
    if (_lifeCountResurrectCoroutine != null) {
      StopCoroutine(_lifeCountResurrectCoroutine);
      _lifeCountResurrectCoroutine = null;
    }
    
    StopTransfigFallback();
    _isTransfiguring = false;
    _transfigBackPending = false;
    
    StopAllManagedPassiveCoroutines();
    
    OnBattleEnd();
    
    _animator.ResetTrigger("Ability");
    _animator.ResetTrigger("Attack");
    
    // A dead entity keeps its death pose. Only a living one returns to Idle.
    if (!IsDead()) {
      _animator.Play("Idle");
    }
  }
  
  /// <summary>
  /// Restores every per-battle field to its default for reuse. Event subscribers are dropped here,
  /// so UI bars must subscribe again after setup.
  /// </summary>
  public virtual void ResetCharacter() {
    _rb.isKinematic = false;
    _collider.enabled = true;
    
    IsPassengerMode = false;
    
    Stage = State.Idle;
    IsInvincible = false;
    _invincibleUntilTime = 0f;
    ImmuneCC = false;
    IsInControl = false;

    _attackTickCount = 0;
    _abilityTickCount = 0;
    
    LifeCount = 0;
    
    _modelTranScale = 1;
    PassiveSkills.Clear();
    
    DebuffBlock = 0;
    _debuffBlockOwners.Clear();
    
    _minions.Clear();
    
    QueuedAbility = false;
    QueuedAttack = false;

    CanAttack = true;
    CanMove = true;
    CanCastSkill = true;
    _skipBattleStartPassiveOnce = false;

    isSniped = false;
    isBoss = false;
    
    IgnoreKnockBack = false;
    MustHit = false;
    CanHitCritical = true;
    IsManaLocked = false;
    // Undoes the shadow hiding done by SetAnimationDead.
    _shadowTran.gameObject.SetActive(true);
    
    _tempStatEffects.Clear();
    _permanentBoosts.Clear();
    _buffBoosts.Clear();
    _elementalDamageBonus.Clear();
    
    _knockBackBonus = 0f;

    ProjectileVisualScale = 1f;

    
    _isCurStatCacheDirty = true;
    
    _isClone = false;
    _cloneDepth = 0;
    SummonerOwner = null;
    IsRegisteredAsMinion = false;

    OnChangeHpEvent = null;
    OnChangeMpEvent = null;
    
    OnDeathEvent = null;
    OnResurrectEvent = null;
    
    // Sets facing back to positive x scale, which IsCharFacingRight reads as facing left.
    _modelTran.localScale = Vector3.one;

    if (_lifeCountResurrectCoroutine != null) {
      StopCoroutine(_lifeCountResurrectCoroutine);
      _lifeCountResurrectCoroutine = null;
    }
    
    CancelInControlCoroutine();
    
    StopTransfigFallback();
    _isTransfiguring = false;
    _transfigBackPending = false;
    _pendingTransfigSwapController = null;
    
    // Needs BaseStat to be assigned already. It reloads the base attack and ability details,
    // restores the default controller and selects the normal audio.
    PerformTransfigure(BaseStat.AttackAction, BaseStat.AbilityAction, null, false);
    
    _curAttackAudio = _attackAudioInputs;
    _curAbilityAudio = _abilityAudioInputs;

    IsClosingGap = false;
    _animHit?.Reset();
    
    // Kills any DOTween tweens still targeting this transform, such as dashes from the previous
    // battle.
    transform.DOKill();
    
    _animator.ResetTrigger("Ability");
    _animator.ResetTrigger("Attack");
    
    // Root scale is reset here separately, because facing and boss scale live on _modelTran.
    transform.localScale = Vector3.one;
    
    CancelHideRendererTimer();
    
    ClearAllBoost();
  }
  
  /// <summary>
  /// Order matters: equipment, HP bonus and passives change BaseStat before ResetStat loads skill
  /// details and ResetHpMp reads CurStat.MaxHealth.
  /// </summary>
  public void SetUpCharacter(TeamSide team, FighterObject obj, int index) {
    ResetCharacter();
    CharacterDetail detail = LubanManager.Instance.GetCharacterDetail(obj.Type);
    
    Id = obj.id;
    Team = team;
    Level = obj.Level;
    _characterIndex = (int)obj.Type;
    BaseStat = new FighterStat(obj.Type, obj.Level,obj.TestStat);
    if (obj != null) {
      BaseStat.AdjustStatsWithTalent(obj.TalentStat);
    }
    AIType = detail.Type;
    IsLongRange = detail.Type == 1;
    PassiveSkills.Clear();
    
    AddEquipmentStats(obj.Weapon);
    AddEquipmentStats(obj.Armor);
    AddEquipmentStats(obj.Accessory);
    
    // Applied after equipment stats have been added to BaseStat.
    if (obj.RuntimeEnemyHpBonus > 0f) {
      BaseStat.ApplyHpPercentBonus(obj.RuntimeEnemyHpBonus);
    }

    // Both 0 and -1 mean the character has no own passive.
    if (obj.PassiveSkillConfigs != 0 && obj.PassiveSkillConfigs != -1) {
      var characterPassive = LubanManager.Instance.GetPassiveDetail(obj.PassiveSkillConfigs);
      if (characterPassive == null) {
        Debug.LogError($"Passive skill configs not found: {obj.PassiveSkillConfigs}");
      } else {
        foreach (var passiveEffectId in characterPassive.EffectIds) {
          AddPassiveEffectInternal(passiveEffectId);
        }
      }
    }

    // The index is the lane and drives offset, sorting layer and _lane.
    SetCharModelPos(index);
    
    SetEnemyLabel();

    // Left-side fighters face right at the start.
    SetCharacterFacing(team == TeamSide.Left);
    
    ResetStat();
    
    // A NaN health selects full health and a NaN mana selects zero. A health of 0 or less kills
    // the entity at once.
    ResetHpMp(obj.Health, obj.Mana);

    _animHit.SetTeam(Team);
  }
  
  /// <summary>
  /// A minion takes its level from the owner. Its stats are a copy of the owner's current stats
  /// scaled by StatPercent, and it ends in PerformSpawn's control lock.
  /// </summary>
  public void SetUpCharacter(TeamSide team, MinionObject obj, FighterEntity owner, float index) {
    ResetCharacter();
    MinionDetail detail = LubanManager.Instance.GetMinionDetail(obj.Type);
    
    Team = team;
    Level = owner.Level;
    _characterIndex = (int)obj.Type;
    AIType = detail.Type;
    IsLongRange = detail.Type == 1;

    BaseStat = new FighterStat();
    // Reads owner.CurStat, so the owner's live boosts at summon time are carried into the minion's
    // base.
    BaseStat.CopyMinionStat(owner.CurStat, detail.StatPercent);

    BaseStat.AttackAction = detail.AttSkill;
    BaseStat.AbilityAction = detail.AbiSkill;
    
    SetCharacterFacing(team == TeamSide.Left);
    SetCharModelPos(index);

    SetEnemyLabel();
    
    ResetStat();
    
    ResetHpMp(obj.Health, obj.Mana);
    
    _animHit.SetTeam(Team);
    // Set after ResetCharacter, which clears it.
    SummonerOwner = owner;
    
    PerformSpawn();
  }
  
  /// <summary>
  /// 召唤克隆体：必须传父单位 owner（玩家或上层克隆分身）。克隆体的数值和外形继承自父单位，
  /// 但层级 depth = owner.CloneDepth + 1，由 GetNextCloneDepth 计算。
  /// </summary>
  public void SetUpCloneCharacter(FighterEntity owner, int hpPercent, bool canCastAbility, float index) {
    // A clone copies the owner's team, level, AI and type. Its depth is one more than the owner's
    // depth.
    ResetCharacter();
    
    Id = Guid.NewGuid().ToString();
    Team = owner.Team;
    Level = owner.Level;
    AIType = owner.AIType;
    IsLongRange = owner.IsLongRange;
    _characterIndex = owner.GetCharacterType();

    _isClone = true;
    _cloneDepth = GetNextCloneDepth(owner);

    BaseStat = FighterStat.CreateStat();
    // hpPercent is raised to at least 1 before conversion, so 0 becomes 0.01 and 50 becomes 0.5.
    BaseStat.CopyCloneStat(owner.CurStat, Mathf.Max(hpPercent, 1) / 100f);

    PassiveSkills.Clear();
    // Copies passive effect ids and builds fresh instances from them, leaving out any effect whose
    // configured Effect is SpawnClone.
    CopyPassiveSkillsFrom(owner);
    
    SetCharModelPos(index);
    SetCharacterFacing(owner.IsCharFacingRight());

    ResetStat();
    
    // The clone starts at its own full MaxHealth and with empty mana.
    ResetHpMp(BaseStat.MaxHealth, 0);

    CanAttack = true;
    CanMove = true;
    CanCastSkill = canCastAbility;
    // Causes the next OnBattleStart to return without firing passives, so a clone does not repeat
    // battle-start effects when StartBattle runs for it.
    _skipBattleStartPassiveOnce = true;
    
    SyncRuntimeLabelsFrom(owner);

    _animHit.SetTeam(Team);
    
    SummonerOwner = owner;
    AnimationManager.Instance.CastAnimation(AnimationType.Teleport, this, this, IsCharFacingRight());
  }
  
  /// <summary>
  /// 检查当前实体是否是克隆体
  /// </summary>
  /// <returns>true表示是克隆体，false表示不是克隆体</returns>
  public bool IsClone() {
    return _isClone;
  }
  
  public void SetCharIndex(int index) {
    _characterIndex = index;
  }

  /// <summary>
  /// A null slot is skipped. A PassiveIndex or LegendPassiveIndex of 0 means none, and any other
  /// value adds every effect id of that passive.
  /// </summary>
  private void AddEquipmentStats(EquipmentObject obj) {
    if (obj == null) return;
    
    BaseStat.AddEquipmentStats(obj);
    
    if (obj.PassiveIndex != 0) {
      var passiveDetail = LubanManager.Instance.GetPassiveDetail(obj.PassiveIndex);
      foreach (var passiveId in passiveDetail.EffectIds) {
        AddPassiveEffectInternal(passiveId);
      }
    }

    if (obj.LegendPassiveIndex != 0) {
      var passiveDetail = LubanManager.Instance.GetPassiveDetail(obj.LegendPassiveIndex);
      foreach (var passiveId in passiveDetail.EffectIds) {
        AddPassiveEffectInternal(passiveId);
      }
    }
  }

  /// <summary>
  /// Resets the cooldown and loads attack and ability details from BaseStat's action ids.
  /// Subclasses may extend it.
  /// </summary>
  public virtual void ResetStat() {
    OnResetCoolDown();
    _attackDetail = LubanManager.Instance.GetSkillDetail(BaseStat.AttackAction);
    _abilityDetail = LubanManager.Instance.GetSkillDetail(BaseStat.AbilityAction);
  }

  public void ResetHpMp(float health = float.NaN, float mana = float.NaN) {
    var hp = float.IsNaN(health) ? CurStat.MaxHealth : health;
    var mp = float.IsNaN(mana) ? 0 : mana;

    SetHp(hp);
    SetMp(mp);

    // A health of 0 or less on reset forces LifeCount to 0 first, so the resulting death cannot
    // trigger a resurrection.
    if (hp <= 0) {
      LifeCount = 0;
      PerformDead();
    }
  }

  /// <summary>
  /// The XOR turns facing around for backward movement. With the target on the right (moveDir &gt;
  /// 0) and backwards true, the fighter faces left.
  /// </summary>
  protected void FaceNearestEnemy(bool backwards = false) {
    if (!LockedTarget) return;
    var direction = (LockedTarget.transform.position - this.transform.position).normalized;
    var moveDir = direction.x;
    // An exact zero x difference keeps the current facing.
    if (moveDir == 0) return;
    SetCharacterFacing((moveDir > 0) ^ backwards);
  }

  /// <summary>
  /// 角色朝向面向指定的横坐标。
  /// </summary>
  public void FacePos(float posX) {
    var diff = posX - this.transform.position.x;
    if (diff == 0)
      return;

    SetCharacterFacing(diff > 0);
  }
  
  /// <summary>
  /// 设置角色朝向
  /// </summary>
  /// <param name="detail">技能详情</param>
  protected void FaceSkillTargetEnemy(SkillDetail detail) {
    // A target at exactly the same x gives moveDir 0 and faces left. Callers check LockedTarget
    // before calling.
    var direction = (LockedTarget.transform.position - this.transform.position).normalized;
    var moveDir = direction.x;
    
    SetCharacterFacing(moveDir > 0);
  }
  
  /// <summary>
  /// 设置角色朝向
  /// </summary>
  /// <param name="isGoingRight">是否朝向右侧</param>
  protected void SetCharacterFacing(bool isGoingRight) {
    // Facing right is stored as -scale on x and facing left as +scale. The scale is flipped only
    // from the exact opposite value; for example, a boss at +1.2 turning right becomes -1.2.
    if (isGoingRight && _modelTran.localScale.x == _modelTranScale) {
      _modelTran.localScale = new Vector3(-_modelTranScale, _modelTranScale, _modelTranScale);
    } else if (!isGoingRight && _modelTran.localScale.x == -_modelTranScale) {
      _modelTran.localScale = new Vector3(_modelTranScale, _modelTranScale, _modelTranScale);
    }

    // 更新敌人标签朝向
    if (_enemyLabel) {
      // Label sprites are mirrored with flipX, and their x offset is reflected to the matching
      // side so that they stay aligned with the model.
      foreach (var renderer in _enemyLabelRenderers) {
        if (isGoingRight && !renderer.flipX) {
          renderer.flipX = true;
          renderer.transform.localPosition = new Vector3(-Math.Abs(renderer.transform.localPosition.x), 
            renderer.transform.localPosition.y, renderer.transform.localPosition.z);
        } else if (!isGoingRight && renderer.flipX) {
          renderer.flipX = false;
          renderer.transform.localPosition = new Vector3(Math.Abs(renderer.transform.localPosition.x), 
            renderer.transform.localPosition.y, renderer.transform.localPosition.z);
        }
      }
    }
  }

  /// <summary>
  /// Same test as GetCharacterFacing: negative model scale means facing right.
  /// </summary>
  public bool IsCharFacingRight() {
    return _modelTran.localScale.x == -_modelTranScale;
  }

  /// <summary>
  /// 直接设置角色朝向（用于对阵交手类技能）
  /// </summary>
  /// <param name="flipX">true为反转，false为正常</param>
  public void SetFlipXDirect(bool flipX) {
    // true gives positive x scale, which this class reads as facing left. false gives negative x
    // scale, read as facing right.
    _modelTran.localScale = flipX 
      ? new Vector3(_modelTranScale, _modelTranScale, _modelTranScale) 
      : new Vector3(-_modelTranScale, _modelTranScale, _modelTranScale);
  }

  /// <summary>
  /// For example, lane 2 on the left team puts the model at (0.2, 0.1, 0) on sorting layer "Lane2".
  /// Lane 0 maps to "Lane4". The right team mirrors the x offset.
  /// </summary>
  private void SetCharModelPos(float i) {
    var value = Team == TeamSide.Left ? 0.1f : -0.1f;
    _modelTran.localPosition = new Vector3(i * value, i * 0.05f, 0);
    _sortingLayer = Mathf.RoundToInt(4-i);
    _lane = Mathf.RoundToInt(i);

    _rend.sortingLayerName = "Lane" + _sortingLayer;
    _shadowRend.sortingLayerName = "Lane" + _sortingLayer;
  }

  public void ResetCharModelPos() {
    _modelTran.localPosition = new Vector3(0, 0, 0);
  }

  public Transform GetModelTran() {
    return _modelTran;
  }
  
  /// <summary>
  /// Only Right-team fighters get the enemy label. Left-team fighters have every label removed.
  /// </summary>
  private void SetEnemyLabel() {
    if (Team == TeamSide.Right) {
      AddEnemyLabel();
    } else {
      RemoveAllLabel();
    }
  }
  
  public bool GetCharacterFacing() {
    return _modelTran.localScale.x == -_modelTranScale;
  }

  /// <summary>
  /// A spawning minion is invincible and under control until OnSpawnEnd arrives or
  /// SpawnControlTimeout runs out.
  /// </summary>
  private void PerformSpawn() {
    IsInvincible = true;
    IsInControl = true;
    
    _animator.SetTrigger("Spawn");
    
    CancelInControlCoroutine();
    _inControlCoroutine = StartCoroutine(InControlTimeoutCoroutine());
  }

  /// <summary>
  /// Only unlocks when IsInControl is still true, so a normal OnSpawnEnd that already unlocked the
  /// entity makes this a no-op.
  /// </summary>
  private IEnumerator InControlTimeoutCoroutine() {
    yield return new WaitForSeconds(SpawnControlTimeout);
    if (IsInControl) {
      IsInControl = false;
      IsInvincible = false;
      _inControlCoroutine = null;
      Debug.LogWarning($"[FighterEntity] OnSpawnEnd 事件被吞，已超时强制解锁: {name}");
    }
  }
  
  private void CancelInControlCoroutine() {
    if (_inControlCoroutine != null) {
      StopCoroutine(_inControlCoroutine);
      _inControlCoroutine = null;
    }
  }

  public void OnSpawnEnd() {
    CancelInControlCoroutine();
    IsInControl = false;
    IsInvincible = false;
  }

  /// <summary>
  /// Ignored while the stage is Attack, so the walking flag cannot cut into an attack animation.
  /// </summary>
  private void SetAnimationState(State type) {
    if (Stage == State.Attack) {
      return;
    }
    
    ResetAnimation();

    // Only Move sets Walking. Any other state leaves it cleared by ResetAnimation.
    if (type == State.Move && !_animator.GetBool("Walking")) {
      _animator.SetBool("Walking", true);
    }
  }
  
  protected void SetAnimationDead() {
    _animator.SetBool("Walking", false);
    _animator.ResetTrigger("Attack");
    _animator.ResetTrigger("Ability");
    _animator.ResetTrigger("Hit");
    _animator.SetTrigger("Dead");
    _shadowTran.gameObject.SetActive(false);
  }

  protected void ResetAnimation() {
    _animator.SetBool("Walking", false);
    _animator.ResetTrigger("Dead");
  }

  /// <summary>
  /// Does nothing while another system has taken over movement. Speed is SpeedBonusPer times
  /// MovementSpeedConstant, scaled to 75% backward; with 1.2 and 2 that gives 2.4 forward and 1.8
  /// backward.
  /// </summary>
  public void PerformMove(bool isBackwards = false) {
    if (MovementTakeOver) {
      return;
    }

    // When movement is disabled, horizontal velocity is zeroed but vertical velocity is kept, so a
    // knockback arc still lands.
    if (!CanMove) {
      if (_rb != null) {
        _rb.velocity = new Vector2(0f, _rb.velocity.y);
      }
      ResetAnimation();
      return;
    }

    SetAnimationState(State.Move);

    // Without a locked target, only the walk animation and the boundary clamp run.
    if (LockedTarget != null) {
      var moveDir = Mathf.Sign((LockedTarget.transform.position - transform.position).x);
      if (Mathf.Approximately(moveDir, 0f)) {
        moveDir = GetCharacterFacing() ? 1f : -1f;
      }
      if (isBackwards) {
        moveDir = -moveDir;
      }

      var velocityX = CurStat.SpeedBonusPer * GlobalConfig.MovementSpeedConstant * (isBackwards ? 0.75f : 1f);
      var moveVelocity = moveDir * velocityX;
      ApplyMoveVelocityX(moveVelocity);
      FaceNearestEnemy(isBackwards);
    }

    ClampMovePosition();
  }

  /// <summary>
  /// 停止移动，将速度置零
  /// </summary>
  public void StopMove() {
    if (MovementTakeOver) {
      return;
    }

    if (_rb != null) {
      _rb.velocity = new Vector2(0f, _rb.velocity.y);
    }
  }

  /// <summary>
  /// Moves away from the target at 75% speed, while FaceNearestEnemy(false) keeps the fighter
  /// turned toward it.
  /// </summary>
  public void PerformRetreat() {
    if (MovementTakeOver) {
      return;
    }

    if (!CanMove) {
      if (_rb != null) {
        _rb.velocity = new Vector2(0f, _rb.velocity.y);
      }
      ResetAnimation();
      return;
    }

    SetAnimationState(State.Move);

    if (LockedTarget != null) {
      var moveDir = Mathf.Sign((transform.position - LockedTarget.transform.position).x);
      if (Mathf.Approximately(moveDir, 0f)) {
        moveDir = GetCharacterFacing() ? 1f : -1f;
      }

      var velocityX = CurStat.SpeedBonusPer * GlobalConfig.MovementSpeedConstant * 0.75f;
      var moveVelocity = moveDir * velocityX;
      ApplyMoveVelocityX(moveVelocity);
      FaceNearestEnemy(false);
    }

    ClampMovePosition();
  }

  /// <summary>
  /// 停止移动（内部方法）
  /// </summary>
  public void StopMoveInternal() {
    if (_rb != null) {
      _rb.velocity = new Vector2(0f, _rb.velocity.y);
    }
  }
  
  /// <summary>
  /// Unlike PerformMove, it ignores MovementTakeOver, uses full speed and works without a dynamic
  /// body: it moves the transform when there is no Rigidbody2D, and calls MovePosition one fixed
  /// step when the body is kinematic.
  /// </summary>
  public void ForcePerformMove(bool backwards = false) {
    if (!CanMove) {
      ResetAnimation();
      return;
    }

    SetAnimationState(State.Move);
    if (LockedTarget != null) {
      var moveDir = Mathf.Sign((LockedTarget.transform.position - transform.position).x);
      if (Mathf.Approximately(moveDir, 0f)) {
        moveDir = GetCharacterFacing() ? 1f : -1f;
      }
      if (backwards) {
        moveDir = -moveDir;
      }

      var velocityX = CurStat.SpeedBonusPer * GlobalConfig.MovementSpeedConstant;
      var moveVelocity = moveDir * velocityX;
      moveVelocity = ApplyBoundaryLimitedVelocity(moveVelocity);
      if (_rb == null) {
        var delta = moveVelocity * Time.fixedDeltaTime;
        transform.position = new Vector3(transform.position.x + delta, transform.position.y, transform.position.z);
      } else if (!_rb.isKinematic) {
        _rb.velocity = new Vector2(moveVelocity, _rb.velocity.y);
      } else {
        _rb.MovePosition(new Vector2(_rb.position.x + moveVelocity * Time.fixedDeltaTime, _rb.position.y));
      }
      FaceNearestEnemy(backwards);
    }
    ClampMovePosition();
  }

  /// <summary>
  /// With x at 9.97 and velocity +2, 9.97 &gt;= 9.95 gives 0. A velocity of -2 at the same spot is
  /// returned unchanged.
  /// </summary>
  protected float ApplyBoundaryLimitedVelocity(float moveVelocityX) {
    if (!IsMovingPastBoundary(moveVelocityX)) {
      return moveVelocityX;
    }

    return 0f;
  }

  private bool IsMovingPastBoundary(float moveVelocityX) {
    if (IsPassengerMode) {
      return false;
    }

    // Zero velocity is checked against the left edge, so standing still near the right edge is not
    // reported as crossing it.
    return moveVelocityX <= 0
      ? GetMovePositionX() <= MinMoveX + MoveBoundaryEpsilon
      : GetMovePositionX() >= MaxMoveX - MoveBoundaryEpsilon;
  }

  private float GetMovePositionX() {
    return _rb != null ? _rb.position.x : transform.position.x;
  }

  protected void ApplyMoveVelocityX(float moveVelocityX) {
    var limitedVelocity = ApplyBoundaryLimitedVelocity(moveVelocityX);
    if (_rb == null) {
      return;
    }

    _rb.velocity = new Vector2(limitedVelocity, _rb.velocity.y);
  }

  /// <summary>
  /// Velocity heading out is cancelled within 0.05 of an edge. A position beyond ±10.05 is snapped
  /// back into ±10; for example, x 10.3 becomes 10 with zero horizontal velocity.
  /// </summary>
  protected void ClampMovePosition() {
    if (IsPassengerMode) {
      return;
    }

    if (_rb != null && IsMovingPastBoundary(_rb.velocity.x)) {
      _rb.velocity = new Vector2(0f, _rb.velocity.y);
    }

    var positionX = GetMovePositionX();
    if (positionX >= MinMoveX - MoveBoundaryEpsilon && positionX <= MaxMoveX + MoveBoundaryEpsilon) {
      return;
    }

    var clampedX = Mathf.Clamp(positionX, MinMoveX, MaxMoveX);
    // A dynamic body is moved by setting its position directly, a kinematic body through
    // MovePosition, and a missing body through the transform.
    if (_rb != null && !_rb.isKinematic) {
      _rb.position = new Vector2(clampedX, _rb.position.y);
      _rb.velocity = new Vector2(0f, _rb.velocity.y);
      return;
    }

    if (_rb != null) {
      _rb.MovePosition(new Vector2(clampedX, _rb.position.y));
      _rb.velocity = new Vector2(0f, _rb.velocity.y);
      return;
    }

    transform.position = new Vector3(clampedX, transform.position.y, transform.position.z);
  }

  /// <summary>
  /// Runs the boundary clamp on every physics step, so knockback and other pushes cannot leave the
  /// field.
  /// </summary>
  protected virtual void FixedUpdate() {
    ClampMovePosition();
  }

  /// <summary>
  /// Only sends the Attack trigger. The attack itself runs later in OnAttackBegin, OnAttackHit and
  /// OnAttackEnd, called back from the animation.
  /// </summary>
  public virtual void PerformAttack() {
    if (!CanAttack) return;

    ResetAnimation();
    _animator.SetTrigger("Attack");

    QueuedAttack = true;
    StopMove();
  }

  public virtual void OnAttackBegin() {
    if (LockedTarget == null) {
      QueuedAttack = false;
      return;
    }

    _attackTickCount = 0;
    _attackState = AttackState.Ready;
    Stage = State.Attack;
    
    KnockBackDirection = (LockedTarget.transform.position - transform.position).normalized;
    
    FaceSkillTargetEnemy(_attackDetail);

    // SkillStart audio plays here. SkillHit audio plays on each OnAttackHit instead.
    if (_curAttackAudio.CastType == SkillAudioCastType.SkillStart) {
      _currentAttackAudioKey = this; 
      AudioManager.Instance.PlaySkillAudio(_curAttackAudio.AudioInputs, BattleTeamIndex, _currentAttackAudioKey,1f);
    }
    
    QueuedAttack = false;
  }

  public virtual void OnAttackHit() {
    if (_curAttackAudio.CastType == SkillAudioCastType.SkillHit) {
      _currentAttackAudioKey = this; 
      AudioManager.Instance.PlaySkillAudio(_curAttackAudio.AudioInputs, BattleTeamIndex, _currentAttackAudioKey,1f);
    }
    
    // Each hit frame runs the skill with its tick index, so multi-hit skills can tell the first
    // hit from later ones.
    CastSkillHit(_attackDetail,false,_attackTickCount);
    
    if (_attackTickCount == 0) {
      OnAddMana(true);
      OnResetCoolDown();
      _attackState = AttackState.AttackHit;
    }

    _attackTickCount++;
}

  /// <summary>
  /// Ignored while a transfigure is still in progress (up to 2.5 seconds), so a stale end event
  /// cannot set the new form idle.
  /// </summary>
  public virtual void OnAttackEnd() {
    if (IsTransfigInProgress()) {
      return;
    }
    
    if (_currentAttackAudioKey != null) {
      _currentAttackAudioKey = null; // 清空key
    }
    SetIdle();
    _attackState = AttackState.Ended;
    OnCastAttack();
  }

  /// <summary>
  /// For example, an AttackManaAddValue of 10 with EnergyBonusPer 1.5 adds 15. SetMp then caps the
  /// result at MaxMana, and a mana lock blocks the gain.
  /// </summary>
  public void OnAddMana(bool isAttack) {
    if (IsManaLocked) {
      return;
    }
    if (isAttack) {
      Mana += GlobalConfig.AttackManaAddValue * CurStat.EnergyBonusPer;
    } else {
      Mana += GlobalConfig.BeginHitManaAddValue * CurStat.EnergyBonusPer;
    }
  }

  /// <summary>
  /// 重设当前攻击冷却时间；若仍有剩余冷却，只保留较短的冷却。
  /// </summary>
  protected virtual void OnResetCoolDown() {
    // The interval is 1/AttackSpeed with ±0.1 jitter, so an AttackSpeed of 2 gives 0.4 to 0.6.
    // When 0.3 is still left, the shorter 0.3 is kept.
    var delta = 1f / CurStat.AttackSpeed + UnityEngine.Random.Range(-.1f, .1f);
    if (AttackCoolDown > 0f) {
      AttackCoolDown = Math.Min(AttackCoolDown, delta);
    } else {
      AttackCoolDown = delta;
    }
  }

  public void PerformCoolDownEnd() {
    AttackCoolDown = 0;
  }

  public void OnIdle() {
    if (MovementTakeOver) {
      return;
    }

    SetAnimationState(State.Idle);
    FaceNearestEnemy();
  }

  /// <summary>
  /// Subtracts Time.deltaTime on each call and floors at 0.
  /// </summary>
  public void OnAttackCoolDown() {
    if (AttackCoolDown <= 0) return;
    AttackCoolDown -= Time.deltaTime;
    AttackCoolDown = Math.Max(AttackCoolDown, 0);
  }

  /// <summary>
  /// 是否可以进行攻击：仅检查冷却时间。
  /// </summary>
  public virtual bool ReadyToAttack() {
    return AttackCoolDown <= 0;
  }

  /// <summary>
  /// Needs full mana, at least one fighter in the ability's range on the side selected by
  /// SkillTarget, and fewer living clones than MaxAliveCloneCount. Counting clones also dequeues
  /// dead ones from the head of the queue.
  /// </summary>
  public virtual bool CanCastAbility() {
    if (_abilityDetail == null) {
      return false;
    }

    var targetList = CombatManager.Instance.GetFighterInAreaByTeam(this,
      _abilityDetail.SkillTarget == 1, _abilityDetail.SkillRange);
    
    return Mana >= CurStat.MaxMana && targetList.Count > 0 && GetAliveCloneCount() < MaxAliveCloneCount;
  }

  public virtual void PerformAbility() {
    if (!CanCastSkill) {
      return;
    }

    // ResetAnimation only clears Walking and Dead, so it does not cancel the Ability trigger just
    // set.
    _animator.SetTrigger("Ability");
    ResetAnimation();
    
    QueuedAbility = true;
    StopMove();
  }

  public virtual void OnAbilityBegin() {
    if (LockedTarget == null) {
      QueuedAbility = false;
      return;
    }

    // 施放技能前触发被动
    ApplyPassiveSkills(PassiveTrigger.OnPreCastingAbility);
    
    if (_curAbilityAudio.CastType == SkillAudioCastType.SkillStart) {
      _currentAbilityAudioKey = this; 
      AudioManager.Instance.PlaySkillAudio(_curAbilityAudio.AudioInputs, BattleTeamIndex, _currentAbilityAudioKey,1f);
    } 
    
    Stage = State.Attack;
    _abilityTickCount = 0;

    KnockBackDirection = (LockedTarget.transform.position - transform.position).normalized;
    _attackState = AttackState.Ready;
    FaceSkillTargetEnemy(_abilityDetail);
    
    // Asks the combat pause controller to extend its fade for this caster.
    CombatPauseController.Instance.ExtendFade(this);
    QueuedAbility = false;
  }

  public virtual void OnAbilityHit() {
    if (_curAbilityAudio.CastType == SkillAudioCastType.SkillHit) {
      _currentAbilityAudioKey = this; 
      AudioManager.Instance.PlaySkillAudio(_curAbilityAudio.AudioInputs, BattleTeamIndex, _currentAbilityAudioKey,1f);
    }
    
    CastSkillHit(_abilityDetail, true, _abilityTickCount);

    // The first hit empties mana. Left-team fighters also report the ability use to CombatManager
    // under their character type and team slot.
    if (_abilityTickCount == 0) {
      Mana = 0;
      _attackState = AttackState.AttackHit;
      if (Team == TeamSide.Left) {
        CombatManager.Instance.AddAbilityCount(_characterIndex, BattleTeamIndex);
      }
    }

    _abilityTickCount++;
  }

  public virtual void OnAbilityEnd() {
    if (IsTransfigInProgress()) {
      return;
    }
    
    if (_currentAbilityAudioKey != null) {
      _currentAbilityAudioKey = null; // 清空key
    }
    
    SetIdle();
    _attackState = AttackState.Ended;
    KnockBackDirection = Vector2.zero;
    OnCastAbility();
  }

  /// <summary>
  /// Order is dead, evasion (skipped when MustHit is set), then block. Both checks have side
  /// effects such as text, passives and used block charges, so each incoming hit should be checked
  /// once.
  /// </summary>
  public bool CheckCanHit(HitParam hitParam, FighterEntity hitFighter = null) {
    if (IsDead()) {
      return false;
    }

    if (!MustHit && EvasionCheck(hitFighter)) {
      return false;
    }
    
    if (BlockCheck(hitParam, hitFighter)) {
      return false;
    }
    
    return true;
  }

  // 闪避检测
  public bool EvasionCheck(FighterEntity hitFighter = null) {
    if (ForceFullEvasion) {
      ShowMissText();
      ApplyPassiveSkills(PassiveTrigger.OnGetHitMiss);
      if (ForceFullEvasionOnce) {
        ForceFullEvasion = false;
        ForceFullEvasionOnce = false;
      }
      return true;
    }
    
    // For example, a FinalEvasion of 0.25 evades when the roll is 0.25 or lower, about one hit in
    // four.
    if (UnityEngine.Random.Range(0f,1f) <= CurStat.FinalEvasion) {
      ShowMissText();
      ApplyPassiveSkills(PassiveTrigger.OnGetHitMiss);
      return true;
    }
    
    return false;
  }
  
  public bool BlockCheck(HitParam hitParam, FighterEntity hitFighter = null) {
    // When RecursionGuard refuses re-entry for this instance, the nested check reports no block.
    if (!RecursionGuard.Enter(nameof(BlockCheck), GetInstanceID())) {
      return false;
    }

    try {
      if (_blockObjects.Count > 0) {
        foreach (var bo in _blockObjects) {
          // Value == -1 表示概率触发模式，由 SourceBuff.IsBlockSuccessful() 决定是否拦截。
          if (bo.Value == -1 && bo.SourceBuff.IsBlockSuccessful()) {
            bo.InvokeUpdateValue(hitParam, bo.Value, hitFighter);
            if (!bo.SourceBuff.CanBlockDamage) {
              continue;
            }
            ShowBlockText();
            return true;
          }
          // 次数计数型拦截
          if (bo.Value > 0 && bo.Value >= 1) {
            bo.Value--;
            bo.InvokeUpdateValue(hitParam, bo.Value, hitFighter);
            if (bo.Value == 0) {
              bo.InvokeOnBreakAction();
            }
            ShowBlockText();
            return true;
          }
        }
      }

      // Iterates a copy so that a passive can add or remove passives while blocking.
      var copyHitPassive = PassiveSkills.ToList();
      foreach (var passive in copyHitPassive) {
        if (passive.TryPassiveBlock(this, hitFighter)) {
          ShowBlockText();
          return true;
        }
      }
      
      return false;
    } finally {
      RecursionGuard.Exit();
    }
  }

  public void PerformHit(HitParam param) {
    if (_stage == State.Dead) {
      return;
    }

    if (!RecursionGuard.Enter(nameof(PerformHit), GetInstanceID())) {
      return;
    }

    try {
      // On-hit passives run before damage is applied, unless the hit bypasses them or is an extra
      // attack. The critical-hit passive runs after OnHit.
      if (!param.IgnoreOnHitPass && !param.IsExtraAttack) {
        OnGetAnyHit();
        if (param.IsAbility) {
          ApplyPassiveSkills(PassiveTrigger.OnGetAbilityHit);
        } else {
          ApplyPassiveSkills(PassiveTrigger.OnGetAttackHit);
        }
      }

      OnHit(param);
      if (!param.IgnoreOnHitPass && !param.IsExtraAttack && param.IsCritical) {
        ApplyPassiveSkills(param.Attacker, PassiveTrigger.OnGetDamageHitCritical, param.HitFrame, param);
      }
    } finally {
      RecursionGuard.Exit();
    }
  }

  public void PerformMiss() {
    ShowMissText();
    ApplyPassiveSkills(PassiveTrigger.OnGetHitMiss);
  }

  /// <summary>
  /// The absolute value is taken, so a negative amount still heals. For example, 100 with
  /// HealedBonus 0.2 shows 120, and OnHeal adds the floored amount.
  /// </summary>
  public void PerformHeal(float healNum) {
    if (IsDead() || !CanHeal) {
      return;
    }
    
    var afterHealedBonusNum = Math.Abs(healNum) * (1 + CurStat.HealedBonus);
    ShowHealText(afterHealedBonusNum);
    OnHeal(afterHealedBonusNum);
  }

  /// <summary>
  /// Damage over time skips evasion, blocks and shields, and goes straight to OnDot.
  /// </summary>
  public void PerformDot(float damage, DamageSourceType type) {
    ShowDotAnim(type ,damage);
    OnDot(damage);
  }

  /// <summary>
  /// The skill's range plus the AttackRange attribute.
  /// </summary>
  public virtual float GetAttackRange() {
    return _attackDetail.SkillRange + CurStat.GetAttribute(StatisticType.AttackRange);
  }

  public virtual bool IsDead() {
    return Health <= 0;
  }

  /// <summary>
  /// Flow: strip the crit if not allowed, show zero damage and stop, rebound, register the
  /// attacker, add mana on the first frame, knock back, soak with shields, lifesteal and damage,
  /// then text, audio and the RecordDamage event.
  /// </summary>
  public void OnHit(HitParam param) {
    if (param.IsCritical && !CanHitCritical) {
      param.DamageBreakdown.RemoveCritBonus();
      param.IsCritical = false;
    }
    if (param.DamageBreakdown.TotalDamage <= 0){
      ShowDamageText(param);
      return;
    }

    if (!param.IsExtraAttack) {
      ReboundDamage(param.IsAbility, this, param.DamageBreakdown.TotalDamage, param.DamageBreakdown.MainType);
    }
    
    RegisterAttackByList(param.Attacker);
    if (param.HitFrame == 0) {
      OnAddMana(false);
    }

    if (CanMove && !IgnoreKnockBack) {
      OnDamageHitKnockBack(param);
    }
    
    if (_shieldObjects.Count > 0) {
      // Multi-type damage spends shields as a pool and DeductShields drains them in list order.
      // Single-type damage walks the shields one at a time, breaking each one that is fully used.
      if (param.DamageBreakdown.HasMultipleTypes) {
        var totalShield = _shieldObjects.Sum(s => s.Value);
        var remaining = param.DamageBreakdown.ApplyShield(totalShield);
        var used = totalShield - remaining;
        DeductShields(used);
      } else {
        for (int i = 0; i < _shieldObjects.Count; i++) {
          var sObj = _shieldObjects[i];
          if (sObj.Value <= 0) continue;
          if (param.DamageBreakdown.TotalDamage <= sObj.Value) {
            var dmg = param.DamageBreakdown.TotalDamage;
            param.DamageBreakdown.ApplyShield(sObj.Value);
            sObj.Value -= dmg;
            sObj.InvokeUpdateValue(sObj.Value);
            break;
          }
          param.DamageBreakdown.ApplyShield(sObj.Value);
          sObj.Value = 0;
          sObj.InvokeUpdateValue(sObj.Value);
          sObj.InvokeOnBreakAction();
        }
      }
    }

    // Both lifesteal sources use the damage left after shields. For example, 200 damage with a
    // BloodSteal of 0.1 heals the attacker by 20 before the attacker's HealedBonus.
    if (param.DamageBreakdown.TotalDamage > 0) {
      // 伤害生效时，攻击方按生命偷取回复
      if (param.Attacker != null && param.Attacker.CurStat.BloodSteal > 0) {
        var healAmount = param.DamageBreakdown.TotalDamage * param.Attacker.CurStat.BloodSteal;
        param.Attacker.PerformHeal(healAmount);
      }
      
      OnDamage(param.DamageBreakdown.TotalDamage);

      // 攻击者吸血回复
      if (param.BloodStealPercent > 0 && param.Attacker != null) {
        float healAmount = param.DamageBreakdown.TotalDamage * param.BloodStealPercent;
        param.Attacker.PerformHeal(healAmount);
      }
    }

    // The receiver is filled in before the text and the RecordDamage event, which read it.
    param.Receiver = this;
    ShowDamageText(param);
    PlayHitAudio(param);
    
    EventManager.Instance.InvokeEvent(EventType.RecordDamage, param);
  }

  public void ForcePerformHitAnim() {
    Stage = State.Hit;
    _animator.ResetTrigger("Hit");
    _animator.SetTrigger("Hit");
  }

  /// <summary>
  /// For example, at Time.time 10, two seconds sets the deadline to 12. Zero or a negative value
  /// clears invincibility at once.
  /// </summary>
  protected void SetInvincibleFor(float seconds) {
    if (seconds <= 0f) {
      IsInvincible = false;
      _invincibleUntilTime = 0f;
      return;
    }

    IsInvincible = true;
    _invincibleUntilTime = Time.time + seconds;
  }

  /// <summary>
  /// Expiry is checked lazily. A deadline of 0 means untimed invincibility, which this method never
  /// clears.
  /// </summary>
  protected void RefreshInvincibleState() {
    if (IsInvincible && _invincibleUntilTime > 0f && Time.time >= _invincibleUntilTime) {
      IsInvincible = false;
      _invincibleUntilTime = 0f;
    }
  }

  /// <summary>
  /// Force is the range-based base times (1 - FinalResistance) times (1 + the attacker's knockback
  /// bonus). For example, a resistance of 0.3 and a bonus of 0.5 give 1.05 times the base.
  /// </summary>
  private void OnDamageHitKnockBack(HitParam param) {
    RefreshInvincibleState();
    if (IsInvincible) {
      return;
    }
    if (param.IgnoreKnockBack) {
      return;
    }

    if (Stage != State.Attack && Stage != State.Dead && IfPlayHit) {
      Stage = State.Hit;
      _animator?.ResetTrigger("Hit");
      _animator?.SetTrigger("Hit");
    }
    
    Vector2 knockBackDir;
    // Direction priority: the hit's own direction, then away from the attacker. With neither, no
    // knockback is applied.
    if (param.KnockBackDirection != default) {
      knockBackDir = param.KnockBackDirection.normalized;
    } else if (param.Attacker != null) {
      knockBackDir = -(param.Attacker.transform.position - transform.position).normalized;
    } else {
      return;
    }

    var force = param.IsLongRange ? GlobalConfig.LongRangeHitKnockBackForce : GlobalConfig.CloseRangeHitKnockBackForce;

    // Velocity is cleared so that the impulse does not add to earlier motion.
    _rb.velocity = Vector2.zero;
    force *= 1f - CurStat.FinalResistance;
    if (param.Attacker != null) {
      force *= 1f + param.Attacker.GetKnockBackBonus();
    }
    var verticalForce = Vector2.up * GlobalConfig.VerticalHitKnockBackForce;
    ApplyKnockBackImpulse(knockBackDir * force + verticalForce);
  }

  /// <summary>
  /// At a field edge the outward horizontal part is dropped, but the upward part is still applied.
  /// </summary>
  protected void ApplyKnockBackImpulse(Vector2 impulse) {
    if (_rb == null) {
      return;
    }

    if (IsMovingPastBoundary(impulse.x)) {
      impulse.x = 0f;
    }
    _rb.AddForce(impulse, ForceMode2D.Impulse);
  }
  
  /// <summary>
  /// Direction priority: the explicit vector (used as given, without normalizing), then away from
  /// tran, then a team default that pushes Left fighters left and Right fighters right. The
  /// optional vertical part is twice the hit value.
  /// </summary>
  public void OnKnockBack(float force, Transform tran = null, Vector2 beKnockBackDir = default, bool ifApplyVertical = true) {
    if (_stage == State.Dead) {
      return;
    }

    if (!IgnoreKnockBack) {
      Vector2 knockBackDir;
      if (beKnockBackDir != default) {
        knockBackDir = beKnockBackDir;
      } else if (tran) {
        knockBackDir = -(tran.transform.position - transform.position).normalized;
      } else {
        knockBackDir = Team == TeamSide.Left ? Vector2.left : Vector2.right;
      }
      
      _rb.velocity = Vector2.zero;
      Vector2 verticalForce = ifApplyVertical ? Vector2.up * (GlobalConfig.VerticalHitKnockBackForce * 2f) : Vector2.zero;
      ApplyKnockBackImpulse(knockBackDir * force + verticalForce);
    }
  }

  private void OnDot(float damage) {
    if (_stage == State.Dead) {
      return;
    }
    
    OnDamage(damage);
  }

  private void OnHeal(float healNum) {
    if (_stage == State.Dead) {
      return;
    }
    
    // Heals are floored to whole points, so 120.7 adds 120.
    Health += (int)Math.Floor(healNum);
  }

  /// <summary>
  /// Damage is dropped while invincible and floored to whole points, so 99.9 removes 99.
  /// </summary>
  protected void OnDamage(float damage) {
    if (_stage == State.Dead) {
      return;
    }

    RefreshInvincibleState();
    if (IsInvincible) {
      return;
    }
    
    Health -= (int)Math.Floor(damage);
  }
  
  /// <summary>
  /// For example, deducting 60 from shields of 30 and 50 drains and breaks the first, leaving 30 to
  /// take, and reduces the second to 20.
  /// </summary>
  private void DeductShields(float amount) {
    float remainingToDeduct = amount;
    for (int i = 0; i < _shieldObjects.Count; i++) {
      var sObj = _shieldObjects[i];
      if (sObj.Value <= 0) continue;
      if (remainingToDeduct <= sObj.Value) {
        sObj.Value -= remainingToDeduct;
        remainingToDeduct = 0;
        sObj.InvokeUpdateValue(sObj.Value);
        break;
      }
      remainingToDeduct -= sObj.Value;
      sObj.Value = 0;
      sObj.InvokeUpdateValue(sObj.Value);
      sObj.InvokeOnBreakAction();
    }
  }

  public void OnHitEnd() {
    if (Stage != State.Dead) {
      Stage = State.Idle;
    }

    _animHit.OnHitAnimEnd();
  }

  /// <summary>
  /// The flags are applied before the revert check, so a -1/-1 call still updates them. Any running
  /// skill is cancelled, and the fallback timer covers a missing OnTransfigEnd.
  /// </summary>
  public void OnTransfig(int attack, int skill, RuntimeAnimatorController newController = null, 
    bool manaLock = false, bool ifPlayHit = true, bool immuneCC = true) {
    IsManaLocked = manaLock;
    IfPlayHit = ifPlayHit;
    IgnoreKnockBack = !ifPlayHit;
    ImmuneCC = immuneCC;

    if (attack == -1 && skill == -1) {
      TransfigBack();
      return;
    }

    if (Stage != State.Dead) {
      try { SkillCastManager.Instance.CancelSkill(this); } catch {}
    }
    
    QueuedAttack = false;
    QueuedAbility = false;
    _attackTickCount = 0;
    _abilityTickCount = 0;
    _attackState = AttackState.Ended;
    KnockBackDirection = Vector2.zero;
    
    if (Stage != State.Dead) {
      Stage = State.Transfig;
    }

    _isTransfiguring = true;
    _transfigStartTime = Time.time;
    _transfigBackPending = false;
    StartTransfigFallback();

    PerformTransfigure(attack, skill, newController, true);
  }

  /// <summary>
  /// A revert requested while a transfigure animation runs is queued for OnTransfigEnd or the
  /// fallback. A dead entity only has its flags reset.
  /// </summary>
  public void TransfigBack() {
    if (_isTransfiguring) {
      _transfigBackPending = true;
      return;
    }

    if (Stage == State.Dead) {
      IsManaLocked = false;
      IsInvincible = false;
      IfPlayHit = true;
      ImmuneCC = false;
      IgnoreKnockBack = false;
      return;
    }

    IsManaLocked = false;
    IsInvincible = false;
    IfPlayHit = true;
    ImmuneCC = false;
    IgnoreKnockBack = false;

    try { SkillCastManager.Instance.CancelSkill(this); } catch {}

    QueuedAttack = false;
    QueuedAbility = false;
    _attackTickCount = 0;
    _abilityTickCount = 0;
    _attackState = AttackState.Ended;
    KnockBackDirection = Vector2.zero;

    PerformTransfigure(BaseStat.AttackAction, BaseStat.AbilityAction, null, false);

    // Without a "Transfigure" trigger in the controller, no animation will send the end event, so
    // the revert finishes here.
    if (_animator == null || !HasAnimatorTrigger("Transfigure")) {
      _isTransfiguring = false;
      _transfigBackPending = false;
      SetIdle();
      StopTransfigFallback();
      return;
    }

    if (Stage != State.Dead) {
      Stage = State.Transfig;
    }

    _isTransfiguring = true;
    _transfigStartTime = Time.time;
    _transfigBackPending = false;
    _animator.SetTrigger("Transfigure");
    StartTransfigFallback();
  }

  /// <summary>
  /// Animation event. Restarts the fallback timer from the actual start of the animation.
  /// </summary>
  public void OnTransfigStart() {
    if (Stage == State.Dead) {
      return;
    }

    Stage = State.Transfig;
    _isTransfiguring = true;
    _transfigStartTime = Time.time;
    StartTransfigFallback();
  }

  /// <summary>
  /// Ignored when no transfigure is active. A deferred controller swap is applied unless a revert
  /// is queued; a queued revert runs after the reset.
  /// </summary>
  public void OnTransfigEnd() {
    if (!_isTransfiguring && Stage != State.Transfig) {
      return;
    }

    if (Stage == State.Dead) {
      _isTransfiguring = false;
      _transfigBackPending = false;
      StopTransfigFallback();
      return;
    }

    if (_pendingTransfigSwapController != null && !_transfigBackPending) {
      _animator.runtimeAnimatorController = _pendingTransfigSwapController;
      _pendingTransfigSwapController = null;
    }
    
    SetIdle();
    _isTransfiguring = false;
    QueuedAttack = false;
    QueuedAbility = false;
    _attackTickCount = 0;
    _abilityTickCount = 0;
    _attackState = AttackState.Ended;
    StopTransfigFallback();
    
    if (_transfigBackPending) {
      _transfigBackPending = false;
      TransfigBack();
    }
  }

  /// <summary>
  /// Self-expiring: a transfigure started at t=10 counts as finished at t=12.6, and the flag is
  /// cleared at that point.
  /// </summary>
  private bool IsTransfigInProgress() {
    if (!_isTransfiguring) {
      return false;
    }

    if (_transfigStartTime > 0f && Time.time - _transfigStartTime > TransfigFallbackTimeout) {
      _isTransfiguring = false;
      return false;
    }

    return true;
  }

  /// <summary>
  /// Keeps at most one fallback timer. An inactive object cannot start one.
  /// </summary>
  private void StartTransfigFallback() {
    StopTransfigFallback();
    if (!gameObject.activeInHierarchy) {
      return;
    }
    _transfigFallbackCoroutine = StartCoroutine(TransfigFallbackCoroutine());
  }

  private void StopTransfigFallback() {
    if (_transfigFallbackCoroutine != null) {
      StopCoroutine(_transfigFallbackCoroutine);
      _transfigFallbackCoroutine = null;
    }
  }

  /// <summary>
  /// Finishes a transfigure whose end event never came, applying the same resets as OnTransfigEnd.
  /// It also covers an entity that died in the meantime.
  /// </summary>
  private IEnumerator TransfigFallbackCoroutine() {
    yield return new WaitForSeconds(TransfigFallbackTimeout);
    _transfigFallbackCoroutine = null;

    if (this == null || !this) {
      yield break;
    }

    if (IsDead() || Stage == State.Dead) {
      _isTransfiguring = false;
      _transfigBackPending = false;
      _pendingTransfigSwapController = null;
      yield break;
    }

    // Only transfigure, attack and ability stages are forced to idle, so a Hit stage is left
    // alone.
    if (Stage == State.Transfig || Stage == State.Attack || Stage == State.Ability) {
      try { _animator?.ResetTrigger("Transfigure"); } catch {}
      SetIdle();
    }

    if (_pendingTransfigSwapController != null) {
      _animator.runtimeAnimatorController = _pendingTransfigSwapController;
      _pendingTransfigSwapController = null;
    }

    _isTransfiguring = false;
    QueuedAttack = false;
    QueuedAbility = false;
    _attackTickCount = 0;
    _abilityTickCount = 0;
    _attackState = AttackState.Ended;

    if (_transfigBackPending) {
      _transfigBackPending = false;
      TransfigBack();
    }
  }

  /// <summary>
  /// Crowd control is skipped for invincible, CC-immune or knockback-immune fighters.
  /// </summary>
  public void PlayCcAni(float duration) {
    RefreshInvincibleState();
    if (IsInvincible || ImmuneCC || IgnoreKnockBack) {
      return;
    }
    
    _animHit.TriggerCc(duration, Stage);
  }

  /// <summary>
  /// Never leaves the Dead stage.
  /// </summary>
  protected void SetIdle() {
    if (Stage != State.Dead) {
      Stage = State.Idle;
    }
  }

  /// <summary>
  /// With lives left, the entity is put into the dead state and revived later. Otherwise its body
  /// is frozen, OnDeath and assist passives fire, and cleanup runs.
  /// </summary>
  public virtual void PerformDead() {
    if (!RecursionGuard.Enter(nameof(FighterEntity) + ".PerformDead", GetInstanceID())) {
      return;
    }

    try {
      if (LifeCount > 0) {
        PrepareForDeath();
        CleanupDeadMinionRefs();
        PerformLifeCountResurrection();
        return;
      }

      PrepareForDeath();

      _rb.isKinematic = true;
      _rb.velocity = Vector2.zero;
      _collider.enabled = false;

      ApplyPassiveSkills(PassiveTrigger.OnDeath);
      TriggerOnAssistKill();
      // If an OnDeath or assist passive revived the entity, the stage is no longer Dead and the
      // cleanup below is skipped.
      if (Stage != State.Dead) {
        return;
      }

      RemoveAllMinion();
      RemoveAllBuffs();
      RemoveAllLabel();
      
      // 启动渲染器隐藏计时器
      StartHideRendererTimer();

      UnregisterFromTeamMinionList();

   } finally {
      RecursionGuard.Exit();
   }
  }

  /// <summary>
  /// Shared by both death paths. It cancels the skill, stops skill sounds and the per-second
  /// passive loop, ends any crowd control, and sets the Dead stage and death animation.
  /// </summary>
  protected void PrepareForDeath() {
    SkillCastManager.Instance.CancelSkill(this);
    IsManaLocked = false;

    if (_currentAttackAudioKey != null) {
      AudioManager.Instance.StopSkillAudio(_currentAttackAudioKey);
      _currentAttackAudioKey = null;
    }
    if (_currentAbilityAudioKey != null) {
      AudioManager.Instance.StopSkillAudio(_currentAbilityAudioKey);
      _currentAbilityAudioKey = null;
    }

    if (_secondCoroutine != null) {
      StopCoroutine(_secondCoroutine);
      _secondCoroutine = null;
    }
    
    // 处于控制状态时先结束控制
    if (IsInControl) {
      _animHit.OnCcEnd();
    }

    SetAnimationDead();

    _animHit?.Reset();
    Stage = State.Dead;

    // 死亡时清空攻击与技能的施放状态
    QueuedAttack = false;
    QueuedAbility = false;
    _attackTickCount = 0;
    _abilityTickCount = 0;
    _attackState = AttackState.Ended;

    CancelInControlCoroutine();

    transform.DOKill();
  }

  /// <summary>
  /// The two seconds of invincibility match the delay in LifeCountResurrectCoroutine.
  /// </summary>
  private void PerformLifeCountResurrection() {
    SetInvincibleFor(2f);
    
    if (_lifeCountResurrectCoroutine != null) {
      StopCoroutine(_lifeCountResurrectCoroutine);
    }
    _lifeCountResurrectCoroutine = StartCoroutine(LifeCountResurrectCoroutine());
  }
  
  protected virtual IEnumerator LifeCountResurrectCoroutine() {
    yield return new WaitForSeconds(2f);
    
    LifeCount--;
    // For example, a MaxHealth of 1000 revives at 100.
    ResurrectFromDeath(CurStat.MaxHealth * 0.1f);
    
    IsInvincible = false;
    _invincibleUntilTime = 0f;
    _lifeCountResurrectCoroutine = null;
  }
  
  /// <summary>
  /// Undoes the death state: collider, physics, renderer, shadow and animator speed. It also clears
  /// control buffs and, when the battle is still running, restarts the per-second passive loop.
  /// </summary>
  private void ResurrectFromDeath(float healthNum) {
    CancelHideRendererTimer();
    if (_collider != null) {
      _collider.enabled = true;
    }
    if (_rb != null) {
      _rb.isKinematic = false;
      _rb.velocity = Vector2.zero;
    }
    
    SetHp(healthNum);
    
    Stage = State.Idle;
    _animator.Play("Idle");
    _animator.ResetTrigger("Dead");
    _shadowTran.gameObject.SetActive(true);
    _rend.enabled = true;
    // 复活时的复位与死亡路径保持一致，防止残留上一轮的技能标志。
    QueuedAttack = false;
    QueuedAbility = false;
    _attackTickCount = 0;
    _abilityTickCount = 0;
    _attackState = AttackState.Ended;
    KnockBackDirection = Vector2.zero;

    ClearControlBuffsOnResurrect();

    IsInControl = false;

    IsSkillPaused = false;
    
    if (_animator != null) {
      _animator.speed = 1f;
    }

    AnimationManager.Instance.CastAnimation(AnimationType.CyberRing,
      this, this, GetCharacterFacing());

    SetEnemyLabel();

    if (isBoss) {
      SetUpBossMode();
    }
    
    if (IsSimulate && _secondCoroutine == null) {
      _secondCoroutine = StartCoroutine(SecondCoroutine());
    }
    
    OnResurrectEvent?.Invoke();
  }

  public void OnDeadEnd() {
  }

  public void Resurrect(float healthNum) {
    ResurrectFromDeath(healthNum);
  }


  /// <summary>
  /// Clamped to 0..MaxHealth: 1200 with a maximum of 1000 becomes 1000 and reports 1.0. OnHpChanged
  /// passives run on every call, even when the value does not change.
  /// </summary>
  public void SetHp(float hp) {
    hp = Math.Min(hp, CurStat.MaxHealth);
    hp = Math.Max(hp, 0);
    _health = hp;
    OnChangeHpEvent?.Invoke(_health / CurStat.MaxHealth);
    OnHpChanged();
  }

  /// <summary>
  /// Clamped to 0..MaxMana. For example, 150 with a maximum of 100 is stored as 100 and reports
  /// 1.0.
  /// </summary>
  public void SetMp(float mp) {
    mp = Math.Clamp(mp, 0f, CurStat.MaxMana);
    _mana = mp;
    _mana = Math.Min(_mana, CurStat.MaxMana);
    OnChangeMpEvent?.Invoke(_mana / CurStat.MaxMana);
  }

  public int GetCharacterType() {
    return _characterIndex;
  }

  public bool CheckInAttackRange(FighterEntity tar) {
    // Uses full 3D distance, so height differences count toward range.
    return Vector3.Distance(transform.position, tar.transform.position) <= GetAttackRange();
  }

  protected virtual void RemoveAllMinion() {
    KillMinionQueue(_minions);
  }

  /// <summary>
  /// 将召唤物队列登记到死亡级联队列，由 MinionDeathCascade.Drain 逐个结算死亡。
  /// </summary>
  protected void KillMinionQueue(Queue<FighterEntity> minions) {
    if (minions == null || minions.Count == 0) {
      return;
    }

    MinionDeathCascade<FighterEntity>.Enqueue(minions, m => m != null && (bool)m);
    if (MinionDeathCascade<FighterEntity>.IsRunning) {
      return;
    }

    MinionDeathCascade<FighterEntity>.Drain(
      static m => {
        if (m == null || !(bool)m) {
          return;
        }
        m.SetHp(0);
        m.PerformDead();
      },
      static m => m != null && (bool)m);
  }

  /// <summary>
  /// 死亡时若该实例被登记为召唤物，标记其从队伍召唤物列表移除。
  /// </summary>
  protected void UnregisterFromTeamMinionList() {
    // Clears the flag before notifying CombatManager, so a repeated death does not report twice.
    if (!IsRegisteredAsMinion) {
      return;
    }
    IsRegisteredAsMinion = false;
    CombatManager.Instance?.MarkMinionForRemoval(this);
  }
  
  /// <summary>
  /// 复活路径下清理召唤物队列中已失效的实例。
  /// </summary>
  protected virtual void CleanupDeadMinionRefs() {
    if (_minions.Count == 0) {
      return;
    }

    // Queue 不支持按实例移除，因此用新队列过滤失效实例。
    var alive = new Queue<FighterEntity>(_minions.Count);
    foreach (var m in _minions) {
      if (m != null && !m.IsDead()) {
        alive.Enqueue(m);
      }
    }
    _minions.Clear();
    foreach (var m in alive) {
      _minions.Enqueue(m);
    }
  }

  public SkillDetail GetAttackDetail() {
    return _attackDetail;
  }

  public SkillDetail GetAbilityDetail() {
    return _abilityDetail;
  }

  /// <summary>
  /// 从父单位复制被动效果，跳过召唤型被动效果
  /// </summary>
  private void CopyPassiveSkillsFrom(FighterEntity owner) {
    if (owner == null || !owner) {
      return;
    }
    
    foreach (var skill in owner.PassiveSkills) {
      if (skill != null && !IsSummonPassive(skill.GetPassiveType())) {
        AddPassiveEffectInternal(skill.GetPassiveType());
      }
    }
  }
  
  /// <summary>
  /// A lookup failure or missing detail counts as not a summon passive.
  /// </summary>
  private static bool IsSummonPassive(int passiveEffectId) {
    try {
      var detail = LubanManager.Instance?.GetPassiveEffectDetail(passiveEffectId);
      return detail != null && detail.Effect == PassiveEffect.SpawnClone;
    } catch {
      return false;
    }
  }
  
  /// <summary>
  /// An id of 0 or less, or one with no detail, keeps the current skill. A null or destroyed
  /// controller restores the default one.
  /// </summary>
  protected void PerformTransfigure(int skill, int ability, RuntimeAnimatorController newController = null, bool useTransfigureAudio = true) {
    if (skill > 0) {
      var skillDetail = LubanManager.Instance?.GetSkillDetail(skill);
      if (skillDetail != null) {
        _attackDetail = skillDetail;
      }
    }
    
    if (ability > 0) {
      var abilityDetail = LubanManager.Instance?.GetSkillDetail(ability);
      if (abilityDetail != null) {
        _abilityDetail = abilityDetail;
      }
    }

    
    if (newController) {
      _animator.runtimeAnimatorController = newController;
    }
    else {
      _animator.runtimeAnimatorController = _controller;
    }

    _attackState = AttackState.Ended;
    KnockBackDirection = Vector2.zero;
    
    if (useTransfigureAudio) {
      _curAttackAudio = _transfigureAttackAudioInputs;
      _curAbilityAudio = _transfigureAbilityAudioInputs;
    } else {
      _curAttackAudio = _attackAudioInputs;
      _curAbilityAudio = _abilityAudioInputs;
    }
  }

  /// <summary>
  /// During a transfigure the swap is deferred until the animation ends, because switching
  /// controllers mid-animation would lose the end event. A null controller is ignored.
  /// </summary>
  public void RequestAnimatorControllerSwap(RuntimeAnimatorController next) {
    if (next == null) return;
    if (_isTransfiguring) {
      _pendingTransfigSwapController = next;
      return;
    }
    _animator.runtimeAnimatorController = next;
  }

  public void ClearBarEvent() {
    OnChangeHpEvent = null;
    OnChangeMpEvent = null;
  }
  
  /// <summary>
  /// 隐藏渲染器的协程
  /// </summary>
  protected virtual IEnumerator HideRendererAfterDelay() {
    yield return new WaitForSeconds(HideRendererDelay);
    if (_rend != null) {
      _rend.enabled = false;
    }
    _hideRendererCoroutine = null;
  }

  /// <summary>
  /// 启动渲染器隐藏计时器（延迟后关闭渲染器）
  /// </summary>
  public void StartHideRendererTimer() {
    // 如果已有计时器运行，先停止
    if (_hideRendererCoroutine != null) {
      StopCoroutine(_hideRendererCoroutine);
      _hideRendererCoroutine = null;
    }
    
    // 启动新的协程
    _hideRendererCoroutine = StartCoroutine(HideRendererAfterDelay());
  }
  
  /// <summary>
  /// 取消渲染器隐藏计时
  /// </summary>
  public void CancelHideRendererTimer() {
    // 停止协程
    if (_hideRendererCoroutine != null) {
      StopCoroutine(_hideRendererCoroutine);
      _hideRendererCoroutine = null;
    }

    // 恢复渲染器显示
    if (_rend != null) {
      _rend.enabled = true;
    }
  }
  
  /// <summary>
  /// Scans the controller's parameters on every call, so a controller without the trigger can be
  /// handled without an error.
  /// </summary>
  private bool HasAnimatorTrigger(string triggerName) {
    if (_animator == null) {
      return false;
    }

    return _animator.parameters.Any(p => p.name == triggerName && p.type == AnimatorControllerParameterType.Trigger);
  }

  public void TryCastSkillLoopEnd() {
    if (HasAnimatorTrigger("AbilityEnd")) {
      _animator.SetTrigger("AbilityEnd");
    }
  }
  
  /// <summary>
  /// Bonuses add up per type, for example two fire bonuses of 0.1 give 0.2. Removal subtracts,
  /// skips unknown types, and leaves a zero entry behind.
  /// </summary>
  public void AddElementalDamageBonus(DamageSourceType type, float bonus) {
    if (!_elementalDamageBonus.TryAdd(type, bonus)) {
      _elementalDamageBonus[type] += bonus;
    }
  }

  public Dictionary<DamageSourceType, float> GetElementalDamageBonus() {
    return _elementalDamageBonus;
  }
  
  public void RemoveElementalDamageBonus(DamageSourceType type, float bonus) {
    if (_elementalDamageBonus.ContainsKey(type)) {
      _elementalDamageBonus[type] -= bonus;
    }
  }

  /// <summary>
  /// A passive id expands into its configured effect ids, and each effect becomes its own
  /// PassiveSkill instance.
  /// </summary>
  public void AddPassiveSkill(int passiveSkillId) {
    var passive = LubanManager.Instance.GetPassiveDetail(passiveSkillId);
    foreach (var passiveEffectId in passive.EffectIds) {
      AddPassiveEffectInternal(passiveEffectId);
    }
  }
  
  public void AddPassiveEffect(int passiveEffectId) {
    AddPassiveEffectInternal(passiveEffectId);
  }
  
  /// <summary>
  /// Effect 0 is ignored. A non-stackable effect already present is not added again; stackable
  /// effects may appear several times.
  /// </summary>
  private void AddPassiveEffectInternal(int passiveEffectId) {
    if (passiveEffectId == 0) {
      return;
    }

    if (!PassiveSkill.IsStackablePassiveEffect(passiveEffectId)) {
      foreach (var existing in PassiveSkills) {
        if (existing.GetPassiveType() == passiveEffectId) {
          return;
        }
      }
    }

    PassiveSkills.Add(PassiveSkill.GetSkillByType(passiveEffectId));
  }
  
  /// <summary>
  /// For each effect id, removes one matching instance, the last one in the list, along with the
  /// stat entries keyed by its InstanceId and any debuff blocks it granted.
  /// </summary>
  public void RemovePassiveSkill(int passiveSkillId) {
    var detail = LubanManager.Instance.GetPassiveDetail(passiveSkillId);
    if (detail == null) {
      return;
    }

    foreach (var effectId in detail.EffectIds) {
      if (effectId == 0) {
        continue;
      }

      for (var i = PassiveSkills.Count - 1; i >= 0; i--) {
        var skill = PassiveSkills[i];
        if (skill == null || skill.GetPassiveType() != effectId) {
          continue;
        }

        var instanceId = skill.InstanceId;
        PassiveSkills.RemoveAt(i);
        RemoveTempStatByPassiveId(instanceId);
        RemovePermanentBoostByPassiveId(instanceId);
        ReleaseDebuffBlock(skill);
        break;
      }
    }
  }

  /// <summary>
  /// 消耗一次 debuff 阻挡计数，返回是否阻挡成功
  /// </summary>
  public bool ConsumeDebuffBlock() {
    if (DebuffBlock <= 0) return false;
    DebuffBlock--;
    foreach (var kvp in _debuffBlockOwners) {
      if (kvp.Value <= 1) {
        _debuffBlockOwners.Remove(kvp.Key);
        break;
      }
      _debuffBlockOwners[kvp.Key] = kvp.Value - 1;
      break;
    }
    return true;
  }

  /// <summary>
  /// 获得 debuff 阻挡计数，并登记到来源映射
  /// </summary>
  public void GrantDebuffBlock(int instanceId) {
    DebuffBlock++;
    if (_debuffBlockOwners.TryGetValue(instanceId, out var count)) {
      _debuffBlockOwners[instanceId] = count + 1;
    } else {
      _debuffBlockOwners[instanceId] = 1;
    }
  }

  /// <summary>
  /// Only AvoidDebuff effects hold shares. For example, a total of 3 with a share of 2 leaves 1,
  /// never dropping below 0.
  /// </summary>
  private void ReleaseDebuffBlock(PassiveSkill skill) {
    if (skill == null) return;
    var detail = skill.GetDetail();
    if (detail == null) return;
    if (detail.Effect != PassiveEffect.AvoidDebuff) return;

    var instanceId = skill.InstanceId;
    if (!_debuffBlockOwners.TryGetValue(instanceId, out var count)) return;

    _debuffBlockOwners.Remove(instanceId);
    DebuffBlock = Mathf.Max(0, DebuffBlock - count);
  }

  /// <summary>
  /// 池复用前移除战斗中的状态、特效和时间句柄，避免旧战残留在下一轮引用上。
  /// </summary>
  public void HardResetForPoolReuse() {
    try { RemoveAllBuffs(); } catch {}
    try { SkillCastManager.Instance.CancelSkill(this); } catch {}
    try { transform.DOKill(); } catch {}
    try { DOTween.Kill(gameObject); } catch {}
    try { DOTween.Kill(transform); } catch {}
    CancelHideRendererTimer();
  }

  public float Shield => _shieldObjects.Sum(s => s.Value);

  /// <summary>
  /// Buff id 0 asks whether any buff is active.
  /// </summary>
  public bool HasBuff(int buffID) {
    if (buffID == 0) {
      return BuffManager.Instance.HasAnyBuff(this);
    }
    return BuffManager.Instance.HasBuff(this, buffID);
  }

  /// <summary>
  /// 当前身上生效的 Buff 数量（同一 Buff 来自不同施加者分别计数）
  /// </summary>
  public int GetActiveBuffCount() {
    return BuffManager.Instance.GetActiveBuffCount(this);
  }

  private void RemoveAllBuffs() {
    BuffManager.Instance.CleanupEntityData(this);
  }

  /// <summary>
  /// 复活路径专用：清理控制用 buff 并重置控制标记
  /// </summary>
  private void ClearControlBuffsOnResurrect() {
    try {
      BuffManager.Instance.ClearControlBuffs(this);
    } catch (System.Exception ex) {
      Debug.LogWarning($"[FighterEntity] 复活时清理控制 Buff 失败: {name}, {ex.Message}");
    }

    if (BuffManager.Instance.GetControlCount(this, "IsInControl") <= 0) {
      IsInControl = false;
    }

    if (BuffManager.Instance.GetControlCount(this, "MovementTakeOver") <= 0) {
      MovementTakeOver = false;
    }
  }

  /// <summary>
  /// 添加护盾（刷新或创建）
  /// </summary>
  /// <param name="sourceBuff">来源 Buff，为 null 时添加非 Buff 的临时护盾</param>
  /// <param name="value">护盾数值</param>
  /// <param name="breakAction">护盾破坏时的回调（可选）</param>
  /// <param name="updateValueAction">护盾数值变化时的回调（可选）</param>
  public void AddShield(IBuffEffect sourceBuff, float value, Action breakAction = null, Action<float> updateValueAction = null) {
    if (value <= 0) return;
    var existing = _shieldObjects.FirstOrDefault(s => s.SourceBuff == sourceBuff);
    if (sourceBuff == null || existing == null) {
      var shieldObj = new ShieldObject {
        SourceBuff = sourceBuff,
        Value = value,
      };
      shieldObj.OnBreakAction += breakAction;
      shieldObj.OnUpdateValueAction += updateValueAction;
      _shieldObjects.Add(shieldObj);
    } else {
      existing.Value += value;
    }
  }

  /// <summary>
  /// 移除护盾
  /// </summary>
  public void RemoveShield(IBuffEffect sourceBuff) {
    var sObj = _shieldObjects.FirstOrDefault(s => s.SourceBuff == sourceBuff);
    if (sObj != null) {
      sObj.ClearEvents();
      _shieldObjects.Remove(sObj);
    }
  }

  /// <summary>
  /// 添加抵挡（刷新或创建）
  /// </summary>
  public void AddBlock(IBuffEffect sourceBuff, int value, Action breakAction = null, Action<HitParam, int, FighterEntity> updateValueAction = null) {
    var existing = _blockObjects.FirstOrDefault(s => s.SourceBuff == sourceBuff);
    var fakeParamHit = new HitParam {
      IgnoreOnHitPass = true,
    };
    if (sourceBuff == null || existing == null) {
      var blockObj = new BlockObject {
        SourceBuff = (BlockBuff)sourceBuff,
        Value = value,
      };
      blockObj.OnBreakAction += breakAction;
      blockObj.OnUpdateValueAction += updateValueAction;
      _blockObjects.Add(blockObj);
      blockObj.InvokeUpdateValue(fakeParamHit, value, null);
    } else {
      existing.Value += value;
      existing.InvokeUpdateValue(fakeParamHit, existing.Value, null);
    }
  }

  /// <summary>
  /// 移除抵挡
  /// </summary>
  public void RemoveBlock(IBuffEffect sourceBuff) {
    var bObj = _blockObjects.FirstOrDefault(s => s.SourceBuff == sourceBuff);
    if (bObj != null) {
      bObj.ClearEvents();
      _blockObjects.Remove(bObj);
    }
  }

  /// <summary>
  /// 调用选敌策略获取技能目标。
  /// </summary>
  protected List<FighterEntity> GetSkillTarget(SkillDetail detail) {
    var selector = TargetSelectorFactory.Instance.Create((SelectorType)detail.TargetType);
    return selector.Select(this, detail);
  }
  
  /// <summary>
  /// SkillTarget 1 picks the opposing team. Any other value picks the caster's own team.
  /// </summary>
  public TeamSide GetSkillTargetTeam(SkillDetail detail) {
    if (detail.SkillTarget == 1) {
      return Team == TeamSide.Left ? TeamSide.Right : TeamSide.Left;
    }
    return Team == TeamSide.Left ? TeamSide.Left : TeamSide.Right;
  }
  
  protected void CastSkillHit(SkillDetail skillDetail, bool isAbility, int tickCount) {
    SkillCastManager.Instance.ExecuteSkill(this, skillDetail, tickCount, isAbility);
  }

  public virtual void AddMinion(FighterEntity minion, bool isAbility = false) {
    if (minion == null || !minion)
      return;

    _minions.Enqueue(minion);
  }

  /// <summary>
  /// Allows a spawn while fewer than two minions in the queue are alive. The isAbility flag is not
  /// used here.
  /// </summary>
  public virtual bool CanSpawnMinion(bool isAbility = false) {
    return GetMinionAliveCount(isAbility) < 2;
  }

  public virtual int GetMinionAliveCount(bool isAbility) {
    int count = 0;
    foreach (var m in _minions) {
      if (!m.IsDead()) count++;
    }
    return count;
  }

  /// <summary>
  /// 战斗内召唤克隆体的上限。
  /// </summary>
  public virtual int MaxAliveCloneCount => 2;

  /// <summary>
  /// 统计召唤队列中仍存活的克隆体数量。
  /// </summary>
  public int GetAliveCloneCount() {
    while (_minions.Count > 0) {
      var head = _minions.Peek();
      if (head == null || head.IsDead()) {
        _minions.Dequeue();
        continue;
      }

      break;
    }

    int count = 0;
    foreach (var m in _minions) {
      if (m == null || m.IsDead()) {
        continue;
      }

      if (m.IsClone()) {
        count++;
      }
    }

    return count;
  }

  /// <summary>
  /// Rebuilt on read only when dirty, so several changes in a row cost a single rebuild.
  /// </summary>
  public FighterStat CurStat {
    get {
      if (_isCurStatCacheDirty) {
        RefreshCurStatCache();
        _isCurStatCacheDirty = false;
      }
      return _curStatCache;
    }
  }
  /// <summary>
  /// Must be assigned before the first CurStat read, because RefreshCurStatCache copies into it.
  /// </summary>
  public FighterStat _curStatCache;

  /// <summary>
  /// All layers are added on top of BaseStat. For example, PhyAtt 100 with a temporary +10 and a
  /// permanent +20 gives 130.
  /// </summary>
  private void RefreshCurStatCache() {
    // 用基础属性覆盖现有值
    _curStatCache.CopyFrom(BaseStat);

    // 临时效果：被动效果等临时加成
    foreach (var kvp in _tempStatEffects) {
      var effect = kvp.Value;
      _curStatCache.AddAttribute(effect.StatType, effect.Value);
    }

    // 永久加成
    foreach (var kvp in _permanentBoosts) {
      _curStatCache.AddAttribute(kvp.Key.Item2, kvp.Value);
    }

    // Buff 属性加成
    foreach (var kvp in _buffBoosts) {
      _curStatCache.AddAttribute(kvp.Key, kvp.Value);
    }
  }

  /// <summary>
  /// 清除所有状态加成（临时、永久、Buff），用于角色重置
  /// </summary>
  private void ClearAllBoost() {
    _tempStatEffects.Clear();
    _permanentBoosts.Clear();
    _buffBoosts.Clear();
  }

  /// <summary>
  /// An existing entry has its value replaced, not added to, and its time refreshed only when
  /// canRefreshTime is true. The cache is rebuilt at once, but the dirty flag is left as it was.
  /// </summary>
  public void AddOrUpdateTempStat(int passiveId, StatisticType statType, float value, float duration,
    bool canRefreshTime = true, bool canStackValue = false) {
    var key = (passiveId, statType);
    
    if (_tempStatEffects.TryGetValue(key, out var existingEffect)) {
      existingEffect.Value = value;
      if (canRefreshTime) {
        existingEffect.RemainingTime = duration;
      }
    } else {
      _tempStatEffects.Add(key, new TempStatEffect {
        SourcePassiveId = passiveId,
        StatType      = statType,
        Value         = value,
        TotalDuration = duration,
        RemainingTime = duration,
        CanRefreshTime = canRefreshTime,
        CanStackValue = canStackValue,
      });
    }
    
    RefreshCurStatCache();
  }

  /// <summary>
  /// Entries whose remaining time reaches 0 are removed. For example, 0.3 seconds left with a delta
  /// of 0.5 expires. The cache is rebuilt only on the next CurStat read.
  /// </summary>
  public void UpdateTempStatEffects(float deltaTime) {
    if (_tempStatEffects.Count == 0) {
      return;
    }
    
    var hasExpired = false;
    var keysToRemove = new List<(int, StatisticType)>();

    foreach (var kvp in _tempStatEffects) {
      var effect = kvp.Value;
      effect.RemainingTime -= deltaTime;
      if (effect.RemainingTime <= 0f) {
        keysToRemove.Add(kvp.Key);
        hasExpired = true;
      }
    }

    foreach (var key in keysToRemove) {
      _tempStatEffects.Remove(key);
    }
    
    if (hasExpired) {
      _isCurStatCacheDirty = true;
    }
  }

  public void RemoveTempStatByPassiveId(int passiveId) {
    if (_tempStatEffects.Count == 0) {
      return;
    }
    
    var keysToRemove = _tempStatEffects.Keys.Where(key => key.Item1 == passiveId).ToList();
    
    foreach (var key in keysToRemove) {
      _tempStatEffects.Remove(key);
    }
    
    if (keysToRemove.Count > 0) {
      _isCurStatCacheDirty = true;
    }
  }

  public void RemoveTempStat(int passiveId, StatisticType statType) {
    var key = (passiveId, statType);
    if (_tempStatEffects.Remove(key)) {
      _isCurStatCacheDirty = true;
    }
  }

  /// <summary>
  /// Clears only the stat contributions. The PassiveSkills list stays, so OnBattleEnd passives
  /// still fire afterwards.
  /// </summary>
  private void RemoveAllPassive() {
    _tempStatEffects.Clear();
    _permanentBoosts.Clear();
    
    _isCurStatCacheDirty = true;
  }

  public bool HasPermanentBoost(int passiveId, StatisticType statType) {
    var key = (passiveId, statType);
    return _permanentBoosts.ContainsKey(key);
  }

  public void RemovePermanentBoostByPassiveId(int passiveId) {
    if (_permanentBoosts.Count == 0) {
      return;
    }
    
    var keysToRemove = _permanentBoosts.Keys.Where(key => key.Item1 == passiveId).ToList();
    
    foreach (var key in keysToRemove) {
      _permanentBoosts.Remove(key);
    }
    
    if (keysToRemove.Count > 0) {
      RefreshCurStatCache();
    }
  }

  /// <summary>
  /// Overwrites per key, so applying the same passive and stat again replaces the earlier value
  /// instead of stacking.
  /// </summary>
  public void AddPermanentBoost(int passiveId, StatisticType statType, float value) {
    var key = (passiveId, statType);
    
    if (_permanentBoosts.ContainsKey(key)) {
      _permanentBoosts[key] = value;
    } else {
      _permanentBoosts.Add(key, value);
    }
    
    RefreshCurStatCache();
  }
  
  /// <summary>
  /// Buff boosts add up per stat, and RemoveBuffBoost subtracts the same amount back out.
  /// </summary>
  public void AddBuffBoost(StatisticType statType, float value) {
    if (!_buffBoosts.TryAdd(statType, value)) {
      _buffBoosts[statType] += value;
    }
    _isCurStatCacheDirty = true;
  }

  public void RemoveBuffBoost(StatisticType statType, float value) {
    if (_buffBoosts.ContainsKey(statType)) {
      _buffBoosts[statType] -= value;
    }
    _isCurStatCacheDirty = true;
  }

  /// <summary>
  /// Adds 20% of the current stats as permanent boosts under passive 0; for example, MaxHealth 1000
  /// gains 200. Health itself is not raised. The boss label guard allows one application while the
  /// label exists.
  /// </summary>
  public void SetUpBossMode() {
    if (IsDead()) {
      return;
    }

    if (_bossLabel != null) {
      return;
    }

    _modelTran.localScale = Vector3.one * 1.2f;
    _modelTran.localPosition = new Vector3(_modelTran.localPosition.x, 
      _modelTran.localPosition.y + 0.1f, _modelTran.localPosition.z);
    _modelTranScale = 1.2f;

    AddPermanentBoost(0, StatisticType.Hp, CurStat.MaxHealth * 0.2f);
    AddPermanentBoost(0, StatisticType.Attspd, CurStat.AttackSpeed * 0.2f);
    AddPermanentBoost(0, StatisticType.Resistance, CurStat.Resistance * 0.2f);
    AddPermanentBoost(0, StatisticType.PhyAtt, CurStat.PhysicalAttack * 0.2f);
    AddPermanentBoost(0, StatisticType.ApAtt, CurStat.ApAttack * 0.2f);
    AddPermanentBoost(0, StatisticType.PhyDef, CurStat.PhysicalDefense * 0.2f);
    AddPermanentBoost(0, StatisticType.ApDef, CurStat.ApDefense * 0.2f);

    AddBossLabel();
  }

  /// <summary>
  /// 从起点直线移动到终点的协程（使用不受时间缩放影响的时间）
  /// </summary>
  public IEnumerator PassMoveCoroutine(float startPosX, float targetPosX, float speedMultiplier = 1f) {
    if (_rb != null) {
      _rb.isKinematic = true;
    }
    
    SetAnimationState(State.Move);
    
    transform.position = new Vector3(startPosX, transform.position.y, transform.position.z);
    var targetPosition = new Vector3(targetPosX, transform.position.y, transform.position.z);
    
    FacePos(targetPosX);
    
    while (Vector3.Distance(transform.position, targetPosition) > 0.01f) {
      var baseSpeed = GlobalConfig.PassengerMovementSpeedConstant;
      var actualMoveSpeed = baseSpeed * speedMultiplier * Time.unscaledDeltaTime;
      transform.position = Vector3.MoveTowards(transform.position, targetPosition, actualMoveSpeed);
      yield return null;
    }

    transform.position = targetPosition;
    SetAnimationState(State.Idle);
  }
  
  /// <summary>
  /// 设置渲染层级
  /// </summary>
  /// <param name="layerName">层级名称</param>
  public void SetRendererLayer(string layerName) {
    if (layerName == "") {
      return;
    }
    _rend.gameObject.layer = LayerMask.NameToLayer(layerName);
  }
  
  /// <summary>
  /// 设置渲染器启用状态
  /// </summary>
  /// <param name="status">是否启用</param>
  public void SetRendering(bool status) {
    _rend.enabled = status;
  }

  /// <summary>
  /// 设置碰撞体启用状态
  /// </summary>
  /// <param name="status">是否启用</param>
  public void SetColliderEnabled(bool status) {
    if (_collider) {
      _collider.enabled = status;
    }
  }

  /// <summary>
  /// 设置刚体动力学状态
  /// </summary>
  /// <param name="status">是否启用</param>
  public void SetIsKinematic(bool status) {
    if (_rb != null) {
      _rb.isKinematic = status;
    }
  }
  
  /// <summary>
  /// 设置动画器更新模式
  /// </summary>
  /// <param name="mode">动画器更新模式</param>
  public void SetAnimatorScaleTime(AnimatorUpdateMode mode) {
    _animator.updateMode = mode;
  }

  public void SetShadowVisible(bool status) {
    _shadowRend.gameObject.SetActive(status);
  }

  /// <summary>
  /// Runs over a snapshot so that passives can change the list. When RecursionGuard refuses
  /// re-entry for this instance, the whole trigger is skipped.
  /// </summary>
  private void ApplyPassiveSkills(PassiveTrigger trigger) {
    if (!RecursionGuard.Enter(nameof(ApplyPassiveSkills), GetInstanceID())) {
      return;
    }

    try {
      foreach (var skill in PassiveSkills.ToList()) {
        if (skill.Trigger == trigger) {
          // OnTimeRange passives advance their timer instead of applying directly.
          if (trigger == PassiveTrigger.OnTimeRange) {
            skill.UpdateTimeTick(this);
          }
          else {
            skill.Apply(this);
          }
        }
      }
    } finally {
      RecursionGuard.Exit();
    }
  }

  private void ApplyPassiveSkills(FighterEntity target, PassiveTrigger trigger, int tickCount, HitParam? hitInfo = null) {
    if (!RecursionGuard.Enter(nameof(ApplyPassiveSkills) + "WithTarget", GetInstanceID())) {
      return;
    }

    try {
      foreach (var skill in PassiveSkills.ToList()) {
        if (skill.Trigger == trigger) {
          if (trigger == PassiveTrigger.OnTimeRange) {
            skill.UpdateTimeTick(this, target, tickCount);
          }
          else {
            skill.ApplyWithTarget(this, target, tickCount, hitInfo);
          }
        }
      }
    } finally {
      RecursionGuard.Exit();
    }
  }

  /// <summary>
  /// A fighter that died in the same exchange gets no kill passives.
  /// </summary>
  public void OnKillEnemy() {
    if (!IsDead()) {
      ApplyPassiveSkills(PassiveTrigger.OnKill);
    }
  }

  public void OnSkillFirstHitEnemy(FighterEntity target, bool isAbility, int tickCount, HitParam? hitInfo = null) {
    ApplyPassiveSkills(target, isAbility ? PassiveTrigger.OnAbilityFirstHitTarget : PassiveTrigger.OnAttackFirstHitTarget, tickCount, hitInfo);
    ApplyPassiveSkills(target, PassiveTrigger.OnAnyAttackFirstHitTarget, tickCount, hitInfo);
  }
  
  /// <summary>
  /// Every hit fires the any-hit trigger and the per-tick trigger. A critical hit also fires the
  /// critical trigger, plus the attack-only critical trigger for normal attacks.
  /// </summary>
  public void OnSkillEveryHit(FighterEntity target, bool isAbility, bool isCritical, int tickCount, HitParam? hitInfo = null) {
    ApplyPassiveSkills(target, PassiveTrigger.OnEveryAnyAttackHit, tickCount, hitInfo);
    ApplyPassiveSkills(target, isAbility ? PassiveTrigger.OnEveryAbilityTick : PassiveTrigger.OnEveryAttackTick, tickCount, hitInfo);
    if (isCritical) {
      ApplyPassiveSkills(target, PassiveTrigger.OnDamageHitCritical, tickCount, hitInfo);
      if (!isAbility) {
        ApplyPassiveSkills(target, PassiveTrigger.OnDamageAttackHitCritical, tickCount, hitInfo);
      }
    }
  }

  /// <summary>
  /// 技能对敌方目标施加 Buff 时触发命中类被动；对自身或友方不触发。
  /// </summary>
  public void OnSkillBuffApplied(FighterEntity target, bool isAbility, int tickCount) {
    if (target == null || !(bool)target) {
      return;
    }
    if (target == this) {
      return;
    }
    if (target.Team == Team) {
      return;
    }

    if (tickCount == 0) {
      OnSkillFirstHitEnemy(target, isAbility, tickCount);
    }
    OnSkillEveryHit(target, isAbility, false, tickCount);
  }

  public void OnBattleStart() {
    if (_skipBattleStartPassiveOnce) {
      _skipBattleStartPassiveOnce = false;
      return;
    }

    if (!RecursionGuard.Enter(nameof(OnBattleStart), GetInstanceID())) {
      return;
    }

    try {
      ApplyPassiveSkills(PassiveTrigger.OnBattleStart);
    }
    finally {
      RecursionGuard.Exit();
    }
  }

  public void OnBattleEnd() {
    ApplyPassiveSkills(PassiveTrigger.OnBattleEnd);
  }

  public void OnCastAttack() {
    ApplyPassiveSkills(PassiveTrigger.OnCastingAttack);
  }

  public void OnCastAbility() {
    ApplyPassiveSkills(PassiveTrigger.OnCastingAbility);
  }

  public void OnHpChanged() {
    ApplyPassiveSkills(PassiveTrigger.OnHpChanged);
  }

  public void OnGetAnyHit() {
    ApplyPassiveSkills(PassiveTrigger.OnGetAnyHit);
  }

  public void OnVolumeChange() {
    ApplyPassiveSkills(PassiveTrigger.OnVolumeChange);
  }

  /// <summary>
  /// Adds flat and percent final-damage bonuses from passives matching the trigger or any-attack
  /// calculation. For example, percent bonuses of 0.1 and 0.15 give 0.25. True-damage effects are
  /// left to GetTrueBonus.
  /// </summary>
  public (float flat, float percent) GetPassiveBonus(PassiveTrigger trig, FighterEntity owner, FighterEntity target, int tickCount) {
    if (!RecursionGuard.Enter(nameof(GetPassiveBonus), owner != null ? owner.GetInstanceID() : 0)) {
      return (0f, 0f);
    }

    try {
      float flat = 0f, percent = 0f;
      var applySideEffects = false;
      foreach (var skill in PassiveSkills.ToList()) {
        var skillDetail = skill.GetDetail();
        var selectTarget = skillDetail.PreqTarget == PassiveTargetSelect.Self ? owner : target;
        if (skill.Trigger == trig || skill.Trigger == PassiveTrigger.OnCalculateAnyAttack) {
          if (skillDetail.Effect == PassiveEffect.AddFinalDmg) {
            flat += skill.GetSkillBonus(selectTarget, tickCount);
          }

          else if (skillDetail.Effect == PassiveEffect.AddFinalDmgPct) {
            percent += skill.GetSkillBonus(selectTarget, tickCount);
          }

          else if (skillDetail.Effect == PassiveEffect.AddTrueDmg || skillDetail.Effect == PassiveEffect.AddTrueDmgPct) {
          }

          else if (skillDetail.Effect == PassiveEffect.AddFinalDmgByStat) {
            percent += skill.GetSkillBonusByStat(selectTarget, tickCount);
          }
          
          else {
            // Any other effect on a matching trigger is applied once after the loop, through the
            // normal trigger path.
            applySideEffects = true;
          }
        }
      }

      if (applySideEffects) {
        ApplyPassiveSkills(trig);
      }

      return (flat, percent);
    } finally {
      RecursionGuard.Exit();
    }
  }

  /// <summary>
  /// By-stat true damage counts as flat here, while by-stat final damage counts as percent in
  /// GetPassiveBonus.
  /// </summary>
  public (float flat, float percent) GetTrueBonus(PassiveTrigger trig, FighterEntity owner, FighterEntity target, int tickCount) {
    if (!RecursionGuard.Enter(nameof(GetTrueBonus), owner != null ? owner.GetInstanceID() : 0)) {
      return (0f, 0f);
    }

    try {
      float flat = 0f, percent = 0f;
      foreach (var skill in PassiveSkills.ToList()) {
        var skillDetail = skill.GetDetail();
        var selectTarget = skillDetail.PreqTarget == PassiveTargetSelect.Self ? owner : target;
        if (skill.Trigger == trig || skill.Trigger == PassiveTrigger.OnCalculateAnyAttack) {
          // 真实伤害加数
          if (skillDetail.Effect == PassiveEffect.AddTrueDmg) {
            flat += skill.GetSkillBonus(selectTarget, tickCount);
          }
          // 真实伤害百分比加数
          else if (skillDetail.Effect == PassiveEffect.AddTrueDmgPct) {
            percent += skill.GetSkillBonus(selectTarget, tickCount);
          }
          else if (skillDetail.Effect == PassiveEffect.AddTrueDmgByStat) {
            flat += skill.GetSkillBonusByStat(selectTarget, tickCount);
          }
        }
      }

      return (flat, percent);
    } finally {
      RecursionGuard.Exit();
    }
  }

  /// <summary>
  /// Sums physical defense ignore from passives matching the skill's calculation trigger: attack
  /// skills use OnCalculateAttack and every other skill type uses OnCalculateAbility.
  /// </summary>
  public float CalPassiveIgnorePhysDef(SkillDetail skillDetail, FighterEntity owner, FighterEntity target, int tickCount) {
    var trigger = GetPassiveTrigger(skillDetail);
    float value = 0;
    foreach (var skill in PassiveSkills.ToList()) {
      var skillDetail1 = skill.GetDetail();
      var selectTarget = skillDetail1.PreqTarget == PassiveTargetSelect.Self ? owner : target;
      if (skill.Trigger == trigger || skill.Trigger == PassiveTrigger.OnCalculateAnyAttack) {
        if (skillDetail1.Effect == PassiveEffect.IgnorePhysDefPct) {
          value += skill.GetIgnorePhysDefPct(selectTarget, tickCount);
        }
      }
    }

    return value;
  }

  public float CalPassiveIgnoreMagicDef(SkillDetail skillDetail, FighterEntity owner, FighterEntity target, int tickCount) {
    var trigger = GetPassiveTrigger(skillDetail);
    float value = 0;
    foreach (var skill in PassiveSkills.ToList()) {
      var skillDetail1 = skill.GetDetail();
      var selectTarget = skillDetail1.PreqTarget == PassiveTargetSelect.Self ? owner : target;
      if (skill.Trigger == trigger || skill.Trigger == PassiveTrigger.OnCalculateAnyAttack) {
        if (skillDetail1.Effect == PassiveEffect.IgnoreMagicDefPct) {
          value += skill.GetIgnoreMagicalDefPct(selectTarget, tickCount);
        }
      }
    }

    return value;
  }

  private PassiveTrigger GetPassiveTrigger(SkillDetail detail) {
    if (detail.Type == (int)SkillType.Attack) {
      return PassiveTrigger.OnCalculateAttack;
    }

    return PassiveTrigger.OnCalculateAbility;
  }
  
  /// <summary>
  /// Same sum as the SkillDetail overload, selected by a raw skill type.
  /// </summary>
  public float CalPassiveIgnorePhysDef(int skillType, FighterEntity owner, FighterEntity target, int tickCount) {
    var trigger = GetPassiveTrigger(skillType);
    float value = 0;
    foreach (var skill in PassiveSkills.ToList()) {
      var skillDetail = skill.GetDetail();
      var selectTarget = skillDetail.PreqTarget == PassiveTargetSelect.Self ? owner : target;
      if (skill.Trigger == trigger || skill.Trigger == PassiveTrigger.OnCalculateAnyAttack) {
        if (skillDetail.Effect == PassiveEffect.IgnorePhysDefPct) {
          value += skill.GetIgnorePhysDefPct(selectTarget, tickCount);
        }
      }
    }

    return value;
  }

  public float CalPassiveIgnoreMagicDef(int skillType, FighterEntity owner, FighterEntity target, int tickCount) {
    var trigger = GetPassiveTrigger(skillType);
    float value = 0;
    foreach (var skill in PassiveSkills.ToList()) {
      var skillDetail = skill.GetDetail();
      var selectTarget = skillDetail.PreqTarget == PassiveTargetSelect.Self ? owner : target;
      if (skill.Trigger == trigger || skill.Trigger == PassiveTrigger.OnCalculateAnyAttack) {
        if (skillDetail.Effect == PassiveEffect.IgnoreMagicDefPct) {
          value += skill.GetIgnoreMagicalDefPct(selectTarget, tickCount);
        }
      }
    }

    return value;
  }

  private PassiveTrigger GetPassiveTrigger(int skillType) {
    if (skillType == (int)SkillType.Attack) {
      return PassiveTrigger.OnCalculateAttack;
    }

    return PassiveTrigger.OnCalculateAbility;
  }

  /// <summary>
  /// Keeps each attacker once, so assist passives fire once per attacker.
  /// </summary>
  private void RegisterAttackByList(FighterEntity attacker)
  {
    if (_damageByList.Contains(attacker)) {
      return;
    }
    _damageByList.Add(attacker);
  }

  /// <summary>
  /// The killer is in the list as well, so its OnAssistKill passives also fire. Dead or destroyed
  /// attackers are skipped.
  /// </summary>
  private void TriggerOnAssistKill()
  {
    foreach (var attacker in _damageByList) {
      if (!attacker || attacker.IsDead()) {
        continue;
      }
      attacker.ApplyPassiveSkills(PassiveTrigger.OnAssistKill);
    }
  }
  
  /// <summary>
  /// Evaluated on the defender: Self-targeted passives look at target (the defender), not owner,
  /// which is the reverse of GetTrueBonus.
  /// </summary>
  public (float flatReduct, float percentReduce) GetTrueReduct(PassiveTrigger trig, FighterEntity owner, FighterEntity target, int tickCount) {
    if (!RecursionGuard.Enter(nameof(GetTrueReduct), target != null ? target.GetInstanceID() : 0)) {
      return (0f, 0f);
    }

    try {
      float flat = 0f, percent = 0f;
      foreach (var skill in PassiveSkills.ToList()) {
        var skillDetail = skill.GetDetail();
        var selectTarget = skillDetail.PreqTarget == PassiveTargetSelect.Self ? target : owner;
        if (skill.Trigger == trig || skill.Trigger == PassiveTrigger.OnCalculateAnyHit) {
          if (skillDetail.Effect == PassiveEffect.AddTrueDmg) {
            flat += skill.GetSkillBonus(selectTarget, tickCount);
          }
          else if (skillDetail.Effect == PassiveEffect.AddTrueDmgPct) {
            percent += skill.GetSkillBonus(selectTarget, tickCount);
          }
        }
      }

      return (flat, percent);
    } finally {
      RecursionGuard.Exit();
    }
  }

  /// <summary>
  /// The defender-side counterpart of GetPassiveBonus: flat and percent final-damage passives on
  /// the receiving fighter, matched by the trigger or any-hit calculation.
  /// </summary>
  public (float flatReduct, float percentReduce) GetPassiveReduct(PassiveTrigger trig, FighterEntity owner,
    FighterEntity target, int tickCount) {
    if (!RecursionGuard.Enter(nameof(GetPassiveReduct), target != null ? target.GetInstanceID() : 0)) {
      return (0f, 0f);
    }

    try {
      float flat = 0f, percent = 0f;
      foreach (var skill in PassiveSkills.ToList()) {
        var skillDetail = skill.GetDetail();
        var selectTarget = skillDetail.PreqTarget == PassiveTargetSelect.Self ? target : owner;
        if (skill.Trigger == trig || skill.Trigger == PassiveTrigger.OnCalculateAnyHit) {
          if (skillDetail.Effect == PassiveEffect.AddFinalDmg) {
            flat += skill.GetSkillBonus(selectTarget, tickCount);
          }
          else if (skillDetail.Effect == PassiveEffect.AddFinalDmgPct) {
            percent += skill.GetSkillBonus(selectTarget, tickCount);
          }
        }
      }

      return (flat, percent);
    } finally {
      RecursionGuard.Exit();
    }
  }
  
  /// <summary>
  /// Only rebound and ice-burst effects tied to the specific attack or ability trigger run. Those
  /// on the generic any-hit trigger are excluded.
  /// </summary>
  public void ReboundDamage(bool isAbility, FighterEntity caster, float damage, DamageSourceType type) {
    var trigger = isAbility ? PassiveTrigger.OnGetAbilityHit : PassiveTrigger.OnGetAttackHit;
    foreach (var skill in PassiveSkills.ToList()) {
      var skillDetail = skill.GetDetail();
      if (skill.Trigger == trigger || skill.Trigger == PassiveTrigger.OnGetAnyHit) {
        if ((skillDetail.Effect == PassiveEffect.ReboundDmg || skillDetail.Effect == PassiveEffect.AoeIceDmgOnHit)
            && skill.Trigger != PassiveTrigger.OnGetAnyHit) {
          skill.ReboundDamage(caster, damage, type);
        }
        
      }
    }
  }
  
  private void ClearDamageByList()
  {
    _damageByList.Clear();
  }

  /// <summary>
  /// Numbers are shown smallest first. An invincible receiver shows 0 for each type. The hit effect
  /// follows the main damage type.
  /// </summary>
  public void ShowDamageText(HitParam param) {
    if (param.DamageBreakdown.Damages == null) return;

    foreach (var damage in param.DamageBreakdown.Damages.OrderBy(x => x.Value).ToList()) {
      if (IsInvincible) {
        DamageTextManager.Instance.ShowDamageText(this, 0, damage.Type, Team, BattleTeamIndex, param.IsCritical);
        continue;
      }

      DamageTextManager.Instance.ShowDamageText(this, damage.Value, damage.Type,Team, BattleTeamIndex, param.IsCritical);  
    }

    GameObject anim = null;
    if (param.DamageBreakdown.MainType == DamageSourceType.Physical) {
      if (param.IsLongRange) {
        anim = AnimationManager.Instance.CastAnimation(AnimationType.LongAttackHit, this, this, Team == TeamSide.Left);
      } else {
        anim = AnimationManager.Instance.CastAnimation(AnimationType.ShortAttackHit, this, this, Team == TeamSide.Left);
      }
    }
    else {
      switch (param.DamageBreakdown.MainType) {
        case DamageSourceType.None:
          break;
        
        case DamageSourceType.Fire:
          anim = AnimationManager.Instance.CastAnimation(AnimationType.FireAttackHit,this, this, Team == TeamSide.Left);
          break;
        case DamageSourceType.Ice:
          anim = AnimationManager.Instance.CastAnimation(AnimationType.IceAttackHit,this, this, Team == TeamSide.Left);
          break;
        case DamageSourceType.Thunder:
          anim = AnimationManager.Instance.CastAnimation(AnimationType.ThunderAttackHit,this, this, Team == TeamSide.Left);
          break;
        case DamageSourceType.Light:
          anim = AnimationManager.Instance.CastAnimation(AnimationType.LightAttackHit,this, this, Team == TeamSide.Left);
          break;

        case DamageSourceType.Dark:
          anim = AnimationManager.Instance.CastAnimation(AnimationType.DarkAttackHit,this, this, Team == TeamSide.Left);
          break;
        case DamageSourceType.Poison:
          anim = AnimationManager.Instance.CastAnimation(AnimationType.PoisonAttackHit,this, this, Team == TeamSide.Left);
          break;
        default:
          Debug.LogError("The damage source type is not supported!" + param.DamageBreakdown.MainType);
          break;  
      }
    }

    // Effects are attached to this entity at the same lane offset as the model.
    if (anim != null) {
      anim.transform.SetParent(transform);
      anim.transform.localPosition = Vector3.zero;
      var value = Team == TeamSide.Left ? 0.1f : -0.1f;
      anim.transform.localPosition = new Vector3(_lane * value, _lane * 0.05f, 0);
    }
  }

  private void ShowMissText() {
    DamageTextManager.Instance.ShowMissText(transform.position + GetOffset(),Team, BattleTeamIndex);
  }
  
  private void ShowBlockText() {
    DamageTextManager.Instance.ShowBlockText(transform.position + GetOffset(),Team, BattleTeamIndex);
    var anim = AnimationManager.Instance.CastAnimation(AnimationType.Block,this ,this, Team == TeamSide.Left);
    if (anim != null) {
      anim.transform.SetParent(transform);
      anim.transform.localPosition = Vector3.zero;
      var value = Team == TeamSide.Left ? 0.1f : -0.1f;
      anim.transform.localPosition = new Vector3(_lane * value, _lane * 0.05f, 0);
    } 
    else {
      Debug.LogError("The hit fx is null!");
    }
  }
  
  public void ShowHealText(float afterHealedBonusNum) {
    DamageTextManager.Instance.ShowHealText(transform.position + GetOffset(), afterHealedBonusNum, Team, BattleTeamIndex);
    var anim = AnimationManager.Instance.CastAnimation(AnimationType.Heal,this ,this, Team == TeamSide.Left);
    if (anim != null) {
      anim.transform.SetParent(transform);
      anim.transform.localPosition = Vector3.zero;
      var value = Team == TeamSide.Left ? 0.1f : -0.1f;
      anim.transform.localPosition = new Vector3(_lane * value, _lane * 0.05f, 0);
    } 
    else {
      Debug.LogError("The hit fx is null!");
    }
  }

  /// <summary>
  /// Close-range physical hits and other damage types without an entry play no sound.
  /// </summary>
  private void PlayHitAudio(HitParam param) {
    if (param.DamageBreakdown.MainType == DamageSourceType.Physical) {
      if (param.IsLongRange) {
        AudioManager.Instance.PlayerEffectById(1002, BattleTeamIndex);
      }
    } else {
      switch (param.DamageBreakdown.MainType) {
        case DamageSourceType.Fire:
          AudioManager.Instance.PlayerEffectById(1003, BattleTeamIndex);
          break;
        case DamageSourceType.Ice:
          AudioManager.Instance.PlayerEffectById(1004, BattleTeamIndex);
          break;
        case DamageSourceType.Thunder:
          AudioManager.Instance.PlayerEffectById(1005, BattleTeamIndex);
          break;
        case DamageSourceType.Light:
          AudioManager.Instance.PlayerEffectById(1006, BattleTeamIndex);
          break;

        case DamageSourceType.Dark:
          AudioManager.Instance.PlayerEffectById(1007, BattleTeamIndex);
          break;
        case DamageSourceType.Poison:
          AudioManager.Instance.PlayerEffectById(1008, BattleTeamIndex);
          break;
      } 
    }
  }

  /// <summary>
  /// 计算角色高度
  /// </summary>
  protected virtual void CalculateHeight() {
    var vertices = _rend.sprite.vertices;
    float minY = float.MaxValue;
    float maxY = float.MinValue;

    foreach (var vertex in vertices) {
      if (vertex.y < minY) minY = vertex.y;
      if (vertex.y > maxY) maxY = vertex.y;
    }
    height = (maxY - minY) * _rend.transform.lossyScale.y;
  }

  /// <summary>
  /// Removes any existing label first, boss label included, then tints the sprite with the enemy
  /// color.
  /// </summary>
  private void AddEnemyLabel() {
    RemoveAllLabel();
    _enemyLabel = FxManager.Instance.PlayEffect("Other/EnemyLabel",this,false);
    _enemyLabel.transform.SetParent(transform);
    _enemyLabel.transform.localPosition = Vector3.zero;
    SetOffset(_enemyLabel);
    _enemyLabelRenderers = _enemyLabel.GetComponentsInChildren<SpriteRenderer>();
    _rend.color = GlobalConfig.EnemyLabelColor;
  }
    
  /// <summary>
  /// Tints with the boss color, replacing any enemy tint.
  /// </summary>
  private void AddBossLabel() {
    _bossLabel = FxManager.Instance.PlayEffect("Other/BossLabel",this,false);
    _bossLabel.transform.SetParent(transform);
    _bossLabel.transform.localPosition = Vector3.zero;
    SetOffset(_bossLabel);
    _bossLabelRenderers = _bossLabel.GetComponentsInChildren<SpriteRenderer>();
    _rend.color = GlobalConfig.BossLabelColor;
  }

  /// <summary>
  /// Returns label effects to the pool and sets the tint back to white.
  /// </summary>
  private void RemoveAllLabel() {
    if (_enemyLabel != null) {
      _enemyLabel.SetActive(false);
      FxManager.Instance.ReturnEffect(_enemyLabel);
      _enemyLabel = null;
    }

    if (_bossLabel != null) {
      _bossLabel.SetActive(false);
      FxManager.Instance.ReturnEffect(_bossLabel);
      _bossLabel = null;
    }
    _rend.color = Color.white;
  }

  /// <summary>
  /// A clone shows the same enemy and boss labels as its source.
  /// </summary>
  private void SyncRuntimeLabelsFrom(FighterEntity source) {
    if (source == null)
      return;

    if (source._enemyLabel != null && _enemyLabel == null)
      AddEnemyLabel();

    if (source._bossLabel != null && _bossLabel == null)
      AddBossLabel();
  }

  public void SetSortingLane(SpriteRenderer rend) {
    rend.sortingLayerName = "Lane" + _sortingLayer;
  }

  public void SetSortingLane(GameObject obj) {
    foreach (var rend in obj.GetComponentsInChildren<SpriteRenderer>()) {
      SetSortingLane(rend);
    }
  }

  /// <summary>
  /// Same lane formula as SetCharModelPos. For example, lane 2 on the right team gives (-0.2, 0.1,
  /// 0).
  /// </summary>
  public void SetOffset(GameObject obj) {
    var value = Team == TeamSide.Left ? 0.1f : -0.1f;
    obj.transform.localPosition = new Vector3(_lane * value, _lane * 0.05f, 0);
  }

  public Vector3 GetOffset() {
    var value = Team == TeamSide.Left ? 0.1f : -0.1f;
    var offset = new Vector3(_lane * value, _lane * 0.05f, 0);
    return offset;
  }

  /// <summary>
  /// Only fire, poison and bleed have effects. Any other type logs an error and shows no damage
  /// number.
  /// </summary>
  private void ShowDotAnim(DamageSourceType type, float damage) {
    GameObject anim = null;
    switch (type) {
      case DamageSourceType.Fire:
        anim = AnimationManager.Instance.CastAnimation(AnimationType.FireDotHit, this, this, Team == TeamSide.Left);
        break;
      case DamageSourceType.Poison:
        anim = AnimationManager.Instance.CastAnimation(AnimationType.PoisonDotHit,this ,this, Team == TeamSide.Left);
        break;
      case DamageSourceType.Bleed:
        anim = AnimationManager.Instance.CastAnimation(AnimationType.BleedDotHit,this ,this, Team == TeamSide.Left);
        break;
      default:
        Debug.LogError("The dot chosen animation is not supported: " + type);
        return;
    }

    //显示伤害数字
    DamageTextManager.Instance.ShowDamageText(this, damage, type,Team, BattleTeamIndex);  
    PlayDotAnim(type);
    if (anim != null) {
      anim.transform.SetParent(transform);
      anim.transform.localPosition = Vector3.zero;
      var value = Team == TeamSide.Left ? 0.1f : -0.1f;
      anim.transform.localPosition = new Vector3(_lane * value, _lane * 0.05f, 0);
    }
  }

  private Tween _colorTween;

  /// <summary>
  /// Flashes the sprite for 0.25 seconds, then restores the team's base color: white for Left and
  /// the enemy color for Right.
  /// </summary>
  private void PlayDotAnim(DamageSourceType type) {
    var preColor = Team == TeamSide.Left ? Color.white : GlobalConfig.EnemyLabelColor;
    var targetColor = _rend.color;
    switch (type) {
      case DamageSourceType.Fire:
        targetColor = Color.red;
        break;
      case DamageSourceType.Poison:
        targetColor = Color.green;
        break;
      case DamageSourceType.Bleed:
        targetColor = Color.red;
        break;
      default:
        Debug.LogError("The dot chosen animation is not supported");
        return;
    }

    _rend.color = targetColor;
    _colorTween = DOVirtual.DelayedCall(0.25f, () => { _rend.color = preColor; });
  }

  /// <summary>
  /// Sorting order 2 draws the sprite above lane content. ResetEntitySortingLayer returns it to its
  /// lane with order 0.
  /// </summary>
  public void SetEntitySortingLayer(string layerName) {
    _rend.sortingLayerName = layerName;
    _rend.sortingOrder = 2;
  }
  
  public void ResetEntitySortingLayer() {
    _rend.sortingLayerName = "Lane" + _sortingLayer;
    _rend.sortingOrder = 0;
  }
  
  public void SetAnimatorUnscaled(bool status) {
    if (status) {
      _animator.updateMode = AnimatorUpdateMode.UnscaledTime;
    } else {
      _animator.updateMode = AnimatorUpdateMode.Normal;
    }
  }
  
  public void SetSortingLayer(string layerName, int sortingOrder) {
    _rend.sortingLayerName = layerName;
    _rend.sortingOrder = sortingOrder;
  }
}
