/// <summary>
/// this is for bag, alchemy material, or recruit list
/// </summary>
public enum SortType
{
    /// <summary>
    /// Default is 0, so an unset sort field is Default.
    /// </summary>
    Default = 0,
    
    Level = 1,
    
    //for chara
    Power = 2,
    
    Strength = 3,
    Stamina = 4,
    Knowledge = 5,
    Spirit = 6,
    Agility = 7,
    Luck = 8,

    // fighters in a team first, then by team id
    Team = 9
}
