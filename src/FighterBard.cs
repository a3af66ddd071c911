/*
 * On each ability hit, plays hit-timed audio and casts one of two skill details chosen at random.
 * On the first tick only, it empties mana, marks the attack as hit and, for the left team, counts
 * the ability.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;

public class FighterBard : FighterEntity
{
    private List<int> _abilityDetails;

    public override void OnAbilityHit()
    {
        if (_curAbilityAudio.CastType == SkillAudioCastType.SkillHit)
        {
            _currentAbilityAudioKey = this;
            AudioManager.Instance.PlaySkillAudio(_curAbilityAudio.AudioInputs, BattleTeamIndex, _currentAbilityAudioKey, 1f);
        }

        // The int overload excludes the upper bound, so index is 0 or 1, matching the two ids set
        // in the constructor.
        int index = Random.Range(0, 2);
        int skillDetailId = _abilityDetails[index];

        var skillDetail = LubanManager.Instance.GetSkillDetail(skillDetailId);
        
        CastSkillHit(skillDetail, false, _abilityTickCount);
        
        if (_abilityTickCount == 0)
        {
            SetMp(0);
            _attackState = AttackState.AttackHit;
            if (Team == TeamSide.Left)
            {
                CombatManager.Instance.AddAbilityCount(_characterIndex, BattleTeamIndex);
            }
        }
        
        _abilityTickCount++;
    }

    public FighterBard()
    {
        _abilityDetails = new List<int>() { 3222, 3223 };
    }
}
