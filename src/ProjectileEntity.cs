/*
 * A base pooled projectile whose launch velocity is not set in this class. Reset records the
 * launch point and derives range or lifetime from SkillEffect parameters, and FixedUpdate removes
 * the projectile once it has travelled past _maxDistance or its timer runs out. OnTriggerEnter2D
 * handles hits by ProDetail.Target: targets 1 and 2 damage the touched fighter or everyone within
 * Radius, then penetrate or stop; target 3 damages the area where it meets the environment.
 * OnProjectileHitEvent then applies on-hit buffs, knockback and a follow-up skill. StopProjectile,
 * ReturnToPool and ClearReferences return the instance to ProjectileManager ready for reuse.
 */
using System.Collections.Generic;
using cfg.Fighter;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

public class ProjectileEntity : MonoBehaviour
{
    public TeamSide TargetTeam;
    private FighterEntity _owner;
    public ProjectileType ProjectileType = ProjectileType.WoodenArrow;
    public int ShowTeam;
    public SkillDetail SkillDetail;
    public ProjectileDetail ProDetail;
    public bool IsAbility;
    public bool IsPen = false;
    public bool IsCritical;
    public SkillEffect SkillEffect;
    /// <summary>
    /// Passed as HitFrame and to the damage calculation; 0 marks the first hit, which fires the
    /// owner's first-hit hook.
    /// </summary>
    public int Tick = 0;
    public float BloodStealPercent;
    /// <summary>
    /// Reset reads element 0 whenever SkillEffect has a Speed parameter, so it must hold at least
    /// one fighter then.
    /// </summary>
    public List<FighterEntity> TargetRef = null;
    public int HitSkillId = 0;
    public FighterEntity curTarget = null;
    /// <summary>
    /// When hasTarget is set, only curTarget's object can be hit and a null curTarget blocks every
    /// hit; StopProjectile clears both.
    /// </summary>
    public bool hasTarget = false;

    /// <summary>
    /// Setting the owner rescales the visual model at once to that owner's ProjectileVisualScale.
    /// </summary>
    public FighterEntity Owner
    {
        get => _owner;
        set
        {
            _owner = value;
            ApplyOwnerProjectileVisualScale();
        }
    }

    /// <summary>
    /// Colliders this projectile has already damaged. For non-penetrating projectiles, the entry
    /// count also ends all further hits. It is cleared on enable and in ClearReferences.
    /// </summary>
    protected Dictionary<Collider2D, bool> CanTrigger = new();
    public DamageBreakdown DamageBreakdown { get; set; }

    [SerializeField] private GameObject _model;
    protected Rigidbody2D _rb;
    protected Animator _animator;

    protected Vector3 _initialPosition;
    /// <summary>
    /// Range in world units from _initialPosition: 30 by default, replaced by MaxDistance/100 in
    /// Reset.
    /// </summary>
    protected float _maxDistance = 30f;
    protected float _timer;
    /// <summary>
    /// Lifetime in seconds; -1 turns the timer off.
    /// </summary>
    protected float _duration = -1;
    protected float _traveledDistance;
    private Vector3 _baseModelScale = Vector3.one;
    /// <summary>
    /// The model's scale is captured on the first scaling and used as the base for every owner
    /// scale and for the reset.
    /// </summary>
    private bool _hasBaseModelScale;

    /// <summary>
    /// Does nothing here; ParabolaProjectileEntity overrides it to start its arc.
    /// </summary>
    public virtual void SetParabolaTarget(Vector3 targetPos, float height, float duration)
    {
    }

    private void Awake()
    {
        if (_rb == null)
        {
            // OnEnable, FixedUpdate and StopProjectile use _rb without a null check, so a
            // Rigidbody2D must be on the same object.
            TryGetComponent<Rigidbody2D>(out _rb);
        }
    }

    protected virtual void Start() => _animator = transform.GetComponentInChildren<Animator>();

    /// <summary>
    /// Must run after the projectile is placed and after Owner and SkillEffect are set, since it
    /// stores the current position as the launch point.
    /// </summary>
    public void Reset()
    {
        _initialPosition = transform.position;
        ApplyOwnerProjectileVisualScale();

        // Override max distance if there's ProjectileMaxDistance
        if (SkillEffect != null)
        {
            if (SkillEffect.Param.TryGetValue("MaxDistance", out var maxDistance))
            {
                // Parameters are in hundredths: MaxDistance 1500 gives 15 units.
                _maxDistance = maxDistance / 100f;
            }

            if (SkillEffect.Param.TryGetValue("Speed", out var speed))
            {
                var perviousFrameBuff = SkillEffect.Param.GetValueOrDefault("Distance", 0);
                var target = TargetRef[0].transform.position;
                var mirageDistancePosX = target.x +
                                         (Owner.GetCharacterFacing() ? perviousFrameBuff / 100f : -perviousFrameBuff / 100f);
                mirageDistancePosX = Mathf.Clamp(mirageDistancePosX, -10.0f, 10f);
                // Lifetime is the time to cover the distance from the owner to a point
                // Distance/100 past the first target along the owner's facing, with x clamped to
                // -10..10. Example: target x 3, Distance 200 and facing true give x 5. With the
                // owner at x 1 and Speed 500 (5 units/s), that is 4/5 = 0.8 s.
                _duration = Mathf.Abs(mirageDistancePosX - Owner.transform.position.x) / (speed / 100f);
            }
        }
    }

