/// <summary>
/// Fear control: while active, the target cannot attack or cast skills and its movement is taken
/// over. Each tick it is locked onto a chosen enemy and forced to move. Control is counted per
/// state through BuffManager, so overlapping effects on the same target keep a state locked until
/// every one has been removed. Remove undoes the counters only if Apply actually started the fear.
/// </summary>
public class FearBuff : IBuffEffect
{
    private bool _isFearing = false;
    private FighterEntity _fearTarget;
    private readonly System.Collections.Generic.HashSet<string> _affectedStates = new System.Collections.Generic.HashSet<string>
    {
        "CanAttack",
        "CanCastSkill",
        "MovementTakeOver"
    };
    private UnityEngine.GameObject _fx;
    public int BuffId => Detail.IdBuff;
    public cfg.Fighter.BuffDetail Detail { get; }
    public FighterEntity Target { get; }
    public FighterEntity Owner { get; }
    public System.Collections.Generic.List<string> Tags { get; }
    public int StackCount { get; set; }
    public float Duration { get; set; }

    public FearBuff(cfg.Fighter.BuffDetail detail, FighterEntity target, FighterEntity owner, float duration)
    {
        Tags = new System.Collections.Generic.List<string>();
        Detail = detail;
        Target = target;
        Owner = owner;
        Duration = duration;
        StackCount = 1;
    }

    public void Apply()
    {
        _fx = FxManager.Instance.PlayEffect(Detail.FxPath, Target);
        // An invincible target still gets the visual effect, but _isFearing stays false. Update
        // then does nothing, and Remove only returns the effect.
        if (Target.IsInvincible)
            return;

        _fearTarget = Target.LockedTarget;
        if (_fearTarget == null || _fearTarget.IsDead())
        {
            _fearTarget = CombatManager.Instance.GetNearestEnemyWorld(Target);
        }

        _isFearing = true;
        Target.StopMoveInternal();
        foreach (var state in _affectedStates)
        {
            BuffManager.Instance.IncreaseControlCount(Target, state);
            SetState(state, BuffManager.Instance.GetControlCount(Target, state) <= 0);
        }
    }

    public void Remove()
    {
        FxManager.Instance.ReturnEffect(_fx);
        if (!_isFearing)
            return;

        foreach (var state in _affectedStates)
        {
            BuffManager.Instance.DecreaseControlCount(Target, state);
            // Example: with a second fear active the count went from 1 to 2. Removing this one
            // drops it to 1, so CanAttack stays false.
            SetState(state, BuffManager.Instance.GetControlCount(Target, state) <= 0);
        }

        // On exit the target locks the nearest enemy rather than the fear target. It goes idle
        // with that lock, or is set to the Idle stage if no enemy exists.
        FighterEntity fighterEntity = CombatManager.Instance.GetNearestEnemyWorld(Target);
        Target.LockedTarget = fighterEntity;
        if (fighterEntity != null)
            Target.OnIdle();
        else
            Target.Stage = State.Idle;

        _isFearing = false;
    }

    public bool Update(float deltaTime)
    {
        if (!_isFearing || Target.IsDead())
            return false;

        if (_fearTarget == null || _fearTarget.IsDead())
        {
            _fearTarget = CombatManager.Instance.GetNearestEnemyWorld(Target);
            if (_fearTarget == null)
                return false;
        }

        Target.LockedTarget = _fearTarget;
        Target.ForcePerformMove();
        return false;
    }

    public bool Stack(int stackCount)
    {
        StackCount = stackCount;
        return true;
    }

    private void SetState(string stateName, bool value)
    {
        switch (stateName)
        {
            case "CanAttack":
                Target.CanAttack = value;
                break;
            case "CanCastSkill":
                Target.CanCastSkill = value;
                break;
            case "MovementTakeOver":
                // MovementTakeOver is the inverse of the other two flags: it is true while any
                // count is positive, whereas CanAttack and CanCastSkill are false then.
                Target.MovementTakeOver = !value;
                break;
        }
    }
}
