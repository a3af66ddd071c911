/// <summary>
/// The kind of a title (rank-up) reward: the Index of a player_title reward row. The name is also
/// the localization key "TitleReward/&lt;name&gt;".
/// </summary>
public enum UpRankRewardType
{
    UnlockBuilding = 1,
    SetBuildingMaxLevel = 2,
    SetBuildingLevel = 3,
    GetItem = 4,
    GetEquipment = 5,
}