    protected void OnEnable()
    {
        // A projectile enabled without skill effect, detail or owner is reset to defaults; a
        // configured one keeps the fields set before it was enabled.
        if (SkillEffect == null && ProDetail == null && _owner == null) ClearReferences();
        CanTrigger.Clear();
        // Turns simulation back on after StopProjectile, so the range and timer checks run again.
        _rb.simulated = true;
        _traveledDistance = 0;
        _timer = 0f;
    }

    protected virtual void FixedUpdate()
    {
        if (_rb.simulated)
        {
            _traveledDistance = Vector3.Distance(_initialPosition, transform.position);

            if (_traveledDistance >= _maxDistance)
            {
                RemoveProjectile();
            }
        }

        if (_duration == -1 || !_rb.simulated)
        {
            return;
        }

        if (_timer < _duration)
        {
            // Time.deltaTime inside FixedUpdate returns the fixed step, so the timer advances by
            // one physics step per call.
            _timer += Time.deltaTime;
        }
        else
        {
            _timer = 0f;
            RemoveProjectile();
        }
    }

    protected virtual void OnTriggerEnter2D(Collider2D other)
    {
        // Projectiles without SkillDetail ignore all contacts.
        if (SkillDetail == null) return;
        if (hasTarget)
        {
            if (curTarget == null) return;
            if (curTarget != null && other.gameObject != curTarget.gameObject)
                return;
        }

        if (ProDetail != null)
        {
            if (ProDetail.Target == 1 || ProDetail.Target == 2)
            {
                // Only the first recorded hit counts unless IsPen is set; a penetrating projectile
                // still skips colliders it has hit before.
                if (!IsPen && CanTrigger.Count >= 1) return;
                if (CanTrigger.TryGetValue(other, out var triggeredEnemy) && triggeredEnemy) return;
                if (other.TryGetComponent(out FighterEntity fighterEntity) && IsTarget(fighterEntity))
                {
                    if (fighterEntity.IsDead()) return;
                    // PC: ProjectileMono Trigger And Hit Target With Damage
                    var fighterInRange = new List<FighterEntity>();
                    // A non-zero Radius spreads the hit to every fighter of TargetTeam near the
                    // projectile; Owner must be set, since its BattleTeamIndex scopes the query.
                    if (ProDetail.Radius != 0)
                    {
                        fighterInRange = CombatManager.Instance.GetFighterInRange(transform, TargetTeam, ProDetail.Radius, Owner.BattleTeamIndex);
                    }
                    else
                    {
                        fighterInRange.Add(fighterEntity);
                    }

                    foreach (var target in fighterInRange)
                    {
                        if (!target.IsDead())
                        {
                            // The computed entries are copied into a new breakdown so each
                            // HitParam carries its own list; Damages stays null if nothing was
                            // computed.
                            var damageBreakdown = CombatEquation.CalculateDamageBreakdownAfterDefence(target,Owner, DamageBreakdown, SkillDetail, Tick);
                            var hitBreakdown = new DamageBreakdown(damageBreakdown.IsCritical);
                            if (damageBreakdown.Damages != null && damageBreakdown.Damages.Count > 0)
                            {
                                foreach (var entry in damageBreakdown.Damages)
                                {
                                    if (hitBreakdown.Damages == null)
                                    {
                                        hitBreakdown.Damages = new List<DamageEntry>();
                                    }

                                    hitBreakdown.Damages.Add(entry);
                                }
                            }

                            var hitParam = new HitParam()
                            {
                                DamageBreakdown = hitBreakdown,
                                IsCritical = IsCritical,
                                IsAbility = SkillDetail.Type == (int)SkillType.Ability,
                                HitFrame = Tick,
                                Attacker = Owner,
                                IsLongRange = true,
                                BloodStealPercent = BloodStealPercent,
                            };

                            // A rejected hit still fires the hit event for that target but is not
                            // recorded in CanTrigger.
                            if (!target.CheckCanHit(hitParam, Owner))
                            {
                                OnProjectileHitEvent(new List<FighterEntity> { target });
                                continue;
                            }

                            target.PerformHit(hitParam);
                            // In this branch Tick goes from 0 to 1 on the first successful hit and
                            // then stays at 1, so later splash or penetration hits report Tick 1.
                            if (Tick == 0)
                            {
                                Owner.OnSkillFirstHitEnemy(target, IsAbility, Tick, hitParam);
                                Tick++;
                            }

                            Owner.OnSkillEveryHit(target, IsAbility, IsCritical, Tick, hitParam);
                            if (target.Health <= 0)
                            {
                                Owner.OnKillEnemy();
                            }

                            // The touched collider is recorded even when the damaged fighter came
                            // from the radius query.
                            CanTrigger[other] = true;
                            OnProjectileHitEvent(new List<FighterEntity>() { target });
                        }
                    }

                    if (IsPen)
                    {
                        // PenMinus is applied to the shared DamageBreakdown, so the next collider
                        // is damaged from the adjusted values while the projectile keeps flying.
                        DamageBreakdown.ApplyPenetration(ProDetail.PenMinus);
                    }
                    else
                    {
                        StopProjectile();
                        ReturnToPool();
                    }
                }
                else if (other.CompareTag("Enviorment"))
                {
                    StopProjectile();
                    // The delay is in milliseconds, so the stopped projectile pools after one
                    // second; an environment contact in this branch deals no damage.
                    ReturnToPoolAfterSeconds(1000).Forget();
                }
            }
            else if (ProDetail.Target == 3)
            {
                // Target 3 reacts only to environment contacts and ignores fighters it passes
                // through.
                if (other.CompareTag("Enviorment"))
                {
                    // PC: ProjectileMonoOvr Trigger And Hit Target With Damage
                    var fighterInRange = CombatManager.Instance.GetFighterInRange(transform, TargetTeam,
                        ProDetail.Radius, Owner.BattleTeamIndex);

                    foreach (var target in fighterInRange)
                    {
                        var damageBreakdown = CombatEquation.CalculateDamageBreakdownAfterDefence(target, Owner,  DamageBreakdown, SkillDetail, Tick);
                        var hitBreakdown = new DamageBreakdown(damageBreakdown.IsCritical);
                        if (damageBreakdown.Damages != null && damageBreakdown.Damages.Count > 0)
                        {
                            foreach (var entry in damageBreakdown.Damages)
                            {
                                if (hitBreakdown.Damages == null)
                                {
                                    hitBreakdown.Damages = new List<DamageEntry>();
                                }

                                hitBreakdown.Damages.Add(entry);
                            }
                        }

                        var hitParam = new HitParam()
                        {
                            IsAbility = SkillDetail.Type == (int)SkillType.Ability,
                            DamageBreakdown = hitBreakdown,
                            IsCritical = IsCritical,
                            HitFrame = Tick,
                            Attacker = Owner,
                            IsLongRange = true,
                            BloodStealPercent = BloodStealPercent,
                        };

                        if (target.CheckCanHit(hitParam, Owner))
                        {
                            target.PerformHit(hitParam);
                            if (Tick == 0 && Owner)
                                Owner.OnSkillFirstHitEnemy(target, IsAbility, Tick, hitParam);
                            if (Owner)
                                Owner.OnSkillEveryHit(target, IsAbility, IsCritical, Tick, hitParam);
                            if (target.Health <= 0 && Owner)
                            {
                                Owner.OnKillEnemy();
                            }

                            CanTrigger[other] = true;
                            // Here Tick rises after every successful hit: three fighters hit
                            // receive Tick 0, 1 and 2, and only the first triggers the first-hit
                            // hook.
                            Tick++;
                        }
                    }

                    _animator?.SetTrigger("Hit");
                    StopProjectile();
                    ReturnToPoolAfterSeconds(1000).Forget();
                    // The full range list goes to the hit event, whether or not each fighter was
                    // actually hit.
                    OnProjectileHitEvent(fighterInRange);
                }
            }
        }
    }

