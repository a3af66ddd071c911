/*
 * Holds two skill effects. One triggers existing RemainsEntity areas by tag. The other grants the
 * caster a passive skill for a limited time and removes it when the time runs out or the effect is
 * cleaned up.
 */
using System.Collections.Generic;
using UnityEngine;
using cfg;

/// <summary>
/// 触发Remains技能效果
/// 根据配置的Tag触发Remains效果
/// </summary>
public class TriggerRemainsEffect : BaseSkillEffect
{
    internal TriggerRemainsEffect() { }

    public override void Execute(FighterEntity caster, List<FighterEntity> targets, cfg.Fighter.SkillDetail skillDetail, cfg.Fighter.SkillEffect effect, int tickCount, bool isAbility)
    {
        int triggerTag;
        effect.Param.TryGetValue("TriggerTag", out triggerTag);
        if (triggerTag == 0)
        {
            UnityEngine.Debug.LogWarning("TriggerRemainsEffect: TriggerTag is not configured");
            return;
        }

        int repeatDamage = 0;
        effect.Param.TryGetValue("RepeatDamage",out repeatDamage);
        
        // A RepeatDamage of 0, or a missing one, clears the marked targets before triggering; any
        // other value keeps them.
        if(repeatDamage == 0)
        {
            RemainsEntity.ClearMarkedTargets();
        }

        RemainsEntity.TriggerByTag(triggerTag);
    }
}

public class AddPassiveEffect : BaseSkillEffect
{
    public override bool NeedsDeferredRecycle => true;

    internal AddPassiveEffect() { }
    public override void Execute(FighterEntity caster, List<FighterEntity> targets,cfg.Fighter.SkillDetail skill, cfg.Fighter.SkillEffect effect, int tickCount, bool isAbility)
    {
        int passiveId = effect.Param["PassiveID"];
        // Duration is in hundredths of a second, so 300 lasts 3 seconds.
        float duration = effect.Param["Duration"]/100f;

        caster.AddPassiveSkill(passiveId);

        Coroutine removeCoroutine = CoroutineHelper.Instance.StartManagedCoroutine(RemovePassiveSkillCoroutine(caster, passiveId, duration));

        // Cleanup stops the timer, removes the passive early and recycles, so an interrupted
        // effect does not leave the passive on the caster.
        RegisterCleanup(() =>
        {
            CoroutineHelper.Instance.StopCoroutine(removeCoroutine);
            caster.RemovePassiveSkill(passiveId);
            Recycle();
        });
    }

    private System.Collections.IEnumerator RemovePassiveSkillCoroutine(FighterEntity target, int passiveId, float duration)
    {
        float elapsed = 0f;
        // Frame time is added after each yield, so the passive lasts at least the duration and
        // ends on the first frame past it.
        while (elapsed < duration)
        {
            yield return null;
            elapsed += Time.deltaTime;
        }

        target.RemovePassiveSkill(passiveId);
        Recycle();
    }
}
