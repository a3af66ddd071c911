/*
 * Runs fighter skills through a single shared instance created in the static constructor.
 * ExecuteSkill walks a skill's effect configs in order: it waits each config's Delay, creates the
 * effect, registers it under the caster, executes it, and may chain into an OnCastSkill. Two
 * per-caster maps hold the shared state: _skillTasks keeps the cancellation source of the caster's
 * latest run, and _activeEffects keeps its registered effects. CancelSkill, InterruptCurrentSkill
 * and the force-end-battle event cancel that source and interrupt the effects. A five-second loop
 * drops entries whose caster has been destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using cfg.Fighter;
using Cysharp.Threading.Tasks;
using UnityEngine;

public class SkillCastManager
{

    // Đơn với thread safety
    public static SkillCastManager Instance { get; private set; }

    /// <summary>
    /// Maps a caster to the source of its most recent ExecuteSkill call. A newer call overwrites
    /// the entry, and a run removes only an entry that still holds its own source.
    /// </summary>
    private readonly Dictionary<FighterEntity, CancellationTokenSource> _skillTasks =
        new Dictionary<FighterEntity, CancellationTokenSource>();

    /// <summary>
    /// Effects are kept per caster so they can be interrupted together; an entry leaves the map
    /// when UnregisterActiveEffect empties its list or when InterruptAllActiveEffects runs.
    /// </summary>
    private readonly Dictionary<FighterEntity, List<ISkillEffect>> _activeEffects = new Dictionary<FighterEntity, List<ISkillEffect>>();

    private TargetSelectorFactory _targetSelectorFactory;

    private SkillEffectFactory _skillEffectFactory;

    private CancellationTokenSource _cleanupTaskCts = new CancellationTokenSource();
    /// <summary>
    /// Checked by StartCleanupTask so that only one cleanup loop is started.
    /// </summary>
    private bool _cleanupTaskRunning = false;

    // Tránh rò rỉ tài nguyên quá mức
    private const int MaxActiveEffectsPerCaster = 512;

    static SkillCastManager()
    {
        Instance = new SkillCastManager();
    }

    /// <summary>
    /// Runs once, from the static constructor, so both factory singletons and EventManager must
    /// already be usable when SkillCastManager is first touched.
    /// </summary>
    private SkillCastManager()
    {
        _targetSelectorFactory = TargetSelectorFactory.Instance;
        _skillEffectFactory = SkillEffectFactory.Instance;
        StartCleanupTask();
        EventManager.Instance.RegisterEvent<int>(EventType.ForceEndBattle, OnForceEndBattle);
    }

    private void OnForceEndBattle(int teamIndex)
    {
        List<FighterEntity> affected;
        // Keys are copied under the lock before cancelling, because CancelSkill removes entries
        // from _skillTasks and a dictionary cannot change while it is being enumerated.
        lock (_skillTasks)
        {
            affected = _skillTasks.Keys.Where(f => f.BattleTeamIndex == teamIndex).ToList();
        }
        foreach (var f in affected) CancelSkill(f);
    }

    /// <summary>
    /// 定期清理 UniTask 启动
    /// </summary>
    private void StartCleanupTask()
    {
        if (_cleanupTaskRunning)
        {
            return;
        }

        _cleanupTaskRunning = true;
        CleanupLoop().Forget();
    }

    /// <summary>
    /// Vòng lặp dọn dẹp - 使用 UniTask、 đồng thời xử lý CancellationToken
    /// </summary>
    private async UniTaskVoid CleanupLoop()
    {
        // Cancelling _cleanupTaskCts makes the delay throw and ends the loop. Any other exception
        // is swallowed, so one failed sweep does not stop later sweeps.
        while (_cleanupTaskRunning)
        {
            try
            {
                await UniTask.Delay(TimeSpan.FromSeconds(5), cancellationToken: _cleanupTaskCts.Token);

                CleanupDeadCasters();
            }
            catch (OperationCanceledException)
            {
                break;
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Dọn quái chết — dùng null-check trực tiếp bỏ qua dictionary `TryGetValue` (Unity Object đã destroy vẫn giữ hash cũ)
    /// </summary>
    private void CleanupDeadCasters()
    {
        // Dead keys are gathered first and removed in a second pass, since removing from a
        // Dictionary during enumeration throws.
        List<FighterEntity> deadTaskKeys = new List<FighterEntity>();
        List<FighterEntity> deadEffectKeys = new List<FighterEntity>();

        // Khóa thời gian rất ngắn, tránh lỗi khi sửa danh sách Dictionary
        lock (_skillTasks)
        {
            foreach (var kv in _skillTasks)
            {
                if (kv.Key == null)
                {
                    deadTaskKeys.Add(kv.Key);
                }
            }

            foreach (var key in deadTaskKeys)
            {
                if (_skillTasks.TryGetValue(key, out var cts))
                {
                    // Cancel and Dispose are wrapped separately, so a failure in either one still
                    // lets the entry be removed.
                    try
                    {
                        cts.Cancel();
                    }
                    catch
                    {
                    }
                    try
                    {
                        cts.Dispose();
                    }
                    catch
                    {
                    }

                    _skillTasks.Remove(key);
                }
            }

            // Effects of destroyed casters are only dropped from the map; Interrupt is not called
            // on them.
            foreach (var kv in _activeEffects)
            {
                if (kv.Key == null)
                {
                    deadEffectKeys.Add(kv.Key);
                }
            }

            foreach (var key in deadEffectKeys)
            {
                _activeEffects.Remove(key);
            }
        }
    }

    public void RemoveTaskList(ISkillEffect effect)
    {
        if (effect == null)
        {
            return;
        }

        // Tìm trong tất cả các caster xem cái này có tồn tại không
        foreach (var list in _activeEffects.Values)
        {
            if (list.Contains(effect))
            {
                list.Remove(effect);
            }
        }
    }

    /// <summary>
    /// 执行技能
    /// </summary>
    public async void ExecuteSkill(FighterEntity caster, SkillDetail skill, int tickCount = 0, bool isAbility = false, List<FighterEntity> targets = null, Vector3 center = default, CancellationToken parentToken = default)
    {
        if (caster == null || skill == null)
        {
            return;
        }

        // Each run gets its own source. When a parent token is passed, the effective token is
        // linked, so cancelling either the parent run or this run stops it.
        var cts = new CancellationTokenSource();
        CancellationToken effectiveToken = parentToken != default
            ? CancellationTokenSource.CreateLinkedTokenSource(cts.Token, parentToken).Token
            : cts.Token;
        // This replaces an earlier run's source for the caster without cancelling it, so
        // CancelSkill reaches only the latest run directly; chained runs still stop through the
        // linked parent token.
        _skillTasks[caster] = cts;

        try
        {
            caster.CurrentSkillToken = effectiveToken;

            // Targets are selected only when the caller passed none; a missing factory or selector
            // leaves targets null.
            if (targets == null)
            {
                var selectorType = (SelectorType)skill.TargetType;
                ITargetSelector selector = _targetSelectorFactory?.Create(selectorType);
                targets = selector?.Select(caster, skill);
            }

            // Vector3's default is the origin, so a requested centre exactly at (0,0,0) cannot be
            // told apart from no centre and leaves CurrAbilityCenter unchanged.
            if (center != default)
            {
                caster.CurrAbilityCenter = center;
            }

            if (skill.SkillParam == null)
            {
                Debug.LogWarning($"[SkillCast] Skill {skill.IdSkill} has null SkillParam, skipping.");
                return;
            }

            foreach (var effectConfig in skill.SkillParam)
            {
                // By operator precedence this reads as (not a turret and dead) or cancelled, so
                // turrets keep running effects after IsDead is true, while cancellation stops
                // every caster.
                if (caster is not TurretEntity && caster.IsDead() || effectiveToken.IsCancellationRequested)
                {
                    break;
                }

                var paramDict = effectConfig?.Param;
                if (paramDict != null)
                {
                    // Delay is in milliseconds, and a missing key leaves 0, which WaitDelay
                    // returns from at once. For example, Delay 250 becomes 0.25 s, waited in
                    // slices of 100, 100 and 50 ms.
                    paramDict.TryGetValue("Delay", out int delay);

                    // Xử lý delay
                    await WaitDelay(caster, delay / 1000f, effectiveToken);

                    // Checked again because the caster may have died, or the run may have been
                    // cancelled, during the wait.
                    if (caster is not TurretEntity && caster.IsDead() || effectiveToken.IsCancellationRequested)
                    {
                        break;
                    }

                    // Tạo hiệu ứng
                    ISkillEffect effect = null;
                    try
                    {
                        effect = _skillEffectFactory.Create(effectConfig);

                        if (effect is BaseSkillEffect baseEffect)
                        {
                            baseEffect.PrepareForExecution(caster);
                        }

                        // The effect is registered before Execute, so an interrupt that arrives
                        // while it runs can reach it.
                        RegisterActiveEffect(caster, effect);

                        // Đảm bảo mục tiêu khóa luôn còn sống và trong phạm vi
                        EnsureLockedTarget(caster);

                        // Vùng chống đệ quy combat
                        var combatScope = new CombatRecursionGuard.Scope();
                        // When the guard refuses entry, the effect is recycled and the whole run
                        // returns; the finally block below still clears the caster's state.
                        if (!combatScope.TryEnter())
                        {
                            effect?.Recycle();
                            return;
                        }
                        try
                        {
                            effect.Execute(caster, targets, skill, effectConfig, tickCount, isAbility);

                            // 效果结束后触发附带技能（一次性）
                            if (paramDict.TryGetValue("OnCastSkill", out int onCastSkillId))
                            {
                                SkillDetail onCastConfig = LubanManager.Instance?.GetSkillDetail(onCastSkillId);
                                if (onCastConfig != null)
                                {
                                    // Phát hiện OnCastSkill chu trình: cùng caster đang thực thi skill đó rồi → bỏ qua, tránh stack overflow
                                    if (EnterSkillChain(caster, onCastConfig.IdSkill))
                                    {
                                        try
                                        {
                                            // The chained run is async void, so it runs
                                            // synchronously only up to its first pending await
                                            // before control comes back here. ExitSkillChain then
                                            // pops the id, so the cycle check covers only chains
                                            // reached before a non-zero Delay.
                                            ExecuteSkill(caster, onCastConfig, tickCount, isAbility,
                                                targets: null, center: caster.CurrAbilityCenter, parentToken: effectiveToken);
                                        }
                                        finally
                                        {
                                            ExitSkillChain(caster);
                                        }
                                    }
                                    else
                                    {
                                        Debug.LogError($"[SkillCast] OnCastSkill chain blocked: skill={onCastConfig.IdSkill} already in chain (caster={caster?.name}, from skill={skill?.IdSkill}). Likely misconfigured OnCastSkill forming a cycle.");
                                    }
                                }
                            }
                        }
                        finally
                        {
                            combatScope.Exit();
                        }

                        // Effects reporting NeedsDeferredRecycle are not returned to the pool
                        // here.
                        if (!effect.NeedsDeferredRecycle)
                        {
                            // Thu hồi object pool
                            effect.Recycle();
                        }
                    }
                    catch (Exception)
                    {
                        // A failure while creating or executing one effect recycles that effect
                        // and is swallowed, so the remaining effect configs still run.
                        effect?.Recycle();
                    }

                    // Effects with EffectType 1 advance tickCount, which later effects and chained
                    // skills receive.
                    if (effectConfig.EffectType == 1)
                    {
                        tickCount++;
                    }
                }
            }
        }
        catch (OperationCanceledException)
        {
        }
        finally
        {
            // Nếu là hủy hoặc chết, dọn tất cả hiệu ứng phát sóng
            if (effectiveToken.IsCancellationRequested || caster.IsDead())
            {
                // This interrupts every effect registered for the caster, including effects that
                // other runs of the same caster registered.
                InterruptAllActiveEffects(caster);
            }

            // The token and the task entry are cleared only while they still belong to this run,
            // because a later ExecuteSkill for the same caster may already have replaced them.
            if (caster.CurrentSkillToken == effectiveToken)
            {
                caster.CurrentSkillToken = CancellationToken.None;
            }

            if (_skillTasks.TryGetValue(caster, out var storedCts) && storedCts == cts)
            {
                _skillTasks.Remove(caster);
            }

            cts.Dispose();
        }
    }

    // Phạm vi thực thi OnCastSkill (per caster) — phát hiện chu trình con do cấu hình lắp lỗi
    private readonly Dictionary<FighterEntity, Stack<int>> _onCastSkillChain =
        new Dictionary<FighterEntity, Stack<int>>();

    /// <summary>
    /// Pushes a chained id and refuses ids already on the stack. The top-level skill is never
    /// pushed, so an A to B to A cycle runs one extra round: from A, B is pushed; from B, A is
    /// pushed; from that A, B is found and blocked.
    /// </summary>
    private bool EnterSkillChain(FighterEntity caster, int skillId)
    {
        if (caster == null)
        {
            return false;
        }
        lock (_onCastSkillChain)
        {
            if (!_onCastSkillChain.TryGetValue(caster, out var stack))
            {
                stack = new Stack<int>();
                _onCastSkillChain[caster] = stack;
            }

            if (stack.Contains(skillId))
            {
                return false;
            }
            stack.Push(skillId);
            return true;
        }
    }

    /// <summary>
    /// Pops the latest id. Stacks stay in the map per caster and are never removed.
    /// </summary>
    private void ExitSkillChain(FighterEntity caster)
    {
        if (caster == null)
        {
            return;
        }
        lock (_onCastSkillChain)
        {
            if (_onCastSkillChain.TryGetValue(caster, out var stack) && stack.Count > 0)
            {
                stack.Pop();
            }
        }
    }
    /// <summary>
    /// 带暂停检测的延时等待
    /// </summary>
    private async UniTask WaitDelay(FighterEntity caster, float delaySeconds, CancellationToken cancellationToken)
    {
        if (caster == null)
        {
            return;
        }
        if (delaySeconds <= 0)
        {
            return;
        }

        // elapsed counts requested slices, not wall time, and paused time is not counted, so the
        // real wait lasts at least delaySeconds.
        float elapsed = 0;
        while (elapsed < delaySeconds)
        {
            // Nếu hủy, thoát ngay
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            // Nếu nhân vật chết, cũng thoát ngay
            if (caster.IsDead())
            {
                return;
            }

            // Nếu tạm dừng, chờ tín hiệu tiếp tục
            if (caster.IsSkillPaused)
            {
                // A cancellation during this 50 ms poll throws out of WaitDelay, and
                // ExecuteSkill's outer catch then ends the run.
                while (caster.IsSkillPaused && !cancellationToken.IsCancellationRequested && !caster.IsDead())
                {
                    await UniTask.Delay(50, cancellationToken: cancellationToken);
                }
                if (cancellationToken.IsCancellationRequested || caster.IsDead())
                {
                    return;
                }
            }

            // Chỉ hoạt động mỗi 0.1s (100ms)
            float waitTime = Mathf.Min(0.1f, delaySeconds - elapsed);
            try
            {
                await UniTask.Delay((int)(waitTime * 1000), cancellationToken: cancellationToken);
            }
            catch (OperationCanceledException)
            {
                break;
            }

            elapsed += waitTime;
        }
    }

    /// <summary>
    /// Hủy tất cả hiệu ứng kỹ năng
    /// </summary>
    public bool CancelSkill(FighterEntity caster)
    {
        if (caster == null)
        {
            return false;
        }

        // Đồng thời hỗ trợ hủy hiệu ứng kỹ năng chạy nền và các skill tasks chạy có delay
        bool hasTask = _skillTasks.TryGetValue(caster, out var cts);
        bool hasEffect = _activeEffects.ContainsKey(caster);

        // Returns true when the caster had a tracked run or registered effects, and false when it
        // had neither.
        if (!hasTask && !hasEffect)
        {
            return false;
        }

        // Effects are interrupted before the source is cancelled. The running ExecuteSkill then
        // sees the cancellation, and its finally finds the entry gone and skips removing it.
        InterruptAllActiveEffects(caster);

        if (hasTask)
        {
            try
            {
                cts.Cancel();
            }
            catch
            {
            }
            try
            {
                cts.Dispose();
            }
            catch
            {
            }
            _skillTasks.Remove(caster);
        }

        return true;
    }
    
    /// <summary>
    /// Ngắt kỹ năng đang thi triển của mục tiêu, sau đó phát animation trúng đòn (`FighterEntity.ForcePerformHitAnim`)
    /// </summary>
    public bool InterruptCurrentSkill(FighterEntity target)
    {
        if (target == null || target.IsDead())
        {
            return false;
        }

        // Only a living target that had something to cancel plays the hit animation; otherwise
        // false is returned and nothing changes.
        if (!CancelSkill(target))
        {
            return false;
        }

        target.ForcePerformHitAnim();
        return true;
    }

    public void RegisterActiveEffect(FighterEntity caster, ISkillEffect effect)
    {
        if (caster == null || effect == null)
        {
            return;
        }
        if (!_activeEffects.TryGetValue(caster, out var list))
        {
            list = new List<ISkillEffect>(8);
            _activeEffects[caster] = list;
        }

        // Past the cap, the new effect is logged and left untracked, but ExecuteSkill still
        // executes it; the effect just cannot be interrupted through this map.
        if (list.Count >= MaxActiveEffectsPerCaster)
        {
            // 防泄露：Có quá nhiều hiệu ứng treo — thường do OnCastSkill chu trình
            Debug.LogError($"[SkillCast] _activeEffects[{caster.name}] reached {MaxActiveEffectsPerCaster}, dropping new effect {effect.GetType().Name} (likely OnCastSkill forming a cycle).");
            return;
        }

        list.Add(effect);
    }

    public void UnregisterActiveEffect(FighterEntity caster, ISkillEffect effect)
    {
        if (caster == null || effect == null)
        {
            return;
        }
        if (!_activeEffects.TryGetValue(caster, out var list))
        {
            return;
        }

        list.Remove(effect);
        // Empty lists are removed so that CancelSkill's ContainsKey check reflects only casters
        // that have registered effects.
        if (list.Count == 0)
        {
            _activeEffects.Remove(caster);
        }
    }
    
    
    private void InterruptAllActiveEffects(FighterEntity caster)
    {
        if (caster == null)
        {
            return;
        }

        if (!_activeEffects.TryGetValue(caster, out var effects) || effects.Count == 0)
        {
            return;
        }

        // The list is copied and the map entry removed before interrupting, so an Interrupt that
        // calls UnregisterActiveEffect or RemoveTaskList cannot change the list being iterated.
        // Each failure is logged, and the remaining effects are still interrupted.
        var effectsToInterrupt = effects.ToList();
        effects.Clear();
        _activeEffects.Remove(caster);

        foreach (var effect in effectsToInterrupt)
        {
            try
            {
                if (effect != null)
                {
                    effect.Interrupt();
                }
            }
            catch (Exception e)
            {
                Debug.LogError($"停止技能效果时出错 {e}");
            }
        }
    }

    /// <summary>
    /// Nếu mục tiêu khóa đã chết hoặc ra khỏi phạm vi tấn công thì khóa lại mục tiêu gần nhất.
    /// </summary>
    private void EnsureLockedTarget(FighterEntity fighter)
    {
        var lockTarget = fighter.LockedTarget;
        float range = fighter.GetAttackRange();

        // The lock stays only while the target is alive and within attack range plus
        // GlobalConfig.AttackRangeBuffer; for example, a range of 5 and a buffer of 0.5 keep a
        // target that is 5.4 away.
        bool lockValid = lockTarget != null
                         && lockTarget.Stage != State.Dead
                         && Vector3.Distance(fighter.transform.position, lockTarget.transform.position) <= range + GlobalConfig.AttackRangeBuffer;

        if (lockValid) return;

        // Lockset không hợp lệ → clear `IsClosingGap = false` 再 tìm mục tiêu
        fighter.IsClosingGap = false;
        // An enemy already in attack range is locked without closing the gap. Otherwise the
        // nearest enemy anywhere is locked and IsClosingGap is set, or the lock becomes null with
        // IsClosingGap false when no enemy exists.
        var inRange = CombatManager.Instance.GetNearestEnemyAttackRange(fighter);
        if (inRange != null)
        {
            fighter.LockedTarget = inRange;
            return;
        }
        var world = CombatManager.Instance.GetNearestEnemyWorld(fighter);
        fighter.LockedTarget = world;
        fighter.IsClosingGap = world != null;
    }
}
