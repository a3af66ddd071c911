/*
 * After the base hit handling, the owner casts a follow-up skill, but only when HitSkillId is
 * positive.
 */
using System.Collections.Generic;
using cfg.Fighter;

public class Projectile_Hellmage : ProjectileEntity
{
    protected override void OnProjectileHitEvent(List<FighterEntity> targets)
    {
        base.OnProjectileHitEvent(targets);
        if (HitSkillId > 0)
        {
            SkillCastManager.Instance.ExecuteSkill(Owner,LubanManager.Instance.GetSkillDetail(HitSkillId),0, IsAbility);
        }
    }
}
