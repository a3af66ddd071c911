namespace cfg.Item
{
    /// <summary>
    /// These values begin at 1. Weapon, Armor and Accessory here are each one higher than the
    /// matching EquipmentGroup value, so converting between the two enums needs a shift.
    /// </summary>
    public enum ItemType
    {
        /// <summary>
        /// 武器
        /// </summary>
        Weapon = 1,

        /// <summary>
        /// 护甲
        /// </summary>
        Armor = 2,

        /// <summary>
        /// 饰品
        /// </summary>
        Accessory = 3,

        /// <summary>
        /// 物品
        /// </summary>
        Item = 4,
    }

}
