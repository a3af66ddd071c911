/*
 * Runs the concrete skill effects that derive from BaseSkillEffect. Each one reads integer
 * settings from effect.Param, most of them stored in hundredths, and acts on the caster, the
 * targets and the caster's LockedTarget. MovementEffect, KnockBackEffect and
 * AoeContinuousDamageEffect set NeedsDeferredRecycle because their work can outlast Execute, so
 * they call Recycle themselves once a tween, a coroutine or an early exit ends. The others finish
 * inside Execute. The caster's CurrAbilityCenter links effects: MovementEffect writes it, and both
 * MovementEffect with Target 2 and AoeContinuousDamageEffect read it later.
 */
using cfg.Fighter;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System; // 新增：引入System命名空间用于WeakReference
using DG.Tweening;
/// <summary>
/// Moves the caster along X to a point built from the Target setting plus a distance signed by
/// facing, clamped to the range -10 to 10. A zero duration makes the move instant; otherwise a
/// DOTween move runs, with an optional parabolic hop in Y.
/// </summary>
public class MovementEffect : BaseSkillEffect
{
    /// <summary>
    /// Recycle runs from the tween's OnComplete or from the zero-duration branch, not when Execute
    /// returns, so the pool must wait for it.
    /// </summary>
    public override bool NeedsDeferredRecycle => true;
    internal MovementEffect() { }

