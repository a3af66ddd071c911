/*
 * Rotates basic attacks through three steps: PerformAttack refreshes the animator override, skill
 * detail and audio for the current step, then advances the step. Steps 0 and 1 share entry 0 of
 * each list, and step 2 uses entry 1. While buff 59 is present the refresh is skipped and hits
 * cast the base _attackDetail instead. Ability start and character reset return to step 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class FighterCrusader : FighterEntity
{
    [SerializeField]
    private List<int> _attackRotateIds;

    [SerializeField]
    private List<AnimatorOverrideController> _attackRotateOverrides;

    [SerializeField]
    private List<SkillAudioInfo> _rotateAudio1;

    [SerializeField]
    private List<SkillAudioInfo> _rotateAudio2;

    private void UpdateRotationAudio()
    {
        // Steps 0 and 1 map to _rotateAudio1 and step 2 to _rotateAudio2; an empty list keeps the
        // previous audio.
        int overrideIndex = _rotateIndex == 2 ? 1 : 0;
        if (overrideIndex == 0)
        {
            if (_rotateAudio1.Count > 0)
            {
                _curAttackAudio = _rotateAudio1[Random.Range(0, _rotateAudio1.Count)];
            }
        }
        else
        {
            if (_rotateAudio2.Count > 0)
            {
                _curAttackAudio = _rotateAudio2[Random.Range(0, _rotateAudio2.Count)];
            }
        }
    }
    
    private cfg.Fighter.SkillDetail _curRotateDetail;

    private int _rotateIndex = 0;

    public override void OnAbilityBegin()
    {
        base.OnAbilityBegin();
        _rotateIndex = 0;
    }
    
    public override void ResetCharacter()
    {
        base.ResetCharacter();
        _rotateIndex = 0;
    }

    public override void PerformAttack()
    {
        if (!CanAttack)
        {
            return;
        }

        ResetAnimation();
        ChangeAttackRotate();
        _animator.SetTrigger("Attack");
    }

    public override void OnAttackHit()
    {
        if (_curAttackAudio.CastType == SkillAudioCastType.SkillHit)
        {
            _currentAttackAudioKey = this;
            AudioManager.Instance.PlaySkillAudio(_curAttackAudio.AudioInputs, BattleTeamIndex, _currentAttackAudioKey, 1f);
        }

        // Checked at hit time, independent of whether the refresh ran when the attack started.
        if (BuffManager.Instance.HasBuff(this, 59))
        {
            CastSkillHit(_attackDetail, false, _attackTickCount);
        }
        else
        {
            CastSkillHit(_curRotateDetail, false, _attackTickCount);
        }
       
        // 攻击 Tick 结束 点
        if (_attackTickCount == 0)
        {
            // 增加魔法值
            OnAddMana(true);
            // 处理冷却 共鸣
            OnResetCoolDown();
            // 更新攻击状态
            _attackState = AttackState.AttackHit;
        }
        _attackTickCount++;
    }

    private void ChangeAttackRotate()
    {
        RefreshAnimatorController();
        _rotateIndex++;
        // Cycles 0, 1, 2, 0, so every third attack uses the second entries.
        _rotateIndex %= 3;
    }
    
    private void RefreshAnimatorController()
    {
        if (BuffManager.Instance.HasBuff(this, 59))
        {
            // The step still advances, but the override, detail and audio keep their previous
            // values.
            return;
        }
        
        int overrideIndex = _rotateIndex == 2 ? 1 : 0;

        // Both lists need at least two entries.
        RequestAnimatorControllerSwap(_attackRotateOverrides[overrideIndex]);
        int detailId = _attackRotateIds[overrideIndex];

        _curRotateDetail = LubanManager.Instance.GetSkillDetail(detailId);
        UpdateRotationAudio();
    }
}
