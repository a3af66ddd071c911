/*
 * Deals no contact damage and instead casts skills from the owner at its current position as it
 * travels. It casts a start skill on the first simulated physics step, a middle skill per distance
 * interval crossed, and an end skill near maximum distance or on removal. The three progress
 * fields reset on enable and in ClearReferences for pooled reuse.
 */
using UnityEngine;
using cfg.Fighter;

public class Projectile_IceRoadTrigger : ProjectileEntity
{
    private float _triggerInterval = 0.7f;
    private bool _startSkillTriggered;
    private bool _endSkillTriggered;
    private int _lastMiddleTriggerIndex;

    private void OnEnable()
    {
        base.OnEnable();
        _startSkillTriggered = false;
        _endSkillTriggered = false;
        _lastMiddleTriggerIndex = 0;
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        if (!_rb.simulated)
        {
            return;
        }

        float traveledDistance = _traveledDistance;

        if (!_startSkillTriggered && traveledDistance >= 0f)
        {
            _startSkillTriggered = true;
            TriggerSkill(2143);
        }

        // With _maxDistance 3.5, maxLapIndex = ceil(5) - 1 = 4, so middle casts stop one interval
        // before the end skill.
        int maxLapIndex = Mathf.CeilToInt(_maxDistance / _triggerInterval) - 1;
        int midpointIndex = Mathf.Min(Mathf.FloorToInt(traveledDistance / _triggerInterval), maxLapIndex);
        // Loops so that a step spanning several intervals casts once per interval.
        while (_lastMiddleTriggerIndex < midpointIndex)
        {
            _lastMiddleTriggerIndex++;
            TriggerSkill(2144);
        }

        if (!_endSkillTriggered && traveledDistance >= _maxDistance - 0.1f)
        {
            _endSkillTriggered = true;
            TriggerSkill(2145);
        }
    }

    protected override void RemoveProjectile()
    {
        // Ensures the end skill fires once even when removed before reaching range.
        if (!_endSkillTriggered)
        {
            _endSkillTriggered = true;
            TriggerSkill(2145);
        }

        base.RemoveProjectile();
    }

    private void TriggerSkill(int skillId)
    {
        if (Owner == null)
        {
            return;
        }

        var targetSkill = LubanManager.Instance.GetSkillDetail(skillId);
        SkillCastManager.Instance.ExecuteSkill(Owner, targetSkill, 0, true, null, transform.position, Owner.CurrentSkillToken);
    }

    protected override void OnTriggerEnter2D(Collider2D other)
    {
    }

    public override void ClearReferences()
    {
        base.ClearReferences();
        _startSkillTriggered = false;
        _endSkillTriggered = false;
        _lastMiddleTriggerIndex = 0;
    }
}