    public override void Execute(FighterEntity caster, List<FighterEntity> targets, SkillDetail skill, SkillEffect effect, int tickCount, bool isAbility)
    {
        // Distance and Duration are in hundredths, so Distance 250 is 2.5 units and Duration 50 is
        // 0.5 seconds. A missing key gives 0.
        var distance = effect.Param.ContainsKey("Distance") ? effect.Param["Distance"] / 100f : 0;
        float duration = effect.Param.ContainsKey("Duration") ? effect.Param["Duration"] / 100f : 0;
        bool ifArc = effect.Param.ContainsKey("IfArc") ? effect.Param["IfArc"] == 1 : false; // 默认不弯曲
        bool ifGoBack = effect.Param.ContainsKey("IfGoBack") ? effect.Param["IfGoBack"] == 1 : false; // 默认不回退
        bool ifChangeTarget = effect.Param.ContainsKey("IfChangeTarget") ? effect.Param["IfChangeTarget"] == 1 : false; // 是否切换目标

        // The arc peak scales with distance: Distance 250 gives a peak 0.625 above the starting Y
        // at the middle of the move.
        float parabolaHeight = distance * 0.25f; // 根据距离动态调整弧度高度

        Vector3 startPos = caster.transform.position;
        Vector3 targetPos = startPos;
        // Target：0 自身；1 己方；2 地图中心
        effect.Param.TryGetValue("Target", out int targetType);
        // A missing Target key reads as 0, which keeps the start point. With Target 2, the stored
        // center becomes the destination and is then overwritten with the current position, so a
        // later Target 2 move can return here. Any other value leaves targetPos at startPos.
        switch (targetType)
        {
            case 0:
                targetPos = startPos;
                break;
            case 1:
                // With an empty target list, targetPos stays at the caster's own position.
                if (targets.Count > 0) { targetPos = targets[0].transform.position; }
                if (ifChangeTarget && targets.Count > 0) { caster.LockedTarget = targets[0]; }
                break;
            case 2:
                targetPos = caster.CurrAbilityCenter;
                caster.CurrAbilityCenter = caster.transform.position;//缓存上当前中心点
                break;
        }

        // 计算目标位置
        float targetX = targetPos.x + (caster.GetCharacterFacing() ? distance : -distance);
        // 限制在战场范围
        targetX = Mathf.Clamp(targetX, -10f, 10f);

        //Speed：移动速度，若存在速度则覆盖时间的设置
        if (effect.Param.TryGetValue("Speed", out int speed) && speed > 0)
        {
            // Speed is in hundredths of a unit per second and replaces Duration. A 3 unit X gap
            // with Speed 600 gives 3 / 6 = 0.5 seconds. A zero gap gives duration 0, which takes
            // the instant branch.
            duration = Mathf.Abs(targetX - caster.transform.position.x) / (speed / 100f);
        }

        // 停止现有移动
        caster.transform.DOKill();

        // 执行移动
        float startTime = Time.time;
        // Y is pinned to the starting height. The instant move reuses it, and the arc offsets are
        // added to it.
        float originalStartY = startPos.y;
        if (ifGoBack) //如果要返回，首先要保存下这一时刻的点
        {
            // Stores the position before the move so that a later effect reading
            // CurrAbilityCenter, such as Target 2, can bring the caster back.
            caster.CurrAbilityCenter = caster.transform.position;
        }
        // When the registered cleanup runs, it kills any tween still driving the caster's
        // transform. The null check guards against a caster that no longer exists.
        RegisterCleanup(() =>
        {
            if (caster != null)
            {
                caster.transform.DOKill();
            }
        });

        // The instant branch completes the whole effect at once: the caster jumps to the
        // destination, the skill loop end is attempted and the effect is recycled before Execute
        // returns.
        if (duration == 0) //如果持续0秒，则直接闪现过去,否则programming mode开始时会报missing fighterentity错误
        {
            caster.transform.position = new Vector3(targetX, originalStartY, caster.transform.position.z);
            caster.TryCastSkillLoopEnd();
            Recycle();
        }
        else
        {
            // Only X is tweened, at linear speed. Y is written each frame in OnUpdate and only
            // when ifArc is set, so without an arc the height never changes.
            caster.transform.DOMoveX(targetX, duration)
                .SetEase(Ease.Linear)
                .OnUpdate(() =>
                {
                    if (!ifArc)
                    {
                        return;
                    }
                    // 计算当前进度（0~1）
                    float timeNormalized = (Time.time - startTime) / duration;
                    // The clamp keeps progress within 0 to 1 when a frame runs past the planned
                    // duration.
                    timeNormalized = Mathf.Clamp01(timeNormalized);

                    // 抛物线公式（应用Y偏移量）
                    float parabolaOffset = -4f * parabolaHeight * Mathf.Pow(timeNormalized - 0.5f, 2) + parabolaHeight;
                    caster.transform.position = new Vector3(
                        caster.transform.position.x, // X保持插值结果
                        originalStartY + parabolaOffset,       // Y加上抛物线偏移
                        caster.transform.position.z
                    );
                })
                .OnComplete(() =>
                {
                    // Completion follows the same order as the instant branch: the loop end is
                    // attempted, then Recycle.
                    caster.TryCastSkillLoopEnd();
                    Recycle();
                });
        }

        // 面朝方向：LockFacing 不翻转，FaceEnemy 始终面向目标_targetpos.x，否则面向起移那时的xpos
        if (!(effect.Param.TryGetValue("LockFacing", out int lf) && lf == 1))
        {
            // Facing is set after the move has started. LockFacing 1 leaves the facing untouched.
            if (effect.Param.TryGetValue("FaceEnemy", out int fe) && fe == 1)
            {
                // Faces right when the clamped destination lies to the right of targetPos, so the
                // facing follows the direction of the offset.
                caster.SetFlipXDirect(targetX - targetPos.x > 0);
            }
            else
            {
                // With neither flag set, the caster turns toward its destination X.
                caster.FacePos(targetX);
            }
        }
    }
}
/// <summary>
/// Spawns the minion named by EffectID on the caster's team and registers it with the caster,
/// provided the caster may spawn a minion for this kind of cast.
/// </summary>
public class SummonEffect : BaseSkillEffect
{
    internal SummonEffect() { }
    public override void Execute(FighterEntity caster, List<FighterEntity> targets, SkillDetail skillDetail, SkillEffect effect, int tickCount, bool isAbility)
    {
        if (!caster.CanSpawnMinion(isAbility)) { return; } //无法召唤，停止
        var minion = SpawnFighterManager.Instance.SpawnMinion(effect.Param["EffectID"], caster, caster.Team);
        caster.AddMinion(minion, isAbility);
    }
}
/// <summary>
/// 复制一份自己，允许复制大招（延迟技能）
/// </summary>
public class CloneEffect : BaseSkillEffect
{
    internal CloneEffect() { }
    /// <summary>
    /// Spawns a clone only when four things hold: minion spawning is allowed, the caster is not
    /// itself a clone, the live clone count is below MaxAliveCloneCount, and a LockedTarget exists.
    /// HpPercent and CanCastAbility default to 0 and false. A null result from SpawnClone registers
    /// nothing.
    /// </summary>
    public override void Execute(FighterEntity caster, List<FighterEntity> targets, SkillDetail skillDetail, SkillEffect effect, int tickCount, bool isAbility)
    {
        if (!caster.CanSpawnMinion(isAbility)) { return; } //无法召唤，停止

        if (caster.IsClone()) { return; } //避免克隆体生成克隆体
        if (caster.GetAliveCloneCount() >= caster.MaxAliveCloneCount) { return; } //控制召唤数量
        effect.Param.TryGetValue("HpPercent", out int hpPercent);

        effect.Param.TryGetValue("CanCastAbility", out int canCastAbilityInt); //小丑的大招能不能复制?
        var cloneTarget = caster.LockedTarget;
        if (cloneTarget != null)
        {
            //拆字段，避免多个单位同时更改同一个指针内部的值
            var canCastAbility = canCastAbilityInt != 0;
            var clone = SpawnFighterManager.Instance.SpawnClone(caster, hpPercent, canCastAbility, cloneTarget);
            if (clone == null) { return; }
            caster.AddMinion(clone, isAbility);
        }
    }
}
/// <summary>
/// Spawns the turret named by EffectID and keeps a reference to it so that an interrupt can kill
/// it.
/// </summary>
public class TurretEffect : BaseSkillEffect
{
    /// <summary>
    /// Holds the turret from the latest Execute only. A second Execute on the same instance
    /// replaces the reference, so Interrupt kills just that newest turret.
    /// </summary>
    private TurretEntity _spawnedTurret;

    internal TurretEffect() { }

    public override void Execute(FighterEntity caster, List<FighterEntity> targets, SkillDetail skillDetail, SkillEffect effect, int tickCount, bool isAbility)
    {
        // With a null or empty target list, the turret is aimed at the caster.
        FighterEntity target =
            targets != null && targets.Count > 0
                ? targets[0]
                : caster;
        effect.Param.TryGetValue("AttackOnce", out int attackOnce);

        _spawnedTurret = SpawnFighterManager.Instance.SpawnTurret(effect.Param["EffectID"], caster, target, attackOnce == 1);
    }