    protected virtual void OnProjectileHitEvent(List<FighterEntity> targets)
    {
        // Parameter values are stored in hundredths and divided by 100 where they are used.
        if (SkillEffect == null || SkillEffect.Param == null) return;

        if (SkillEffect.Param.ContainsKey("OnHitBuff1"))
        {
            foreach (var target in targets)
            {
                BuffManager.HandleHitBuff(SkillEffect, Owner, target);
            }
        }

        if (SkillEffect.Param.TryGetValue("OnHitKnockForce", out var knockForce))
        {
            // A missing stun or duration key leaves 0. A positive OnHitKnockStun applies Stun for
            // that many hundredths of a second and takes precedence; otherwise a positive
            // OnHitKnockDuration applies Vulnerable. Example: OnHitKnockStun 150 gives a 1.5 s
            // stun and no Vulnerable.
            SkillEffect.Param.TryGetValue("OnHitKnockStun", out var knockStun);
            SkillEffect.Param.TryGetValue("OnHitKnockDuration", out var knockDuration);
            foreach (var target in targets)
            {
                if (target == null || target.IsDead()) continue;
                target.OnKnockBack(knockForce / 100f, Owner.transform, Owner.KnockBackDirection, true);
                if (knockStun > 0)
                {
                    var stun = LubanManager.Instance.GetBuffDetail((int)BuffName.Stun);
                    BuffManager.Instance.AddBuff(target, Owner, stun, knockStun / 100f);
                }
                else if (knockDuration > 0)
                {
                    var vulnerable = LubanManager.Instance.GetBuffDetail((int)BuffName.Vulnerable);
                    BuffManager.Instance.AddBuff(target, Owner, vulnerable, knockDuration / 100f);
                }
            }
        }

        if (SkillEffect.Param.TryGetValue("OnProjCastSkill", out var castSkillId))
        {
            // Target 3 projectiles cast the follow-up skill at their own position with no target
            // list; all others pass the hit targets and no position.
            if (ProDetail.Target == 3)
            {
                SkillCastManager.Instance.ExecuteSkill(Owner, LubanManager.Instance.GetSkillDetail(castSkillId), 0, true, null,
                    this.transform.position, Owner.CurrentSkillToken);
            }
            else
            {
                SkillCastManager.Instance.ExecuteSkill(Owner, LubanManager.Instance.GetSkillDetail(castSkillId), 0, true, targets,
                    default(Vector3), Owner.CurrentSkillToken);
            }
        }
    }

