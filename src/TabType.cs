/// <summary>
/// Ids of the sub-tabs inside the building views (ViewBase.GetTab, UIManager.GetTab/GetView).
/// </summary>
public enum TabType
{
    Character,
    TeamBuild,
    Quest,
    Bag,
    Craft,
    Salvage,
    Enchant,
    AutoRecruit,
    Recruit,
    Gallery,
    ClassChange,
    Deploy,
    Buy,
    Sell,
}
