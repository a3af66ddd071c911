/*
 * Values fall in the blocks 0–5, 10–13 and 20–22; Sword is 0, so a default EquipmentType equals
 * Sword.
 */
namespace cfg.Item
{
    /// <summary>
    /// 装备类别枚举
    /// </summary>
    public enum EquipmentType
    {
        Sword = 0,

        Dagger = 1,

        Axe = 2,

        Bow = 3,

        Staff = 4,

        Book = 5,

        ArmorCloth = 10,

        ThickCloth = 11,

        Cloak = 12,

        SoftArmor = 13,

        Necklace = 20,

        Ring = 21,

        Belt = 22,
    }

}
