/// <summary>
/// Equipment slot index of a fighter (FighterObject.SetLocalEquip), in EquipmentGroup order.
/// </summary>
public static class EquipPart
{
    public const int Weapon = 0;
    public const int Armor = 1;
    public const int Accessory = 2;
}
