/*
 * Plays a Hit animation on impact and, when going back to the pool, waits one second before
 * handing itself to ProjectileManager.
 */
using System.Collections.Generic;

public class ProjectileSpell : ProjectileEntity
{
    protected override void OnProjectileHitEvent(List<FighterEntity> targets)
    {
        base.OnProjectileHitEvent(targets);
        _animator.SetTrigger("Hit");
        
    }

    public override void ReturnToPool()
    {
        // Coroutines need an active object, so an inactive projectile skips the delayed return
        // entirely.
        if (isActiveAndEnabled)
        {
            StartCoroutine(CoroutineHelper.ExecuteAfterTime(() =>
            {
                ProjectileManager.Instance.ReturnProjectile(this, ProjectileType);
            }, 1f));
        }
    }
}
