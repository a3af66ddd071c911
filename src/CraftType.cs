/// <summary>
/// Crafting categories numbered 0 to 2; a default CraftType is Weapon.
/// </summary>
public enum CraftType
{
    Weapon = 0,
    Clothing = 1,
    Accessory = 2,
}
