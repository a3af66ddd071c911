/*
 * Special is 0, so a default ItemGroup equals Special.
 */
namespace cfg.Item
{
    public enum ItemGroup
    {
        Special = 0,

        BuildingUsage = 1,

        EquipCrafting = 2,

        UniqueEquipCrafting = 3,

        ClassChangeUsage = 4,
    }

}
