/// <summary>
/// The side a fighter fights on. Left is 0 and is the player's own side: code tests
/// (int)Team == 0 for it.
/// </summary>
public enum TeamSide
{
    Left = 0,
    Right = 1,
}
