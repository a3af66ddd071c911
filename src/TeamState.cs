/// <summary>
/// What a team is doing. Idle is 0: a missing team reads as (TeamState)0.
/// </summary>
public enum TeamState
{
    Idle = 0,
    Battle = 1,
    Explore = 2,
}