    /// <summary>
    /// Kills the turret by setting its HP to 0 and then running its death routine, and clears the
    /// reference before the base interrupt runs.
    /// </summary>
    public override void Interrupt()
    {
        if (_spawnedTurret != null && _spawnedTurret.gameObject != null)
        {
            _spawnedTurret.SetHp(0);
            _spawnedTurret.PerformDead();
        }
        _spawnedTurret = null;
        base.Interrupt();
    }
}
/// <summary>
/// Plays the animation named by EffectID, using the locked target for orientation. If the spawned
/// object blocks projectiles, it is bound to the caster's team.
/// </summary>
public class AnimationEffect : BaseSkillEffect
{
    internal AnimationEffect() { }
    public override void Execute(FighterEntity caster, List<FighterEntity> targets, SkillDetail skillDetail, SkillEffect effect, int tickCount, bool isAbility)
    {
        if (null == caster.LockedTarget)
        {
            return;
        }
        // ifFlip is true when the locked target lies to the right of the caster. Equal positions
        // normalize to zero and give false.
        bool ifFlip = (caster.transform.position - caster.LockedTarget.transform.position).normalized.x < 0f;
        var targetEx = targets is { Count: > 0 } ? targets[0] : null;
        // An animation whose PosType is 1 needs a target to attach to, so without one nothing is
        // cast.
        var aniDetail = LubanManager.Instance.GetAnimationDetail(effect.Param["EffectID"]);
        // PosType == 1 is not skilled 会导航自己的特效
        if (aniDetail.PosType == 1 && targetEx == null)
        {
            return;
        }
        var go = AnimationManager.Instance.CastAnimation(effect.Param["EffectID"], caster, targetEx, ifFlip);
        // The blocker takes the caster's battle team index, side and identity, which fixes whose
        // projectiles it stops.
        var blocker = go.GetComponent<ProjectileBlocker>();
        if (blocker != null) //可能并不是会反弹子弹的特效，此时写入buff
        {
            blocker.BlockerShowTeam = caster.BattleTeamIndex; //绑定生成者位置
            blocker.OwnerTeamSide = caster.Team;
            blocker.Owner = caster;
        }
    }
}
/// <summary>
/// Fires the projectile named by EffectID, with damage calculated once at cast time.
/// </summary>
public class Projectile45Effect : BaseSkillEffect
{
    internal Projectile45Effect() { }
    public override void Execute(FighterEntity caster, List<FighterEntity> targets, SkillDetail skillDetail, SkillEffect effect, int tickCount, bool isAbility)
    {
        PlayAbility(caster, targets, skillDetail, effect, tickCount, isAbility);
    }
    /// <summary>
    /// Starts from the locked target's position. When a Target key exists and the list is not
    /// empty, Target 0 uses the caster's position and any other value uses the first target's. The
    /// projectile is placed at a mirrored offset from that point.
    /// </summary>
    private void PlayAbility(FighterEntity caster, List<FighterEntity> targets, SkillDetail skillDetail, SkillEffect effect, int tickCount, bool isAbility)
    {
        if (null == caster.LockedTarget)
        {
            return;
        }
        Vector3 pos = caster.LockedTarget.transform.position;
        if (effect.Param.TryGetValue("Target", out int target))
        {
            // Target：0 自身；其他 第一个目标
            if (targets.Count > 0)
            {
                pos = (target == 0) ? caster.transform.position : targets[0].transform.position;
            }
        }

        // ifFlip is true when the locked target is to the right of the caster. It mirrors the
        // offset, the default direction and any Angle.
        bool ifFlip = (caster.LockedTarget.transform.position - caster.transform.position).normalized.x > 0f;
        float offsetX = 1;
        if (effect.Param.ContainsKey("ProjOffsetX"))
        {
            offsetX = effect.Param["ProjOffsetX"];
        }
        float offsetY = 1;
        if (effect.Param.ContainsKey("ProjOffsetY"))
        {
            offsetY = effect.Param["ProjOffsetY"];
        }
        // ProjOffsetX and ProjOffsetY default to 1 and are not scaled. With pos (2, 0) and ifFlip
        // true the spawn point is (1, 1, 0).
        Vector3 position = pos + new Vector3((!ifFlip) ? offsetX : (-offsetX), offsetY, 0f);

        var damageBreakdown =
            CombatEquation.CalculateSkillDamage(caster, skillDetail, effect, tickCount);

        ProjectileDetail pd = LubanManager.Instance.GetProjectTileDetail(effect.Param["EffectID"]);
        // By default the projectile heads downward at 45 degrees toward the locked target's side.
        Vector2 forward = (ifFlip) ? new Vector2(1f, -1f) : new Vector2(-1f, -1f);
        //是否传入要飞行的距离和角度
        if (effect.Param.TryGetValue("Distance", out int dist))
        {
            // With Distance set, the projectile starts at the caster, and vx spans the X gap in
            // the free-fall time from the caster's height down to destiny.y. A drop of h = 3 with
            // gravity 9.81 gives fallTime ≈ 0.78 s.
            Vector3 destiny = ifFlip ? new(caster.transform.position.x + dist / 100, -0.52f, 0) : new(caster.transform.position.x - dist / 100, -0.52f, 0);//飞行目标
            float h = caster.transform.position.y - destiny.y;
            float fallTime = Mathf.Sqrt(2 * h / -Physics.gravity.y);
            float vx = (destiny.x - caster.transform.position.x) / fallTime;
            position = caster.transform.position;
            forward = new Vector2(vx, 0f);
        }
        // Angle is checked after Distance, so it replaces the direction but keeps the starting
        // position. Angle 30 with ifFlip gives (0.866, 0.5), and without ifFlip gives (-0.866,
        // 0.5).
        if (effect.Param.TryGetValue("Angle", out int angle))
        {
            //给定角度，强制使用该射出角度
            forward = ifFlip ? new(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad)) : new(-Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad));
        }

        // The projectile type comes from the detail's Key. Every assignment below runs before
        // Reset.
        var projectileEntity = ProjectileManager.Instance.CastProjectile((ProjectileType)pd.Key,
            position, pd.Speed, forward)
            ;
        caster.SetSortingLane(projectileEntity.gameObject);//改变投掷物的显示lane
        projectileEntity.Owner = caster;
        projectileEntity.DamageBreakdown = damageBreakdown;
        projectileEntity.IsCritical = damageBreakdown.IsCritical;
        projectileEntity.SkillDetail = skillDetail;
        projectileEntity.ProDetail = pd;
        projectileEntity.TargetTeam = caster.GetSkillTargetTeam(skillDetail);
        projectileEntity.IsAbility = isAbility;
        projectileEntity.IsPen = pd.IsPen;
        projectileEntity.SkillEffect = effect; //传入技能本体
        projectileEntity.TargetRef = targets; //传入技能目标，决定是否延着路径飞行
        projectileEntity.ShowTeam = caster.BattleTeamIndex; //传入创建时的左右,默认飞行的方向为自己的左右方向
        projectileEntity.Reset();
    }
}
/// <summary>
/// Pushes targets away from the caster, either once or as several spaced pushes, after a chance
/// roll. The repeated form runs in a coroutine that recycles at its end, which is why recycling is
/// deferred.
/// </summary>
public class KnockBackEffect : BaseSkillEffect
{
    public override bool NeedsDeferredRecycle => true;

