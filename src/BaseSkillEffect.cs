/*
 * Runs skill effects for a caster and a target list: an abstract base tracks one use's coroutines
 * and cleanup actions, and each subclass's Execute applies damage, launches a projectile or spell,
 * heals, or adds a buff. A use starts with PrepareForExecution and ends with Recycle, or with
 * Interrupt, which runs cleanups first. Both stop tracked coroutines, unregister from
 * SkillCastManager and hand the instance to SkillEffectFactory. Damage comes from CombatEquation:
 * DamageEffect resolves hits at once, while projectile and spell effects compute damage at cast
 * time and pass it to the spawned object.
 */
using cfg.Fighter;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;


/// <summary>
/// PrepareForExecution and ResetPoolState reset the same per-use state, so a reused instance starts
/// with empty lists and _disposed false.
/// </summary>
public abstract class BaseSkillEffect : ISkillEffect
{
    private readonly List<Coroutine> _activeCoroutines = new();
    /// <summary>
    /// Only Interrupt runs these, newest first; a plain Recycle clears them without running them.
    /// </summary>
    private readonly List<System.Action> _cleanupActions = new();
    /// <summary>
    /// Makes Recycle tear down once per use; any later call, such as Interrupt after Recycle,
    /// returns at once.
    /// </summary>
    private bool _disposed;
    private FighterEntity _caster;

    /// <summary>
    /// tickCount is passed through to damage, heal and hit calls, and DamageEffect treats 0 as the
    /// first hit.
    /// </summary>
    public abstract void Execute(
        FighterEntity caster,
        List<FighterEntity> targets,
        SkillDetail skill,
        SkillEffect effect,
        int tickCount,
        bool isAbility);

    public virtual bool NeedsDeferredRecycle => false;

    /// <summary>
    /// Call before each Execute: it binds the caster that Recycle later unregisters and drops
    /// leftovers, so one use never stops or runs another use's coroutines or cleanups.
    /// </summary>
    internal void PrepareForExecution(FighterEntity caster)
    {
        _caster = caster;
        _disposed = false;
        _activeCoroutines.Clear();
        _cleanupActions.Clear();
    }

    /// <summary>
    /// Order matters: _disposed is set first so nested or repeated calls return early,
    /// OnBeforeRecycled runs while _caster is still set, and the instance goes back to the factory
    /// only after its state is cleared.
    /// </summary>
    public void Recycle()
    {
        if (_disposed)
        {
            return;
        }

        _disposed = true;
        OnBeforeRecycled();
        SkillCastManager.Instance?.UnregisterActiveEffect(_caster, this);
        foreach (var coroutine in _activeCoroutines)
        {
            CoroutineHelper.Instance.StopManagedCoroutine(coroutine);
        }
        _activeCoroutines.Clear();
        _cleanupActions.Clear();
        _caster = null;
        SkillEffectFactory.Instance.Recycle(this);
        SkillCastManager.Instance.RemoveTaskList(this);
    }

    protected virtual void OnBeforeRecycled()
    {
    }

    // 允许子类启动受管理的协程，并在回收时自动结束
    protected void StartEffectCoroutine(IEnumerator routine)
    {
        if (routine == null)
        {
            return;
        }

        // Only a non-null handle is tracked for Recycle to stop.
        var coroutine = CoroutineHelper.Instance.StartManagedCoroutine(routine);
        if (coroutine != null)
        {
            _activeCoroutines.Add(coroutine);
        }
    }

    // 注册清理动作，在效果被打断或回收前执行
    protected void RegisterCleanup(System.Action cleanup)
    {
        if (cleanup == null)
        {
            return;
        }

        // Duplicates are kept, so the same action registered twice runs twice.
        _cleanupActions.Add(cleanup);
    }

