/*
 * A FighterEntity used as a stationary, invincible turret that a caller places and drives by
 * calling UpdateTurret each tick. SetupTurret resets the pooled instance, copies team, level,
 * battle index, target and stats from the owning fighter, and reads the attack skill, range and
 * lifetime from the turret config. Each update ends the turret when its lifetime passes or its
 * owner dies; otherwise it attacks the nearest living enemy in range once the cooldown allows.
 * Death goes through PerformDead, and HideRendererAfterDelay, when run, hides the turret after one
 * second and returns it to SpawnFighterManager's pool.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 炮台实体（FighterEntity 子类）
/// 复用 FighterEntity 的攻击动画循环、贴图切换、投射物发射
/// 通过 SetupTurret 从炮台配置读取固定属性
/// 生存时长结束后回收对象池
/// </summary>
public class TurretEntity : FighterEntity
{
    #region 炮台属性
    private int _attackSkillId;
    private float _lifetime;
    /// <summary>
    /// Accumulated from UpdateTurret's deltaTime and compared with _lifetime, so both use the
    /// caller's time unit.
    /// </summary>
    private float _elapsedTime;
    public float TurretAttackRange { get; private set; }
    public int TurretTypeIndex { get; private set; }

    public FighterEntity Owner { get; private set; }
    #endregion

    #region 初始化
    /// <summary>
    /// 设置炮台属性
    /// </summary>
    public void SetupTurret(int turretTypeId, FighterEntity owner, bool attackOnce)
    {
        // The reset runs first so that the values set afterwards are not wiped.
        ResetCharacter();
        TurretTypeIndex = turretTypeId;
        Owner = owner;
        Team = owner.Team;
        Level = owner.Level;
        BattleTeamIndex = owner.BattleTeamIndex;
        LockedTarget = owner.LockedTarget;
        LifeCount = 0;
        Stage = State.Idle;

        // Without a target inherited from the owner, CombatManager is asked to pick one.
        if (LockedTarget == null)
        {
            CombatManager.Instance.EnsureLockedTarget(this);
        }

        var tbAttr = LubanManager.Instance.GetTurretDetail(turretTypeId);

        _attackSkillId = tbAttr.AttSkill;
        TurretAttackRange = tbAttr.AttackRange;
        _lifetime = tbAttr.LifeTime;
        _elapsedTime = 0f;
        BaseStat = owner.CurStat;

        // 攻击动作取自炮台配置，炮台没有技能动作
        BaseStat.AttackAction = tbAttr.AttSkill;
        BaseStat.AbilityAction = 0;
        FaceNearestEnemy(false);

        // Turrets cannot be damaged and do not move.
        IsInvincible = true;
        CanMove = false;
        ResetStat();
        gameObject.SetActive(true);
        _attackOnce = attackOnce;

        // With attackOnce, the cooldown is zeroed so the first attack can start at once; after
        // that, OnResetCoolDown sets a cooldown of 999999.
        if(attackOnce)
        {
            AttackCoolDown = 0f;
        }
    }
    #endregion

    #region 重置
    /// <summary>
    /// 重置炮台状态，确保从对象池取出时处于干净初始态
    /// </summary>
    public override void ResetCharacter()
    {
        Stage = State.Idle;
        // Clearing the flag lets a reused turret die and return to the pool again.
        _isReturningToPool = false;
        IsInvincible = false;
        _attackTickCount = 0;
        _abilityTickCount = 0;
        LifeCount = 0;
        PassiveSkills.Clear();
        _minions.Clear();

        if (_shadowTran != null)
        {
            _shadowTran.gameObject.SetActive(true);
        }

        _tempStatEffects.Clear();
        _permanentBoosts.Clear();
        _buffBoosts.Clear();
        // Stat modifiers are cleared and the cached current stats are marked stale.
        _isCurStatCacheDirty = true;

        if (_lifeCountResurrectCoroutine != null)
        {
            StopCoroutine(_lifeCountResurrectCoroutine);
            _lifeCountResurrectCoroutine = null;
        }

        PerformTransfigure(BaseStat.AttackAction, BaseStat.AbilityAction, null, true);
        _curAttackAudio = _attackAudioInputs;
        _curAbilityAudio = _abilityAudioInputs;
        IsClosingGap = false;
        _animHit?.Reset();

        // Kills any transform tweens left from the previous use before restoring unit scale.
        transform.DOKill();
        transform.localScale = Vector3.one;

        if (_modelTran != null)
        {
            _modelTran.localScale = Vector3.one;
        }

        CancelHideRendererTimer();
    }
    #endregion

    #region 更新
    public void UpdateTurret(float deltaTime)
    {
        _elapsedTime += deltaTime;

        // ① 生存时长到期
        if (_elapsedTime >= _lifetime)
        {
            PerformDead();
            return;
        }

        // ② 所属角色死亡
        if (Owner != null && Owner.IsDead())
        {
            PerformDead();
            return;
        }

        // ③ 播放攻击
        if (Stage == State.Idle || Stage == State.Attack)
        {
            // Targets are searched only when an attack is ready; with none in range the turret
            // goes idle.
            if (ReadyToAttack())
            {
                var target = GetTargetInRange();
                if (target != null)
                {
                    LockedTarget = target;
                    PerformAttack();
                }
                else
                {
                    OnIdle();
                }
            }
            else
            {
                OnAttackCoolDown();
            }
        }
    }

    /// <summary>
    /// 炮台简化版：延迟1秒后隐藏渲染器，然后回池
    /// </summary>
    protected override IEnumerator HideRendererAfterDelay()
    {
        yield return new WaitForSeconds(1f);
        if (_rend != null)
        {
            _rend.enabled = false;
        }
        _hideRendererCoroutine = null;
        ReturnToPool();
    }
    #endregion

    #region 目标查找 & 攻击表现
    /// <summary>
    /// 查找攻击范围内离炮台最近的存活敌人
    /// </summary>
    public FighterEntity GetTargetInRange()
    {
        var cm = CombatManager.Instance;
        var targets = cm.GetFighterInRange(transform, Team == TeamSide.Left ? TeamSide.Right : TeamSide.Left, TurretAttackRange, BattleTeamIndex);

        FighterEntity closest = null;
        float closestDist = float.MaxValue;
        foreach (var t in targets)
        {
            if (t.IsDead()) continue;
            float dist = Vector3.Distance(transform.position, t.transform.position);
            // Only a strictly shorter distance replaces the current pick, so ties keep the first
            // fighter returned; an empty or all-dead list yields null.
            if (dist < closestDist)
            {
                closestDist = dist;
                closest = t;
            }
        }
        return closest;
    }

    public override void OnAttackHit()
    {
        _animator.ResetTrigger("Attack");

        if (_curAttackAudio.CastType == SkillAudioCastType.SkillHit)
        {
            _currentAttackAudioKey = this;
            AudioManager.Instance.PlaySkillAudio(_curAttackAudio.AudioInputs, BattleTeamIndex, _currentAttackAudioKey);
        }

        // Each hit event executes the turret's attack skill. Mana, cooldown and attack state are
        // updated only on the first hit of an attack, counted by _attackTickCount.
        SkillCastManager.Instance.ExecuteSkill(this, _attackDetail);

        if (_attackTickCount == 0)
        {
            OnAddMana(true);
            OnResetCoolDown();
            _attackState = AttackState.AttackHit;
        }
        _attackTickCount++;
    }
    #endregion

    #region 攻速与冷却
    private bool _attackOnce;
    protected override void OnResetCoolDown()
    {
        // 按当前攻速计算冷却并带少量随机浮动；只攻击一次时冷却极长
        float cooldownDuration = _attackOnce ? 999999 : 1f / CurStat.AttackSpeed + Random.Range(-0.1f, 0.1f);
        // A cooldown that is still running can only be shortened, never extended. Example:
        // AttackSpeed 2 gives 0.5 ± 0.1 s, and with 0.3 s still pending, 0.3 s is kept.
        if(AttackCoolDown > 0f)
        {
            AttackCoolDown = System.Math.Min(AttackCoolDown, cooldownDuration);
        }
        else
        {
            AttackCoolDown = cooldownDuration;
        }
    }
    #endregion


    private bool _isReturningToPool;
    /// <summary>
    /// Removes the turret from CombatManager's list for its battle team, deactivates it, and hands
    /// it to the pool under its type index.
    /// </summary>
    public void ReturnToPool()
    {
        _isReturningToPool = true;
        CombatManager.Instance.RemoveTurret(this, BattleTeamIndex);
        gameObject.SetActive(false);
        SpawnFighterManager.Instance.ReturnTurretToPool(gameObject, TurretTypeIndex);
    }

    public override void PerformDead()
    {
        // Once the turret is dead or already returning, a second death from lifetime, owner death
        // or any other caller is ignored.
        if (Stage == State.Dead || _isReturningToPool)
        {
            return;
        }
        _isReturningToPool = true;
        base.PerformDead();
    }
}
