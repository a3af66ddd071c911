/// <summary>
/// While active, makes the target immune to crowd control and registers a block entry with
/// probability 1 that blocks no damage. Each qualifying hit interrupts an attacker-type hitter's
/// current skill and makes the owner cast the skill whose id is Param[0]. The guards run in order:
/// extra attacks do nothing at all, while hits flagged IgnoreOnHitPass still interrupt but cast
/// nothing.
/// </summary>
public class OnHitTriggerSkillBuff : BlockBuff
{
    private bool _isTriggeringSkill;

    public OnHitTriggerSkillBuff(cfg.Fighter.BuffDetail detail, FighterEntity target, FighterEntity owner, float duration) : base(detail, target, owner, duration)
    {
        Detail = detail;
        Target = target;
        Owner = owner;
        Duration = duration;
        _blockProb = 1f;
        _totalBlockCount = -1;
    }

    public override void Apply()
    {
        base.Apply();
        Target.ImmuneCC = true;
    }

    public override void Remove()
    {
        base.Remove();
        Target.RemoveBlock(this);
        Target.ImmuneCC = false;
    }

    public override bool CanBlockDamage => false;

    public override bool Update(float deltaTime) => false;

    protected override void OnBlockUpdateValue(HitParam param, int val, FighterEntity hitEntity)
    {
        if (hitEntity == null || Owner == null || Owner.IsDead())
            return;

        if (param.IsExtraAttack)
            return;

        if (Detail.Param == null || Detail.Param.Count == 0)
            return;

        int skillId = Detail.Param[0];
        if (skillId <= 0)
            return;

        var skillDetail = LubanManager.Instance.GetSkillDetail(skillId);
        if (skillDetail == null)
            return;

        var hitCharDetail = LubanManager.Instance.GetCharacterDetail(hitEntity.GetCharacterType());
        if (hitCharDetail != null && hitCharDetail.Type == cfg.Fighter.CharacterType.Attacker)
            SkillCastManager.Instance.InterruptCurrentSkill(hitEntity);

        if (param.IgnoreOnHitPass)
            return;

        if (_isTriggeringSkill)
            return;

        // If casting the skill leads back into this callback, the nested call returns instead of
        // casting again. The finally block clears the flag even if ExecuteSkill throws.
        _isTriggeringSkill = true;
        try
        {
            SkillCastManager.Instance.ExecuteSkill(Owner, skillDetail, 0, false);
        }
        finally
        {
            _isTriggeringSkill = false;
        }
    }
}