    // 技能强制中断时调用：遍历并移除所有正在运行的效果
    public virtual void Interrupt()
    {
        // The managed coroutines are stopped by the Recycle call at the end.

        for (int i = _cleanupActions.Count - 1; i >= 0; i--)
        {
            // Each action gets its own try, so one failure is logged and the rest still run; the
            // loop goes last to first, so A, B, C registered in that order run as C, B, A.
            try
            {
                _cleanupActions[i]?.Invoke();
            }
            catch (System.Exception e)
            {
                Debug.LogError($"停止技能效果时清理动作出错 {e}");
            }
        }

        // Emptied before Recycle, so a second Interrupt finds nothing to run, and its Recycle
        // returns early because _disposed is set.
        _cleanupActions.Clear();
        Recycle();
    }

    /// <summary>
    /// Same reset as PrepareForExecution, but no caster is left bound.
    /// </summary>
    internal void ResetPoolState()
    {
        _disposed = false;
        _activeCoroutines.Clear();
        _cleanupActions.Clear();
        _caster = null;
    }
}

// 无目标
public class NoneEffect : BaseSkillEffect
{
    internal NoneEffect()
    {
    }

    public override void Execute(FighterEntity caster, List<FighterEntity> targets, SkillDetail skillDetail, SkillEffect effect, int tickCount, bool isAbility)
    {
    }
}

// 直接伤害目标 
public class DamageEffect : BaseSkillEffect
{
    internal DamageEffect()
    {
    }

    /// <summary>
    /// Each live target goes through raw skill damage, then defence and resistance, then the hit
    /// check, then the hit and its callbacks. Absent params read as 0, and only an exact 1 turns a
    /// flag on, so MustCrit 2 counts as off.
    /// </summary>
    public override void Execute(FighterEntity caster, List<FighterEntity> targets, SkillDetail skillDetail, SkillEffect effect, int tickCount, bool isAbility)
    {
        effect.Param.TryGetValue("CritBonus", out int critVal);
        effect.Param.TryGetValue("MustCrit", out int mustCritVal);

        effect.Param.TryGetValue("TrueDmg", out int trueDmgVal);

        effect.Param.TryGetValue("LongRange", out int longRangeVal);
        bool longRange = longRangeVal == 1;

        effect.Param.TryGetValue("IgnoreHitPass", out int ignoreOnHitVal);
        bool ignoreOnHitPass = ignoreOnHitVal == 1;

        if (targets.Count > 0)
        {
            foreach (var target in targets)
            {
                // The implicit bool check skips null or destroyed fighter objects before any
                // damage is computed.
                if (target && !target.IsDead())
                {
                    // 计算伤害结果
                    var damageResult = CombatEquation.CalculateSkillDamage(caster, skillDetail, effect, tickCount, critVal, (mustCritVal == 1),target);
                    // 应用防御和抗性计算
                    var afterDefenceBreakdown = CombatEquation.CalculateDamageBreakdownAfterDefence(target, caster, damageResult, skillDetail, tickCount, (trueDmgVal == 1));

                    // The ??= creates the list only if the constructor left it null, and only once
                    // an entry is copied.
                    var finalBreakdown = new DamageBreakdown(afterDefenceBreakdown.IsCritical);
                    if (afterDefenceBreakdown.Damages != null && afterDefenceBreakdown.Damages.Count > 0)
                    {
                        foreach (var entry in afterDefenceBreakdown.Damages)
                        {
                            finalBreakdown.Damages ??= new List<DamageEntry>();
                            finalBreakdown.Damages.Add(entry);
                        }
                    }
                    
                    // IsCritical takes the pre-defence crit result, while the breakdown keeps the
                    // post-defence flag.
                    var finalHitParam = new HitParam
                    {
                        DamageBreakdown = finalBreakdown,
                        IsCritical = damageResult.IsCritical,// 使用CalculateSkillDamage的暴击结果
                        HitFrame = tickCount,
                        Attacker = caster,
                        IsLongRange = longRange,
                        IsAbility = isAbility,
                        IgnoreOnHitPass = ignoreOnHitPass
                    };

                    // 检查攻击是否可以命中
                    if (target.CheckCanHit(finalHitParam, caster))
                    {
                        // Reached only when CheckCanHit passes, so a miss gives no kill, buff or
                        // hit callbacks.
                        target.PerformHit(finalHitParam);

                        // 检查击杀
                        if (target.Health <= 0f)
                        {
                            caster.OnKillEnemy();
                        }

                        if(effect.Param.ContainsKey("OnHitBuff1"))
                        {
                            BuffManager.HandleHitBuff(effect,caster,target);
                        }

                        // 逻辑层 HitParam 直接处理技能触发
                        // 触发技能命中事件
                        if (tickCount == 0)
                        {
                            // Fires only on tick 0 and before the every-hit callback, which runs
                            // on every tick.
                            caster.OnSkillFirstHitEnemy(target, isAbility, tickCount, finalHitParam);
                        }
                        caster.OnSkillEveryHit(target, isAbility, damageResult.IsCritical, tickCount, finalHitParam);
                    }
                }
            }
        }
    }
}

