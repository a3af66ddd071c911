/// <summary>
/// Taunt: Apply remembers the target's current lock and forces it onto the owner, and Update
/// reasserts that lock every tick. Removal or the owner's death ends the taunt by restoring the
/// remembered lock if it is still usable, otherwise the nearest enemy. _isTaunting records whether
/// Apply took effect, so Remove and Update leave targeting alone when it did not.
/// </summary>
public class TauntBuff : IBuffEffect
{
    private UnityEngine.GameObject _fx;
    private FighterEntity _preTauntTarget;
    private bool _isTaunting;

    public int BuffId => Detail.IdBuff;
    public cfg.Fighter.BuffDetail Detail { get; }
    public FighterEntity Target { get; }
    public FighterEntity Owner { get; }
    public System.Collections.Generic.List<string> Tags { get; } = new System.Collections.Generic.List<string>();
    public int StackCount { get; set; }
    public float Duration { get; set; }

    public TauntBuff(cfg.Fighter.BuffDetail detail, FighterEntity target, FighterEntity owner, float duration)
    {
        Detail = detail;
        Target = target;
        Owner = owner;
        Duration = duration;
    }

    public void Apply()
    {
        _fx = FxManager.Instance.PlayEffect(Detail.FxPath, Target);
        if (Target == null || Owner == null || Owner.IsDead()) return;

        _preTauntTarget = Target.LockedTarget;
        Target.LockedTarget = Owner;
        _isTaunting = true;
    }

    public void Remove()
    {
        FxManager.Instance.ReturnEffect(_fx);
        if (!_isTaunting || Target == null || Target.IsDead())
        {
            _isTaunting = false;
            _preTauntTarget = null;
            return;
        }

        if (CanRestoreTarget(_preTauntTarget))
            Target.LockedTarget = _preTauntTarget;
        else
            Target.LockedTarget = CombatManager.Instance.GetNearestEnemyWorld(Target);

        _isTaunting = false;
        _preTauntTarget = null;
    }

    public bool Update(float deltaTime)
    {
        if (!_isTaunting || Target == null || Target.IsDead()) return false;
        if (Owner == null || Owner.IsDead())
        {
            // The owner's death ends the taunt early. Clearing _isTaunting makes the later Remove
            // skip retargeting.
            Target.LockedTarget = CanRestoreTarget(_preTauntTarget) ? _preTauntTarget : CombatManager.Instance.GetNearestEnemyWorld(Target);
            _isTaunting = false;
            _preTauntTarget = null;
            return false;
        }

        // Reset every tick so that any other change to LockedTarget is overridden while the taunt
        // lasts.
        Target.LockedTarget = Owner;
        return false;
    }

    public bool Stack(int stackCount)
    {
        StackCount = stackCount;
        return true;
    }

    private bool CanRestoreTarget(FighterEntity restoreTarget)
    {
        if (restoreTarget == null || restoreTarget.IsDead() || restoreTarget.Stage == State.Dead) return false;
        // A matching Team and BattleTeamIndex marks an ally, which is never restored.
        if (restoreTarget.Team == Target.Team && restoreTarget.BattleTeamIndex == Target.BattleTeamIndex) return false;
        float range = Target.GetAttackRange();
        // Example: with an attack range of 3 and a 0.5 buffer, a target 3.4 away is restored,
        // while one 3.6 away falls back to the nearest enemy.
        return UnityEngine.Vector3.Distance(Target.transform.position, restoreTarget.transform.position) <= range + GlobalConfig.AttackRangeBuffer;
    }
}
