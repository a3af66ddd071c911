/// <summary>
/// Three states with implicit values 0, 1 and 2 in declared order, so a default AttackState is
/// Ready.
/// </summary>
public enum AttackState
{
    Ready,
    AttackHit,
    Ended
}
