/*
 * Resolves which fighters a passive effect applies to by mapping a PassiveTargetSelect value to a
 * list built from the caster, its locked target or queries on CombatManager.Instance.
 * GetPrereqTarget serves prerequisite checks and handles fewer selectors than GetTarget, which
 * adds area, random and sorted picks sized by value. Every unhandled selector yields an empty list
 * rather than null, so callers can iterate the result directly.
 */
using cfg.Passive;
using cfg.Skill;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class PassiveTargetSelector
{
    /// <summary>
    /// Only Self, Target, SelfNearestTarget and AllCharacters are resolved here; area, ally, enemy,
    /// random and lowest-health selectors fall to the default and return an empty list.
    /// </summary>
    public static List<FighterEntity> GetPrereqTarget(FighterEntity fighter, PassiveTargetSelect type)
    {
        switch (type)
        {
            case PassiveTargetSelect.Self:
                return new List<FighterEntity>() { fighter };
            case PassiveTargetSelect.Target:
                return new List<FighterEntity>() { fighter.LockedTarget };
            case PassiveTargetSelect.SelfNearestTarget:
                return new List<FighterEntity>() { CombatManager.Instance.GetNearestEnemyWorld(fighter) };
            case PassiveTargetSelect.AllCharacters:
                return CombatManager.Instance.GetAllCharacters(fighter);
            default:
                return new List<FighterEntity>();
        }
    }

    /// <summary>
    /// value is passed as the area argument for the range selectors and as the amount argument for
    /// the random selectors; the other selectors ignore it.
    /// </summary>
    public static List<FighterEntity> GetTarget(FighterEntity fighter, PassiveTargetSelect type, float value)
    {
        switch (type)
        {
            case PassiveTargetSelect.Self:
                return new List<FighterEntity>() { fighter };
            case PassiveTargetSelect.Target:
                return new List<FighterEntity>() { fighter.LockedTarget };
            case PassiveTargetSelect.SelfNearestTarget:
                return new List<FighterEntity>() { CombatManager.Instance.GetNearestEnemyWorld(fighter) };
            case PassiveTargetSelect.SelfRangeTargets:
                return CombatManager.Instance.GetFighterInAreaByTeam(fighter, true, value);
            case PassiveTargetSelect.SelfRangeAllies:
                return CombatManager.Instance.GetFighterInAreaByTeam(fighter, false, value);
            // The area query is centred on the locked target instead of the caster, with the same
            // team flag that SelfRangeAllies passes.
            case PassiveTargetSelect.TargetRangeTargets:
                return CombatManager.Instance.GetFighterInAreaByTeam(fighter.LockedTarget, false, value);
            case PassiveTargetSelect.AllCharacters:
                return CombatManager.Instance.GetAllCharacters(fighter);
            case PassiveTargetSelect.AllAllies:
                return CombatManager.Instance.GetAllAllies(fighter);
            case PassiveTargetSelect.AllEnemies:
                return CombatManager.Instance.GetEnemies(fighter, 4);
            case PassiveTargetSelect.RandomEnemies:
                return CombatManager.Instance.GetRandomEnemies(fighter, value);
            case PassiveTargetSelect.RandomCharacters:
                return CombatManager.Instance.GetRandomCharacters(fighter, value);
            case PassiveTargetSelect.RandomAllies:
                return CombatManager.Instance.GetRandomAllies(fighter, value);
            // Sequence 2 orders allies by Health divided by max health, ascending, so Take(1)
            // keeps the ally with the smallest health ratio rather than the smallest raw health;
            // an empty ally list gives an empty result.
            case PassiveTargetSelect.LowestHPAlly:
                return SortTargetBySequence(CombatManager.Instance.GetAllAllies(fighter), fighter, 2, false).Take(1).ToList();
            default:
                return new List<FighterEntity>();
        }
    }


    /// <summary>
    /// Sequences 1 (distance from caster), 2 (health ratio) and 3 (raw health) sort ascending into
    /// a new list, and ifReverse flips the order to descending. OrderBy is stable, so ties keep
    /// their input order. Any other sequence returns the input list itself, so Reverse then
    /// reorders the caller's list in place.
    /// </summary>
    private static List<FighterEntity> SortTargetBySequence(List<FighterEntity> targets, FighterEntity caster,
            int sequenceType, bool ifReverse)
    {
        switch (sequenceType)
        {
            case 1:
                // Read once so the distance lambda does not query the caster's transform for each
                // target.
                var casterPos = caster.gameObject.transform.position;
                targets = targets.OrderBy(t =>
                     Vector3.Distance(t.gameObject.transform.position, casterPos)).ToList();
                break;
            case 2:
                targets = targets.OrderBy(t => t.Health / t.CurStat.MaxHealth).ToList();
                break;
            case 3:
                targets = targets.OrderBy(t => t.Health).ToList();
                break;
            // 无排序
            default:
                break;
        }
        if (ifReverse)
        {
            targets.Reverse();
        }
        return targets;
    }
}
