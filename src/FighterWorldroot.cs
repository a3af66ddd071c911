/*
 * Fighter whose first three normal attacks after a reset or ability hit cast a summoning skill,
 * with later attacks casting a plain skill. OnAttackHit looks up the skill on every tick,
 * OnAbilityHit resets the count, and mana and cooldown are refreshed only on an attack's first
 * tick.
 */
using cfg.Fighter;

public class FighterWorldroot : FighterEntity
{
    private int _attackSummonId = 7151;
    private int _attackId = 7121;

    //大招命中后重置，前3次普通攻击召唤，之后使用普通攻击
    private int _rootCount;

    public override void OnAttackHit()
    {
        if (_curAttackAudio.CastType == SkillAudioCastType.SkillHit)
        {
            _currentAttackAudioKey = this;
            AudioManager.Instance.PlaySkillAudio(_curAttackAudio.AudioInputs, BattleTeamIndex,
                _currentAttackAudioKey, 1f);
        }

        // The count rises on the first hit tick of each attack; attacks 1 to 3 summon, later
        // attacks are plain, and every tick of one attack uses the same skill.
        if (_attackTickCount == 0)
        {
            _rootCount++;
        }
        // Trace from 0: attacks bring the count to 1, 2, 3 and summon; the fourth reaches 4 and
        // casts the plain skill.
        var tacticsId = _rootCount <= 3 ? _attackSummonId : _attackId;
        SkillDetail tactics = LubanManager.Instance.GetSkillDetail(tacticsId);
        CastSkillHit(tactics, false, _attackTickCount);
        if (_attackTickCount == 0)
        {
            OnAddMana(true);
            OnResetCoolDown();
            _attackState = AttackState.AttackHit;
        }

        _attackTickCount++;
    }

    public override void OnAbilityHit()
    {
        if (_curAbilityAudio.CastType == SkillAudioCastType.SkillHit)
        {
            _currentAbilityAudioKey = this;
            AudioManager.Instance.PlaySkillAudio(_curAbilityAudio.AudioInputs, BattleTeamIndex,
                _currentAbilityAudioKey, 1f);
        }

        CastSkillHit(_abilityDetail, true, _abilityTickCount);
        // The reset happens on every ability tick, so the next three attacks summon again.
        _rootCount = 0;
        //大招第一次释放
        if (_abilityTickCount == 0)
        {
            SetMp(0f);
            _attackState = AttackState.AttackHit;
            if (Team == TeamSide.Left)
            {
                CombatManager.Instance.AddAbilityCount(_characterIndex, BattleTeamIndex);
            }
        }

        _abilityTickCount++;
    }

    public override void ResetCharacter()
    {
        base.ResetCharacter();
        _rootCount = 0;
    }
}