// 发射投射物
public class ProjectileEffect : BaseSkillEffect
{
    internal ProjectileEffect()
    {
    }

    /// <summary>
    /// Damage is computed once here with no target. A projectile is then spawned and given that
    /// result plus the context it applies on collision. The nearest-enemy check can still end the
    /// cast after damage is computed but before anything spawns.
    /// </summary>
    public override void Execute(FighterEntity caster, List<FighterEntity> targets, SkillDetail skillDetail, SkillEffect effect, int tickCount, bool isAbility)
    {
        // 由于投射物是针对锁定敌人所以必须要有锁定目标
        if (caster.LockedTarget == null) return;

        effect.Param.TryGetValue("CritBonus", out int critVal);
        effect.Param.TryGetValue("MustCrit", out int mustCritVal);

        // 读取元素强制属性（默认为0：不强制，按Dmg1/Dmg2区分物理/魔法）
        int forcedElementalType = 0; // 0=无强制, 1=魔法, 2=火, 3=冰, 4=雷, 5=光, 6=暗, 7=毒
        // Only Elemental 1 forces a type. With no highest damage type, or one outside the six
        // listed, it stays 0; a caster whose highest is IceDmg gets 3.
        if (effect.Param.TryGetValue("Elemental", out int elementalVal) && elementalVal == 1)
        {
            // 动态获取caster当前伤害最大属性
            var highestDmgType = caster.CurStat.GetHighestDmgType();
            if (highestDmgType.HasValue)
            {
                forcedElementalType = highestDmgType.Value switch
                {
                    StatisticType.FireDmg => 2,
                    StatisticType.IceDmg => 3,
                    StatisticType.ThunderDmg => 4,
                    StatisticType.LightDmg => 5,
                    StatisticType.DarkDmg => 6,
                    StatisticType.PoisonDmg => 7,
                    _ => 0
                };
            }
        }

        // 伤害在发射前计算完成, 不在碰撞的时候计算, 命中效果将在碰撞时触发
        var damageResult = CombatEquation.CalculateSkillDamage(caster, skillDetail, effect, tickCount, critVal, (mustCritVal == 1),null,forcedElementalType);

        // 创建投射物，统一使用Key创建投射物
        var proDetail = LubanManager.Instance.GetProjectTileDetail(effect.Param["EffectID"]);

        // Ends without spawning when CombatManager finds no nearest enemy, even with a locked
        // target.
        if (CombatManager.Instance.GetNearestEnemyWorld(caster) == null) return;

        var dir =(caster.LockedTarget.transform.position - caster.transform.position).normalized;
        bool faceRight = dir.x > 0;

        // 优先使用SkillProjectileSpawnTran（技能专用投射物生成点），如果没有则使用ProjectSpawnTran（普通攻击投射物生成点），最后回退到自身位置
        Vector3 spawnPos;
        // Priority: the skill spawn point only when skillDetail.Type is 2, then the projectile
        // spawn point, then the caster's position.
        if (skillDetail.Type == 2 && caster.SkillProjectileSpawnTran != null)
        {
            spawnPos = caster.SkillProjectileSpawnTran.position;
        }
        else if (caster.ProjectSpawnTran != null)
        {
            spawnPos = caster.ProjectSpawnTran.position;
        }
        else
        {
            spawnPos = caster.transform.position;
        }

        // Keeps y and z but sets x by team, Left to -11 and any other side to 11, and overrides
        // the facing so only the Left team faces right.
        if (effect.Param.TryGetValue("SpawnFromEdge", out int edgeVal) && edgeVal == 1)
        {
            float edgeX = caster.Team == TeamSide.Left ? -11f : 11f;
            spawnPos = new Vector3(edgeX, spawnPos.y, spawnPos.z);
            faceRight = caster.Team == TeamSide.Left;
        }

        // 统一使用ProjectileManager创建投射物，不再特殊处理元素投射物
        var projectile = ProjectileManager.Instance.CastProjectile(
            proDetail.Key,
            spawnPos,
            proDetail.Speed,
            faceRight);
        
        caster.SetSortingLane(projectile.gameObject);
        
        // 将投射物作为玩家的子节点
        if (effect.Param.TryGetValue("IfBecomeChild",out int becomeBullet))
            projectile.transform.parent = becomeBullet == 1 ? caster.transform : projectile.transform.parent;

        // 设置投射物参数
        projectile.Owner = caster;
        // 统一设置投射物的伤害信息，元素类型已通过Detail.Element自动识别
        projectile.DamageBreakdown = damageResult;
        projectile.SkillDetail = skillDetail;
        projectile.ProDetail = proDetail;
        // 要看技能类型来决定投射物的目标边, 技能发射的投射物不能打队友
        projectile.TargetTeam = caster.GetSkillTargetTeam(skillDetail);
        projectile.IsAbility = isAbility;
        projectile.IsPen = proDetail.IsPen;
        projectile.SkillEffect = effect;
        projectile.Tick = tickCount;
        // 传递暴击信息
        projectile.IsCritical = damageResult.IsCritical;
        if(effect.Param.TryGetValue("HitSkill",out int hitSkillId))
            projectile.HitSkillId = hitSkillId;

        projectile.ShowTeam = caster.BattleTeamIndex;

        // 传递技能目标列表，让投射物内部处理单体/多目标逻辑
        projectile.TargetRef = targets;
        // Runs after TargetRef and the other fields are set and before the TargetID block, which
        // sets hasTarget and curTarget afterward.
        projectile.Reset();

        // Legacy Param configuration handling
        if (effect.Param.TryGetValue("TargetID", out int targetId))
        {
            // 基于技能目标列表设置初始目标
            projectile.hasTarget = true;
            
            // 检查targetID + 1是否超过targetRef的大小，如果超过就抛问号，表示不锁
            if (targetId <= targets.Count)
            {
                // 先进行模糊匹配，因为敌人可能真的死亡了或被取消了锁定
                int fuzzyIndex = 1;
                // Walks back from the one-based TargetID slot until a non-null target is found:
                // TargetID 3 tries targets[2], then [1], then [0], and TargetID 0 tries none.
                while (projectile.curTarget == null && fuzzyIndex <= targetId)
                {
                    projectile.curTarget = targets[targetId - fuzzyIndex];
                    ++fuzzyIndex;
                }
            }
            else
            {
                // If TargetID exceeds the list size, TargetRepeat 1 clears hasTarget; otherwise
                // hasTarget stays true with no curTarget set here.
                var targetRepeat = 0;
                effect.Param.TryGetValue("TargetRepeat",out targetRepeat);
                if (targetRepeat == 1)
                {
                    projectile.hasTarget = false;
                }
            }
        }
        // Faces the locked target's x after spawning, regardless of the SpawnFromEdge facing.
        caster.FacePos(caster.LockedTarget.transform.position.x);
    }
}

