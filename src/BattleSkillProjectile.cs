/*
 * Defines two pooled projectile types built on ProjectileEntity. BattleSkillProjectile handles its
 * own trigger hits: it computes damage from its skill Level rather than from the owner, and
 * applies it to the touched fighter or to every fighter within ProDetail.Radius. It then either
 * keeps flying with reduced damage when penetrating, or stops and goes back to ProjectileManager.
 * ParabolaProjectileEntity, once SetParabolaTarget is called, replaces the rigidbody's straight
 * flight with a timed arc toward a landing point and deals damage within ProDetail.Radius where it
 * lands. Both use the base class's CanTrigger map, Owner, DamageBreakdown and pooling helpers.
 */
using UnityEngine;
using DG.Tweening;
using System;
using cfg;
using cfg.Fighter;
using System.Collections.Generic;

/// <summary>
/// 战斗技能释放 需要赋值 ProEntity
/// </summary>
public class BattleSkillProjectile : ProjectileEntity
{
    // 技能特效伤害类型，默认为物理
    public DamageSourceType DamageType { get; set; } = DamageSourceType.Physical;

    /// <summary>预设自定义伤害值</summary>
    public float CustomDamage { get; set; }
    public bool UseCustomDamage { get; set; }

    /// <summary>预设自定义击飞方向</summary>
    public Vector2 CustomKnockBackDirection { get; set; }
    public bool UseCustomKnockBackDirection { get; set; }

    /// <summary>
    /// Passed to CalculateDamageBreakdownAfterDefenceNoOwner, which this class calls instead of the
    /// owner-based overload the base class uses; ClearReferences leaves it unchanged.
    /// </summary>
    public int Level { get; set; } // 技能等级

    protected override void Start()
    {
        _animator = gameObject.GetComponentInChildren<Animator>();
    }