    internal KnockBackEffect() { }
    public override void Execute(FighterEntity caster, List<FighterEntity> targets, SkillDetail skillDetail, SkillEffect effect, int tickCount, bool isAbility)
    {
        // KnockBackProb：击退生效概率（100=100%生效，50=50%概率，小于100则按概率触发击退）
        if (effect.Param.TryGetValue("KnockBackProb", out int knockBackProb))
        {
            float knockBackProbValue = knockBackProb / 100f;
            // KnockBackProb 50 means 0.5, so the knockback is skipped when the roll exceeds 0.5.
            // Since Range(0, 1) never exceeds 1, a value of 100 always applies, and so does a
            // missing key.
            if (knockBackProbValue < UnityEngine.Random.Range(0f, 1f))
            {
                Recycle();
                return;
            }
        }

        if (targets == null || targets.Count == 0)
        {
            Recycle();
            return;
        }

        // Force is required and is in hundredths: 250 pushes with 2.5.
        float force = effect.Param["Force"] / 100f;
        effect.Param.TryGetValue("StunDuration", out int stunDuration);
        effect.Param.TryGetValue("Duration", out int knockBackDuration);
        effect.Param.TryGetValue("RepeatTime", out int repeatTime);
        // Vertical knockback is on unless IfApplyVertical is present and equal to 0.
        bool ifApplyVertical = !effect.Param.ContainsKey("IfApplyVertical") || effect.Param["IfApplyVertical"] != 0; // 默认true

        if (repeatTime > 1)
        {
            // Duration is passed here raw in hundredths, while the single-push path below divides
            // it by 100. The cleanup stops the coroutine, and the return skips Recycle because the
            // coroutine calls it itself.
            var co = CoroutineHelper.Instance.StartManagedCoroutine(ApplyRepeatKnockBack(caster, targets, force, knockBackDuration, stunDuration / 100f, repeatTime, ifApplyVertical));
            RegisterCleanup(() =>
            {
                CoroutineHelper.Instance.StopManagedCoroutine(co);
            });
            return;
        }

        ApplyKnockBack(caster, targets, force, knockBackDuration / 100f, stunDuration / 100f, ifApplyVertical);
        Recycle();
    }

    /// <summary>
    /// 协程：RepeatTime>1 时，按「间隔加击退」执行：每次击退后等待 间隔，共 RepeatTime 次，不加 Buff
    /// 使用WeakReference防止Caster或Targets回收后仍然引用导致报错
    /// </summary>
    private IEnumerator ApplyRepeatKnockBack(FighterEntity caster, List<FighterEntity> targets, float force, int knockDuration, float stunDuration, int repeatTime, bool ifApplyVertical)
    {
        // Each interval is integer division of the raw duration: Duration 100 with RepeatTime 3
        // gives 33, a 0.33 second wait, about 0.99 seconds in total.
        int repeatDuration = knockDuration / repeatTime;
        // 使用WeakReference保持对caster的弱引用
        var weakCaster = new WeakReference<FighterEntity>(caster);

        // 使用WeakReference保持对targets列表中每个实体的弱引用
        var weakTargets = targets.ConvertAll(t => new WeakReference<FighterEntity>(t));

        // 当一次性击飞多个目标时，循环击飞所有目标
        foreach (var target in targets)
        {
            if (target == null)
            {
                continue;
            }
            if (stunDuration > 0)
            {
                var buffDetail = LubanManager.Instance.GetBuffDetail((int)BuffName.Stun); //眩晕
                BuffManager.Instance.AddBuff(target, caster, buffDetail, stunDuration);
            }
            else
            {
                var buffDetail = LubanManager.Instance.GetBuffDetail(35); //KnockBackBuffID = 35
                BuffManager.Instance.AddBuff(target, caster, buffDetail, knockDuration / 100f);
            }
        }
        for (int i = 0; i < repeatTime; i++)
        {
            // If the caster can no longer be reached, the effect recycles at once and stops the
            // remaining pushes.
            if (!weakCaster.TryGetTarget(out var currentCaster) || currentCaster == null)
            {
                Recycle();
                yield break; // 如果caster失效，停止执行协程
            }

            // 从WeakReference中获取有效的target实体
            var validTargets = new List<FighterEntity>();
            // Each pass rebuilds the list from the weak references, so targets that can no longer
            // be reached drop out of later pushes.
            foreach (var weakTarget in weakTargets)
            {
                if (weakTarget.TryGetTarget(out var target) && target != null)
                {
                    validTargets.Add(target);
                }
            }

            if (validTargets.Count > 0)
            {
                // Zero durations keep ApplyKnockBack from adding a buff on each push, since the
                // buff was already applied before the loop.
                ApplyKnockBack(currentCaster, validTargets, force, 0, 0, ifApplyVertical); // 每次不附加Buff
            }
            // The wait also follows the last push, so Recycle comes one interval after the final
            // knockback.
            yield return new WaitForSeconds(repeatDuration / 100f); // 间隔
        }
        Recycle();
    }

