using System;
using System.Collections.Generic;

/// <summary>
/// 拍卖会物品数据（存档用）
/// </summary>
[Serializable]
public class ShopAuctionSaveData
{
    /// <summary>拍卖会格子列表</summary>
    public List<ShopAuctionSlotSaveData> Slots = new List<ShopAuctionSlotSaveData>();
    
    /// <summary>下次刷新时间</summary>
    public DateTime NextRefreshTime = DateTime.MinValue;
}

/// <summary>
/// 单个拍卖会格子的存档数据
/// </summary>
[Serializable]
public class ShopAuctionSlotSaveData
{
    /// <summary>格子唯一编号</summary>
    public int AuctionKey;
    
    /// <summary>物品配方ID</summary>
    public int TableId;
    
    /// <summary>物品数量</summary>
    public int Count;
    
    /// <summary>总金额（玩家需支付的银两）</summary>
    public int TotalCost;
    
    /// <summary>是否已购买</summary>
    public bool IsPurchased;
}
