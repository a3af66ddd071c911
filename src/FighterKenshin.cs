/*
 * Fighter whose normal attack cycles through three animator overrides, each paired with a skill
 * id, so consecutive attacks play and resolve as different skills. PerformAttack applies the
 * current slot's override and skill detail, then advances the slot, and OnAttackHit casts the
 * stored detail. Awake wires the child animator, listener and hit handler itself without calling
 * the base Awake.
 */
using System.Collections.Generic;
using cfg.Fighter;
using Unity.VisualScripting;
using UnityEngine;

public class FighterKenshin : FighterEntity
{
    /// <summary>
    /// Indexed by rotation slot 0 to 2, so both lists need at least three entries, with ids and
    /// overrides at matching positions.
    /// </summary>
    [SerializeField] private List<int> _attackRotateIds;
    [SerializeField] private List<AnimatorOverrideController> _attackRotateOverrides;

    private int _rotateIndex;
    private SkillDetail _curRotateDetail;

    protected override void Awake()
    {
        _rb = GetComponent<Rigidbody2D>();
        _collider = GetComponent<Collider2D>();
        _modelTran = transform.Find("Model");
        
        // 安全检查：确保 Model/Animator 存在
        Transform animatorTran = transform.Find("Model/Animator");
        // Each missing piece ends Awake early, so the later wiring, including the height refresh,
        // is skipped for that fighter.
        if (animatorTran == null)
        {
            Debug.LogError($"[FighterKenshin] Model/Animator not found on {gameObject.name}. Check prefab structure.");
            return;
        }
        
        _animator = animatorTran.GetComponent<Animator>();
        if (_animator == null)
        {
            Debug.LogError($"[FighterKenshin] Animator not found on {gameObject.name}. Check prefab structure.");
            return;
        }
        
        _rend = animatorTran.GetComponent<SpriteRenderer>();
        
        AnimatorListener listener = animatorTran.GetComponent<AnimatorListener>();
        if (listener == null)
        {
            Debug.LogError($"[FighterKenshin] AnimatorListener not found on {gameObject.name}. Check prefab structure.");
            return;
        }
        listener.SetEntity(this);
        
        _shadowTran = transform.Find("Model/Animator/Shadow");
        if (_shadowTran != null)
        {
            _shadowRend = _shadowTran.GetComponent<SpriteRenderer>();
        }
        // Transform has no AddComponent of its own, so the call goes through the
        // Unity.VisualScripting import and adds a fresh hit handler at runtime.
        _animHit = animatorTran.AddComponent<AnimHitHandler>();
        _animHit.SetFighterEntity(this);
        _controller = _animator.runtimeAnimatorController;
        CalculateHeight(); //刷新攻击范围UI, 角色身高
    }

    public override void ResetCharacter()
    {
        base.ResetCharacter();
        _rotateIndex = 0;
    }

    public override void OnAbilityBegin()
    {
        base.OnAbilityBegin();
        RefreshAnimatorController();
    }

    public override void OnAttackHit()
    {
        if (_curAttackAudio.CastType == SkillAudioCastType.SkillHit)
        {
            _currentAttackAudioKey = this;
            AudioManager.Instance.PlaySkillAudio(_curAttackAudio.AudioInputs, BattleTeamIndex,
                _currentAttackAudioKey, 1f);
        }

        CastSkillHit(_curRotateDetail, false, _attackTickCount);

        //攻击哪次加怒
        if (_attackTickCount == 0)
        {
            // Mana gain and the cooldown reset happen once per attack, on tick 0; later ticks of
            // the same attack only cast the skill.
            OnAddMana(true);
            OnResetCoolDown();
            _attackState = AttackState.AttackHit;
        }

        _attackTickCount++;
    }

    public override void PerformAttack()
    {
        if (!CanAttack) return;
        ResetAnimation();
        _animator.SetTrigger("Attack");
        ChangeAttackRotate();
    }

    private void ChangeAttackRotate()
    {
        RefreshAnimatorController();
        _rotateIndex++;
        // Slots run 0, 1, 2, 0: the first attack uses slot 0 and leaves the index at 1, which
        // OnAbilityBegin then reapplies.
        _rotateIndex %= 3;
    }

    private void RefreshAnimatorController()
    {
        RequestAnimatorControllerSwap(_attackRotateOverrides[_rotateIndex]);
        var skillId = _attackRotateIds[_rotateIndex];
        _curRotateDetail = LubanManager.Instance.GetSkillDetail(skillId);
    }
}
