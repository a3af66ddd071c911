/*
 * A trigger that removes incoming projectiles aimed at its owner's side. A projectile whose
 * ShowTeam equals BlockerShowTeam and whose TargetTeam equals OwnerTeamSide is sent back to its
 * pool, and effect 1002 is spawned, parented under the blocker and drawn on Lane4.
 */
using DG.Tweening;
using UnityEngine;

public class ProjectileBlocker : MonoBehaviour
{
    public TeamSide OwnerTeamSide;
    public FighterEntity Owner;

    void OnTriggerEnter2D(Collider2D other)
    {
        var projectile = other.GetComponentInParent<ProjectileEntity>();
        if (projectile == null) return;
        // 只拦截显示队伍和目标队伍都匹配的投射物
        if (projectile.ShowTeam != BlockerShowTeam) return;
        if (projectile.TargetTeam != OwnerTeamSide) return;
        // 回收投射物
        projectile.ReturnToPool();
        // 生成碰撞特效
        var effectObj = AnimationManager.Instance.CastAnimation(1002, Owner, transform.position, OwnerTeamSide == TeamSide.Left, 0f);
        if (effectObj != null)
        {
            // 特效挂到拦截物下
            effectObj.transform.SetParent(transform);
            effectObj.transform.localPosition = new Vector3(-0.45f, 0f, 0f);

            foreach (var renderer in effectObj.GetComponentsInChildren<SpriteRenderer>())
            {
                renderer.sortingLayerName = "Lane4";
            }
        }
    }

    /// <summary>
    /// The default -1 matches only projectiles whose ShowTeam is -1, the value
    /// ProjectileEntity.ClearReferences sets.
    /// </summary>
    public int BlockerShowTeam = -1;
}
