/*
 * Applies a spell's precomputed damage or heal to a fixed list of targets at its hit moment, then
 * hands the object back to SpellManager. Callers set the public fields, including a raw
 * DamageBreakdown, and call OnSpellHit, which applies defence separately for each target.
 * OnSpellEnd clears every field and returns the object to the pool for its SpellType.
 */
using System.Collections.Generic;
using cfg.Fighter;
using UnityEngine;

public class SpellEntity : MonoBehaviour
{
    public FighterEntity Owner;
    public int ShowTeam; //归属队伍
    public List<FighterEntity> Targets;
    public bool IsAbility;
    public SkillDetail SkillDetail;
    public SkillEffect SkillEffect;
    public bool IsHeal;
    public bool IsCritical;
    public float Damage { get; set; }
    public DamageBreakdown DamageBreakdown { get; set; }

    public int Tick;
    public SpellType SpellType = SpellType.Strike;

    /// <summary>
    /// For each damaged target the order is: defence, hit check, hit, kill credit, then the owner's
    /// hooks. A target that fails CheckCanHit is skipped quietly, with no miss shown and no hooks
    /// fired.
    /// </summary>
    public void OnSpellHit()
    {
        if (IsHeal)
        {
            foreach (var target in Targets)
            {
                target.PerformHeal(Damage);
            }
        }
        else
        {
            foreach (var target in Targets)
            {
                DamageBreakdown damageBreakdown = CombatEquation.CalculateDamageBreakdownAfterDefence(
                    target, Owner, DamageBreakdown, SkillDetail, Tick);
                var newBreakdown = new DamageBreakdown(damageBreakdown.IsCritical);
                if (damageBreakdown.Damages != null && damageBreakdown.Damages.Count > 0)
                {
                    foreach (var entry in damageBreakdown.Damages)
                    {
                        if (newBreakdown.Damages == null) newBreakdown.Damages = new List<DamageEntry>();
                        newBreakdown.Damages.Add(entry);
                    }
                }
                HitParam hitParam = new HitParam
                {
                    DamageBreakdown = newBreakdown,
                    IsCritical = IsCritical,
                    IsAbility = SkillDetail.Type == 2,
                    HitFrame = Tick,
                    Attacker = Owner,
                    IsLongRange = true
                };
                if (!target.CheckCanHit(hitParam, Owner))
                {
                    continue;
                }
                target.PerformHit(hitParam);

                if (target.Health <= 0)
                {
                    Owner.OnKillEnemy();
                }

                if (Tick == 0)
                {
                    Owner.OnSkillFirstHitEnemy(target, IsAbility, Tick, hitParam);
                }

                Owner.OnSkillEveryHit(target, IsAbility, IsCritical, Tick, hitParam);
            }
        }

        // Runs for every listed target after the heal or damage, including targets that failed the
        // hit check.
        foreach (var target in Targets)
        {
            BuffManager.HandleHitBuff(SkillEffect, Owner, target);
        }

        // 命中后触发的额外技能 (OnCastSkill = skillId)
        if (SkillEffect?.Param != null
            && SkillEffect.Param.TryGetValue("OnCastSkill", out int onCastSkillId)
            && Owner != null)
        {
            var overrideSkill = LubanManager.Instance.GetSkillDetail(onCastSkillId);
            // The follow-up skill reuses the same target list and the owner's current skill token.
            SkillCastManager.Instance.ExecuteSkill(Owner, overrideSkill, 0, true, Targets, default, Owner.CurrentSkillToken);
        }
    }

    public void OnSpellEnd()
    {
        // Blocks re-entry while ReturnSpell runs. The flag is cleared afterwards so the pooled
        // object can end again on its next use.
        if (_isEnding)
        {
            return;
        }
        _isEnding = true;

        ClearReferences();
        SpellManager.Instance.ReturnSpell(gameObject, SpellType);
        _isEnding = false;
    }

    private bool _isEnding;

    private void ClearReferences()
    {
        // Empties the existing target list instead of dropping it. ShowTeam goes to -1, not 0.
        Targets?.Clear();
        Owner = null;
        ShowTeam = -1;
        SkillDetail = null;
        SkillEffect = null;
        IsAbility = false;
        IsHeal = false;
        IsCritical = false;
        Tick = 0;
        Damage = 0f;
        DamageBreakdown = default;
    }
}
