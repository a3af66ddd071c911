/// <summary>
/// After-battle choice with explicit values 0 to 2; Stop is the default at 0.
/// </summary>
public enum ContinueBattleStatus
{
    Stop = 0,
    Continue = 1,
    AutoNextLevel = 2
}
