/// <summary>
/// 用于UI显示的聚合商品数据结构
/// </summary>
public struct AggregateShopItem
{
    /// <summary>
    /// Shop table id that the aggregated entries share; a default instance holds zero here.
    /// </summary>
    public int TableId;
    public int Cost;
    public int UnlockLevel;
    public cfg.Shop.ShopDetail Representative;
}
