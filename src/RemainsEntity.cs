/*
 * Implements a stationary, invincible fighter left on the field by a skill. It waits to be
 * triggered, can cast a skill on an interval, and returns itself to an effect pool when its time
 * runs out. Initialize prepares a pooled instance from its owner and registers it in a static list
 * of active remains. Outside code must call UpdateRemains every frame, and TriggerByTag and
 * ForceEndAll reach instances through that list. Trigger casts the main skill once and starts a
 * short disappear countdown, while a static set of marked targets, shared by all remains, stops a
 * fighter being hit twice when repeats are off.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using cfg.Fighter;
using DG.Tweening;

public class RemainsEntity : FighterEntity
{
    /// <summary>
    /// Initialize adds an instance; ReturnToPool and OnDestroy remove it. Initialize removes before
    /// adding, so each instance appears at most once.
    /// </summary>
    private static readonly List<RemainsEntity> _activeRemains = new List<RemainsEntity>();
    /// <summary>
    /// Shared by every instance, not kept per instance. Only ClearMarkedTargets empties it.
    /// </summary>
    private static readonly HashSet<FighterEntity> _markedTargets = new HashSet<FighterEntity>();

    private Animator _remainsAnimator;

    private float _remainingTime;
    private int _intervalSkillId;
    private float _intervalTimer;
    private bool _active;
    /// <summary>
    /// -1 means no time limit for _duration, and off for _interval and _disappearTimer.
    /// ResetRemainsState restores these values.
    /// </summary>
    private float _duration = -1f;
    private float _interval = -1f;
    private float _disappearDelay = 2f;
    private float _disappearTimer = -1f;
    private bool _isRecycled;

    public int Tag { get; private set; }
    public FighterEntity Owner { get; private set; }
    public SkillDetail SkillDetail { get; private set; }
    public SkillEffect SkillEffect { get; private set; }
    public int EffectId { get; private set; }

    public static int ActiveRemainsCount => _activeRemains.Count;

    /// <summary>
    /// Returns a new list, so callers can trigger or recycle the entries without altering the list
    /// they loop over. Unity's null check also drops destroyed objects.
    /// </summary>
    public static List<RemainsEntity> GetActiveByTag(int tagId)
    {
        var result = new List<RemainsEntity>();
        foreach (var remains in _activeRemains)
        {
            if (remains != null && remains.Tag == tagId)
            {
                result.Add(remains);
            }
        }
        return result;
    }

    public static List<RemainsEntity> GetActiveSnapshot()
    {
        var result = new List<RemainsEntity>(_activeRemains.Count);
        foreach (var remains in _activeRemains)
        {
            if (remains == null || !remains)
            {
                continue;
            }

            result.Add(remains);
        }
        return result;
    }

    /// <summary>
    /// Loops over a copy because Trigger runs a skill that may return remains to the pool, which
    /// removes them from _activeRemains mid-loop. Recycled entries are skipped.
    /// </summary>
    public static void TriggerByTag(int tagId)
    {
        foreach (var remains in GetActiveByTag(tagId))
        {
            if (remains == null || !remains || remains._isRecycled)
            {
                continue;
            }

            remains.Trigger();
        }
    }

    /// <summary>
    /// Compares the argument with each instance's BattleTeamIndex and returns every match to the
    /// pool.
    /// </summary>
    public static void ForceEndAll(int showTeam)
    {
        foreach (var remains in GetActiveSnapshot())
        {
            if (remains.BattleTeamIndex == showTeam)
            {
                remains.ForceEnd();
            }
        }
    }

    public static void ClearMarkedTargets()
    {
        _markedTargets.Clear();
    }

    public static void AddMarkedTarget(FighterEntity target)
    {
        if (target == null)
        {
            return;
        }
        _markedTargets.Add(target);
    }

    protected override void Awake()
    {
        _remainsAnimator = GetComponentInChildren<Animator>();
    }

    /// <summary>
    /// The interval skill runs first and may recycle this instance, so the recycled flag is checked
    /// again before the timers are touched. Example: duration 5 and interval 0.5 cast the interval
    /// skill every 0.5 s until 5 s pass untriggered. Once triggered, the duration no longer
    /// applies, and the instance is recycled 2 s later. A duration of 0 recycles on the first
    /// update, while -1 waits for a trigger or ForceEnd.
    /// </summary>
    public void UpdateRemains(float deltaTime)
    {
        if (_isRecycled)
        {
            return;
        }

        if (_interval > 0)
        {
            _intervalTimer -= deltaTime;
            if (_intervalTimer <= 0)
            {
                _intervalTimer = _interval;
                ExecuteIntervalSkill();
                if (_isRecycled)
                {
                    return;
                }
            }
        }

        if (_active)
        {
            if (_disappearTimer < 0)
            {
                return;
            }
            _disappearTimer -= deltaTime;
            if (_disappearTimer <= 0)
            {
                ReturnToPool();
            }
        }
        else
        {
            if (_duration < 0)
            {
                return;
            }

            _remainingTime -= deltaTime;
            if (_remainingTime <= 0)
            {
                ReturnToPool();
            }
        }
    }

    /// <summary>
    /// The _isRecycled guard lets this run only once per use. That matters because a skill this
    /// instance casts can recycle it while the cast is still running.
    /// </summary>
    public void ReturnToPool()
    {
        if (_isRecycled)
        {
            return;
        }

        _isRecycled = true;
        CancelInvoke();
        StopAllCoroutines();
        CancelHideRendererTimer();

        _activeRemains.Remove(this);

        // EffectId is saved before ResetRemainsState zeroes it, because it is the pool key. With
        // no key, the object is destroyed instead of pooled.
        int effectId = EffectId;
        ResetRemainsState();

        if (effectId != 0)
        {
            AnimationManager.Instance.ReturnToPool(gameObject, effectId);
        }
        else
        {
            Debug.LogWarning($"[RemainsEntity] ReturnToPool with EffectId=0 on {name}, destroying instead of pooling.");
            Destroy(gameObject);
        }
    }

    private void ResetRemainsState()
    {
        Tag = 0;
        Owner = null;
        SkillDetail = null;
        SkillEffect = null;
        EffectId = 0;
        _duration = -1f;
        _remainingTime = 0f;
        _interval = -1f;
        _intervalSkillId = 0;
        _intervalTimer = 0f;
        _active = false;
        _disappearTimer = -1f;
        if (_remainsAnimator != null)
        {
            _remainsAnimator.ResetTrigger("Hit");
        }
    }

    /// <summary>
    /// Keeps the static list from holding this instance when it is destroyed without being
    /// recycled.
    /// </summary>
    private void OnDestroy()
    {
        _activeRemains.Remove(this);
    }

    /// <summary>
    /// Resets the inherited fighter state, then the remains fields. Clearing _isRecycled last lets
    /// the reset instance accept updates and triggers again.
    /// </summary>
    public override void ResetCharacter()
    {
        Stage = State.Idle;
        IsInvincible = false;
        CanMove = false;

        _attackTickCount = 0;
        _abilityTickCount = 0;

        LifeCount = 0;
        PassiveSkills.Clear();
        _minions.Clear();

        _tempStatEffects.Clear();
        _permanentBoosts.Clear();
        _buffBoosts.Clear();

        _isCurStatCacheDirty = true;

        if (_shadowTran != null)
        {
            _shadowTran.gameObject.SetActive(true);
        }

        if (_lifeCountResurrectCoroutine != null)
        {
            StopCoroutine(_lifeCountResurrectCoroutine);
            _lifeCountResurrectCoroutine = null;
        }

        if (_animator != null)
        {
            // Restores the base attack and ability actions, undoing any transfiguration from a
            // previous use.
            PerformTransfigure(BaseStat.AttackAction, BaseStat.AbilityAction);
        }

        _curAttackAudio = _attackAudioInputs;
        _curAbilityAudio = _abilityAudioInputs;

        IsClosingGap = false;

        if (_animHit != null)
        {
            _animHit.Reset();
        }

        // Stops any DOTween tweens on the transform so an old tween cannot change the scale reset
        // below.
        transform.DOKill();
        transform.localScale = Vector3.one;

        if (_modelTran != null)
        {
            _modelTran.localScale = Vector3.one;
        }

        if (_remainsAnimator != null)
        {
            _remainsAnimator.ResetTrigger("Hit");
        }

        CancelHideRendererTimer();

        ResetRemainsState();
        _isRecycled = false;
    }

    /// <summary>
    /// A null or destroyed owner destroys the object outright instead of pooling it. Otherwise the
    /// instance takes the owner's team, level, battle index, locked target and current stats. It
    /// becomes invincible and immobile, and starts untriggered with its full duration.
    /// </summary>
    public void Initialize(int tagId, int effectId, FighterEntity owner, SkillDetail skillDetail,
        SkillEffect skillEffect, float duration)
    {
        if (owner == null || !owner)
        {
            Debug.LogWarning($"[RemainsEntity] Initialize with null owner, aborting.");
            Destroy(gameObject);
            return;
        }

        HardResetForPoolReuse();
        ResetCharacter();

        Tag = tagId;
        EffectId = effectId;
        Owner = owner;
        SkillDetail = skillDetail;
        SkillEffect = skillEffect;
        _duration = duration;
        _remainingTime = duration;
        _disappearTimer = -1f;
        _active = false;
        _isRecycled = false;

        Team = owner.Team;
        Level = owner.Level;
        BattleTeamIndex = owner.BattleTeamIndex;
        LockedTarget = owner.LockedTarget;
        LifeCount = 0;
        Stage = State.Idle;
        if (LockedTarget == null)
        {
            CombatManager.Instance.EnsureLockedTarget(this);
        }
        BaseStat = owner.CurStat;

        IsInvincible = true;
        CanMove = false;

        if (SkillEffect?.Param != null)
        {
            if (SkillEffect.Param.TryGetValue("Interval", out int interval))
            {
                // The config value is in milliseconds: 1500 becomes 1.5 s.
                _interval = interval / 1000.0f;
            }

            if (SkillEffect.Param.TryGetValue("IntervalSkillId", out int intervalSkillId))
            {
                _intervalSkillId = intervalSkillId;
            }
        }

        // Arming the timer with a full interval delays the first interval cast by one interval,
        // instead of firing on the first update.
        if (_interval > 0 && _intervalSkillId > 0)
        {
            _intervalTimer = _interval;
        }

        _activeRemains.Remove(this);
        _activeRemains.Add(this);
    }

    /// <summary>
    /// Fires at most once per use, because _active blocks repeats until ResetRemainsState clears
    /// it.
    /// </summary>
    public void Trigger()
    {
        if (_active || _isRecycled)
        {
            return;
        }

        _active = true;
        _remainsAnimator?.SetTrigger("Hit");
        ExecuteSkill();
        _disappearTimer = _disappearDelay;
    }

    protected virtual void ExecuteSkill()
    {
        ExecuteSkillWithTargets(SkillDetail);
    }

    private void ExecuteIntervalSkill()
    {
        if (_intervalSkillId <= 0)
        {
            return;
        }

        if (Owner == null || !Owner || Owner.IsDead())
        {
            return;
        }

        var skill = LubanManager.Instance.GetSkillDetail(_intervalSkillId);
        if (skill == null)
        {
            return;
        }

        float range = skill.HitTypeRange;
        // Always targets the side opposite this entity's Team, searching around its position
        // within the skill's HitTypeRange.
        TeamSide enemyTeam = Team == TeamSide.Left ? TeamSide.Right : TeamSide.Left;
        List<FighterEntity> targets = CombatManager.Instance.GetFighterInAreaByPos(transform.position, enemyTeam, range, BattleTeamIndex);

        SkillCastManager.Instance.ExecuteSkill(this, skill, 0, true, targets, transform.position); //如果被技能miniSkill攻击，内部也会invoke返回池，可能随时触发回收，一定要注意下面代码安全
    }

    private void ExecuteSkillWithTargets(SkillDetail skill)
    {
        if (skill == null)
        {
            return;
        }

        float range = skill.HitTypeRange;
        TeamSide enemyTeam = Team == TeamSide.Left ? TeamSide.Right : TeamSide.Left;
        List<FighterEntity> targets = CombatManager.Instance.GetFighterInAreaByPos(transform.position, enemyTeam, range, BattleTeamIndex);

        int repeatDamage = 0;
        // When RepeatDamage is absent or 0, a fighter can be hit by remains only once until the
        // marks are cleared. For example, if remains A hit X, a later trigger of remains B drops X
        // from its list. Every fighter in the final list is marked in both cases.
        SkillEffect?.Param?.TryGetValue("RepeatDamage", out repeatDamage);

        if (repeatDamage == 0)
        {
            targets = targets.Where(t => !_markedTargets.Contains(t)).ToList();
        }

        foreach (var target in targets)
        {
            AddMarkedTarget(target);
        }

        SkillCastManager.Instance.ExecuteSkill(this, skill, 0, true, targets, transform.position); //如果被技能攻击，内部也会invoke返回池，一定要注意下面代码安全
    }

    public void ForceEnd()
    {
        ReturnToPool();
    }

    /// <summary>
    /// Returns a fixed range of 1, whatever the stats are.
    /// </summary>
    public override float GetAttackRange()
    {
        return 1.0f;
    }
}
