/*
 * Builds skill effect objects by type and reuses them through per-type pools. The private
 * constructor registers every supported effect type, and each registration stores the creator, the
 * concrete class it produces and an empty stack. Create hands out a pooled instance when one is
 * waiting and otherwise a new one. Recycle resets an instance and pushes it onto the stack of the
 * type whose class matches exactly. ClearPool and ClearAllPools empty the stacks but keep the
 * registrations.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 技能效果工厂（单例）
/// 负责创建各种类型的技能效果实例，支持对象池复用
/// </summary>
public class SkillEffectFactory
{
    /// <summary>
    /// A single instance is built when the class is first used and is shared by all callers.
    /// </summary>
    public static SkillEffectFactory Instance { get; private set; } = new SkillEffectFactory();

    private readonly Dictionary<SkillEffectType, Type> _effectTypeMap = new();
    private readonly Dictionary<SkillEffectType, Func<ISkillEffect>> _effectCreatorMap = new();
    // 技能效果对象池：每种类型一个栈
    private readonly Dictionary<SkillEffectType, Stack<ISkillEffect>> _effectPools = new();

    private SkillEffectFactory()
    {
        Register(SkillEffectType.None, () => new NoneEffect());
        Register(SkillEffectType.Damage, () => new DamageEffect());
        Register(SkillEffectType.Spell, () => new SpellEffect());
        Register(SkillEffectType.Projectile, () => new ProjectileEffect());
        Register(SkillEffectType.Heal, () => new HealEffect());
        Register(SkillEffectType.Buff, () => new BuffEffect());
        Register(SkillEffectType.DeBuff, () => new DeBuffEffect());
        Register(SkillEffectType.Movement, () => new MovementEffect());
        Register(SkillEffectType.Summon, () => new SummonEffect());
        Register(SkillEffectType.Animation, () => new AnimationEffect());
        Register(SkillEffectType.Projectile45, () => new Projectile45Effect());
        Register(SkillEffectType.KnockBack, () => new KnockBackEffect());
        Register(SkillEffectType.SelfShield, () => new SelfShieldEffect());
        Register(SkillEffectType.SelfBuff, () => new SelfBuffEffect());
        Register(SkillEffectType.RefreshLock, () => new RefreshLockEffect());
        Register(SkillEffectType.AoeContinuousDamage, () => new AoeContinuousDamageEffect());
        Register(SkillEffectType.Shield, () => new ShieldEffect());
        Register(SkillEffectType.AOESpell, () => new AOESpellEffect());
        Register(SkillEffectType.Transfigure, () => new TransfigureEffect());
        Register(SkillEffectType.Revive, () => new ReviveEffect());
        Register(SkillEffectType.RemoveAllDeBuff, () => new RemoveAllDeBuffEffect());
        Register(SkillEffectType.Turret, () => new TurretEffect());
        Register(SkillEffectType.StealMana, () => new StealManaEffect());
        Register(SkillEffectType.ProjectileParabola, () => new ProjectileParabolaEffect());
        Register(SkillEffectType.PoisonStack, () => new PoisonStackSkillEffect());
        Register(SkillEffectType.Remains, () => new RemainsEffect());
        Register(SkillEffectType.TriggerRemains, () => new TriggerRemainsEffect());
        Register(SkillEffectType.AddPassive, () => new AddPassiveEffect());
        Register(SkillEffectType.Clone, () => new CloneEffect());
        Register(SkillEffectType.FaceEnemy, () => new FaceEnemyEffect());
        Register(SkillEffectType.LightningWaveEffect, () => new LightningWaveEffect());
        Register(SkillEffectType.WorldRoot, () => new WorldRootEffect());
        Register(SkillEffectType.LuminBlast, () => new LuminBlastEffect());
    }

    /// <summary>
    /// 注册技能效果
    /// </summary>
    private void Register(SkillEffectType effectType, Func<ISkillEffect> factory)
    {
        // 缓存类型用于静态判断
        var instance = factory();
        // The creator is called once here only to learn the class it returns; that instance is
        // discarded and never pooled.
        _effectTypeMap[effectType] = instance.GetType();

        // 5. 保存创建器
        _effectCreatorMap[effectType] = factory;

        // 6. 初始化该类型的对象池
        _effectPools[effectType] = new Stack<ISkillEffect>();
    }

    /// <summary>
    /// 创建技能效果实例（优先从对象池获取）
    /// </summary>
    public ISkillEffect Create(cfg.Fighter.SkillEffect effect)
    {
        // Only EffectType is read from the config entry here.
        var effectType = (SkillEffectType)effect.EffectType;

        // 1. 优先从对象池获取
        if (_effectPools.TryGetValue(effectType, out var pool) && pool.Count > 0)
        {
            // Pooled instances were already reset when recycled, so Create does not reset them
            // again.
            return pool.Pop();
        }

        // 2. 映射中创建新的实例
        if (_effectCreatorMap.TryGetValue(effectType, out var creator))
        {
            return creator();
        }

        // An EffectType with no registration reaches this point and throws.
        throw new ArgumentException($"未注册的技能效果类型: {effectType}");
    }

    /// <summary>
    /// 回收技能效果实例到对象池
    /// </summary>
    public void Recycle(ISkillEffect effect)
    {
        if (effect == null) return;

        // 先重置状态
        if (effect is BaseSkillEffect baseEffect)
        {
            // The reset runs before the type lookup, so even an instance with no matching pool is
            // reset before it is dropped.
            baseEffect.ResetPoolState();
        }

        // 找到对应的类型并回收
        foreach (var kvp in _effectTypeMap)
        {
            // Matching is by exact runtime class, so a subclass of a registered effect finds no
            // pool; an unmatched instance is simply not kept.
            if (kvp.Value == effect.GetType())
            {
                _effectPools[kvp.Key].Push(effect);
                return;
            }
        }
    }

    /// <summary>
    /// 清理指定类型的对象池
    /// </summary>
    public void ClearPool(SkillEffectType type)
    {
        if (_effectPools.TryGetValue(type, out var pool))
        {
            pool.Clear();
        }
    }

    /// <summary>
    /// 清理所有对象池
    /// </summary>
    public void ClearAllPools()
    {
        foreach (var pool in _effectPools.Values)
        {
            pool.Clear();
        }
    }
}
