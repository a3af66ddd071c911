/*
 * Creates target selectors from a SelectorType. The private constructor maps each supported type
 * to a selector class. Create instantiates a fresh object of that class on every call and falls
 * back to the SelfTarget selector for any unmapped type. Unlike the skill effect factory, nothing
 * is pooled or reused.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TargetSelectorFactory
{
    public static TargetSelectorFactory Instance { get; private set; } = new();

    // 目标选择器映射表（类型 → Type）
    private readonly Dictionary<SelectorType, Type> _selectorTypeMap = new();

    private TargetSelectorFactory()
    {
        // 注册所有支持的目标类型
        _selectorTypeMap[SelectorType.SingleTargets] = typeof(SingleTargetsSelector);
        _selectorTypeMap[SelectorType.NumberTargets] = typeof(NumberTargetsSelector);
        _selectorTypeMap[SelectorType.AoeForwardRange] = typeof(AoeForwardRangeSelector);
        _selectorTypeMap[SelectorType.AoeLongSingleAfterRange] = typeof(AoeLongSingleAfterRangeSelector);
        _selectorTypeMap[SelectorType.AoeSurroundArea] = typeof(AoeSurroundAreaSelector);
        _selectorTypeMap[SelectorType.AoeTargetSurroundArea] = typeof(AoeTargetSurroundAreaSelector);
        _selectorTypeMap[SelectorType.SelfTarget] = typeof(SelfTargetSelector);
        _selectorTypeMap[SelectorType.NumberTargetsBySequence] = typeof(NumberTargetsBySequenceSelector);
        _selectorTypeMap[SelectorType.DeathTargets] = typeof(DeathTargetsSelector);
        _selectorTypeMap[SelectorType.AoeForwardOffset] = typeof(AoeForwardOffsetSelector);
        _selectorTypeMap[SelectorType.RandomTarget] = typeof(RandomTargetSelector);
        _selectorTypeMap[SelectorType.RandomTargetCanRepeat] = typeof(RandomSelectSelector);
        _selectorTypeMap[SelectorType.NearestLongRangeTargetRange] = typeof(NearestLongRangeTargetRangeSelector);
    }

    /// <summary>
    /// 创建技能目标选择器
    /// </summary>
    public ITargetSelector Create(SelectorType selectorType)
    {
        if (_selectorTypeMap.TryGetValue(selectorType, out var type))
        {
            // Passing true lets Activator use a non-public parameterless constructor; a class
            // without any parameterless constructor fails here at run time.
            return (ITargetSelector)Activator.CreateInstance(type, true); // 允许创建非public构造函数的类型
        }

        // 默认返回SelfTargetSelector
        if (_selectorTypeMap.TryGetValue(SelectorType.SelfTarget, out var selfTargetType))
        {
            return (ITargetSelector)Activator.CreateInstance(selfTargetType, true); // 允许创建非public构造函数的类型;
        }

        // This is reached only if the SelfTarget mapping is missing as well.
        throw new ArgumentException($"未注册的选择器类型: {selectorType}");
    }
}