    /// <summary>
    /// Pushes each target away from the caster's transform in the caster's KnockBackDirection. A
    /// stun, when stunDuration is above 0, takes precedence over the knockback buff. Durations here
    /// are already in seconds.
    /// </summary>
    private void ApplyKnockBack(FighterEntity caster, List<FighterEntity> targets, float force, float knockDuration, float stunDuration, bool ifApplyVertical)
    {
        foreach (var target in targets)
        {
            if (target == null)
            {
                return;
            }
            target.OnKnockBack(force, caster.transform, caster.KnockBackDirection, ifApplyVertical);
            if (stunDuration > 0 || knockDuration > 0)
            {
                if (stunDuration > 0)
                {
                    var buffDetail = LubanManager.Instance.GetBuffDetail((int)BuffName.Stun); //眩晕
                    BuffManager.Instance.AddBuff(target, caster, buffDetail, stunDuration);
                }
                else
                {
                    var buffDetail = LubanManager.Instance.GetBuffDetail(35); //KnockBackBuffID = 35
                    BuffManager.Instance.AddBuff(target, caster, buffDetail, knockDuration);
                }
            }
        }
    }
}
/// <summary>
/// Builds a shield from up to four StatID/Multiplier pairs taken from the caster's current stats
/// and gives it to the caster. A stat of 200 with Multiplier 150 adds 300. A pair missing either
/// key is skipped.
/// </summary>
public class SelfShieldEffect : BaseSkillEffect
{
    internal SelfShieldEffect() { }
    public override void Execute(FighterEntity caster, List<FighterEntity> targets, SkillDetail skillDetail, SkillEffect effect, int tickCount, bool isAbility)
    {
        var param = effect.Param;
        float shieldValue = 0;
        for (int i = 1; i <= 4; i++)
        {
            if (param.TryGetValue("StatID" + i, out int statID) && param.TryGetValue("Multiplier" + i, out int multiplier))
            {
                shieldValue += caster.CurStat.GetAttribute((StatisticType)statID) * multiplier / 100f;
            }
        }
        caster.AddShield(null, shieldValue);
    }

}
/// <summary>
/// Applies the buff named by EffectID to the caster, with the caster as source. HitBuffDuration is
/// in hundredths, so 250 gives 2.5 seconds.
/// </summary>
public class SelfBuffEffect : BaseSkillEffect
{
    internal SelfBuffEffect() { }
    public override void Execute(FighterEntity caster, List<FighterEntity> targets, SkillDetail skill, SkillEffect effect, int tickCount, bool isAbility)
    {
        var buff = LubanManager.Instance.GetBuffDetail(effect.Param["EffectID"]);
        if (effect.Param.TryGetValue("HitBuffDuration", out var hitBuffDuration))
        {
            BuffManager.Instance.AddBuff(caster, caster, buff, hitBuffDuration / 100f, null);
        }
        else
        {
            BuffManager.Instance.AddBuff(caster, caster, buff, float.MinValue, null);
        }
    }
}
/// <summary>
/// Replaces the locked target with the nearest enemy found by the combat manager, whatever it
/// returns.
/// </summary>
public class RefreshLockEffect : BaseSkillEffect
{
    internal RefreshLockEffect() { }
    public override void Execute(FighterEntity caster, List<FighterEntity> targets, SkillDetail skillDetail, SkillEffect effect, int tickCount, bool isAbility)
    {
        caster.LockedTarget = CombatManager.Instance.GetNearestEnemyWorld(caster);
    }
}

/// <summary>
/// Casts an area animation that carries an AOEContinuousDamageEntity and sets up its damage,
/// timing, bonus and pull, then starts its hit loop. The animation, its damage component and its id
/// are cached so that Interrupt can stop the loop and return the animation to its pool.
/// </summary>
public class AoeContinuousDamageEffect : BaseSkillEffect
{
    private GameObject _animation;
    private AOEContinuousDamageEntity _conDamage;
    /// <summary>
    /// Guards Interrupt against tearing down twice. Execute clears it and Interrupt sets it.
    /// </summary>
    private bool _isRecycled;
    private int _cachedEffectId;
    public override bool NeedsDeferredRecycle => true;
    internal AoeContinuousDamageEffect() { }

