/// <summary>
/// A fighter's animation/AI state (FighterEntity.Stage). Idle is 0, so a new fighter starts idle.
/// </summary>
public enum State
{
    Idle = 0,
    Move = 1,
    Attack = 2,
    Ability = 3,
    Hit = 4,
    Dead = 5,
    Transfig = 6,
}
