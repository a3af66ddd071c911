namespace cfg.Item
{
    /// <summary>
    /// 装备大类
    /// </summary>
    public enum EquipmentGroup
    {
        /// <summary>
        /// 武器
        /// </summary>
        Weapon = 0,

        /// <summary>
        /// 护甲
        /// </summary>
        Armor = 1,

        /// <summary>
        /// 饰品
        /// </summary>
        Accessory = 2,
    }

}
