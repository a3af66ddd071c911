/*
 * Rotates basic attacks through three steps, each with its own animator override, skill detail id
 * and random audio list. A parallel enchanted set is chosen while buff 56 is present.
 * PerformAttack sets the Attack trigger, then refreshes for the current step and advances it
 * modulo 3. Ability start resets to step 0 and refreshes at once, while character reset only
 * resets the index. On the first hit tick, mana is added only without buff 56, then cooldown is
 * reset and the attack is marked as hit.
 */
using System.Collections.Generic;
using UnityEngine;

public class FighterGrandMaster : FighterEntity
{
    [SerializeField]
    private List<int> _attackRotateIds;

    [SerializeField]
    private List<int> _enchantAttackRotateIds;

    [SerializeField]
    private List<AnimatorOverrideController> _attackRotateOverrides;

    [SerializeField]
    private List<AnimatorOverrideController> _enchantRotateOverrides;

    [SerializeField]
    private List<SkillAudioInfo> _rotateAudio1;

    [SerializeField]
    private List<SkillAudioInfo> _rotateAudio2;

    [SerializeField]
    private List<SkillAudioInfo> _rotateAudio3;

    [SerializeField]
    private List<SkillAudioInfo> _rotateAudio1A;

    [SerializeField]
    private List<SkillAudioInfo> _rotateAudio2A;

    [SerializeField]
    private List<SkillAudioInfo> _rotateAudio3A;

    private int _rotateIndex = 0;

    private cfg.Fighter.SkillDetail _curRotateDetail;
    
    private void UpdateRotationAudio()
    {
        // Buff 56 is looked up again here, separately from the checks in
        // RefreshAnimatorController.
        bool isEnchant = BuffManager.Instance.HasBuff(this, 56);
        
        List<SkillAudioInfo> targetList = null;
    
        if (isEnchant)
        {
            switch(_rotateIndex) 
            { 
                case 0: targetList = _rotateAudio1A; break; 
                case 1: targetList = _rotateAudio2A; break; 
                case 2: targetList = _rotateAudio3A; break; 
            } 
        }
        else
        { 
            switch(_rotateIndex)
            { 
                case 0: targetList = _rotateAudio1; break; 
                case 1: targetList = _rotateAudio2; break; 
                case 2: targetList = _rotateAudio3; break; 
            } 
        }
    
        // Falls back to _attackAudioInputs when the chosen list is missing or empty, so the audio
        // is always set by the current refresh.
        if (targetList != null && targetList.Count > 0)
        {
            _curAttackAudio = targetList[Random.Range(0, targetList.Count)];
        }
        else
        {
            _curAttackAudio = _attackAudioInputs;
        }
    }

    public override void ResetCharacter()
    {
        base.ResetCharacter();
        _rotateIndex = 0;
    }

    public override void OnAbilityBegin()
    {
        base.OnAbilityBegin();
        _rotateIndex = 0;
        // Prepares step 0 immediately; the next PerformAttack refreshes step 0 again and then
        // moves to step 1.
        RefreshAnimatorController();
    }
    
    public override void OnAttackHit()
    {
        if (_curAttackAudio.CastType == SkillAudioCastType.SkillHit)
        {
            _currentAttackAudioKey = this;
            AudioManager.Instance.PlaySkillAudio(_curAttackAudio.AudioInputs, BattleTeamIndex, _currentAttackAudioKey, 1f);
        }

        CastSkillHit(_curRotateDetail, false, _attackTickCount);
       
        // 攻击 Tick 结束 点
        if (_attackTickCount == 0)
        {
            // 不是神助 增加魔法值
            if (!BuffManager.Instance.HasBuff(this, 56))
            {
                OnAddMana(true);
            }
            
            // 处理冷却 共鸣
            OnResetCoolDown();
            // 更新攻击状态
            _attackState = AttackState.AttackHit;
        }
        _attackTickCount++;
    }

    public override void PerformAttack()
    {
        if (!CanAttack)
        {
            return;
        }

        ResetAnimation();
        _animator.SetTrigger("Attack");
        ChangeAttackRotate();
    }

    private void ChangeAttackRotate()
    {
        RefreshAnimatorController();
        _rotateIndex++;
        // Keeps the index within 0 to 2 for the list lookups.
        _rotateIndex %= 3;
    }
    
    private void RefreshAnimatorController()
    {
        if (BuffManager.Instance.HasBuff(this, 56))
        {
            // Indexed directly by step, so each override and id list needs at least three entries.
            RequestAnimatorControllerSwap(_enchantRotateOverrides[_rotateIndex]);
        }
        else
        {
            RequestAnimatorControllerSwap(_attackRotateOverrides[_rotateIndex]);
        }

        int detailId = BuffManager.Instance.HasBuff(this, 56) ? _enchantAttackRotateIds[_rotateIndex] : _attackRotateIds[_rotateIndex];
        _curRotateDetail = LubanManager.Instance.GetSkillDetail(detailId);
        UpdateRotationAudio();
    }
}