    protected override void OnTriggerEnter2D(Collider2D other)
    {
        // While homing, a lost target makes every contact count for nothing, and any collider
        // other than the target's own object is ignored.
        if (hasTarget && curTarget == null) return;
        if (hasTarget && curTarget != null && other.gameObject != curTarget.gameObject) return;

        if (ProDetail != null)
        {
            if (ProDetail.Target == (int)FighterTarget.Target.Enemy || ProDetail.Target == (int)FighterTarget.Target.Self)
            {
                // A non-penetrating projectile handles only its first recorded hit; a penetrating
                // one skips only colliders it has already damaged.
                if (!IsPen && CanTrigger.Count >= 1) return;
                if (CanTrigger.ContainsKey(other) && CanTrigger[other]) return;

                if (other.TryGetComponent<FighterEntity>(out var target) && IsTarget(target))
                {
                    if (target.IsDead()) return;
                    List<FighterEntity> targets = new List<FighterEntity>();

                    // A non-zero Radius turns the hit into splash: the damaged list comes entirely
                    // from the range query around the projectile, for TargetTeam in the owner's
                    // battle team index.
                    if (ProDetail.Radius != 0f)
                        targets = CombatManager.Instance.GetFighterInRange(transform, TargetTeam, ProDetail.Radius, Owner.BattleTeamIndex);
                    else
                        targets.Add(target);

                    foreach (var t in targets)
                    {
                        if (t.IsDead()) continue;

                        // Damage is computed from Level and the shared DamageBreakdown. Its
                        // entries are then added one by one into a new breakdown, so each HitParam
                        // carries its own list. If nothing was computed, the copy's Damages stays
                        // null.
                        var dmg = CombatEquation.CalculateDamageBreakdownAfterDefenceNoOwner(t, Level, DamageBreakdown, SkillDetail, Tick);
                        var dmgClone = new DamageBreakdown(dmg.IsCritical);
                        if (dmg.Damages != null && dmg.Damages.Count > 0)
                        {
                            foreach (var d in dmg.Damages)
                            {
                                if (dmgClone.Damages == null)
                                    dmgClone.Damages = new List<DamageEntry>();

                                dmgClone.Damages.Add(d);
                            }
                        }

                        // Unlike the base class, no BloodStealPercent is set here, and the owner's
                        // first-hit, every-hit and kill hooks are not called.
                        var hitParam = new HitParam
                        {
                            IsCritical = IsCritical,
                            IsAbility = SkillDetail.Type == (int)SkillType.Ability,
                            HitFrame = Tick,
                            Attacker = Owner,
                            IsLongRange = true,
                            DamageBreakdown = dmgClone
                        };
                        if (t.CheckCanHit(hitParam, Owner))
                        {
                            t.PerformHit(hitParam);
                            // The touched collider is recorded even when the damaged fighter came
                            // from the radius query, so the checks above reject further contacts
                            // from it.
                            CanTrigger[other] = true;
                            OnProjectileHitEvent(new List<FighterEntity> { t });
                        }
                        else// 命中判定失败时仍触发投射物命中事件
                        {
                            OnProjectileHitEvent(new List<FighterEntity> { t });
                        }
                    }
                    // Penetrating projectiles keep flying: PenMinus is applied to the shared
                    // DamageBreakdown, so the next collider is damaged from the adjusted values.
                    if (IsPen)
                    {
                        DamageBreakdown.ApplyPenetration(ProDetail.PenMinus);
                        return;
                    }

                    // A non-penetrating projectile stops and is pooled at once after its hit.
                    StopProjectile();
                    ReturnToPool();
                }
                else if (other.CompareTag("Enviorment"))
                {
                    // Environment colliders under a ProjectileBlocker are ignored here, leaving
                    // the blocker's own trigger to decide about the projectile.
                    if (other.GetComponentInParent<ProjectileBlocker>() != null) return;
                    StopProjectile();
                    // The value goes to UniTask.Delay as milliseconds, so the stopped projectile
                    // waits one second before pooling.
                    ReturnToPoolAfterSeconds(1000f);
                }
            }
            else if (ProDetail != null && ProDetail.Target == (int)FighterTarget.Target.Circle && other.CompareTag("Enviorment"))
            {
                if (other.GetComponentInParent<ProjectileBlocker>() != null) return;
                
                // Circle projectiles act only when they reach the environment. Every fighter of
                // TargetTeam within Radius of the impact point is damaged, then the Hit animation
                // plays. The projectile stops, pools after one second and spawns the impact
                // animation through TriggerAoe. No hit event fires in this branch.
                foreach (var t in CombatManager.Instance.GetFighterInRange(transform, TargetTeam, ProDetail.Radius, Owner.BattleTeamIndex))
                {
                    var dmg = CombatEquation.CalculateDamageBreakdownAfterDefenceNoOwner(t, Level, DamageBreakdown, SkillDetail, Tick);
                    var dmgClone = new DamageBreakdown(dmg.IsCritical);
                    if (dmg.Damages != null && dmg.Damages.Count > 0)
                    {
                        foreach (var d in dmg.Damages)
                        {
                            if (dmgClone.Damages == null)
                                dmgClone.Damages = new List<DamageEntry>();

                            dmgClone.Damages.Add(d);
                        }
                    }

                    var hitParam = new HitParam
                    {
                        IsAbility = SkillDetail.Type == (int)SkillType.Ability,
                        IsCritical = IsCritical,
                        HitFrame = Tick,
                        Attacker = Owner,
                        IsLongRange = true,
                        DamageBreakdown = dmgClone
                    };
                    if (t.CheckCanHit(hitParam, Owner))
                    {
                        t.PerformHit(hitParam);
                        // The key is the environment collider, not the fighter, so this branch
                        // leaves a single entry however many fighters were hit.
                        CanTrigger[other] = true;
                    }
                }
                _animator?.SetTrigger("Hit");
                StopProjectile();
                ReturnToPoolAfterSeconds(1000f);
                TriggerAoe();
            }
        }
    }

    /// <summary>
    /// Turns the custom damage and knockback overrides off before the base reset, so a reused
    /// pooled instance starts without them.
    /// </summary>
    public override void ClearReferences()
    {
        base.ClearReferences();
        CustomDamage = 0f;
        UseCustomDamage = false;
        CustomKnockBackDirection = Vector2.zero;
        UseCustomKnockBackDirection = false;
    }

    /// <summary>
    /// Plays animation 3 for the owner at the projectile's current position, always flipped and at
    /// unit scale.
    /// </summary>
    private void TriggerAoe()
    {
        float orgSacle = 1f;
        var flip = true;
        AnimationManager.Instance.CastAnimation(3, Owner, gameObject.transform.position, flip, orgSacle);
    }

