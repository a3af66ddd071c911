/// <summary>
/// The kind of stage a team runs. Saved as an int in ActiveBattle.StageType, so the numbers must
/// stay as they are. None is 0: no stage.
/// </summary>
public enum StageManagerType
{
    None = 0,
    Normal = 1,
    Boss = 2,
    Hell = 3,
    Tower = 4,
    Pvp = 5,
}
