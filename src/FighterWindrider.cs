/*
 * Fighter whose ability alternates between a regular and a unique variant, each with its own
 * animator override, skill id and audio. PerformAbility picks the variant from a count of landed
 * casts before the hit frames arrive, and OnAbilityHit casts the chosen detail and advances the
 * count on the first tick.
 */
using System.Collections.Generic;
using cfg.Fighter;
using UnityEngine;

public class FighterWindrider : FighterEntity
{
    /// <summary>
    /// Index 0 holds the regular variant and index 1 the unique one, so each list needs two
    /// entries.
    /// </summary>
    [SerializeField] private List<int> _abilityRotateIds;
    [SerializeField] private List<AnimatorOverrideController> _abilityRotateOverrides;
    [SerializeField] private SkillAudioInfo _uniqueAbilityAudioInputs;

    /// <summary>
    /// From a reset, casts at count 0 and 1 are regular and the cast at count 2 is unique, giving
    /// regular, regular, unique, repeating. A cast that ends before its first hit does not advance
    /// the count.
    /// </summary>
    private int _abilityCount;
    private SkillDetail _curSkillDetail;

    public override void ResetCharacter()
    {
        base.ResetCharacter();
        _abilityCount = 0;
    }

    public override void PerformAbility()
    {
        base.PerformAbility();
        ChangeAbilityRotate();
    }

    public override void OnAbilityHit()
    {   
        if (_curAbilityAudio.CastType == SkillAudioCastType.SkillHit)
        {
            _currentAbilityAudioKey = this;
            AudioManager.Instance.PlaySkillAudio(_curAbilityAudio.AudioInputs, BattleTeamIndex,
                _currentAbilityAudioKey, 1f);
        }
        CastSkillHit(_curSkillDetail, false, _abilityTickCount);

        //首次命中时清空怒气
        if (_abilityTickCount == 0)
        {
            // Counts once per cast, on the first hit tick.
            _abilityCount++;
            SetMp(0f);
            _attackState = AttackState.AttackHit;
            if (Team == TeamSide.Left)
            {
                CombatManager.Instance.AddAbilityCount(_characterIndex, BattleTeamIndex);
            }
        }

        _abilityTickCount++;
    }

    /// <summary>
    /// 已释放大招两次之后，大招需要变化才行
    /// </summary>
    private void ChangeAbilityRotate()
    {
        // Only an exact count of 2 triggers the unique cast; the count is set to -1 so the unique
        // cast's own first hit brings it back to 0.
        if (_abilityCount == 2)
        {
            _curAbilityAudio = _uniqueAbilityAudioInputs;
            _abilityCount = -1;
            RefreshAnimatorController(true);
        }
        else
        {
            _curAbilityAudio = _abilityAudioInputs;
            RefreshAnimatorController();
        }
    }

    private void RefreshAnimatorController(bool isUnique=false)
    {
        RequestAnimatorControllerSwap(_abilityRotateOverrides[isUnique?1:0]);
        var skillId = isUnique ? _abilityRotateIds[1] : _abilityRotateIds[0];
        _curSkillDetail = LubanManager.Instance.GetSkillDetail(skillId);
    }
}