    public override void Execute(FighterEntity caster, List<FighterEntity> targets, SkillDetail skillDetail,
        SkillEffect effect, int tickCount, bool isAbility)
    {
        // Without a locked target nothing is cast, so the effect recycles at once.
        if (null == caster.LockedTarget)
        {
            Recycle();
            return;
        }
        effect.Param.TryGetValue("Duration", out var duration);

        // 每次 Execute 都重置 _isRecycled, 允许从同一个被缓存的 Effect 实例再次发起一波 AOE.
        _isRecycled = false;

        effect.Param.TryGetValue("InitialDelay", out var initialDelay);
        effect.Param.TryGetValue("BonusAtSecond", out var bonusAtSecond);
        effect.Param.TryGetValue("BonusMultiplier", out var bonusMultiplier);
        effect.Param.TryGetValue("ElementalType", out var bonusElementalType);
        effect.Param.TryGetValue("Attract", out var attract);
        effect.Param.TryGetValue("CastOnSelf", out var castOnSelf);
        effect.Param.TryGetValue("SortingLane", out var sortingLane);
        //如果设置了加成时间，则Animation最长为加成出现的时间
        float maxDuration = bonusMultiplier > 0 ? 0 : duration / 1000f;

        // Unlike AnimationEffect, ifFlip here is true when the caster is to the right of the
        // locked target.
        bool ifFlip = (caster.transform.position - caster.LockedTarget.transform.position).normalized.x > 0f;
        Vector3 animationPos;
        // CastOnSelf 1 centers the area on the caster and ignores any stored ability center.
        if (castOnSelf == 1)
        {
            animationPos = caster.transform.position;
        }
        else
        {
            // A default ability center means none is stored, and the first target's position is
            // used, or the locked target's position when the target list is empty.
            animationPos = caster.CurrAbilityCenter == default
                ? (targets.Count > 0 ? targets[0].gameObject.transform.position : caster.LockedTarget.transform.position)
                : caster.CurrAbilityCenter;
        }
        var animation =
            AnimationManager.Instance.CastAnimation(effect.Param["EffectID"], caster, animationPos,
                ifFlip, maxDuration);
        animation.TryGetComponent<AOEContinuousDamageEntity>(out var conDamage);

        // 缓存资源供 Interrupt 使用
        _animation = animation;
        _conDamage = conDamage;
        // The EffectID is cached because Interrupt needs it to return the animation to its own
        // pool.
        _cachedEffectId = effect.Param["EffectID"];

        var damageBreakdown =
            CombatEquation.CalculateSkillDamage(caster, skillDetail, effect, tickCount);

        // Every field is set before OnHitStart, so the first hit already sees the damage, center,
        // owner and timing. InitialDelay and BonusAtSecond are passed on in milliseconds.
        conDamage.DamageBreakdown = damageBreakdown;
        conDamage.IsCritical = damageBreakdown.IsCritical;
        conDamage.Center = animationPos;
        conDamage.Owner = caster;
        conDamage.SkillDetail = skillDetail;
        conDamage.SkillEffect = effect;
        conDamage.InitialDelayMs = initialDelay;
        conDamage.BonusAtSecondMs = bonusAtSecond;
        conDamage.BonusMultiplier = bonusMultiplier;
        conDamage.BonusElementalType = bonusElementalType;
        // 吸引力：持续命中期间按这个强度把目标拉近 Center（走 KnockBackPosX/Y 链路,
        // 受英雄抗击退 / 恶魔拉扯免疫控制）. 
        conDamage.AttractForce = attract;
        // 传 AnimationDetailId 让 AOEContinuousDamageEntity 内部防护扇叶旋转
        // (Clock 别名 / 尖刺钢环等长 TimePerTick 的 AOE), 避免动画剩余时间反复刷新保活.
        conDamage.AnimationDetailId = _cachedEffectId;
        conDamage.OnHitStart();
        // SortingLane 2 gives the layer "Lane2". Zero or a missing key gives "Lane4".
        conDamage.GetComponentInChildren<SpriteRenderer>().sortingLayerName = sortingLane != 0 ? "Lane" + sortingLane : "Lane4";
    }

    /// <summary>
    /// 被通用中断流程调用时，立即回收 AOE 动画实体与其附属 Effect。
    /// 通过 _isRecycled 防止重复回收。
    /// </summary>
    public override void Interrupt()
    {
        // Runs only the base interrupt when teardown has already happened, which makes repeat
        // calls harmless.
        if (_isRecycled)
        {
            // 已经被回收过（例如 AOE 正常播放完成后回收），只需保持状态不变
            base.Interrupt();
            return;
        }
        // The flag is set before teardown, so a call made during teardown takes the early branch.
        _isRecycled = true;

        var conDamage = _conDamage;
        var animation = _animation;
        int effectId = _cachedEffectId;

        // 通知 AOE 实体停止命中循环，并回收它
        if (conDamage != null)
        {
            conDamage.AbortByCaster();
        }
        // An id of 0 means nothing is cached, which is the state after recycling, so there is no
        // pool return.
        if (animation != null && effectId != 0)
        {
            AnimationManager.Instance.ReturnToPool(animation, effectId);
        }

        _animation = null;
        _conDamage = null;
        _cachedEffectId = 0;

        // 按照 BaseSkillEffect 约定：Interrupt 自身调用 Recycle()
        base.Interrupt();
    }

    /// <summary>
    /// Clears the cached references and the flag so that a pooled instance starts its next Execute
    /// without stale state.
    /// </summary>
    protected override void OnBeforeRecycled()
    {
        _animation = null;
        _conDamage = null;
        _cachedEffectId = 0;
        _isRecycled = false;
        base.OnBeforeRecycled();
    }
}
/// <summary>
/// Uses the same four-pair formula as SelfShieldEffect, computed from the caster's stats, and gives
/// the same amount to every target. An empty list adds nothing.
/// </summary>
public class ShieldEffect : BaseSkillEffect
{
    internal ShieldEffect() { }