    /// <summary>
    /// References are cleared before the instance is handed to ProjectileManager under its
    /// ProjectileType, so the pool receives it disabled and without owner or skill data.
    /// </summary>
    public override void ReturnToPool()
    {
        GetComponent<ProjectileEntity>().enabled = true;
        enabled = false;
        ClearReferences();
        ProjectileManager.Instance.ReturnProjectile(this, ProjectileType);
    }
}

/// <summary>
/// 抛物线投射物实体（继承自 ProjectileEntity）
/// </summary>
public class ParabolaProjectileEntity : ProjectileEntity
{
    // 落点纵向偏移，回池时重置为 -0.2f
    private float _yOffset = -0.2f;

    // ==================== 抛物线参数 ====================
    private Vector3 _parabolaTargetPos;

    /// <summary>
    /// Arc parameters captured by SetParabolaTarget; the start time is a Time.time value, so flight
    /// time follows scaled game time.
    /// </summary>
    private float _parabolaHeight;
    private float _parabolaDuration;
    private Vector3 _parabolaStartPos;
    private float _parabolaStartTime;
    /// <summary>
    /// While true, FixedUpdate drives the position from the arc values and skips the base
    /// straight-line range and timer checks.
    /// </summary>
    private bool _isParabolaActive = false;

    /// <summary>
    /// 设置落点的纵向偏移
    /// </summary>
    public void SetYOffset(float offset) => _yOffset = offset;

    /// <summary>
    /// 给抛物线专用的赋值接口
    /// 外部游戏逻辑调用此方法来"发射"子弹，赋予它三维飞行轨迹
    /// </summary>
    /// <param name="targetPos">目标落点</param>
    /// <param name="height">抛物线最高点高度</param>
    /// <param name="duration">飞行总持续时间</param>
    public override void SetParabolaTarget(Vector3 targetPos, float height, float duration)
    {
        // 落点叠加纵向偏移
        _parabolaTargetPos = targetPos + new Vector3(0f, _yOffset, 0f);
        _parabolaHeight = height;
        _parabolaDuration = duration;
        // Start point and time come from the current transform and clock, so the projectile must
        // already sit at its launch point when this is called.
        _parabolaStartPos = transform.position;
        _parabolaStartTime = Time.time;
        _isParabolaActive = true;

        // 禁用刚体接管轨迹运动
        if (_rb != null)
        {
            // Turning simulation off stops physics from moving the body, which lets the arc code
            // set the position directly; OnEnable turns it back on for the next use.
            _rb.velocity = Vector2.zero;
            _rb.simulated = false;
        }
    }

    // ==================== 物理步进 ====================
    protected override void FixedUpdate()
    {
        // 抛物线飞行中走独立的抛物线更新逻辑
        if (_isParabolaActive)
        {
            UpdateParabola();
        }
        else
        {
            base.FixedUpdate(); // 其他弹药沿用父类的直线轨迹
        }
    }

    private void UpdateParabola()
    {
        // 已飞行时间占总时长的比例
        float elapsedTime = Time.time - _parabolaStartTime;
        // Progress runs from 0 at launch to 1 once the duration has passed; Clamp01 pins it at 1
        // when a step lands past the end.
        float progress = Mathf.Clamp01(elapsedTime / _parabolaDuration);

        Vector3 start = _parabolaStartPos;
        Vector3 end = _parabolaTargetPos;

        // X, Z 轴进行数学线性插值
        float newX = Mathf.Lerp(start.x, end.x, progress);
        float newZ = Mathf.Lerp(start.z, end.z, progress);
        float baseY = Mathf.Lerp(start.y, end.y, progress);

        // 抛物线弧高
        float arcY = -4f * _parabolaHeight * (progress - 0.5f) * (progress - 0.5f) + _parabolaHeight;

        // The arc term is zero at both ends and equals the height at the midpoint. With height 2,
        // progress 0.25 gives -4·2·0.0625+2 = 1.5, and progress 0.5 gives 2. It is added on top of
        // the straight-line Y between start and landing point.
        float finalY = baseY + arcY;

        // 生效位置
        transform.position = new Vector3(newX, finalY, newZ);

        // 飞行结束
        if (progress >= 1f)
        {
            // Clearing the flag before OnHitGround keeps a later environment contact from landing
            // it a second time. ReturnToPoolAfterSeconds waits 500 ms, and this class's
            // ReturnToPool then waits another second.
            _isParabolaActive = false;
            OnHitGround();
            ReturnToPoolAfterSeconds(500f);
        }
    }

