/*
 * Spawns a lingering area through AnimationManager and hands it a tag, a duration and skill data
 * for RemainsEntity to run. TriggerRemainsEffect later triggers areas through RemainsEntity by
 * tag.
 */
using System.Collections.Generic;
using UnityEngine;
using cfg;

/// <summary>
/// Remains持续伤害区域技能效果
/// 在指定位置创建一个持续存在的区域实体并初始化
/// </summary>
public class RemainsEffect : BaseSkillEffect
{
    internal RemainsEffect() { }

    public override void Execute(FighterEntity caster, List<FighterEntity> targets,cfg.Fighter.SkillDetail skillDetail, cfg.Fighter.SkillEffect effect, int tickCount, bool isAbility)
    {
        int RemainsTag;
        effect.Param.TryGetValue("Tag", out RemainsTag);
        int RemainsDuration;
        effect.Param.TryGetValue("Duration", out RemainsDuration);
        // A missing Tag reads as 0, so a missing Tag and a Tag of 0 both abort with a warning.
        if (RemainsTag == 0)
        {
            UnityEngine.Debug.LogWarning("RemainsEffect: RemainsTag is not configured");
            return;
        }

        if (!effect.Param.ContainsKey("EffectID"))
        {
            UnityEngine.Debug.LogWarning("RemainsEffect: EffectID is not configured");
            return;
        }

        cfg.Fighter.SkillDetail remainsSkillDetail = null;
        int skillIdParam;
        effect.Param.TryGetValue("SkillID", out skillIdParam);
        // A positive SkillID lets the area use another skill's data; otherwise it falls back to
        // the casting skill.
        if (skillIdParam > 0)
        {
            remainsSkillDetail = LubanManager.Instance.GetSkillDetail(skillIdParam);
        }
        var whichSide = false;
        // whichSide is true when the caster stands right of its locked target, and false when
        // there is no locked target.
        if (caster.LockedTarget != null)
        {
            var VectorDis = caster.transform.position - caster.LockedTarget.transform.position;
            whichSide = VectorDis.normalized.x > 0;
        }

        GameObject remains;
        // With CurrAbilityCenter at the zero vector, the area is cast on targets[0]; otherwise it
        // is cast at that point.
        if (caster.CurrAbilityCenter == new Vector3())
        {
            remains = AnimationManager.Instance.CastAnimation(effect.Param["EffectID"], caster, targets[0], isGoingRight: whichSide);
        }
        else
        {
            remains = AnimationManager.Instance.CastAnimation(effect.Param["EffectID"], caster, caster.CurrAbilityCenter, isGoingRight: whichSide);

        }

        if (remains == null) return;

        RemainsEntity remainsEntity = remains.GetComponent<RemainsEntity>();
        if (remainsEntity != null)
        {
            int effectId = effect.Param["EffectID"];
            remainsEntity.Initialize(RemainsTag, effectId, caster, remainsSkillDetail ?? skillDetail, effect, RemainsDuration);
        }
    }
}
