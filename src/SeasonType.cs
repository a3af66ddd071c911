/// <summary>
/// The in-game season, in season order from Spring = 0: SteamManager casts (days / 30) % 4.
/// </summary>
public enum SeasonType
{
    Spring = 0,
    Summer = 1,
    Autumn = 2,
    Winter = 3,
}