    /// <summary>
    /// Fighter contacts are ignored entirely; damage comes only from OnHitGround.
    /// </summary>
    protected override void OnTriggerEnter2D(Collider2D other)
    {
        // 只处理落地判定
        if (other.CompareTag("Enviorment"))
        {
            if (other.GetComponentInParent<ProjectileBlocker>() != null) return;
            // Only the first landing counts: once the arc has ended, whether by time or by
            // contact, further environment contacts do nothing.
            if (!_isParabolaActive) return;
            _isParabolaActive = false;
            StopProjectile();
            OnHitGround();
            ReturnToPoolAfterSeconds(500f);
        }
    }

    /// <summary>
    /// 落地时的后置逻辑：对范围内目标造成伤害
    /// </summary>
    private void OnHitGround()
    {
        _animator?.SetTrigger("Hit");

        // With no ProDetail or a Radius of 0, landing deals no damage and fires no hit event.
        if (ProDetail != null && ProDetail.Radius != 0f)
        {
            var targets = CombatManager.Instance.GetFighterInRange(transform, TargetTeam, ProDetail.Radius, Owner.BattleTeamIndex);
            foreach (var t in targets)
            {
                if (!t.IsDead())
                {
                    // Unlike BattleSkillProjectile, damage here is computed from the owner's
                    // stats.
                    var dmg = CombatEquation.CalculateDamageBreakdownAfterDefence(t, Owner, DamageBreakdown, SkillDetail, Tick, false);
                    // 复制伤害明细
                    var dmgClone = new DamageBreakdown(dmg.IsCritical);
                    if (dmg.Damages != null && dmg.Damages.Count > 0)
                    {
                        foreach (var d in dmg.Damages)
                        {
                            if (dmgClone.Damages == null)
                                dmgClone.Damages = new List<DamageEntry>();

                            dmgClone.Damages.Add(d);
                        }
                    }

                    var hitParam = new HitParam
                    {
                        DamageBreakdown = dmgClone,
                        IsCritical = IsCritical,
                        IsAbility = SkillDetail?.Type == (int)SkillType.Ability,
                        HitFrame = Tick,
                        Attacker = Owner,
                        IsLongRange = true
                    };
                    if (t.CheckCanHit(hitParam, Owner))
                    {
                        t.PerformHit(hitParam);
                        // This class never increments Tick, so while it is 0, every target hit on
                        // landing triggers the owner's first-hit hook.
                        if (Tick == 0 && Owner != null)
                        {
                            Owner.OnSkillFirstHitEnemy(t, IsAbility, Tick, hitParam);
                        }

                        // 技能每次命中时调用此方法
                        if (Owner != null)
                        {
                            Owner.OnSkillEveryHit(t, IsAbility, IsCritical, Tick, hitParam);
                        }

                        // 检查敌人是否死亡
                        if (t.Health <= 0 && Owner != null)
                        {
                            Owner.OnKillEnemy();
                        }
                    }
                }
            }
            // The whole range list is passed to the hit event, including dead fighters and
            // fighters whose hit was rejected.
            OnProjectileHitEvent(targets);
        }
    }

    /// <summary>
    /// Resets the arc state and restores the default -0.2 landing offset, so a SetYOffset from an
    /// earlier use does not carry over.
    /// </summary>
    public override void ClearReferences()
    {
        base.ClearReferences();
        _isParabolaActive = false;
        _parabolaTargetPos = Vector3.zero;
        _parabolaHeight = 0f;
        _parabolaDuration = 0f;
        _yOffset = -0.2f;
    }

    // 技能抛物线投射物击中碎裂
    protected override void OnProjectileHitEvent(List<FighterEntity> targets)
    {
        base.OnProjectileHitEvent(targets);

        // Sets Hit again after the base handlers; OnHitGround has already set the same trigger
        // once.
        _animator?.SetTrigger("Hit");
    }

    /// <summary>
    /// Returns the instance to ProjectileManager one second later through a coroutine and does not
    /// call ClearReferences. When the object is inactive or the component is disabled, no coroutine
    /// can start, so nothing happens.
    /// </summary>
    public override void ReturnToPool()
    {
        if (isActiveAndEnabled)
            StartCoroutine(CoroutineHelper.ExecuteAfterTime(() =>
                ProjectileManager.Instance.ReturnProjectile(this, ProjectileType), 1f));
    }
}