    public override void Execute(FighterEntity caster, List<FighterEntity> targets, SkillDetail skillDetail, SkillEffect effect, int tickCount, bool isAbility)
    {
        var param = effect.Param;

        float shieldValue = 0;
        for (int i = 1; i <= 4; i++)
        {
            if (param.TryGetValue("StatID" + i, out int statID) && param.TryGetValue("Multiplier" + i, out int multiplier))
            {
                shieldValue += caster.CurStat.GetAttribute((StatisticType)statID) * multiplier / 100f;
            }
        }
        foreach (var target in targets)
        {
            target.AddShield(null, shieldValue);
        }
    }
}
public class TransfigureEffect : BaseSkillEffect
{
    internal TransfigureEffect() { }

    /// <summary>
    /// Applies the buff named by EffectID to each target, with the caster as source, and passes the
    /// effect on to the buff manager.
    /// </summary>
    public override void Execute(FighterEntity caster, List<FighterEntity> targets, SkillDetail skill, SkillEffect effect, int tickCount, bool isAbility)
    {
        var buff = LubanManager.Instance.GetBuffDetail(effect.Param["EffectID"]);
        effect.Param.TryGetValue("Duration", out var duration);
        if (targets.Count > 0)
        {
            foreach (var target in targets)
            {
                // Duration is in hundredths of a second, so Duration 150 gives a 1.5 second buff.
                BuffManager.Instance.AddBuff(target, caster, buff, duration / 100f, effect);//吃效率Buff
            }
        }
    }
}

public class ReviveEffect : BaseSkillEffect
{
    internal ReviveEffect() { }

    /// <summary>
    /// Revives at most one fighter per Execute. It takes the first dead entry in targets, or
    /// failing that the first dead teammate other than the caster from the team state. If neither
    /// exists, it logs a warning.
    /// </summary>
    public override void Execute(FighterEntity caster, List<FighterEntity> targets, SkillDetail skill, SkillEffect effect, int tickCount, bool isAbility)
    {
        effect.Param.TryGetValue("HealthPct", out var healthPct);
        // 1. 优先使用传入的 targets（例如被标记或选中的死亡实体）
        if (targets.Count > 0)
        {
            foreach (var target in targets)
            {
                if (target != null && target.Stage == State.Dead)
                {
                    ResurrectTarget(target, healthPct);
                    return; // 成功复活一个目标即可返回
                }
            }
        }
        // 2. 如果上下文中没有有效的死亡目标，则从战斗队伍容器中主动查找
        var state = CombatManager.Instance.GetTeamState(caster.BattleTeamIndex);
        if (state != null)
        {
            // 根据施法者的阵营索引，直接获取对应阵营的实体列表（左侧:0，右侧:1）
            var team = caster.Team == TeamSide.Left ? state.LeftFighters : state.RightFighters;

            foreach (var fighter in team)
            {
                // 查找同阵营（排除自己）且已死亡的英雄
                if (fighter != null && fighter != caster && fighter.Stage == State.Dead)
                {
                    ResurrectTarget(fighter, healthPct);
                    return;
                }
            }
        }

        // 未找到目标时的日志记录，便于调试
        Debug.LogWarning($"[{nameof(ReviveEffect)}] 未找到可复活的目标。Caster: {caster.name}, Targets: {targets.Count}");
    }

    /// <summary>
    /// 复活指定目标的逻辑封装
    /// </summary>
    private void ResurrectTarget(FighterEntity target, int healthPct)
    {
        if (target == null) return;

        // 如果没配置血量百分比，给予一个默认的复活血量
        float reviveHp = healthPct != 0
            ? target.CurStat.MaxHealth * (healthPct / 100f)
            : target.CurStat.MaxHealth * 0.1f; // 默认复活回 10% 血量

        // 调用实体上的复活方法
        target.Resurrect(reviveHp);
    }
}
/// <summary>
/// Clears debuffs from every target, and does nothing for an empty list.
/// </summary>
public class RemoveAllDeBuffEffect : BaseSkillEffect
{
    internal RemoveAllDeBuffEffect() { }

    public override void Execute(FighterEntity caster, List<FighterEntity> targets, SkillDetail skill, SkillEffect effect, int tickCount, bool isAbility)
    {
        foreach (var target in targets)
        {
            BuffManager.Instance.ClearDebuffs(target);
        }
    }

}
public class StealManaEffect : BaseSkillEffect
{
    internal StealManaEffect() { }

    /// <summary>
    /// Each target loses CurPercent of its current mana and the caster gains the sum. With targets
    /// at 80 and 40 mana and CurPercent 25, they drop by 20 and 10 and the caster gains 30.
    /// </summary>
    public override void Execute(FighterEntity caster, List<FighterEntity> targets, SkillDetail skill, SkillEffect effect, int tickCount, bool isAbility)
    {
        float total = 0;
        effect.Param.TryGetValue("CurPercent", out var curPercent);

        foreach (var target in targets)
        {
            // The amount is taken before SetMp runs, so both the stolen share and the drain use
            // the mana before the drain.
            total += target.Mana * curPercent / 100f;
            target.SetMp(target.Mana - (target.Mana * curPercent / 100f));
        }
        caster.SetMp(caster.Mana + total);
    }
}
/// <summary>
/// Turns the caster toward its locked target's X. Without a caster or a lock, nothing happens.
/// </summary>
public class FaceEnemyEffect : BaseSkillEffect
{
    internal FaceEnemyEffect() { }
    public override void Execute(FighterEntity caster, List<FighterEntity> targets, SkillDetail skill, SkillEffect effect, int tickCount, bool isAbility)
    {
        if (caster == null || caster.LockedTarget == null)
        {
            return;
        }
        caster.FacePos(caster.LockedTarget.transform.position.x);
    }
}