public class SpellEffect : BaseSkillEffect
{
    internal SpellEffect()
    {
    }

    /// <summary>
    /// Computes damage once with no crit bonus or forced crit, then casts one instant spell per
    /// target, each carrying that result and only its own target.
    /// </summary>
    public override void Execute(FighterEntity caster, List<FighterEntity> targets, SkillDetail skillDetail, SkillEffect effect, int tickCount, bool isAbility)
    {
        // 预计算伤害结果（针对单体目标）
        var damageResult = CombatEquation.CalculateSkillDamage(caster, skillDetail, effect, tickCount, 0, false);
        var spellDetail = LubanManager.Instance.GetSpellDetail(effect.Param["EffectID"]);
        if (targets.Count > 0)
        {
            foreach (var target in targets)
            {
                // 根据效果参数决定坐标系
                bool faceRight = (target.transform.position - caster.transform.position).normalized.x > 0;
                // UseScale 1 takes facing from the sign of the Model/Animator child's x scale;
                // without that child, the direction-based value stays.
                if (effect.Param.TryGetValue("UseScale", out int useScaleVal) && useScaleVal == 1)
                {
                    var model = caster.transform.Find("Model/Animator");
                    if (model != null)
                    {
                        faceRight = model.localScale.x > 0;
                    }
                }
                // 始终使用瞬时法术，忽略Speed和FallingSpeed参数
                var spell = SpellManager.Instance.CastSpell(
                    spellDetail.Key,
                    target,
                    target.transform.position,
                    faceRight
                );

                // 传Damage，允许加IsPen，也就是无视伤害
                spell.DamageBreakdown = damageResult;
                // 传暴击信息给法术实体
                spell.IsCritical = damageResult.IsCritical;
                // 只支持单体目标
                spell.Targets.Add(target);
                // 初始化其他属性
                spell.Owner = caster;
                spell.SkillDetail = skillDetail;
                spell.SkillEffect = effect;
                spell.Tick = tickCount;
                spell.ShowTeam = caster.BattleTeamIndex;
                // Lane comes from the target here, whereas projectiles use the caster's.
                target.SetSortingLane(spell.gameObject);
            }
        }
    }
}

