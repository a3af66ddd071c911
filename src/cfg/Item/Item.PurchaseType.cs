namespace cfg.Item
{
    /// <summary>
    /// 商城购买类型
    /// </summary>
    public enum PurchaseType
    {
        /// <summary>
        /// 任意
        /// </summary>
        Any = 0,

        /// <summary>
        /// 武器
        /// </summary>
        Weapon = 1,

        /// <summary>
        /// 防具
        /// </summary>
        Armor = 2,

        /// <summary>
        /// 饰品
        /// </summary>
        Accessory = 3,

        /// <summary>
        /// 建造物品使用的一次性消耗品
        /// </summary>
        BuildingUsage = 4,

        /// <summary>
        /// 锤炼材料
        /// </summary>
        EquipCrafting = 5,

        /// <summary>
        /// 工艺成品 - 独特装备
        /// </summary>
        UniqueEquipCrafting = 6,
    }

}