/// <summary>
/// 瘟疫医生技能1效果类
/// 特殊命中机制：
/// 1. 根据目标身上的中毒叠加层数累加暴伤
/// 2. 根据目标身上的中毒叠加层数无视防御
/// 3. 若前置基础技能后致死，目标身上的中毒叠加层数转化为额外伤害
/// </summary>
public class PoisonStackSkillEffect : BaseSkillEffect
{
    internal PoisonStackSkillEffect() { }

    /// <summary>
    /// Deals a per-target damage hit whose calculation receives the target and optional
    /// poison-explosion settings, then applies defence and triggers the caster's hit and kill
    /// events. Missing PoisonBuffId and PoisonPerStack fall back to 78 and 30.
    /// </summary>
    public override void Execute(FighterEntity caster, List<FighterEntity> targets, SkillDetail skillDetail, SkillEffect effect, int tickCount, bool isAbility)
    {
        // 读取技能参数
        effect.Param.TryGetValue("CritBonus", out var critBonus);
        effect.Param.TryGetValue("MustCrit", out var mustCrit);
        effect.Param.TryGetValue("TrueDmg", out var trueDmg);
        effect.Param.TryGetValue("LongRange", out var longRange);
        // The poison settings are only passed on when PoisonExplode is 1. Otherwise the damage
        // calculation gets an empty dictionary.
        bool isPoisonExplode = effect.Param.TryGetValue("PoisonExplode", out var poisonExplodeValue) && poisonExplodeValue == 1;

        // 读取中毒buff和每层附加伤害参数
        int poisonBuffId;
        if (!effect.Param.TryGetValue("PoisonBuffId", out var buffIdValue))
        {
            poisonBuffId = 78; // 默认中毒buff ID
        }
        else
        {
            poisonBuffId = buffIdValue;
        }
        float poisonPerStack;
        if (!effect.Param.TryGetValue("PoisonPerStack", out int perStackValue))
        {
            poisonPerStack = 30f; // 默认每层30%加成
        }
        else
        {
            poisonPerStack = perStackValue;
        }

        // 构建特殊命中参数
        var poisonParams = new Dictionary<string, object>();
        if (isPoisonExplode)
        {
            poisonParams["PoisonExplode"] = true;
            poisonParams["PoisonBuffId"] = poisonBuffId;
            // PoisonPerStack is a percent turned into a fraction: 30 becomes 0.3.
            poisonParams["PoisonPerStack"] = poisonPerStack / 100f;
        }

        // 对每个目标造成伤害
        if (targets.Count > 0)
        {
            foreach (var target in targets)
            {
                // Destroyed, null or already dead targets are skipped, so a target killed earlier
                // in this list is not hit again.
                if (!target || target.IsDead())
                {
                    continue;
                }

                // 1. 计算基础伤害（包含中毒层数的暴伤和无视防御）
                var damageBreakdown = CombatEquation.CalculateSkillDamage(
                    caster,
                    skillDetail,
                    effect,
                    tickCount,
                    critBonus,
                    mustCrit == 1,
                    target,
                    poisonParams);

                // 2. 计算防御后的伤害
                var damageBreakdownAfterDefence =
                    CombatEquation.CalculateDamageBreakdownAfterDefence(
                        target, caster, damageBreakdown, skillDetail, tickCount, trueDmg == 1);

                // 3. 构建最终伤害
                var beforeDamageBreakdown = new DamageBreakdown(damageBreakdownAfterDefence.IsCritical);
                // Copies the entries left after defence into a new breakdown whose critical flag
                // comes from the after-defence result. The list is created only while it is still
                // null.
                if (damageBreakdownAfterDefence.Damages is { Count: > 0 })
                {
                    foreach (var damageInstance in damageBreakdownAfterDefence.Damages)
                    {
                        beforeDamageBreakdown.Damages ??= new List<DamageEntry>();
                        beforeDamageBreakdown.Damages.Add(damageInstance);
                    }
                }

                // 4. 构建HitParam并施加伤害
                var hitParam = new HitParam
                {
                    DamageBreakdown = beforeDamageBreakdown,
                    IsCritical = damageBreakdown.IsCritical,
                    HitFrame = tickCount,
                    Attacker = caster,
                    IsLongRange = longRange == 1,
                    IsAbility = isAbility
                };

                // Hit events, the kill check and hit buffs only follow when the target accepts the
                // hit. The first-hit event fires only on tick 0, while the every-hit event fires
                // on each hit, with the critical flag from the damage before defence.
                if (target.CheckCanHit(hitParam, caster))
                {
                    target.PerformHit(hitParam);

                    // 击杀检测
                    if (target.Health <= 0)
                    {
                        caster.OnKillEnemy();
                    }

                    // 触发技能命中事件
                    if (tickCount == 0)
                    {
                        caster.OnSkillFirstHitEnemy(target, isAbility, tickCount, hitParam);
                    }
                    caster.OnSkillEveryHit(target, isAbility, damageBreakdown.IsCritical, tickCount, hitParam);

                    // Buff创建（如果有额外的hitbuff，比如中毒）
                    if (effect.Param.ContainsKey("OnHitBuff1"))
                    {
                        // Hit buffs are applied only when OnHitBuff1 is configured.
                        BuffManager.HandleHitBuff(effect, caster, target);
                    }
                }
            }
        }
    }
}
