/*
 * Runs one configured passive effect for a fighter: it decides whether the passive fires, tracks
 * its stack count, picks the fighters it touches and applies the effect to them. An instance is
 * built from a config row looked up by id. Event entry points (Apply, the two ApplyWithTarget
 * overloads, UpdateTimeTick and ReboundDamage) check prerequisites through CheckCondition, select
 * fighters through PassiveTargetSelector and FilterTargets, and update stacks before
 * ApplyPassiveEffect switches on the configured effect. The GetSkillBonus family runs the same
 * condition and stack steps but returns a number for the caller instead of changing fighters.
 * Every path reads and writes the same per-instance state (_stackCount, _preTarget,
 * _lastTriggerTime, _passiveTriggerCount), so the order of stacking, effect and _preTarget update
 * matters.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using cfg.Fighter;
using cfg.Passive;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The constructor is private, so instances come from GetSkillByType. Each instance keeps its own
/// counters, so two fighters holding the same effect id stack and count triggers separately.
/// </summary>
[System.Serializable]
public class PassiveSkill
{
	/// <summary>
	/// Copied from the config row at construction and readonly, so callers can route events by
	/// trigger without reading the detail.
	/// </summary>
	public readonly PassiveTrigger Trigger;
    /// <summary>
    /// Config key of this passive; it is also the key handed to RecursionGuard and the key for the
    /// DropPoop coroutine.
    /// </summary>
    private readonly int _skillEffectId;
    /// <summary>
    /// Key that every stat boost, temp stat and debuff block from this instance is stored under, so
    /// a later trigger addresses the same entry.
    /// </summary>
    private readonly int _instanceId;
    private PassiveEffectDetail _detail;
    /// <summary>
    /// Raised once each time CheckCondition passes all prerequisites; the TriggerAmount
    /// prerequisite compares against it.
    /// </summary>
    private int _passiveTriggerCount = 0;
    /// <summary>
    /// Multiplier that most effects and bonus getters scale their value by.
    /// </summary>
    private int _stackCount;
    private int _stackStartCount = 1;
    /// <summary>
    /// Number of UpdateTimeTick calls between firings; the default of 1 fires on every call.
    /// </summary>
    private int _timeRange = 1;
    /// <summary>
    /// Fighter the effect was last applied to; same-target stacking compares the next fighter
    /// against it.
    /// </summary>
    private FighterEntity _preTarget;
    /// <summary>
    /// Only the LastTarget prerequisite reads and writes this, independently of _preTarget.
    /// </summary>
    private FighterEntity _lastTarget;
    private int _timeTick;
    /// <summary>
    /// Game time of the last firing, read by the LastTriggerTimeRange prerequisite; it starts at 0
    /// until the first firing.
    /// </summary>
    private float _lastTriggerTime;
    /// <summary>
    /// Latch that lets ReachStackAddStat grant its rewards once per instance.
    /// </summary>
    private bool _oneCastTrig = false;
    /// <summary>
    /// Frame of the last chain-thunder firing, used to allow one firing per frame.
    /// </summary>
    private int _lastTriggerFrame = -1;

    /// <summary>
    /// Per-caster call counters for MaxMpLoseHpAfterTime; an entry is removed when that caster dies
    /// from the effect.
    /// </summary>
    private Dictionary<FighterEntity, int> _effectTimers = new Dictionary<FighterEntity, int>();

    /// <summary>
    /// Stats treated as ratios by CalculateBoostValue: a configured 15 for Critical becomes 0.15
    /// per stack, and no dependent stat is read.
    /// </summary>
    public static readonly List<StatisticType> PerStatisticTypes = new()
    {
        StatisticType.HpPer, StatisticType.MpGet, StatisticType.Critical, StatisticType.CriticalDmg,
        StatisticType.BloodSteal, StatisticType.Resistance, StatisticType.Evasion,
        StatisticType.PhyAttPer, StatisticType.PhyDefPer, StatisticType.ApAttPer, StatisticType.ApDefPer,
        StatisticType.FireDmg, StatisticType.IceDmg, StatisticType.ThunderDmg, StatisticType.LightDmg, StatisticType.DarkDmg, StatisticType.PoisonDmg,
        StatisticType.FirePnt, StatisticType.IcePnt, StatisticType.ThunderPnt, StatisticType.LightPnt, StatisticType.DarkPnt, StatisticType.PoisonPnt,
        StatisticType.FireResis, StatisticType.IceResis, StatisticType.ThunderResis, StatisticType.LightResis, StatisticType.DarkResis, StatisticType.PoisonResis,
        StatisticType.HealBonus, StatisticType.HealedBonus, StatisticType.BuffGetDurationBonus, StatisticType.BuffHitDurationBonus, StatisticType.DebuffHitDurationBonus
    };

    private PassiveSkill(int skillEffectId)
    {
        // The config row is looked up once here and kept; later config reads all go through
        // _detail.
        PassiveEffectDetail detail = LubanManager.Instance.GetPassiveEffectDetail(skillEffectId);
        _skillEffectId = skillEffectId;
        // Interlocked.Increment returns the new counter value, so the first instance gets 1 -
        // 100000 = -99999 and the next -99998; the counter is static and shared by all instances.
        _instanceId = System.Threading.Interlocked.Increment(ref _instanceIdCounter) + InstanceIdBase;
        Trigger = detail.Trigger;
        _detail = detail;
        _passiveTriggerCount = 0;
        _oneCastTrig = false;

        // TryGetValue leaves the out value at 0 on a miss, so the explicit reset is needed;
        // without it a missing StartWith would start the counter at -1.
        if (!_detail.Value.TryGetValue("StartWith", out _stackStartCount))
        {
            _stackStartCount = 1;
        }

        // The counter starts one below StartWith because every stacking path increments before the
        // value is read. With StartWith 1, the first trigger reads 1 stack; with StartWith 3, it
        // reads 3. NoStack paths overwrite it with StartWith itself.
        _stackCount = _stackStartCount - 1;

        // Only time-range passives read an interval; Prereq and PrereqValue are parallel lists and
        // the first TriggerInterval entry wins.
        if (Trigger == PassiveTrigger.OnTimeRange)
        {
            for (int i = 0; i < _detail.Prereq.Count; i++)
            {
                if (_detail.Prereq[i] == PassivePrereq.TriggerInterval)
                {
                    _timeRange = _detail.PrereqValue[i];
                    break;
                }
            }
        }
    }

	public PassiveEffectDetail GetDetail()
	{
        return _detail;
	}

	/// <summary>
	/// No caching: each call builds a fresh instance with zeroed counters and a new instance id.
	/// </summary>
	public static PassiveSkill GetSkillByType(int skillEffectID)
	{
		PassiveSkill skill=new PassiveSkill(skillEffectID);
		return skill;
	}

    /// <summary>
    /// Offset that places instance ids in a negative range.
    /// </summary>
    private const int InstanceIdBase = -100_000;
    private static int _instanceIdCounter;
    /// <summary>
    /// One static generator shared by all instances, used only for the random passive pick.
    /// </summary>
    private static readonly System.Random _random = new();

    /// <summary>
    /// 检查指定效果ID是否属于可堆叠的被动效果类型
    /// </summary>
    /// <param name="effectId">效果ID</param>
    /// <returns>true=可堆叠类型，false=不可堆叠类型</returns>
    public static bool IsStackablePassiveEffect(int effectId)
    {
        // 可堆叠被动组：11-521区间
        // 但仍需显式排除少数刚好落在此区间内的非Stackable组ID
        const int StackableEffectIdMin = 11;
        const int StackableEffectIdMax = 521;
        // Examples: 10 and 522 fail the range check, 41 is in range but is in the exclusion set,
        // and 42 passes both checks.
        if (effectId < StackableEffectIdMin || effectId > StackableEffectIdMax)
        {
            return false;
        }
        return !NonStackableEffectIds.Contains(effectId);
    }

    /// <summary>
    /// 在11-521区间内不是可堆叠组的被动效果ID（用于安全排除）
    /// </summary>
    private static readonly HashSet<int> NonStackableEffectIds = new()
    {
        // 这些ID虽在11-521区间内，但属于不可堆叠组
        41, 281, 401
    };

    public int InstanceId => _instanceId;

    /// <summary>
    /// The list must be non-empty: Next(0) returns 0 and indexing an empty list throws. Each entry
    /// has equal chance.
    /// </summary>
    public static int GetRandomPassiveSkill()
	{
        int randomIndex = _random.Next(GlobalConfig.FighterRandPassiveList.Count);
		return GlobalConfig.FighterRandPassiveList[randomIndex];
	}

	/// <summary>
	/// Returns the config id the instance was built from, not the effect kind.
	/// </summary>
	public int GetPassiveType()
	{
		return _skillEffectId;
	}

	/// <summary>
	/// General event entry: checks prerequisites against the configured prerequisite targets, then
	/// stacks and applies the effect to each selected fighter.
	/// </summary>
	public void Apply(FighterEntity caster)
	{
		// A dead caster with no lives left is skipped unless the passive is an OnDeath one; a dead
		// caster whose LifeCount is still positive goes on.
		if (_detail.Trigger != PassiveTrigger.OnDeath && caster.IsDead() && caster.LifeCount<=0) return;

		// Enter is tested before the try block, so Exit runs only when Enter succeeded and the
		// guard stays balanced.
		if (!RecursionGuard.Enter("PassiveSkill.Apply", _skillEffectId)) return;
		try
		{
			// This list is only tested for being empty; the fighters that receive the effect are
			// selected again below.
			var conditionTarget = new List<FighterEntity>();
			// With PreqTarget None, CheckCondition is not called on this path, so no prerequisite
			// is tested and _passiveTriggerCount does not grow.
			if (_detail.PreqTarget == PassiveTargetSelect.Self)
			{
				if (!CheckCondition(caster))
				{
					return;
				}
			}
			else if (_detail.PreqTarget != PassiveTargetSelect.None)
			{
				//判断前置条件
				var conditionTargets = PassiveTargetSelector.GetPrereqTarget(caster, _detail.PreqTarget);
                //条件检查完再判断对象
                foreach (var condition in conditionTargets)
				{
					// Each call counts a trigger and rolls RandomPercent on its own, so three
					// passing prerequisite targets raise _passiveTriggerCount by three in one
					// Apply.
					if (CheckCondition(condition))
					{
                        conditionTarget.Add(condition);
					}
				}
                //单体检查通过才能触发
                if (conditionTarget.Count <= 0)
				{
					return;
				}
			}

			// Null entries are dropped and the Filter rule narrows the list; an empty result means
			// no effect runs, but CheckStack below still runs.
			var targets = FilterTargets(PassiveTargetSelector.GetTarget(caster, _detail.TargetSelect, _detail.TargetSelectValue));


			//叠加更新
			CheckStack();
			//触发
			foreach (var fighter in targets)
			{
				// Same-target stacking must run before _preTarget is overwritten. Trace with
				// StartWith 1 and hits on A, A, B: first A resets to 1, second A raises to 2, B
				// resets to 1.
				CheckStackSameTarget(fighter);ApplyPassiveEffect(caster, fighter);
				_preTarget = fighter;
			}
		}
		finally { RecursionGuard.Exit(); }
	}

	/// <summary>
	/// 对指定目标应用被动技能，确保目标对象和技能前置对象一致
	/// </summary>
	/// <param name="caster">施法者</param>
	/// <param name="target">目标单位，确保与技能前置目标一致</param>
	public void ApplyWithTarget(FighterEntity caster, FighterEntity target, ref bool stackTrigger)
	{
		// 验证前置条件对象
		var conditionTarget = _detail.PreqTarget == PassiveTargetSelect.Self ? caster : target;
		// Prerequisites are checked before the recursion guard, so a call the guard rejects has
		// still counted a trigger. The target argument only decides whose state the prerequisites
		// read.
		if (!CheckCondition(conditionTarget))
		{
			return;
		}

		if (!RecursionGuard.Enter("PassiveSkill.ApplyWithTarget", _skillEffectId)) return;
		try
		{
			// 使用指定的目标而不是重新计算
			var targets = FilterTargets(PassiveTargetSelector.GetTarget(caster, _detail.TargetSelect, _detail.TargetSelectValue));

			// The shared flag lets several passives handled in one event stack only once. After
			// one passive sets it, later calls skip stacking altogether, including the NoStack
			// reset.
			CheckStack(ref stackTrigger);
			// 对指定目标应用效果
			foreach (var fighter in targets)
			{
				CheckStackSameTarget(fighter);ApplyPassiveEffect(caster, fighter);
				_preTarget = fighter;
			}
		}
		finally { RecursionGuard.Exit(); }
	}

    /// <summary>
    /// Tick-aware variant: tickCount lets FirstTick stack types stack only on tick 0, and hitInfo
    /// is forwarded to on-hit effects.
    /// </summary>
    public void ApplyWithTarget(FighterEntity caster, FighterEntity target, int tickCount, HitParam? hitInfo = null)
    {
        // 验证前置条件对象
        var conditionTarget = _detail.PreqTarget == PassiveTargetSelect.Self ? caster : target;
        if (!CheckCondition(conditionTarget))
        {
            return;
        }

        if (!RecursionGuard.Enter("PassiveSkill.ApplyWithTargetTick", _skillEffectId)) return;
        try
        {
            // 使用指定的目标而不是重新计算
            var targets = FilterTargets(PassiveTargetSelector.GetTarget(caster, _detail.TargetSelect, _detail.TargetSelectValue));

            CheckStack(tickCount);

            foreach (var fighter in targets)
            {
                // Uses the tick-aware same-target overload, so StackSameTargetFirstTick does
                // nothing on ticks after the first.
                CheckStackSameTarget(fighter, tickCount);
                ApplyPassiveEffect(caster, fighter, hitInfo);
                _preTarget = fighter;
            }
        }
        finally { RecursionGuard.Exit(); }
    }

	/// <summary>
	/// All prerequisites must pass; the loop returns at the first failure. Side effects of earlier
	/// cases, such as the LastTarget update, stay even if a later case fails.
	/// </summary>
	private bool CheckCondition(FighterEntity fighter)
	{
		for (int i = 0; i < _detail.Prereq.Count; i++)
		{
			PassivePrereq prereq = _detail.Prereq[i];
			int prereqValue = _detail.PrereqValue[i];
			switch (prereq)
			{
				case PassivePrereq.TriggerAmount:
					// Caps lifetime firings: with value 3 the first three passes succeed and the
					// fourth sees a count of 3 and fails.
					if (_passiveTriggerCount >= prereqValue)
					{
						return false;
					}
					break;

				case PassivePrereq.RandomPercent:
					// The integer overload excludes its maximum, so the roll is 0 to 100. Value 30
					// passes on rolls 0 to 30, 31 of 101 outcomes; 100 always passes and 0 passes
					// only on a roll of 0.
					int random = UnityEngine.Random.Range(0, 101);
                    if (prereqValue < random)
                    {
						return false;
					}
					break;

				case PassivePrereq.TargetHasBuff:
					if (!fighter.HasBuff(prereqValue))
						return false;
					break;

				case PassivePrereq.TargetHasShield:
					// Passes only while the fighter has a positive shield.
					if (fighter.Shield <= 0)
						return false;
					break;
				case PassivePrereq.TeamBiggerThanEnemy:
					if (!CombatManager.Instance.IsTeamRemainBiggerThanOtherTeam(fighter.Team,fighter.BattleTeamIndex))
						return false;
					break;
				case PassivePrereq.TeamLessThanEnemy:
					if (!CombatManager.Instance.IsTeamRemainSmallerThanOtherTeam(fighter.Team, fighter.BattleTeamIndex))
						return false;
					break;
				case PassivePrereq.TargetHpLowerThanValue:
					// Passes when the health ratio is at or below value/100; with 30 a fighter at
					// 300 of 1000 health passes and one at 310 fails.
					if (fighter.Health / fighter.CurStat.MaxHealth > prereqValue / 100f)
						return false;
					break;
				case PassivePrereq.TargetHpHigherThanValue:
					// Passes when the health ratio is at or above value/100, including exactly
					// equal.
					if (fighter.Health / fighter.CurStat.MaxHealth < prereqValue / 100f)
						return false;
					break;
				case PassivePrereq.LastTriggerTimeRange:
					// Acts as a cooldown in seconds: with 5 it passes only when more than 5
					// seconds have passed since the last firing.
					if (Time.time - _lastTriggerTime <= prereqValue)
						return false;
					break;
				case PassivePrereq.LastTarget:
					// Rejects the same fighter twice in a row and records a new one as soon as it
					// passes this case.
					if (_lastTarget == fighter)
						return false;
					else
						_lastTarget = fighter;
                    break;

            }
		}

		// Reached only when every prerequisite passed, so the count tracks successful checks, not
		// attempts.
		_passiveTriggerCount++;
		return true;
	}

	/// <summary>
	/// Filter 1 keeps only the lowest-health fighter, Filter 2 keeps the one BuffManager picks as
	/// most debuffed, and any other value keeps the whole list. Empty input gives an empty list.
	/// </summary>
	private List<FighterEntity> FilterTargets(List<FighterEntity> targets)
	{
		targets = targets.Where(t => t != null).ToList();
		if (_detail.Filter == 1)
		{
			// OrderBy is stable, so fighters with equal health keep the selector's order and the
			// first of them wins.
			return targets.OrderBy(t => t.Health).Take(1).ToList();
		}
		else if (_detail.Filter == 2)
		{
			var target= BuffManager.Instance.SelectMostDebuffed(targets);
			var result = new List<FighterEntity>();
			if(target!=null) result.Add(target);
			return result;
		}

		return targets;
	}

	/// <summary>
	/// 默认增加堆叠层数
	/// </summary>
	private void CheckStack()
	{
		// Trace with StartWith 1 and MaxStack 3: the counter starts at 0 and reads 1, 2, 3, 3 over
		// four calls. Same-target types are left to CheckStackSameTarget.
		if (_detail.StackType == StackType.StackEveryTick || _detail.StackType == StackType.StackFirstTick)
		{
			_stackCount++;
			_stackCount = Mathf.Min(_stackCount, _detail.MaxStack);
		}
		// NoStack jumps straight to StartWith, not StartWith minus one, so effects always scale
		// by the configured starting stacks.
		if (_detail.StackType == StackType.NoStack)
		{
			// Reset if the new target is not attacked last time
			_stackCount = _stackStartCount;
		}
	}

	/// <summary>
	/// 自定义堆叠层数
	/// </summary>
	private void CheckStack(ref bool stackTrigger)
	{
		// Once another passive in the same event has stacked, this call changes nothing, neither
		// incrementing nor resetting.
		if (stackTrigger)
		{
			return;
		}

        if (_detail.StackType == StackType.StackEveryTick || _detail.StackType == StackType.StackFirstTick)
        {
            _stackCount++;
            _stackCount = Mathf.Min(_stackCount, _detail.MaxStack);
            // Only an increment sets the shared flag; a NoStack reset leaves it false for later
            // passives.
            stackTrigger = true;
        }
        if (_detail.StackType == StackType.NoStack)
        {
            // Reset if the new target is not attacked last time
            _stackCount = _stackStartCount;
        }
    }

    /// <summary>
    /// 自定义堆叠层数
    /// </summary>
    private void CheckStack(int tickCount)
    {
        // Every-tick types stack on each call regardless of tickCount.
        if (_detail.StackType == StackType.StackEveryTick)
        {
			_stackCount++;
            _stackCount = Mathf.Min(_stackCount, _detail.MaxStack);
        }
        else if (_detail.StackType == StackType.StackFirstTick)
        {
            // First-tick types stack only when tickCount is 0 (or negative); with ticks 0, 1, 2
            // only the first call stacks.
            if (tickCount > 0)
                return;
            _stackCount++;
            _stackCount = Mathf.Min(_stackCount, _detail.MaxStack);
        }
        else if (_detail.StackType == StackType.NoStack)
        {
            // Reset if the new target is not attacked last time
            _stackCount = _stackStartCount;
        }
    }

    /// <summary>
    /// Without a tick count, both same-target types stack on every call: the count grows while the
    /// fighter repeats and falls back to StartWith when it changes.
    /// </summary>
    private void CheckStackSameTarget(FighterEntity fighter)
	{
        // Check if the target has been attacked last time and not ignored tick count
        if (_detail.StackType != StackType.StackSameTargetEveryTick && _detail.StackType != StackType.StackSameTargetFirstTick)
        {
            return;
        }        

        if (_preTarget == fighter)
        {
            _stackCount++;
            _stackCount = Mathf.Min(_stackCount, _detail.MaxStack);
        }
        else
        {
            // Reset if the new target is not attacked last time
            _stackCount = _stackStartCount;
        }
    }

    /// <summary>
    /// Tick variant: StackSameTargetFirstTick leaves the count unchanged on ticks after the first,
    /// so neither a raise nor a reset happens there.
    /// </summary>
    private void CheckStackSameTarget(FighterEntity fighter, int tickCount)
    {
        // Check if the target has been attacked last time and not ignored tick count
        if (_detail.StackType != StackType.StackSameTargetEveryTick && _detail.StackType != StackType.StackSameTargetFirstTick)
        {
            return;
        }

        if (_detail.StackType == StackType.StackSameTargetFirstTick && tickCount > 0)
            return;

        if (_preTarget == fighter)
        {
            _stackCount++;
            _stackCount = Mathf.Min(_stackCount, _detail.MaxStack);
        }
        else
        {
            // Reset if the new target is not attacked last time
            _stackCount = _stackStartCount;
        }
    }

    /// <summary>
    /// Dispatches on the configured effect under its own recursion key. Each handled case stamps
    /// _lastTriggerTime after its handler, even when the handler returned early; the listed
    /// unhandled cases and effects absent from the switch stamp nothing.
    /// </summary>
    private void ApplyPassiveEffect(FighterEntity caster, FighterEntity target, HitParam? hitInfo = null)
	{
		if (!RecursionGuard.Enter("ApplyPassiveEffect", _skillEffectId)) return;
		try
		{
            switch (_detail.Effect)
			{
				case PassiveEffect.AdjustHpPct:
					ApplyAdjustHpPct(target);
                    _lastTriggerTime = Time.time;
                    break;
				case PassiveEffect.AdjustEnergyPct:
					ApplyAdjustEnergyPct(target);
                    _lastTriggerTime = Time.time;
                    break;
				case PassiveEffect.AdjustEnergy:
					ApplyAdjustEnergy(target);
                    _lastTriggerTime = Time.time;
                    break;
				case PassiveEffect.AdjustEnergyCapPct:
					ApplyAdjustEnergyCapPct(target);
                    _lastTriggerTime = Time.time;
                    break;
				case PassiveEffect.GainBuff:
					ApplyGainBuff(caster, target);
                    _lastTriggerTime = Time.time;
                    break;
				case PassiveEffect.BoostStat:
					ApplyBoostStat(target);
                    _lastTriggerTime = Time.time;
                    break;
				case PassiveEffect.AdjustStat:
					ApplyAdjustStat(target);
                    _lastTriggerTime = Time.time;
                    break;
                case PassiveEffect.StealStat:
                    ApplyStealStat(caster, target);
                    _lastTriggerTime = Time.time;
                    break;
				case PassiveEffect.KillTarget:
					ApplyKillTarget(target);
                    _lastTriggerTime = Time.time;
                    break;
				case PassiveEffect.Resurrection:
					ApplyResurrection(target);
                    _lastTriggerTime = Time.time;
                    break;
				case PassiveEffect.MoveToOppPos:
					ApplyMoveToOppPos(target);
                    _lastTriggerTime = Time.time;
                    break;
				case PassiveEffect.AddBuff:
					ApplyAddBuff(caster, target);
                    _lastTriggerTime = Time.time;
                    break;
				case PassiveEffect.RemoveBuff:
					ApplyRemoveBuff(caster, target);
                    _lastTriggerTime = Time.time;
                    break;
				case PassiveEffect.ClearDebuff:
					ApplyClearDebuff(caster, target);
                    _lastTriggerTime = Time.time;
                    break;
				case PassiveEffect.CauseDmg:
					ApplyCauseTargetDmg(caster, target);
                    _lastTriggerTime = Time.time;
                    break;
				case PassiveEffect.AvoidCriticalHit:
					ApplyAvoidCritHit(target);
                    _lastTriggerTime = Time.time;
                    break;
                case PassiveEffect.AvoidDebuff:
					ApplyAvoidDebuff(target);
                    _lastTriggerTime = Time.time;
                    break;
                case PassiveEffect.RefreshAutoAttack:
					ApplyRefreshAutoAttack(target);
                    _lastTriggerTime = Time.time;
                    break;
                case PassiveEffect.AddExtraLife:
					ApplyAddExtraLife(target);
                    _lastTriggerTime = Time.time;
                    break;
                case PassiveEffect.ExtraAoeDamage:
					// Receives hitInfo rather than the selected fighter; the handler selects its
					// own targets.
					ApplyExtraAoeDamage(caster, hitInfo);
                    _lastTriggerTime = Time.time;
                    break;
                case PassiveEffect.AddMagicDmgAndBuff:
					ApplyMagicDmgAndBuff(caster, target, hitInfo);
                    _lastTriggerTime = Time.time;
                    break;
                case PassiveEffect.ExtraMagicDmgIfFrozen:
					ApplyExtraMagicDmgIfFrozen(caster, target, hitInfo);
                    _lastTriggerTime = Time.time;
                    break;
                case PassiveEffect.ChainThunder:
					// Also ignores the selected fighter and selects its own targets from the
					// config.
					ApplyChainThunderDamage(caster, hitInfo);
                    _lastTriggerTime = Time.time;
                    break;
                case PassiveEffect.AdjustGold:
					ApplyGoldAndCrit(target);
                    _lastTriggerTime = Time.time;
                    break;
                case PassiveEffect.MaxMpLoseHpAfterTime:
					ApplyMaxMpLoseHpAfterTime(caster);
                    _lastTriggerTime = Time.time;
                    break;
                case PassiveEffect.ExtraTrueDmgIfDebuff:
					ApplyExtraTrueDmgIfDebuff(caster, target, hitInfo);
                    _lastTriggerTime = Time.time;
                    break;
                case PassiveEffect.VolumeStats:
                    ApplyVolumeStats(target);
                    _lastTriggerTime = Time.time;
                    break;
                case PassiveEffect.ChangeWeight:
					ApplyChangeWeight(target);
                    _lastTriggerTime = Time.time;
                    break;
                case PassiveEffect.ReachStackAddStat:
					ApplyReachStackAddStat(target);
                    _lastTriggerTime = Time.time;
                    break;
                case PassiveEffect.SpawnClone:
                    ApplySpawnClone(caster, target, hitInfo);
                    _lastTriggerTime = Time.time;
                    break;
                case PassiveEffect.AoeMagicDmgByBaseElem:
                    ApplyAoeMagicDmgByBaseElem(caster, hitInfo);
                    _lastTriggerTime = Time.time;
                    break;
                case PassiveEffect.AddMagicBuff:
                    ApplyMagicBuff(caster, target, hitInfo);
                    _lastTriggerTime = Time.time;
                    break;
                case PassiveEffect.ShareEnergy:
                    ApplyShareEnergy(caster);
                    _lastTriggerTime = Time.time;
                    break;
                case PassiveEffect.CauseNormaldmg:
                    ApplyNormalDmg(caster, target);
                    _lastTriggerTime = Time.time;
                    break;
                case PassiveEffect.BoostStatByMissingHp:
                    ApplyBoostStatByMissingHp(target);
                    _lastTriggerTime = Time.time;
                    break;
                case PassiveEffect.SlideBack:
                    ApplySlideBack(target);
                    _lastTriggerTime = Time.time;
                    break;
                case PassiveEffect.RandomLighting:
                    ApplyRandomLighting(caster, target);
                    _lastTriggerTime = Time.time;
                    break;
                case PassiveEffect.CpuCritRate:
                    ApplyCpuCritRate(caster, target);
                    _lastTriggerTime = Time.time;
                    break;
                case PassiveEffect.DevourSoul:
                    ApplyDevourSoul(caster, target);
                    _lastTriggerTime = Time.time;
                    break;
                case PassiveEffect.SwapPosition:
                    ApplySwapPosition(caster);
                    _lastTriggerTime = Time.time;
                    break;
                case PassiveEffect.ShrinkModel:
                    ApplyShrinkModel(target);
                    _lastTriggerTime = Time.time;
                    break;
                case PassiveEffect.GrowProjectile:
                    ApplyGrowProjectile(caster);
                    _lastTriggerTime = Time.time;
                    break;
                case PassiveEffect.DropPoop:
                    ApplyDropPoop(caster);
                    _lastTriggerTime = Time.time;
                    break;
                case PassiveEffect.StealMana:
                    ApplyStealMana(caster, target);
                    _lastTriggerTime = Time.time;
                    break;
                // 以下被动效果在此处不处理
                case PassiveEffect.CauseDmgEqt:
                case PassiveEffect.ReboundDmg:
                case PassiveEffect.AddTrueDmgByStat:
                case PassiveEffect.AddFinalDmgByStat:
                case PassiveEffect.AoeIceDmgOnHit:
                case PassiveEffect.BlockAndKnockBack:
                    break;
            }
        }
		finally { RecursionGuard.Exit(); }
    }

    /// <summary>
    /// Returns a bonus for the caller to fold in without changing stacks. An Equation key takes
    /// priority; otherwise Value 20 with 2 stacks returns 0.4. A failed prerequisite returns 0.
    /// </summary>
    public float GetSkillBonus(FighterEntity entity)
    {
        if (!CheckCondition(entity))
	    	return 0;
        _preTarget = entity;
        _lastTriggerTime = Time.time;
        if (_detail.Value.TryGetValue("Equation", out int eqt))
    		return GetEquationResult(entity, eqt);
        return _detail.Value["Value"] / 100f * _stackCount;
    }

    public float GetSkillBonus(FighterEntity entity, int tickCount)
    {
        if (!CheckCondition(entity))
            return 0;

        // Stacks are updated before the value is read, and before _preTarget moves, so the
        // same-target comparison still sees the previous fighter.
        CheckStack(tickCount);
        CheckStackSameTarget(entity, tickCount);

        _preTarget = entity;
        _lastTriggerTime = Time.time;
        if (_detail.Value.TryGetValue("Equation", out int eqt))
            return GetEquationResult(entity, eqt);

        return _detail.Value["Value"] / 100f * _stackCount;
    }

    /// <summary>
    /// Returns (ValuePct/100 * stat + Value) * stacks: ValuePct 10, stat 500, Value 20 and 2 stacks
    /// give (50 + 20) * 2 = 140.
    /// </summary>
    public float GetSkillBonusByStat(FighterEntity entity, int tickCount)
    {
        if (!CheckCondition(entity))
            return 0;

        CheckStack(tickCount);
        CheckStackSameTarget(entity, tickCount);

        _preTarget = entity;
        _lastTriggerTime = Time.time;
        _detail.Value.TryGetValue("ValuePct", out int basePct);
        _detail.Value.TryGetValue("Value", out int baseValue);
        _detail.Value.TryGetValue("Stat", out int stat);

        // A missing Stat returns 0 only after the trigger was counted and stacks were updated.
        if (stat == 0)
        {
            Debug.LogError($"Skill {_detail.Key} Stat is Missing!");
            return 0;
        }

        return (basePct / 100f * entity.CurStat.GetAttribute((StatisticType)stat) + baseValue) * _stackCount;
    }

    /// <summary>
    /// Returns Value/100 per stack; Value 15 with 3 stacks gives 0.45 of the defence to ignore.
    /// </summary>
    public float GetIgnorePhysDefPct(FighterEntity entity, int tickCount)
    {

		if (!CheckCondition(entity))
			return 0;

        CheckStack(tickCount);
        CheckStackSameTarget(entity);

        _preTarget = entity;
        _lastTriggerTime = Time.time;
        return _detail.Value["Value"] / 100f * _stackCount;
    }

    public float GetIgnoreMagicalDefPct(FighterEntity entity, int tickCount)
    {
		if (!CheckCondition(entity))
			return 0;

        CheckStack(tickCount);
		CheckStackSameTarget(entity);

        _preTarget = entity;
        _lastTriggerTime = Time.time;
        return _detail.Value["Value"] / 100f * _stackCount;
    }

    /// <summary>
    /// Damage is Value plus ValuePct percent of either a caster stat (when Stat is set) or the
    /// incoming damage: Value 10, ValuePct 50 and 200 incoming give 110.
    /// </summary>
    public void ReboundDamage(FighterEntity caster, float damage, DamageSourceType type)
	{
		// AoeIceDmgOnHit 走特殊路径：忽略 damage 参数，直接按自身攻击力造成 aoe 冰伤
		if (_detail.Effect == PassiveEffect.AoeIceDmgOnHit)
		{
			// This effect ignores the incoming damage and the type and deals its own area ice
			// damage.
			ApplyAoeIceDmgOnHit(caster, null);
			return;
		}
		bool hasValue = _detail.Value.TryGetValue("Value", out int value);
		bool hasValuePct = _detail.Value.TryGetValue("ValuePct", out int valuePct);
		bool hasDependStat = _detail.Value.TryGetValue("Stat", out int dependStat);
		// A row with neither Value nor ValuePct returns before any target is checked, so no
		// trigger is counted.
		if (!hasValue && !hasValuePct)
		{
			return;
		}

		// The amount is computed once and used unchanged for every target; stacks do not scale it.
		float dmg = 0f;
		if (hasDependStat)
		{
			dmg = value + valuePct / 100f * caster.CurStat.GetAttribute((StatisticType)dependStat);
		}
		else
		{
			dmg = value + valuePct / 100f * damage;
		}

		var targets = PassiveTargetSelector.GetTarget(caster, _detail.TargetSelect, _detail.TargetSelectValue);
		foreach (var t in targets)
		{
			var condistionTarget = _detail.PreqTarget == PassiveTargetSelect.Self ? caster : t;
			if (!CheckCondition(condistionTarget))
			{
				continue;
			}

			// Stacks once per target that passes its prerequisites, so a rebound hitting three
			// fighters stacks three times.
			CheckStack();
			_preTarget = t;
			// Marked as an extra attack with no knock-back, so on-hit passives that skip extra
			// attacks do not chain off it.
			var hitInfo = new HitParam
			{
				IsCritical = false,
				HitFrame = 0,
				Attacker = caster,
				IsExtraAttack = true,
				IgnoreKnockBack = true
			};
			hitInfo.DamageBreakdown.AddDamage(type, dmg);
			if (t.CheckCanHit(hitInfo, caster))
			{
				t.PerformHit(hitInfo);
				if (t.Health <= 0)
				{
					caster.OnKillEnemy();
				}
			}
		}
		// Stamped even when no target passed or was hit.
		_lastTriggerTime = Time.time;
	}

	/// <summary>
	/// With _timeRange 3, calls one and two only count and the third fires Apply and resets the
	/// counter.
	/// </summary>
	public void UpdateTimeTick(FighterEntity fighter)
	{
		_timeTick++;
		if (_timeTick >= _timeRange)
		{
			_timeTick = 0;
			Apply(fighter);
		}
	}

	/// <summary>
	/// Same counting as the other overload, but fires the tick-aware ApplyWithTarget.
	/// </summary>
	public void UpdateTimeTick(FighterEntity caster,FighterEntity target,int tickCount)
	{
		_timeTick++;
		if (_timeTick >= _timeRange)
		{
			_timeTick = 0;
            ApplyWithTarget(caster,target,tickCount);
		}
    }

	/// <summary>
	/// Rounds the per-stack amount away from zero before stacking: MaxHealth 1234 and Value 5 give
	/// 61.7, rounded to 62, so 2 stacks heal 124.
	/// </summary>
	private void ApplyAdjustHpPct(FighterEntity entity)
	{
		float maximum = entity.CurStat.MaxHealth * _detail.Value["Value"] / 100f;
		float healValue;
		if (maximum > 0)
		{
			healValue= (float)System.Math.Ceiling(maximum);
        } 
		else if (maximum < 0)
		{
            healValue = (float)System.Math.Floor(maximum);
        }
		else
		{
			healValue = 0f;
		}

		float value = healValue * _stackCount;
		if (value > 0)
		{
			entity.PerformHeal(value);
		}
		else
		{
			// Non-positive amounts, including zero, skip the hit path: damage text is shown and
			// health is set directly, so no hit check or defence applies. Value -5 with the same
			// numbers takes 124.
			var hitInfo = new HitParam
			{
				IsCritical = false,
				IsLongRange = true
			};
			hitInfo.DamageBreakdown.AddDamage(DamageSourceType.Physical, value);
			entity.ShowDamageText(hitInfo);
			entity.SetHp(entity.Health + value);
		}
	}

	/// <summary>
	/// Value is a percent of maximum mana and takes priority over ValuePct, a percent of current
	/// mana: MaxMana 100, Value 20 and 2 stacks add 40.
	/// </summary>
	private void ApplyAdjustEnergyPct(FighterEntity entity)
	{
		// 魔力锁定只对负面作用生效
		if (entity.IsManaLocked)
		{
			// The lock returns before any reading, whatever the sign of the configured change.
			return;
		}
		_detail.Value.TryGetValue("Value", out int valueInt);
		_detail.Value.TryGetValue("ValuePct", out int valuePercentInt);
		float energyValue=0;
        if (valueInt != 0)
        {
            energyValue = entity.CurStat.MaxMana*valueInt/100;
        }else if (valuePercentInt!=0)
        {
            energyValue = entity.Mana * valuePercentInt / 100;
        }

        float curMp = entity.Mana;
		entity.SetMp(curMp + energyValue* _stackCount);
	}

	/// <summary>
	/// Flat mana change that ignores stacks.
	/// </summary>
	private void ApplyAdjustEnergy(FighterEntity entity)
	{
		// 魔力锁定只对负面作用生效
		if (entity.IsManaLocked)
		{
			return;
		}
		int addEnergyValue = _detail.Value["Value"];
		float curMp = entity.Mana;
		entity.SetMp(curMp + addEnergyValue);
	}

	/// <summary>
	/// Raises the mana cap by a stacked percent of base maximum mana and stores it as a permanent
	/// boost under this instance id.
	/// </summary>
	private void ApplyAdjustEnergyCapPct(FighterEntity entity)
	{
		FighterStat baseStat = entity.BaseStat;
		float maximum = baseStat.MaxMana * _detail.Value["Value"] / 100f;

		maximum *= _stackCount;
		// Check if the total new max cap is bigger than the threshold
		_detail.Value.TryGetValue("MinValue", out int minVal);
		// MinValue keeps the cap from falling too far: base 100, Value -30 and 2 stacks give -60;
		// with MinValue 50 the result 40 is below it, so the change becomes -50 and the cap ends
		// at 50. Without MinValue the floor is 0.
		if (minVal > (baseStat.MaxMana + maximum))
		{
			maximum = minVal - baseStat.MaxMana;
		}

		entity.AddPermanentBoost(_instanceId, StatisticType.Mp, maximum);
	}

	private void ApplyGainBuff(FighterEntity caster, FighterEntity target)
	{
		// BuffId is read with the indexer, so the row needs it.
		BuffDetail buffDetail = LubanManager.Instance.GetBuffDetail(_detail.Value["BuffId"]);
		int duration;
		// Duration is stored in hundredths of a second. Without it, the table duration is scaled
		// up so that the division below restores it, so 150 becomes 1.5 seconds.
		if (!_detail.Value.TryGetValue("Duration", out duration))
		{
			duration = (int)(buffDetail.Duration * 100);
		}

		BuffManager.Instance.AddBuff(target, caster, buffDetail, duration/100f);
	}

	/// <summary>
	/// Reads stat rows 1 to 10 in order and stops at the first incomplete row, so rows Stat1, Stat2
	/// and Stat4 apply only the first two.
	/// </summary>
	private void ApplyBoostStat(FighterEntity target)
	{
		// Get duration and pass-by condition
		var boostConfig = GetBoostConfig();
		
		// Try to apply stat boost
		for (int i = 1; i <= 10; i++)
		{
			if (!TryGetStatRow(i, out var statType, out var baseValue, out var baseValuePct, out var dependStatType))
			{
				break;
			}

			float finalValue = CalculateBoostValue(target, statType, dependStatType, baseValue, baseValuePct);

			if (boostConfig.IsPermanent)
			{
				HandlePermanentBoost(target, statType, finalValue);
			}
			else
			{
				ApplyTempBoost(target, statType, finalValue, boostConfig.Duration,
							   boostConfig.CanRefreshTime, boostConfig.CanStackValue);
			}
		}
	}

	/// <summary>
	/// Moves each stat to the stacked expected value by adding the difference: expected 120 with
	/// current 100 adds 20.
	/// </summary>
	private void ApplyAdjustStat(FighterEntity target)
	{
		// Adjust 逻辑相对于期望值只是一层差值，期望值保持和正常的 Boost stat 一样。
		var boostConfig = GetBoostConfig();

		// Try to apply stat boost
		for (int i = 1; i <= 10; i++)
		{
			if (!TryGetStatRow(i, out var statType, out var baseValue, out var baseValuePct, out var dependStatType))
			{
				break;
			}

			float expectedValue = CalculateBoostValue(target, statType, dependStatType, baseValue, baseValuePct);
			float currentValue = target.CurStat.GetAttribute(statType);
			float diffValue = expectedValue - currentValue;

			if (boostConfig.IsPermanent)
			{
				target.AddPermanentBoost(_instanceId, statType, diffValue);
			}
			else
			{
				// Both refresh and value stacking are off here, since the difference is already
				// the full correction.
				target.AddOrUpdateTempStat(_instanceId, statType, diffValue, boostConfig.Duration,
										 false, false);
			}
		}
	}

	/// <summary>
	/// Duration is in hundredths of a second; a missing or zero Duration makes the boost permanent.
	/// Values stack for every stacking type but NoStack.
	/// </summary>
	private (float Duration, bool IsPermanent, bool CanStackValue, bool CanRefreshTime) GetBoostConfig()
	{
		float duration = _detail.Value.TryGetValue("Duration", out int durationInt) ? durationInt / 100f : 0f;
		bool isPermanent = duration == 0;

		bool canStackValue = _detail.StackType == StackType.StackSameTargetEveryTick ||
							 _detail.StackType == StackType.StackSameTargetFirstTick ||
							 _detail.StackType == StackType.StackEveryTick ||
							 _detail.StackType == StackType.StackFirstTick;
		bool canRefreshTime = _detail.CanRefresh;
		return (duration, isPermanent, canStackValue, canRefreshTime);
	}

	/// <summary>
	/// A row needs a nonzero StatN and at least one of ValueN or ValuePctN; DependStatN is optional
	/// and defaults to the stat itself.
	/// </summary>
	private bool TryGetStatRow(int index, out StatisticType statType, out int baseValue, out int baseValuePct, out StatisticType dependStatType)
	{
		statType = StatisticType.Hp;
		baseValue = 0;
		baseValuePct = 0;
		dependStatType = statType;

		string statKey = $"Stat{index}";
		string valueKey = $"Value{index}";
		string valuePctKey = $"ValuePct{index}";
		string dependStatKey = $"DependStat{index}";

		if (!_detail.Value.TryGetValue(statKey, out int statValue) || statValue == 0)
		{
			return false;
		}

		bool hasValue = _detail.Value.TryGetValue(valueKey, out baseValue);
		bool hasValuePct = _detail.Value.TryGetValue(valuePctKey, out baseValuePct);

		if (!hasValue && !hasValuePct)
		{
			return false;
		}

		statType = (StatisticType)statValue;
		dependStatType = statType;
		if (_detail.Value.TryGetValue(dependStatKey, out int dependStatValue))
		{
			dependStatType = (StatisticType)dependStatValue;
		}

		return true;
	}

	/// <summary>
	/// For ratio stats Value wins and ValuePct is used only when Value is 0. Otherwise Value 10,
	/// ValuePct 20, base dependent stat 300 and 2 stacks give (10 + 60) * 2 = 140. Base stats are
	/// read, so earlier boosts do not compound.
	/// </summary>
	private float CalculateBoostValue(FighterEntity target, StatisticType statType, StatisticType dependStatType, int baseValue, int baseValuePct)
	{
		if (PerStatisticTypes.Contains(statType))
		{
			return baseValue != 0 ? baseValue / 100f * _stackCount : baseValuePct / 100f * _stackCount;
		}

		float dependStatValue = target.BaseStat.GetAttribute(dependStatType);
		return (baseValue + baseValuePct / 100f * dependStatValue) * _stackCount;
	}

	/// <summary>
	/// Same rules as CalculateBoostValue with a multiplier of one, for rewards that must not scale
	/// with stacks.
	/// </summary>
	private float CalculateBoostValueWithoutStack(FighterEntity target, StatisticType statType, StatisticType dependStatType, int baseValue, int baseValuePct)
	{
		if (PerStatisticTypes.Contains(statType))
		{
			return baseValue != 0 ? baseValue / 100f : baseValuePct / 100f;
		}
		float dependStatValue = target.BaseStat.GetAttribute(dependStatType);
		return baseValue + baseValuePct / 100f * dependStatValue;
	}

	private void HandlePermanentBoost(FighterEntity target, StatisticType statType, float finalValue)
	{
		// NoStack applies a permanent boost once per instance and stat. Later triggers leave it
		// unchanged.
		if (!target.HasPermanentBoost(_instanceId, statType))
		{
			target.AddPermanentBoost(_instanceId, statType, finalValue);
		}
		else if (_detail.StackType != StackType.NoStack)
		{
			target.AddPermanentBoost(_instanceId, statType, finalValue);
		}
	}

	/// <summary>
	/// Forwards to the fighter's temp-stat store under this instance id.
	/// </summary>
	private void ApplyTempBoost(FighterEntity target, StatisticType statType, float finalValue, float duration, bool canRefreshTime, bool canStackValue)
	{
		target.AddOrUpdateTempStat(_instanceId, statType, finalValue, duration, canRefreshTime, canStackValue);
	}

    // Steal 直接瓜分被攻击者属性
    private void ApplyStealStat(FighterEntity caster, FighterEntity target)
    {
        // Get duration and pass-by condition
        float duration = _detail.Value.TryGetValue("Duration", out int durationInt) ? durationInt / 100f : 0f;
        bool isPermanent = duration == 0;

        bool canStackValue = _detail.StackType == StackType.StackSameTargetEveryTick ||
                             _detail.StackType == StackType.StackSameTargetFirstTick ||
                             _detail.StackType == StackType.StackEveryTick ||
                             _detail.StackType == StackType.StackFirstTick;
        bool canRefreshTime = _detail.CanRefresh;

        // Try to apply stat boost
        for (int i = 1; i <= 10; i++)
        {
            string statKey = $"Stat{i}";
            string valueKey = $"Value{i}";
            string valuePctKey = $"ValuePct{i}";

            int baseValue = 0, baseValuePct = 0;
            if (!_detail.Value.TryGetValue(statKey, out int statValue) || statValue == 0)
            {
                break;
            }

			// Try Get Value or ValuePct
            bool hasValue = _detail.Value.TryGetValue(valueKey, out baseValue);
            bool hasValuePct = _detail.Value.TryGetValue(valuePctKey, out baseValuePct);

            if (!hasValue && !hasValuePct)
            {
                break;
            }

            StatisticType statType = (StatisticType)statValue;
            // Target base PhyAtt 200 with ValuePct 10 and 1 stack moves 20: the target gets -20
            // and the caster +20.
            float calcStat = (baseValue + baseValuePct / 100f * target.BaseStat.GetAttribute(statType));
            float finalValue = calcStat* _stackCount;

            if (isPermanent)
            {
                target.AddPermanentBoost(_instanceId, statType, -finalValue);
                caster.AddPermanentBoost(_instanceId, statType, finalValue);
            }
            else
            {
                target.AddOrUpdateTempStat(_instanceId, statType, -finalValue, duration, canRefreshTime, canStackValue);
                caster.AddOrUpdateTempStat(_instanceId, statType, finalValue, duration, canRefreshTime, canStackValue);
            }
        }
    }

    /// <summary>
    /// Sets health to zero directly, with no hit check or damage text.
    /// </summary>
    private void ApplyKillTarget(FighterEntity entity)
	{
		entity.SetHp(0);
	}

	/// <summary>
	/// ValuePct 50 resurrects at half of current maximum health.
	/// </summary>
	private void ApplyResurrection(FighterEntity entity)
	{
		entity.Resurrect(_detail.Value["ValuePct"] / 100f * entity.CurStat.MaxHealth);
	}

	/// <summary>
	/// Mirrors the x position around 0; y and z stay as they were.
	/// </summary>
	private void ApplyMoveToOppPos(FighterEntity entity)
	{
		var oldPosition = entity.transform.position;
		entity.transform.position = new Vector3(-oldPosition.x, oldPosition.y, oldPosition.z);
    }

	/// <summary>
	/// Pushes the fighter a short way back, at least 0.4 units, otherwise 10% of its height: height
	/// 6 gives 0.6.
	/// </summary>
	private void ApplySlideBack(FighterEntity entity)
	{
		if (entity == null)
		{
			return;
		}
		float slideDist = Mathf.Max(0.4f, entity.height * 0.10f);
		float dir;
		// Moves away from the locked target; with no target the direction comes from the team
		// side.
		if (entity.LockedTarget != null)
		{
			// Vector from self to target in world space.
			dir = entity.LockedTarget.transform.position.x - entity.transform.position.x > 0 ? -1f : 1f;
		}
		else
		{
			dir = (entity.Team == TeamSide.Left ? -1f : 1f);
		}

		// Clamped to the ±10 bounds used elsewhere here and tweened over 0.1 seconds.
		var targetX = Mathf.Clamp(entity.transform.position.x + dir * slideDist, -10f, 10f);
		entity.transform.DOMoveX(targetX, 0.1f).SetEase(Ease.OutQuad);
	}

	/// <summary>
	/// Removes a ValuePct share of the target's maximum health by setting health directly, shows it
	/// as physical damage, casts a visual spell and adds a buff.
	/// </summary>
	private void ApplyRandomLighting(FighterEntity caster, FighterEntity target)
	{
		if (target == null)
		{
			return;
		}

		if (!_detail.Value.TryGetValue("ValuePct", out int pct))
		{
			return;
		}

		float dmgPct = pct / 100f;
		float dmg = target.CurStat.MaxHealth * dmgPct;
		target.SetHp(target.Health - dmg);
		var hitInfo = new HitParam
		{
			IsCritical = false,
			HitFrame = 0,
			Attacker = caster,
			IsExtraAttack = true
		};
		hitInfo.DamageBreakdown.AddDamage(DamageSourceType.Physical, dmg);
		target.ShowDamageText(hitInfo);

        // A failed spell cast is logged and swallowed, so the buff and the kill credit below still
        // run.
        try
        {
            SpellManager.Instance.CastSpell(SpellType.ThunderStrike, target, target.transform.position,
                caster != null && caster.transform.localScale.x > 0);
        }
        catch (System.Exception e)
        {
            Debug.LogWarning($"Failed to cast ThunderStrike: {e}");
        }

        // Apply Taunt for 3s
        var buffDetail = LubanManager.Instance.GetBuffDetail(6);
        if (buffDetail != null)
        {
            BuffManager.Instance.AddBuff(target, caster, buffDetail, 3);
        }

        if (target.Health <= 0)
        {
            caster?.OnKillEnemy();
        }
    }

    /// <summary>
    /// Flat Value plus ValuePct percent of a caster stat; ValuePct counts only when DependStat is
    /// set, so a row with ValuePct alone deals 0.
    /// </summary>
    private void ApplyCauseTargetDmg(FighterEntity caster, FighterEntity target)
	{
		if (target == null)
		{
			return;
		}

		bool hasValue = _detail.Value.TryGetValue("Value", out int value);
		bool hasValuePct = _detail.Value.TryGetValue("ValuePct", out int valuePct);
		if (!hasValue && !hasValuePct)
		{
			return;
		}

		float finalDmg = value;

		// Check if we need to calculate additional damage based on stat dependencies
		if (_detail.Value.TryGetValue("DependStat", out int dependStat))
		{
			finalDmg += valuePct / 100f * caster.CurStat.GetAttribute((StatisticType)dependStat);
		}

		var hitInfo = new HitParam
		{
			IsCritical = false,
			HitFrame = 0,
			Attacker = caster,
			IsExtraAttack = true
		};
		hitInfo.DamageBreakdown.AddDamage(DamageSourceType.Physical, finalDmg);

		// Either the hit lands with kill credit or the target shows a miss.
		if (target.CheckCanHit(hitInfo, caster))
		{
			target.PerformHit(hitInfo);
			if (target.Health <= 0)
			{
				caster.OnKillEnemy();
			}
		}
		else
		{
			target.PerformMiss();
		}
	}

	/// <summary>
	/// Needs a Value or ValuePct plus DamageType and AdOrAp. AdOrAp 0 picks AD; any other value
	/// leaves AP.
	/// </summary>
	private void ApplyNormalDmg(FighterEntity caster, FighterEntity target)
	{
		if (target == null)
			return;
        //攻击力固定加算
        bool hasValue = _detail.Value.TryGetValue("Value", out int value);
        bool hasValuePct = _detail.Value.TryGetValue("ValuePct", out int valuePct);
        bool hasType = _detail.Value.TryGetValue("DamageType", out int damageType);
        bool hasArea = _detail.Value.TryGetValue("AdOrAp", out int damageArea);
        if (!hasValue && !hasValuePct || !hasType || !hasArea)
            return;
        //取得词条的Ad还是Ap
        bool isAdDamage = false;
		if (damageArea == 0)
			isAdDamage = true;
		else if(damageArea ==1)
			isAdDamage = false;
        //设置Atk
        //damageType:伤害类型 普魔火冰雷光暗
        DamageType type ;
        // Codes 1 to 5 map to their elements; every other code, including 0, falls to Poison.
        switch (damageType)
        {
            case 1:
                type = DamageType.Fire;
                break;
            case 2:
                type = DamageType.Ice;
                break;
            case 3:
                type = DamageType.Thunder;
                break;
            case 4:
                type = DamageType.Light;
                break;
            case 5:
                type = DamageType.Dark;
                break;
            default:
                type = DamageType.Poison;
                break;
        }
        var skillDetail = CombatEquation.CalculateSkillDamage(caster, target, damageType + 1, valuePct, isAdDamage);
        float atk = skillDetail.Item1;
        bool isCritical = skillDetail.Item2;
        float dmg = CombatEquation.CalculateDamageAfterDefence(target, caster, atk, 0, 0, isAdDamage, type);
        var hitInfo = new HitParam
        {
            IsCritical = false,
            HitFrame = 0,
            Attacker = caster,
            IsExtraAttack = true
        };
        hitInfo.DamageBreakdown.AddDamage((DamageSourceType)(1 + damageType), dmg);
        // The crit result from CalculateSkillDamage goes on the breakdown, while the hit's own
        // flag stays false.
        hitInfo.DamageBreakdown.IsCritical = isCritical;
        if (target.CheckCanHit(hitInfo, caster))
        {
            target.PerformHit(hitInfo);
            if (target.Health <= 0)
            {
                caster.OnKillEnemy();
            }
        }
        else
        {
            target.PerformMiss();
        }
    }

	/// <summary>
	/// Sets the flag directly; nothing here restores it.
	/// </summary>
	private void ApplyAvoidCritHit(FighterEntity entity)
	{
        entity.CanHitCritical = false;
	}

	private void ApplyAvoidDebuff(FighterEntity entity)
	{
        // Keyed by instance id, so the block belongs to this passive.
        entity.GrantDebuffBlock(InstanceId);
    }

	private void ApplyRefreshAutoAttack(FighterEntity target)
    {
        target.PerformCoolDownEnd();
    }

    private void ApplyAddExtraLife(FighterEntity target)
	{
        // Adds one life per firing regardless of stacks; Apply's death check reads LifeCount.
        target.LifeCount++;
	}

    /// <summary>
    /// 对选定目标施加带有AOE效果的额外伤害
    /// </summary>
    /// <param name="caster">技能释放者</param>
    /// <param name="hitInfo">原始攻击的命中信息，用于计算伤害比例</param>
    private void ApplyExtraAoeDamage(FighterEntity caster, HitParam? hitInfo = null)
    {
        if (hitInfo == null)
        {
            return;
        }
    
        // 只处理普通攻击触发的额外伤害，技能和被动伤害不处理
        var orginalHitInfo = hitInfo.Value;
        if (orginalHitInfo.IsExtraAttack)
        {
            return;
        }

        if (orginalHitInfo.IgnoreOnHitPass)
        {
            return;
        }

        // 获取伤害比例
        float dmgRatio = _detail.Value["ValuePct"] / 100f;
        // 获取伤害数值依赖属性
        bool hasDependStat=(_detail.Value.TryGetValue("DependStat", out int dependStat) || _detail.Value.TryGetValue("DependsStat", out dependStat));

        // 获取目标列表
        var targets = PassiveTargetSelector.GetTarget(caster, _detail.TargetSelect, _detail.TargetSelectValue);
        foreach (var t in targets)
        {
            // 计算伤害值
            float value;
            if (hasDependStat)
            {
                value = t.CurStat.GetAttribute((StatisticType)dependStat) * dmgRatio;
            }
            else
            {
                // ValuePct 25 on a 400-damage hit deals 100 to each target.
                value = orginalHitInfo.DamageBreakdown.TotalDamage * dmgRatio;
            }

            var hitInfo2 = new HitParam
            {
                IsCritical = false,
                HitFrame = 0,
                Attacker = caster,
                IsExtraAttack = true,
                IgnoreOnHitPass=true
            };
            hitInfo2.DamageBreakdown.AddDamage(orginalHitInfo.DamageBreakdown.MainType, value);
            if (t.CheckCanHit(hitInfo2, caster))
            {
                t.PerformHit(hitInfo2);
                if (t.Health <= 0)
                {
                    caster.OnKillEnemy();
                }
            }
        }
        _lastTriggerTime = Time.time;
    }

    /// <summary>
    /// Summons one clone of the caster, subject in order to: a live caster, not a clone itself,
    /// able to spawn, and below its alive-clone cap.
    /// </summary>
    private void ApplySpawnClone(FighterEntity caster, FighterEntity target = null, HitParam? hitInfo = null)
    {
        if (caster == null || !caster)
        {
            return;
        }

        // 克隆体自身不允许再召唤克隆体
        if (caster.IsClone())
        {
            return;
        }

        if (!caster.CanSpawnMinion())
        {
            return;
        }

        // 存活克隆体数量上限：达到 MaxAliveCloneCount 后停止召唤
        if (caster.GetAliveCloneCount() >= caster.MaxAliveCloneCount)
        {
            return;
        }

        // 读取配置：HpPercent（默认40）、CanCastAbility（默认1）
        if (!_detail.Value.TryGetValue("HpPercent", out int hpPercent))
        {
            hpPercent = 40;
        }
        if (!_detail.Value.TryGetValue("CanCastAbility", out int canCastAbilityInt))
        {
            canCastAbilityInt = 1;
        }
        bool canCastAbility = canCastAbilityInt != 0;

        // 通过生成管理器克隆出召唤物（继承施法者属性）
        var clone = SpawnFighterManager.Instance.SpawnClone(caster, hpPercent, canCastAbility);
        if (clone == null)
        {
            return;
        }

        // 设置召唤物的SpriteRenderer的颜色为半透明
        var spriteRenderers = clone.GetComponentsInChildren<SpriteRenderer>();
        foreach (var spriteRenderer in spriteRenderers)
        {
            var color = spriteRenderer.color;
            color.a = 0.8f;
            spriteRenderer.color = color;
        }

        // 设置召唤物的GameObjectName  例如：Vampire_Clone
        clone.gameObject.name = caster.gameObject.name + "_Clone";
        // 将生成的召唤物注册到召唤者下
        caster.AddMinion(clone);

    }

    private void ApplyMagicBuff(FighterEntity caster, FighterEntity target, HitParam? hitInfo = null)
    {
        if (hitInfo == null)
            return;
        var orginalHitInfo = hitInfo.Value;
        // The caster's highest damage type, when present, replaces the hit's own type.
        var mainDamageType = caster._curStatCache.GetHighestDmgType();
        DamageType curDamageType = (DamageType)orginalHitInfo.DamageBreakdown.MainType;
        if (mainDamageType != null)
            curDamageType = (DamageType)((int)mainDamageType - 221 + 1);
        
        int newBuffId = -1;
        // Fire and Ice each have their own buff id; every other type falls to one shared id.
        switch (curDamageType)
        {
            case DamageType.Fire:
                newBuffId = 7;
                break;
            case DamageType.Ice:
                newBuffId = 8;
                break;
            default:
                newBuffId = 1;
                break;
        }
        var buffDetail = LubanManager.Instance.GetBuffDetail(newBuffId);

        // Uses float.MinValue as duration, the same value ApplyAddBuff passes.
        BuffManager.Instance.AddBuff(target, caster, buffDetail, float.MinValue);
    }

    /// <summary>
    /// Deals AP damage of the chosen element, then adds that element's buff only if the hit lands.
    /// </summary>
    private void ApplyMagicDmgAndBuff(FighterEntity caster, FighterEntity target, HitParam? hitInfo = null)
    {
        if (hitInfo == null)
            return;

        var orginalHitInfo = hitInfo.Value;
        bool hasValue = _detail.Value.TryGetValue("Value", out int value);
        bool hasValuePct = _detail.Value.TryGetValue("ValuePct", out int valuePct);

        if (!hasValue && !hasValuePct) return;

        // 确定伤害类型
        var mainDamageType = caster._curStatCache.GetHighestDmgType();
        DamageType curDamageType = (DamageType)orginalHitInfo.DamageBreakdown.MainType;
        if (mainDamageType != null)
            curDamageType = (DamageType)((int)mainDamageType - 221 + 2);

        // 根据伤害类型确定BUFF ID
        int newBuffId = -1;
        switch (curDamageType)
        {
            case DamageType.Fire:
                newBuffId = 7;
                break;
            case DamageType.Ice:
                newBuffId = 8;
                break;

            case DamageType.Light:
                newBuffId = 1;
                break;

            case DamageType.Thunder:
                newBuffId = 6;
                break;
            case DamageType.Dark:
                newBuffId = 2;
                break;
            case DamageType.Poison:
                newBuffId = 3;
                break;
        }

        // 如果没有找到有效的BUFF，记录警告并返回
        if (newBuffId == -1)
        {
            Debug.LogWarning($"MagicDmgAndBuff Passive: Invalid buff detail for damage type {curDamageType} and no ap damage type.");
            return;
        }


        // 计算伤害
        float hitDmg = caster.CurStat.ApAttack * valuePct / 100 + value;
        float dmgBonus = 1 + caster.CurStat.GetDamage(curDamageType);
        float criMultiplier = 1;
        if (orginalHitInfo.IsCritical)
        {
            criMultiplier += caster.CurStat.CriticalBonus;
        }
        float hitDmgValue = hitDmg * dmgBonus * criMultiplier;

        // 应用伤害
        float dmg = CombatEquation.CalculateDamageAfterDefence(target, caster, hitDmgValue, orginalHitInfo.IsAbility ? 2 : 1, orginalHitInfo.HitFrame, false, curDamageType);
        var hitInfoCopy = new HitParam
        {
            IsCritical = orginalHitInfo.IsCritical,
            HitFrame = orginalHitInfo.HitFrame,
            Attacker = caster,
            IsAbility = orginalHitInfo.IsAbility,
            IgnoreKnockBack = true,
            IgnoreOnHitPass = true
        };
        hitInfoCopy.DamageBreakdown.AddDamage((DamageSourceType)curDamageType, dmg);

        if (!target.CheckCanHit(hitInfoCopy, caster))
        {
            return; // 无法命中则直接返回，不施加BUFF
        }

        // 成功命中，应用伤害
        target.PerformHit(hitInfoCopy);

        if (target.Health <= 0)
        {
            caster.OnKillEnemy();
        }

        // 添加BUFF
        var buffDetail = LubanManager.Instance.GetBuffDetail(newBuffId);
        BuffManager.Instance.AddBuff(target, caster, buffDetail, float.MinValue);

    }

    /// <summary>
    /// Whether this instance's crit bonus is currently applied; it is kept per instance, not per
    /// fighter.
    /// </summary>
    private bool _critAdded;
    /// <summary>
    /// Each firing costs 100 gold while the player has it; the crit bonus is added once and stays
    /// while payments continue.
    /// </summary>
    private void ApplyGoldAndCrit(FighterEntity target)
    {
        //金币不足100时移除加成
        if (PlayerDataManager.Instance.GoldCurrency < 100)
        {
                if (_critAdded)
                {
                    // Below 100 gold the bonus is overwritten with zero values instead of being
                    // removed.
                    target.AddOrUpdateTempStat(_instanceId, StatisticType.Critical, 0f, 0, true, false);
                    target.AddOrUpdateTempStat(_instanceId, StatisticType.CriticalDmg, 0f, 0, true, false);
                    _critAdded = false;
                }
            return;
        }
        PlayerDataManager.Instance.MinusGold(100);
        if (!_critAdded)
        {
            target.AddOrUpdateTempStat(_instanceId, StatisticType.Critical, 0.2f, 99999, true, false);
            target.AddOrUpdateTempStat(_instanceId, StatisticType.CriticalDmg, 0.5f, 99999, true, false);
            _critAdded = true;
        }
    }

    /// <summary>
    /// Deals AP thunder damage to selected targets on basic hits, at most once per frame for this
    /// instance.
    /// </summary>
    private void ApplyChainThunderDamage(FighterEntity caster, HitParam? hitInfo = null)
    {
        if (hitInfo == null)
        {
            return;
        }

        // 只处理普通攻击触发的额外伤害，技能和被动伤害不处理
        var orginalHitInfo = hitInfo.Value;
        if (orginalHitInfo.IsExtraAttack)
        {
            return;
        }

        // 防止同一帧内重复触发（同帧内改变的状态值无法立即生效）
        if (Time.frameCount == _lastTriggerFrame)
            return;

        // 获取伤害比例
        float dmgRatio = 0.3f;
        if (_detail.Value.TryGetValue("ValuePct", out int valuePct))
        {
            dmgRatio = valuePct / 100f;
        }

        // 计算额外伤害
        float hitDmg = caster.CurStat.ApAttack * dmgRatio;
        float dmgBonus = 1 + caster.CurStat.GetDamage(DamageType.Thunder);
        float criMultiplier = 1;
        if (orginalHitInfo.IsCritical)
        {
            criMultiplier += caster.CurStat.CriticalBonus;
        }
        float hitDmgValue = hitDmg * dmgBonus * criMultiplier;

        // 获取目标列表
        var targetSelect = _detail.TargetSelect == PassiveTargetSelect.None ? _detail.PreqTarget : _detail.TargetSelect;
        var targets = PassiveTargetSelector.GetTarget(caster, targetSelect, _detail.TargetSelectValue);

        // Stamped before the hits, so a trigger reached from inside PerformHit in the same frame
        // returns early.
        _lastTriggerFrame = Time.frameCount;
        foreach (var t in targets)
        {
            if (t == null)
                continue;

            float dmg = CombatEquation.CalculateDamageAfterDefence(t, caster, hitDmgValue, 2, orginalHitInfo.HitFrame, false, DamageType.Thunder);
            var hitInfoCopy = new HitParam
            {
                IsCritical = orginalHitInfo.IsCritical,
                HitFrame = orginalHitInfo.HitFrame,
                Attacker = caster,
                IsAbility = true,
                IsExtraAttack = true,
                IgnoreKnockBack=true,
                IgnoreOnHitPass=true
            };
            hitInfoCopy.DamageBreakdown.AddDamage(DamageSourceType.Thunder, dmg);

            if (t.CheckCanHit(hitInfoCopy, caster))
            {
                t.PerformHit(hitInfoCopy);
                if (t.Health <= 0)
                {
                    caster.OnKillEnemy();
                }
            }
        }
        _lastTriggerTime = Time.time;
    }

    /// <summary>
    /// 对一定范围内的敌人施加AP冰属性伤害
    /// </summary>
    private void ApplyAoeIceDmgOnHit(FighterEntity caster, FighterEntity target)
    {
        if (caster == null)
        {
            return;
        }

        // 获取伤害比例
        float dmgRatio = 0.3f;
        if (_detail.Value.TryGetValue("ValuePct", out int valuePct))
        {
            dmgRatio = valuePct / 100f;
        }

        // 确定目标选择方式和范围
        var targetSelect = _detail.TargetSelect == PassiveTargetSelect.None ? PassiveTargetSelect.SelfRangeTargets : _detail.TargetSelect;
        float range = _detail.TargetSelectValue > 0 ? _detail.TargetSelectValue : 2f;

        var targets = PassiveTargetSelector.GetTarget(caster, targetSelect, range);
        foreach (var t in targets)
        {
            // The caster is skipped even when the selector returns it.
            if (t == null || t == caster)
                continue;

            // 计算冰属性伤害（AP冰伤）
            float hitDmg = caster.CurStat.ApAttack * dmgRatio;
            float dmgBonus = 1 + caster.CurStat.GetDamage(DamageType.Ice);
            float hitDmgValue = hitDmg * dmgBonus;
            float dmg = CombatEquation.CalculateDamageAfterDefence(t, caster, hitDmgValue, 2, 0, false, DamageType.Ice);

            var hitInfo = new HitParam
            {
                IsCritical = false,
                HitFrame = 0,
                Attacker = caster,
                IsAbility = true,
                IsExtraAttack = true,
                IgnoreKnockBack = true,
                IgnoreOnHitPass = true
            };
            hitInfo.DamageBreakdown.AddDamage(DamageSourceType.Ice, dmg);

            if (t.CheckCanHit(hitInfo, caster))
            {
                t.PerformHit(hitInfo);
                if (t.Health <= 0)
                {
                    caster.OnKillEnemy();
                }
            }
        }
        _lastTriggerTime = Time.time;
    }

    /// <summary>
    /// Counts calls per caster: the first Delay calls do nothing, then each call refills mana
    /// unless locked and removes ValuePct of maximum health.
    /// </summary>
    private void ApplyMaxMpLoseHpAfterTime(FighterEntity caster)
    {
        // 获取配置参数
        if (!_detail.Value.TryGetValue("Delay", out int Delay))
        {
            Delay = 10; // 默认延迟10次触发
        }
        if (!_detail.Value.TryGetValue("ValuePct", out int valuePct))
        {
            valuePct = 15; // 默认减少15%生命值
        }

        // 记录计时器，初始化计数器
        if (!_effectTimers.ContainsKey(caster))
        {
            _effectTimers[caster] = 0;
        }
        _effectTimers[caster]++;

        // 确保计时器已经超过触发次数
        if (_effectTimers[caster] <= Delay)
        {
            return;
        }

        // 回满魔力并减少生命值百分比
        if (!caster.IsManaLocked)
        {
            caster.SetMp(caster.CurStat.MaxMana);
        }
        // With Delay 10 and 15%, call 11 onward each takes 15%; from full health the seventh drain
        // reaches zero.
        float reduceHp = caster.CurStat.MaxHealth * (valuePct / 100f);
        caster.SetHp(caster.Health - reduceHp);

        // 如果生命值小于等于0，调用死亡方法
        if (caster.Health <= 0)
        {
            caster.SetHp(0);
            caster.PerformDead();
            // The counter is dropped on death, so a resurrected caster waits the full delay again.
            _effectTimers.Remove(caster);
        }
    }

    /// <summary>
    /// Deals Value percent of the hit's total damage, default 20, to a target carrying any debuff:
    /// a 500-damage hit adds 100.
    /// </summary>
    private void ApplyExtraTrueDmgIfDebuff(FighterEntity caster, FighterEntity target, HitParam? hitInfo = null)
    {
        if (hitInfo == null)
        {
            return;
        }

        var orginalHitInfo = hitInfo.Value;
        // 获取伤害比例（默认20%）
        if (!_detail.Value.TryGetValue("Value", out int Value))
        {
            Value = 20;
        }

        // 计算基于本次伤害的伤害量
        float originalDamage = orginalHitInfo.DamageBreakdown.TotalDamage;
        if (originalDamage <= 0)
        {
            return;
        }

        var meetCondition = BuffManager.Instance.HasAnyDebuff(target);
        if (!meetCondition)
        {
            return;
        }

        // The extra hit keeps the original main damage type.
        float extraDamage = originalDamage * (Value / 100f);

        // 应用伤害
        var hitInfoCopy = new HitParam
        {
            IsCritical = false,
            HitFrame = orginalHitInfo.HitFrame,
            Attacker = caster,
            IsAbility = orginalHitInfo.IsAbility,
            IgnoreKnockBack = true,
            IgnoreOnHitPass = true
        };
        // 使用原始攻击的主伤害类型
        hitInfoCopy.DamageBreakdown.AddDamage(orginalHitInfo.DamageBreakdown.MainType, extraDamage);

        if (!target.CheckCanHit(hitInfoCopy, caster))
        {
            return; // 无法命中则直接返回
        }

        // 成功命中，应用伤害
        target.PerformHit(hitInfoCopy);

        if (target.Health <= 0)
        {
            caster.OnKillEnemy();
        }
    }

    /// <summary>
    /// Scales attack percent up and defence percent down by the master volume: half volume gives
    /// +0.1 and -0.1.
    /// </summary>
    private void ApplyVolumeStats(FighterEntity target)
    {
        float masterVolume = AudioManager.Instance.GetMasterVolume();
        
        // 根据音量设置加成和减成，如果音量为0则加成和减成也为0
        float buffPer = 0.2f * masterVolume;   // 音量100%时加20%，音量0%时加0%
        float debuffPer = -0.2f * masterVolume; // 音量100%时减20%，音量0%时减0%

        // 应用加成（总是应用，即使值为0）
        target.AddOrUpdateTempStat(_instanceId, StatisticType.PhyAttPer, buffPer, 99999f, true, false);
        target.AddOrUpdateTempStat(_instanceId, StatisticType.ApAttPer, buffPer, 99999f, true, false);

        // 应用减成（总是应用，即使值为0）
        target.AddOrUpdateTempStat(_instanceId, StatisticType.PhyDefPer, debuffPer, 99999f, true, false);
        target.AddOrUpdateTempStat(_instanceId, StatisticType.ApDefPer, debuffPer, 99999f, true, false);
    }

    /// <summary>
    /// Sets an absolute scale rather than shrinking relative to the current one: Value 70 gives
    /// 0.7, and a fighter already at 0.7 is set to 0.7 again.
    /// </summary>
    private void ApplyShrinkModel(FighterEntity target)
    {
        if (target == null)
        {
            return;
        }

        float currentScale = Mathf.Abs(target.transform.localScale.x);
        // 如果当前缩放已经小于等于50%（0.5 + 0.01），则本技能不再影响直接跳过
        if (currentScale <= 0.5f + 0.01f)
        {
            return;
        }

        // 保留左右朝向
        float direction = target.transform.localScale.x >= 0 ? 1f : -1f;

        // 从配置读取缩小百分比，默认50%
        float shrinkRatio = 0.5f;
        if (_detail.Value.TryGetValue("Value", out int shrinkValue) && shrinkValue > 0)
        {
            shrinkRatio = shrinkValue / 100f;
        }

        // Keeps the facing sign on x so the fighter still looks the same way.
        target.transform.localScale = new Vector3(direction * shrinkRatio, shrinkRatio, shrinkRatio);
    }

    /// <summary>
    /// Value 150 sets the projectile visual scale to 1.5; a missing or non-positive Value uses 2.
    /// </summary>
    private void ApplyGrowProjectile(FighterEntity caster)
    {
        if (caster == null)
        {
            return;
        }

        // 默认放大到2倍
        float growRatio = 2f;
        if (_detail.Value.TryGetValue("Value", out int growValue) && growValue > 0)
        {
            growRatio = growValue / 100f;
        }

        caster.SetProjectileVisualScale(growRatio);
    }

    /// <summary>
    /// BlockAndKnockBack 被动：按配置概率触发格挡，并将自身向远离攻击者方向位移。
    /// 返回 true 表示本次受击被格挡。
    /// </summary>
    public bool TryPassiveBlock(FighterEntity self, FighterEntity attacker)
    {
        if (_detail.Effect != PassiveEffect.BlockAndKnockBack || self == null)
        {
            return false;
        }

        // 概率（默认 30）
        int triggerChance = 30;
        if (_detail.Value.TryGetValue("Value", out int v) && v > 0)
        {
            triggerChance = v;
        }

        // The integer roll is 0 to 99, so chance 30 blocks on 30 of 100 rolls and any value of 100
        // or more always blocks.
        if (UnityEngine.Random.Range(0, 100) >= triggerChance)
        {
            return false;
        }

        // 击退距离（默认 3）
        int knockBackDist = 3;
        if (_detail.Value.TryGetValue("KnockBack", out int kb) && kb > 0)
        {
            knockBackDist = kb;
        }

        // 位移方向：远离攻击者；攻击者为 null 时用队伍反方向
        float dir;
        if (attacker != null)
        {
            // Equal x positions push in the positive direction.
            dir = self.transform.position.x >= attacker.transform.position.x ? 1f : -1f;
        }
        else
        {
            dir = (self.Team == TeamSide.Left ? -1f : 1f);
        }

        float targetX = Mathf.Clamp(self.transform.position.x + dir * knockBackDist * 1f,
                                     -10f, 10f);

        // Stops running tweens on the transform without completing them, so an earlier move does
        // not fight the knock-back.
        self.transform.DOKill(false);
        self.transform.DOMoveX(targetX, 0.25f).SetEase(Ease.OutQuad);

        return true;
    }

    #region CPU 机型专属被动
    /// <summary>
    /// Starts a coroutine owned by the caster under this effect id.
    /// </summary>
    private void ApplyDropPoop(FighterEntity caster)
    {
        if (caster == null)
            return;

        caster.StartManagedPassiveCoroutine(_skillEffectId, DropPoopLoop(caster, _skillEffectId));
    }

    /// <summary>
    /// Config is read once when the loop starts; times are in seconds, chances and percents are
    /// integers out of 100.
    /// </summary>
    private IEnumerator DropPoopLoop(FighterEntity caster, int passiveId)
    {
        float intervalMin = _detail.Value.TryGetValue("IntervalMin", out int iMin) ? iMin : 3f;
        float intervalMax = _detail.Value.TryGetValue("IntervalMax", out int iMax) ? iMax : 6f;
        if (intervalMax < intervalMin) intervalMax = intervalMin;
        float slowPct = (_detail.Value.TryGetValue("SlowPct", out int sp) ? sp : 90) / 100f;
        float slowDuration = _detail.Value.TryGetValue("SlowDuration", out int sd) ? sd : 2f;
        int goldChance = _detail.Value.TryGetValue("GoldChance", out int gc) ? gc : 5;
        float goldBonusPct = (_detail.Value.TryGetValue("GoldBonusPct", out int gb) ? gb : 100) / 100f;
        float fallDuration = _detail.Value.TryGetValue("FallDuration", out int fd) ? fd : 2f;
        float maxLife = _detail.Value.TryGetValue("MaxLife", out int ml) ? ml : 10f;

        float midStart = -6f;
        float midEnd = 6f;
        // 隔离多个实例（各自在不同战场空格里）的坐标——战场之间距离 200。
        float yOffset = caster.BattleTeamIndex * 200f;

        // 等待进入战斗
        while (caster != null
            && caster.gameObject != null
            && caster.gameObject.activeInHierarchy
            && !(CombatManager.Instance != null && CombatManager.Instance.IsTeamInBattle(caster.BattleTeamIndex)))
        {
            yield return null;
        }

        // Runs until the caster is gone, inactive or its team leaves battle; each pass spawns one
        // drop and waits a random interval.
        while (caster != null && caster.gameObject != null && caster.gameObject.activeInHierarchy
               && CombatManager.Instance != null && CombatManager.Instance.IsTeamInBattle(caster.BattleTeamIndex))
        {
            float x = Random.Range(midStart, midEnd);
            bool isGolden = Random.Range(0, 100) < goldChance;
            if (isGolden)
            {
                // Gold is added when a golden drop spawns, before it lands.
                PlayerDataManager.Instance.AddGold(1000d);
            }
            PoopDropEntity.Spawn(
                caster,
                new Vector3(x, 7f + yOffset, 0f),
                -0.35f + yOffset,
                fallDuration,
                passiveId,
                slowPct,
                slowDuration,
                isGolden,
                goldBonusPct,
                maxLife);

            float nextInterval = Random.Range(intervalMin, intervalMax);
            yield return new WaitForSeconds(nextInterval);
        }
    }

    #endregion

    private void ApplyAddBuff(FighterEntity caster, FighterEntity target)
	{
		int index = _detail.Value["Index"];
		var buffDetail = LubanManager.Instance.GetBuffDetail(index);
		BuffManager.Instance.AddBuff(target, caster, buffDetail, float.MinValue);
	}

	private void ApplyRemoveBuff(FighterEntity caster, FighterEntity target)
	{
		int index = _detail.Value["Index"];
		BuffManager.Instance.RemoveBuff(target, index, caster);
	}

	private void ApplyClearDebuff(FighterEntity caster, FighterEntity target)
	{
		BuffManager.Instance.ClearDebuffs(target);
	}

    #region CPU专属被动
    /// <summary>
    /// Mirrors the Win32 layout: two 32-bit halves, low first, so the field order must stay for
    /// marshalling.
    /// </summary>
    private struct FILETIME
    {
        public uint dwLowDateTime;
        public uint dwHighDateTime;
    }

    /// <summary>
    /// Windows-only import; on other platforms the call throws and ApplyCpuCritRate's catch falls
    /// back to a random value.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "GetSystemTimes", SetLastError = true)]
    private static extern bool GetSystemTimes(out FILETIME idleTime, out FILETIME kernelTime, out FILETIME userTime);

    private static long FileTimeToLong(FILETIME ft)
    {
        // Shift binds tighter than OR, so the high half moves up 32 bits and the low half fills
        // the bottom.
        return (long)ft.dwHighDateTime << 32 | ft.dwLowDateTime;
    }

    /// <summary>
    /// 按当前系统CPU占用率设置暴击率，无法读取时取20~70之间的随机值。
    /// </summary>
    private void ApplyCpuCritRate(FighterEntity caster, FighterEntity target)
    {
        if (target == null)
        {
            return;
        }

        float cpuUsage;
        try
        {
            if (!GetSystemTimes(out var idleStart, out var kernelStart, out var userStart))
            {
                cpuUsage = UnityEngine.Random.Range(20f, 70f);
            }
            else
            {
                long idleBefore = FileTimeToLong(idleStart);
                long totalBefore = FileTimeToLong(kernelStart) + FileTimeToLong(userStart);

                // 采样间隔
                Thread.Sleep(200);

                if (!GetSystemTimes(out var idleEnd, out var kernelEnd, out var userEnd))
                {
                    cpuUsage = UnityEngine.Random.Range(20f, 70f);
                }
                else
                {
                    long idleDelta = FileTimeToLong(idleEnd) - idleBefore;
                    long totalDelta = FileTimeToLong(kernelEnd) + FileTimeToLong(userEnd) - totalBefore;
                    if (totalDelta > 0)
                    {
                        // An idle delta of 600 over a total delta of 2000 gives 70% usage, so a
                        // crit rate of 0.7.
                        cpuUsage = (1f - (float)idleDelta / totalDelta) * 100f;
                    }
                    else
                    {
                        cpuUsage = UnityEngine.Random.Range(20f, 70f);
                    }
                }
            }
        }
        catch (System.Exception)
        {
            cpuUsage = UnityEngine.Random.Range(20f, 70f);
        }

        cpuUsage = Mathf.Clamp(cpuUsage, 0f, 100f);
        float critRate = cpuUsage / 100f;
        target.AddOrUpdateTempStat(_instanceId, StatisticType.Critical, critRate, 99999f, false, false);
    }

    /// <summary>
    /// Static, so at most one swap runs per frame across all instances; the buffer is reused to
    /// avoid allocation.
    /// </summary>
    private static int _lastSwapFrame = -1;
    private static readonly List<FighterEntity> _swapBuffer = new List<FighterEntity>(16);

    /// <summary>
    /// Mirrors each living fighter in the caster's battle around x = 5 or x = -5 by side: 3 moves
    /// to 7 and -2 to -8.
    /// </summary>
    private void ApplySwapPosition(FighterEntity caster)
    {
        if (caster == null)
        {
            return;
        }

        // 同一帧内只执行一次换位
        if (Time.frameCount == _lastSwapFrame)
        {
            return;
        }
        _lastSwapFrame = Time.frameCount;

        CombatManager manager = CombatManager.Instance;
        if (manager == null)
        {
            return;
        }

        int curBelongTeamIndex = caster.BattleTeamIndex;

        _swapBuffer.Clear();
        try
        {
            CombatManager.BattleTeamState teamState = manager.GetTeamState(curBelongTeamIndex);
            if (teamState != null)
            {
                CollectAliveFighters(teamState.LeftFighters, _swapBuffer);
                CollectAliveFighters(teamState.RightFighters, _swapBuffer);
            }

            int processedCount = 0;
            for (int i = 0; i < _swapBuffer.Count; i++)
            {
                FighterEntity entity = _swapBuffer[i];

                Vector3 curPos = entity.transform.position;
                float mirroredX;
                if (curPos.x >= 0f)
                {
                    mirroredX = 10f - curPos.x;
                }
                else
                {
                    mirroredX = -10f - curPos.x;
                }
                Vector3 targetPos = new Vector3(mirroredX, curPos.y, curPos.z);

                // A fighter already on its mirror point, such as x = 5, is skipped.
                if (Mathf.Abs(curPos.x - mirroredX) < 0.01f)
                {
                    continue;
                }

                // A per-fighter tween id lets a new swap kill that fighter's running swap tween
                // first.
                string id = "SwapPos_" + entity.GetInstanceID();
                DOTween.Kill(id, false);
                entity.transform.DOMove(targetPos, 0.6f).SetId(id).SetEase(Ease.InOutQuad);
                processedCount++;
            }
        }
        finally
        {
            // Cleared again in finally so no fighter references stay in the static buffer.
            _swapBuffer.Clear();
        }
    }

    /// <summary>
    /// 收集列表中存活的战斗单位
    /// </summary>
    private static void CollectAliveFighters(List<FighterEntity> source, List<FighterEntity> dest)
    {
        if (source == null)
        {
            return;
        }
        for (int i = 0; i < source.Count; i++)
        {
            FighterEntity f = source[i];
            if (f == null || !f || f.IsDead())
            {
                continue;
            }
            dest.Add(f);
        }
    }

    /// <summary>
    /// Only within Range of the target: heals the caster by HealPct of maximum health and slows it
    /// by SlowPct.
    /// </summary>
    private void ApplyDevourSoul(FighterEntity caster, FighterEntity target)
    {
        if (target == null || caster == null)
        {
            return;
        }

        // 配置：
        // Range     判定距离（默认 2）
        // HealPct   回复攻击者最大生命百分比（默认 30）
        // SlowPct   攻击者自身扣速百分比（默认 30）
        float range = _detail.Value.TryGetValue("Range", out int rangeInt) ? rangeInt : 2f;
        float healPct = _detail.Value.TryGetValue("HealPct", out int healInt) ? healInt / 100f : 0.3f;
        float slowPct = _detail.Value.TryGetValue("SlowPct", out int slowInt) ? slowInt / 100f : 0.3f;

        float dist = Vector3.Distance(caster.transform.position, target.transform.position);
        if (dist > range) return;        // 超出距离则技能失效

        // 攻击者回复
        float healValue = caster.CurStat.MaxHealth * healPct;
        if (healValue > 0)
        {
            caster.PerformHeal(healValue);
        }

        // 攻击者自身扣速，canStackValue=true 叠加多次
        caster.AddOrUpdateTempStat(_instanceId, StatisticType.SpeedPer, -slowPct, 99999f, false, true);
    }
    #endregion

    /// <summary>
    /// Equation 0 gives 5% per full 15% of missing health, capped at 30%: health rate 0.55 gives
    /// floor(3) = 3 steps, so 0.15. Other equation ids give 0.
    /// </summary>
    private float GetEquationResult(FighterEntity entity, int eqt)
    {
        float result = 0;
        //根据生命值
        if (eqt == 0)
        {
            result += 0.05f * Mathf.Floor((1 - entity.HealthRate) / 0.15f);
            result = Mathf.Min(result, 0.3f);
        }
        return result;
    }

    /// <summary>
    /// BoostStatByMissingHp (被动): 根据目标已损失生命值百分比动态增加属性。
    /// 配置 Interval -> 每损失该比例生命值增加一档；ValuePct/Value -> 每档增加量；Maximum -> 上限；Stat1 -> 对应属性。
    /// </summary>
    private void ApplyBoostStatByMissingHp(FighterEntity target)
    {
        if (!_detail.Value.TryGetValue("Stat1", out int statVal) || statVal == 0)
            return;
        if (!_detail.Value.TryGetValue("Interval", out int intervalVal) || intervalVal <= 0)
            return;
        StatisticType statType = (StatisticType)statVal;
        float interval = intervalVal / 100f;
        if (interval <= 0)
            return;
        int steps = Mathf.FloorToInt((1f - target.HealthRate) / interval);
        float value = 0f;
        // Key priority is ValuePct, Value, ValuePct1, Value1; with none of them the stored value
        // is 0.
        if (_detail.Value.TryGetValue("ValuePct", out int valuePct))
        {
            value = (valuePct / 100f) * steps;
        }
        else if (_detail.Value.TryGetValue("Value", out int valInt))
        {
            value = valInt * steps;
        }
        else if (_detail.Value.TryGetValue("ValuePct1", out int valuePct1))
        {
            value = (valuePct1 / 100f) * steps;
        }
        else if (_detail.Value.TryGetValue("Value1", out int valInt1))
        {
            value = valInt1 * steps;
        }
        // Maximum is read as a percent when either percent key exists, otherwise as a flat cap.
        if (_detail.Value.TryGetValue("Maximum", out int max))
        {
            if (_detail.Value.ContainsKey("ValuePct") || _detail.Value.ContainsKey("ValuePct1"))
                value = Mathf.Min(value, max / 100f);
            else
                value = Mathf.Min(value, (float)max);
        }
        target.AddOrUpdateTempStat(_instanceId, statType, value, 99999f, true, false);
    }

    /// <summary>
    /// 根据目标已损失百分比计算要加的属性值（返回最终加的数值）。
    /// </summary>
    private float CalculateMissingHpBoost(FighterEntity target)
    {
        if (!_detail.Value.TryGetValue("Interval", out int intervalVal) || intervalVal <= 0)
            return 0f;
        float interval = intervalVal / 100f;
        int steps = Mathf.FloorToInt((1f - target.HealthRate) / interval);
        if (steps <= 0)
            return 0f;

        if (_detail.Value.TryGetValue("ValuePct", out int valuePct))
        {
            float total = (valuePct / 100f) * steps;
            if (_detail.Value.TryGetValue("Maximum", out int max))
                total = Mathf.Min(total, max / 100f);
            return total;
        }
        else if (_detail.Value.TryGetValue("Value", out int valInt))
        {
            float total = valInt * steps;
            if (_detail.Value.TryGetValue("Maximum", out int max2))
                total = Mathf.Min(total, max2);
            return total;
        }

        return 0f;
    }

    /// <summary>
    /// AoeMagicDmgByBaseElem (被动): 根据角色自身基础元素伤害配置造成一次AOE魔法伤害。
    /// 配置 TargetSelect + TargetSelectValue 决定范围；ValuePct 为百分比系数。
    /// 按角色自身Ap攻击计算（本质为AP伤害）。
    /// </summary>
    private void ApplyAoeMagicDmgByBaseElem(FighterEntity caster, HitParam? hitInfo = null)
    {
        if (hitInfo == null)
        {
            return;
        }

        var orginalHitInfo = hitInfo.Value;
        // 只处理普通攻击触发的额外伤害，技能和被动伤害不处理
        if (orginalHitInfo.IsExtraAttack)
        {
            return;
        }

        // 获取伤害比例
        float dmgRatio = _detail.Value.TryGetValue("ValuePct", out int valuePct) ? valuePct / 100f : 0.3f;

        // 获取角色自身普攻的基础伤害类型
        var basePassive = caster.GetAttackDetail();
        if (basePassive == null)
            return;

        // The element comes from the first basic-attack damage entry; codes outside 1 to 7 fall
        // back to 1.
        int baseDamageType = 1;
        if (basePassive.SkillDamage != null && basePassive.SkillDamage.Count > 0)
        {
            baseDamageType = basePassive.SkillDamage[0].Type;
            if (baseDamageType < 1 || baseDamageType > 7)
                baseDamageType = 1;
        }
        DamageType curDamageType = (DamageType)baseDamageType;

        // 计算AP（魔法）伤害
        float hitDmg = caster.CurStat.ApAttack * dmgRatio;
        float dmgBonus = 1 + caster.CurStat.GetDamage(curDamageType);
        float criMultiplier = 1;
        if (orginalHitInfo.IsCritical)
        {
            criMultiplier += caster.CurStat.CriticalBonus;
        }
        float hitDmgValue = hitDmg * dmgBonus * criMultiplier;

        // 获取目标列表
        var targetSelect = _detail.TargetSelect == PassiveTargetSelect.None ? _detail.PreqTarget : _detail.TargetSelect;
        var targets = PassiveTargetSelector.GetTarget(caster, targetSelect, _detail.TargetSelectValue);

        foreach (var t in targets)
        {
            if (t == null)
                continue;

            // 使用AP (魔法)防御公式
            float dmg = CombatEquation.CalculateDamageAfterDefence(t, caster, hitDmgValue, 2, orginalHitInfo.HitFrame, false, curDamageType);
            var hitInfoCopy = new HitParam
            {
                IsCritical = orginalHitInfo.IsCritical,
                HitFrame = orginalHitInfo.HitFrame,
                Attacker = caster,
                IsAbility = true,
                IsExtraAttack = true,
                IgnoreKnockBack = true,
                IgnoreOnHitPass = true
            };
            // The same code is cast to DamageSourceType for the breakdown.
            hitInfoCopy.DamageBreakdown.AddDamage((DamageSourceType)baseDamageType, dmg);

            if (t.CheckCanHit(hitInfoCopy, caster))
            {
                t.PerformHit(hitInfoCopy);
                if (t.Health <= 0)
                {
                    caster.OnKillEnemy();
                }
            }
        }
    }

    /// <summary>
    /// ExtraMagicDmgIfFrozen (被动): 按本次伤害的比例对选定目标额外造成伤害。
    /// 配置 ValuePct -> 基于本次伤害的百分比系数。
    /// </summary>
    private void ApplyExtraMagicDmgIfFrozen(FighterEntity caster, FighterEntity target, HitParam? hitInfo = null)
    {
        if (hitInfo == null)
        {
            return;
        }

        var orginalHitInfo = hitInfo.Value;
        // 额外攻击不再触发
        if (orginalHitInfo.IsExtraAttack)
        {
            return;
        }

        // 获取伤害比例（支持 Value 和 ValuePct 两种配置方式）
        float dmgRatio = 0f;
        if (_detail.Value.TryGetValue("ValuePct", out int valuePct))
        {
            dmgRatio = valuePct / 100f;
        }
        else if (_detail.Value.TryGetValue("Value", out int valInt))
        {
            dmgRatio = valInt / 100f;
        }

        if (dmgRatio <= 0)
        {
            return;
        }

        // 计算额外伤害量（基于本次伤害统计）
        float originalDamage = orginalHitInfo.DamageBreakdown.TotalDamage;
        if (originalDamage <= 0)
        {
            return;
        }
        // A 300-damage hit with ratio 40 deals 120 to every target.
        float extraDamage = originalDamage * dmgRatio;
        if (extraDamage <= 0)
        {
            return;
        }

        // 选择目标
        var targetSelect = _detail.TargetSelect == PassiveTargetSelect.None ? _detail.PreqTarget : _detail.TargetSelect;
        var targets = PassiveTargetSelector.GetTarget(caster, targetSelect, _detail.TargetSelectValue);

        foreach (var t in targets)
        {
            var hitInfo2 = new HitParam
            {
                IsCritical = false,
                HitFrame = orginalHitInfo.HitFrame,
                Attacker = caster,
                IsExtraAttack = true,
                IgnoreKnockBack = true,
                IgnoreOnHitPass = true
            };
            hitInfo2.DamageBreakdown.AddDamage(orginalHitInfo.DamageBreakdown.MainType, extraDamage);
            if (t.CheckCanHit(hitInfo2, caster))
            {
                t.PerformHit(hitInfo2);
                if (t.Health <= 0)
                {
                    caster.OnKillEnemy();
                }
            }
        }
        _lastTriggerTime = Time.time;
    }

    /// <summary>
    /// ReachStackAddStat (被动): 累积到最大层数后赋予新Boost属性（仅触发一次）。
    /// </summary>
    private void ApplyReachStackAddStat(FighterEntity target)
    {
        // Fires only once stacks have reached MaxStack, and only once per instance.
        if (_stackCount < _detail.MaxStack || _oneCastTrig)
        {
            return;
        }
        _oneCastTrig = true;

        // 读取 Duration 与 Stat1..10 / Value1..10 配置
        var boostConfig = GetBoostConfig();

        for (int i = 1; i <= 10; i++)
        {
            if (!TryGetStatRow(i, out var statType, out var baseValue, out var baseValuePct, out var dependStatType))
            {
                break;
            }

            // 属性赋予时不叠加层数，直接使用配置值
            float finalValue = CalculateBoostValueWithoutStack(target, statType, dependStatType, baseValue, baseValuePct);

            // Boost属性
            if (boostConfig.IsPermanent)
            {
                HandlePermanentBoost(target, statType, finalValue);
            }
            else
            {
                ApplyTempBoost(target, statType, finalValue, boostConfig.Duration,
                               boostConfig.CanRefreshTime, boostConfig.CanStackValue);
            }
        }

        // 赋予AddPassive1-9被动
        for (int i = 1; i < 10; i++)
        {
            if (!_detail.Value.TryGetValue($"AddPassive{i}", out int passiveId))
            {
                break;
            }
            target.AddPassiveEffect(passiveId);
        }
    }

    private void ApplyShareEnergy(FighterEntity entity)
    {
        var targets = CombatManager.Instance.GetAllAllies(entity);
        if (targets == null || targets.Count == 0)
        {
            return;
        }
        // Gives each ally three times the caster's mana split evenly: 60 mana over 4 allies gives
        // 45 each. The caster's mana is not reduced.
        float share = entity.Mana * 3 / targets.Count;
        foreach (var t in targets)
        {
            if (t != null && !t.IsManaLocked)
            {
                t.SetMp(t.Mana + share);
            }
        }
    }

    /// <summary>
    /// Moves Value percent of the target's current mana to the caster: 80 mana with Value 25 moves
    /// 20. Either side's lock cancels it.
    /// </summary>
    private void ApplyStealMana(FighterEntity caster, FighterEntity target)
    {
        if (caster == null || target == null)
            return;
        // 施法者自身魔力锁定时跳过
        if (caster.IsManaLocked)
        {
            return;
        }
        
        // 目标魔力锁定时跳过
        if (target.IsManaLocked)
        {
            return;
        }

        // 读取偷取百分比（即 Value / 100）
        float stealPct = 0;
        if (_detail.Value.TryGetValue("Value", out int valInt))
        {
            stealPct = valInt;
        }

        if (stealPct <= 0)
            return;

        // 计算要偷的魔力
        float stealMana = target.Mana * stealPct / 100;

        if (stealMana <= 0)
            return;

        // 扣目标魔力
        target.SetMp(target.Mana - stealMana);

        // 加技能释放者魔力
        caster.SetMp(caster.Mana + stealMana);
    }

    /// <summary>
    /// Negative means not yet captured; the first target's speed bonus is kept for every later
    /// call.
    /// </summary>
    private float _originalSpeed = -1f;

    /// <summary>
    /// Grows the model by 10% per call up to 2: 1.0 reaches the cap on the eighth call (1.1^8 is
    /// about 2.14).
    /// </summary>
    private void ApplyChangeWeight(FighterEntity target)
    {
        // 体积放大到2倍后不再变化
        float currentScale = Mathf.Abs(target.transform.localScale.x);
        if (currentScale >= 2.0f)
        {
            return;
        }

        float multiplier = 1.1f;
        float newScale = Mathf.Min(currentScale * multiplier, 2.0f);
        float direction = target.transform.localScale.x >= 0 ? 1f : -1f;
        target.transform.localScale = new Vector3(direction * newScale, newScale, newScale);

        if (_originalSpeed < 0f)
            _originalSpeed = target.CurStat.SpeedBonusPer;

        // 根据层数计算应该减速的数值
        float targetSpeed = _originalSpeed * Mathf.Pow(0.9f, _stackCount);

        // 通过 temp 属性系统修正为目标速度
        float diff = targetSpeed - _originalSpeed;
        target.AddOrUpdateTempStat(_instanceId, StatisticType.SpeedPer, diff, 99999, false, false);
    }
}