    /// <summary>
    /// Only the team is compared; dead state and battle team index are checked by the callers.
    /// </summary>
    protected bool IsTarget(FighterEntity target) => target.Team == TargetTeam;

    /// <summary>
    /// Hands the instance to the manager first and clears its references afterwards.
    /// </summary>
    public virtual void ReturnToPool()
    {
        ProjectileManager.Instance.ReturnProjectile(this, ProjectileType);
        ClearReferences();
    }

    public void ApplyOwnerProjectileVisualScale()
    {
        var visualModel = GetVisualModelTransform();
        if (visualModel == null) return;

        if (!_hasBaseModelScale)
        {
            _baseModelScale = visualModel.localScale;
            _hasBaseModelScale = true;
        }

        // Example: a base scale of (1,1,1) and an owner ProjectileVisualScale of 1.5 give 1.5; no
        // owner, or a scale of 0 or less, leaves the base scale.
        var visualScale = _owner != null ? _owner.ProjectileVisualScale : 1f;
        if (visualScale <= 0f) visualScale = 1f;

        visualModel.localScale = _baseModelScale * visualScale;
    }

    private Transform GetVisualModelTransform()
    {
        if (_model != null)
        {
            return _model.transform;
        }

        // Falls back to a child named Model; with neither, scaling is skipped.
        return transform.Find("Model");
    }

    /// <summary>
    /// Restores the model's base scale and resets owner, targeting, skill data, flags, Tick,
    /// damage, hit record, duration and range. TargetTeam, ProjectileType, TargetRef and HitSkillId
    /// keep their values.
    /// </summary>
    public virtual void ClearReferences()
    {
        var visualModel = GetVisualModelTransform();
        if (visualModel != null && _hasBaseModelScale)
        {
            visualModel.localScale = _baseModelScale;
        }

        _owner = null;
        ShowTeam = -1;
        curTarget = null;
        hasTarget = false;
        SkillDetail = null;
        ProDetail = null;
        SkillEffect = null;
        IsAbility = false;
        IsPen = false;
        IsCritical = false;
        Tick = 0;
        BloodStealPercent = 0f;
        DamageBreakdown = default;
        CanTrigger?.Clear();
        _duration = -1;
        _maxDistance = 30f;
    }

    /// <summary>
    /// The value goes to UniTask.Delay as milliseconds, so 1000 waits one second; Unity's null
    /// check skips an object destroyed during the wait.
    /// </summary>
    protected async UniTask ReturnToPoolAfterSeconds(float delayDuration)
    {
        await UniTask.Delay((int)delayDuration);
        if (this != null) ReturnToPool();
    }

    /// <summary>
    /// Called when the range or the lifetime runs out.
    /// </summary>
    protected virtual void RemoveProjectile()
    {
        StopProjectile();
        ReturnToPool();
    }

    /// <summary>
    /// With simulation off, FixedUpdate's range and timer checks stop, and clearing the target
    /// removes the homing restriction on later contacts.
    /// </summary>
    protected void StopProjectile()
    {
        _rb.velocity = Vector2.zero;
        _rb.simulated = false;
        hasTarget = false;
        curTarget = null;
    }
}
