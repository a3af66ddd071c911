/*
 * Fighter whose ability dashes straight toward the locked target for a fixed time, replacing the
 * base ability handlers: begin starts the dash coroutine, each hit tick casts the ability skill,
 * and end returns to idle.
 */
using System.Collections;
using UnityEngine;

public class FighterKnight : FighterEntity
{
    //冲刺持续时间和速度倍增
    public float dashDuration = 2f;
    public float dashSpeedMultiplier = 2f; 

    public override void OnAbilityBegin()
    {
        QueuedAbility = false;
        //大招没创建目标,会出错,如果没创建目标，大招不起作用
        if (LockedTarget == null) return;
        _attackState = AttackState.Ready;
        SetMp(0f);
        FaceSkillTargetEnemy(_abilityDetail);
        StartCoroutine(Dash(LockedTarget));
        KnockBackDirection = (LockedTarget.transform.position - transform.position).normalized;
        if (Team == TeamSide.Left)
        {
            CombatManager.Instance.AddAbilityCount(_characterIndex, BattleTeamIndex);
        }
    }

    IEnumerator Dash(FighterEntity enemy)
    {
        // Direction is fixed at the start, so a moving target is not followed.
        Vector3 moveDirection = (enemy.transform.position - transform.position).normalized;
        float elapsedTime = 0f;

        while (elapsedTime < dashDuration)
        {
            // Speed is dashSpeedMultiplier units per second; with the defaults, 2 per second for 2
            // seconds covers about 4 units.
            transform.position += moveDirection * (dashSpeedMultiplier * Time.deltaTime);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        _animator.SetBool("Ability", false);
    }

    public override void OnAbilityHit()
    {
        CastSkillHit(_abilityDetail, true, _abilityTickCount);
        _abilityTickCount++;
    }

    public override void OnAbilityEnd()
    {
        SetIdle();
        _attackState = AttackState.Ended;
        KnockBackDirection = Vector2.zero;
    }
}
