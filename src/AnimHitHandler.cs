/*
 * Handles hit reactions and crowd-control pauses on this object's Animator. A hit during the
 * Attack or Ability state saves that state and its position, so OnHitAnimEnd can resume it;
 * otherwise it returns to Idle. TriggerCc either freezes an in-progress Attack/Ability at speed 0
 * and flags the fighter's skill as paused, or plays Hit. It then schedules OnCcEnd, which
 * unfreezes or returns to Idle, or calls Reset if the fighter is dead.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimHitHandler : MonoBehaviour
{
    private Animator animator;
    private int interruptedStateHash;
    private float interruptedNormalizedTime;
    private int attackHash;
    private int skillHash;
    TeamSide _team;
    Coroutine _ccCoroutine;
    FighterEntity _fighterEntity;

    void Start()
    {
        animator = GetComponent<Animator>();
        attackHash = Animator.StringToHash("Attack");
        skillHash = Animator.StringToHash("Ability");
    }
    public void SetTeam(TeamSide team) => _team = team;

    public void SetFighterEntity(FighterEntity fighterEntity)
    {
        _fighterEntity = fighterEntity;
    }

    private void SaveCurrentAnimation()
    {
        var info = animator.GetCurrentAnimatorStateInfo(0);
        int hash = info.shortNameHash;

        // 只保存可中断的动画
        if (hash == attackHash || hash == skillHash)
        {
            interruptedStateHash = hash;
            // Wraps a looping normalizedTime into [0,1), e.g. 2.3 becomes 0.3, so Play resumes at
            // the same point within the clip.
            float raw = Mathf.Repeat(info.normalizedTime, 1f);
            interruptedNormalizedTime = raw;
        }
        animator.SetTrigger("Hit");
    }
    public void OnHitAnimEnd()
    {
        // While crowd control is running, OnCcEnd decides how the animation recovers instead.
        if (!animator || _ccCoroutine != null) return;
        if (interruptedStateHash != 0)
        {
            animator.Play(interruptedStateHash, 0, interruptedNormalizedTime);
            // Cleared after use so a later hit cannot resume a stale state.
            interruptedStateHash = 0;
            return;
        }
        animator.Play("Idle");
    }
    public void TriggerCc(float duration = 0.5f,State stage = State.Idle)
    {
        if (!animator) return;
        // A new crowd control restarts the timer; speed is restored first so the old freeze does
        // not carry over.
        if (_ccCoroutine != null)
        {
            animator.speed = 1;
            StopCoroutine(_ccCoroutine);
        }

        if (stage == State.Attack || stage == State.Ability)
        {
            if (_fighterEntity != null)
                _fighterEntity.IsSkillPaused = true;
            animator.speed = 0;
        }
        else animator.SetTrigger("Hit");
        // Coroutines cannot start on an inactive object, so no end is scheduled then.
        if (gameObject.activeSelf)
            _ccCoroutine = StartCoroutine(CoroutineHelper.ExecuteAfterTime(OnCcEnd, duration));
    }

    public void OnCcEnd()
    {
        if (!animator) return;
        if (_ccCoroutine != null)
        {
            StopCoroutine(_ccCoroutine);
            _ccCoroutine = null;
        }
        if(_fighterEntity != null && _fighterEntity.IsDead())
        {
            Reset();
            return;
        }
        // A set flag means TriggerCc froze an attack or ability, so restoring speed below resumes
        // it; otherwise it played Hit and the fighter returns to Idle.
        if (_fighterEntity != null && _fighterEntity.IsSkillPaused)
        {
            _fighterEntity.IsSkillPaused = false;
        }
        else
        {
            animator.ResetTrigger("Hit");
            animator.Play("Idle");
            if (_fighterEntity != null && _fighterEntity.Stage == State.Hit)
                _fighterEntity.Stage = State.Idle;
        }
        animator.speed = 1;
    }

    /// <summary>
    /// 死亡时调用：恢复速度 + 重置 Hit + 清残值
    /// </summary>
    public void Reset()
    {
        if (!animator || !_fighterEntity) return;
        _fighterEntity.IsSkillPaused = false;   // ← 关键！
        animator.speed = 1;
        animator.ResetTrigger("Hit");
        if (_ccCoroutine != null) { StopCoroutine(_ccCoroutine); _ccCoroutine = null; }
    }
}