//广域法术施法, 法术渲染模式->固定，并且忽略身高带来的视觉差
//这类范围法术似乎产生的事件会保持SkillCast在最前面所以需要特殊处理
public class AOESpellEffect : BaseSkillEffect
{
    internal AOESpellEffect()
    {
    }

    /// <summary>
    /// Casts one spell centred on targets[0] and replaces its target list with the fighters found
    /// around that target; later entries of targets are not read.
    /// </summary>
    public override void Execute(FighterEntity caster, List<FighterEntity> targets, SkillDetail skillDetail, SkillEffect effect, int tickCount, bool isAbility)
    {
        // 预计算伤害结果（作用是确定法术总伤害，其他模式如可能需要桥接，然后分配给每个敌人）
        var damageResult = CombatEquation.CalculateSkillDamage(caster, skillDetail, effect, tickCount, 0, false);
        var spellDetail = LubanManager.Instance.GetSpellDetail(effect.Param["EffectID"]);
        // Divided by 100 below, so Radius 250 gives 2.5; when absent it is 0.
        effect.Param.TryGetValue("Radius",out int radius);

        if (targets.Count > 0){
            // 以第一个目标为中心施法
            // 根据目标位置决定朝向（在构造时翻转），子弹只执行渲染
            bool faceRight = (targets[0].transform.position - caster.transform.position).normalized.x > 0;
            var spell = SpellManager.Instance.CastSpell(
                spellDetail.Key,
                targets[0],
                targets[0].transform.position,
                faceRight
            );
            spell.Targets = CombatManager.Instance.GetFighterInAreaByTeam(targets[0],false,radius/100f);
            // 传Damage，允许加IsPen，也就是无视伤害
            spell.DamageBreakdown = damageResult;
            // 传暴击信息给法术实体
            spell.IsCritical = damageResult.IsCritical;
            // 初始化其他属性
            spell.Owner = caster;
            spell.SkillDetail = skillDetail;
            spell.SkillEffect = effect;
            spell.Tick = tickCount;
            spell.ShowTeam = caster.BattleTeamIndex;
            // Fixed layer Lane4 on the first child SpriteRenderer, instead of a lane from the
            // caster or target.
            spell.GetComponentInChildren<SpriteRenderer>().sortingLayerName = "Lane4";
        }
    }
}

