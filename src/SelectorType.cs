/// <summary>
/// Target selection modes with contiguous explicit values 0 to 12; a zero or default value selects
/// SingleTargets.
/// </summary>
public enum SelectorType
{
    SingleTargets = 0,
    NumberTargets = 1,
    AoeForwardRange = 2,
    AoeLongSingleAfterRange = 3,
    AoeSurroundArea = 4,
    AoeTargetSurroundArea = 5,
    SelfTarget = 6,
    NumberTargetsBySequence = 7,
    DeathTargets = 8,
    AoeForwardOffset = 9,
    RandomTarget = 10,
    RandomTargetCanRepeat = 11,
    NearestLongRangeTargetRange = 12
}
