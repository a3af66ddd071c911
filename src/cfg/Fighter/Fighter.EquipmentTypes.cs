/*
 * None is 0; Weapon_ members use 10001 and 11001, Clothing_ members 20001 and 21001.
 */
namespace cfg.Fighter
{
    public enum EquipmentTypes
    {
        None = 0,

        Weapon_Sword_Wood = 10001,

        Weapon_Staff_Wood = 11001,

        Clothing_Armor_ClothArmor = 20001,

        Clothing_Cloak_Cloak = 21001,
    }

}