// 直接回复效果
public class HealEffect : BaseSkillEffect
{
    internal HealEffect()
    {
    }

    /// <summary>
    /// Heals each target not in the Dead stage; the OnHitBuff1 loop then passes every target to
    /// HandleHitBuff, dead or not.
    /// </summary>
    public override void Execute(FighterEntity caster, List<FighterEntity> targets, SkillDetail skillDetail, SkillEffect effect, int tickCount, bool isAbility)
    {
        if (targets.Count > 0)
        {
            foreach (var target in targets)
            {
                var healAmount = CombatEquation.CalculateHealAmount(caster, target, effect, tickCount);
                // 执行治疗
                if(target.Stage != State.Dead) target.PerformHeal(healAmount);
            }

            if(effect.Param.ContainsKey("OnHitBuff1"))
            {
                foreach (var target in targets)
                {
                    BuffManager.HandleHitBuff(effect,caster,target);
                }
            }
        }
    }
}

// 给予Buff
public class BuffEffect : BaseSkillEffect
{
    internal BuffEffect()
    {
    }

    /// <summary>
    /// The buff is looked up once from EffectID, before the loop, even when targets is empty.
    /// </summary>
    public override void Execute(FighterEntity caster, List<FighterEntity> targets, SkillDetail skill, SkillEffect effect, int tickCount, bool isAbility)
    {
        var buff = LubanManager.Instance.GetBuffDetail(effect.Param["EffectID"]);
        if (targets.Count > 0)
        {
            foreach (var target in targets)
            {
                #region Buff添加
                // BuffProb 范围为 0-100，与 BossBattleStep.Prob 保持一致
                if (effect.Param.TryGetValue("BuffProb", out int prob)
                    && Random.value > prob / 100f) continue;
                // 进行Buff添加
                if (effect.Param.TryGetValue("Duration", out int duration))
                {
                    // Reached only if BuffProb is absent or the roll passes: BuffProb 30 skips a
                    // target when Random.value exceeds 0.3. Duration 150 gives 1.5.
                    BuffManager.Instance.AddBuff(target, caster, buff, duration / 100f);
                }
                else
                {
                    BuffManager.Instance.AddBuff(target, caster, buff, float.MinValue);
                }

                // Only targets that passed the roll notify the caster.
                caster.OnSkillBuffApplied(target, isAbility, tickCount);
                #endregion
            }

        }
    }
}

// 给予Debuff
public class DeBuffEffect : BaseSkillEffect
{
    internal DeBuffEffect()
    {
    }

    /// <summary>
    /// Body matches BuffEffect step for step: same lookup, probability roll, duration scaling and
    /// caster notification.
    /// </summary>
    public override void Execute(FighterEntity caster, List<FighterEntity> targets, SkillDetail skillDetail, SkillEffect effect, int tickCount, bool isAbility)
    {
        var buff = LubanManager.Instance.GetBuffDetail(effect.Param["EffectID"]);
        if (targets.Count > 0)
        {
            foreach (var target in targets)
            {
                #region Buff添加
                // Debuff概率
                if (effect.Param.TryGetValue("BuffProb", out int prob)
                    && Random.value > prob / 100f) continue;
                // 进行Buff添加
                if (effect.Param.TryGetValue("Duration", out int duration))
                {
                    BuffManager.Instance.AddBuff(target, caster, buff, duration / 100f);
                }
                else
                {
                    BuffManager.Instance.AddBuff(target, caster, buff, float.MinValue);
                }
                caster.OnSkillBuffApplied(target, isAbility, tickCount);
                #endregion
            }

        }
    }
}
